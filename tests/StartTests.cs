using System;
using System.IO;
using BellaNex.Infrastructure.Grasshopper;
using BellaNex.Infrastructure.Legal;
using Grasshopper.Kernel;
using Xunit;
using static BellaNex.Tests.TestHost;

namespace BellaNex.Tests
{
    public class StartTests
    {
        [Fact]
        public void EulaGateRefusesWithNothingStoredAndProceedsOnceAcceptanceIsSaved()
        {
            // a fresh profile of this test's own (Mono reads ApplicationData from XDG_CONFIG_HOME)
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), "bellanex-" + Guid.NewGuid().ToString("N")));

            // With nothing stored in the fresh profile, loading has to abort.
            Assert.Equal(GH_LoadingInstruction.Abort, new OnGHLoad().PriorityLoad());
            Assert.False(EULAStore.UserAcceptedEULA());

            EULAStore.SaveAcceptance();
            // a new session: only what SaveAcceptance stored on disk counts
            Set(typeof(EULAStore), "acceptedInMemory", false);

            // Acceptance read back from disk lets loading proceed.
            Assert.Equal(GH_LoadingInstruction.Proceed, new OnGHLoad().PriorityLoad());
        }
    }
}
