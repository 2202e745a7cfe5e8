/*
 * Runs as Grasshopper loads the assembly: it registers a category icon and symbol, then makes
 * loading depend on licence acceptance. If no acceptance is stored yet, EULAStore.e is consulted.
 */
using System.Drawing;
using Grasshopper.Kernel;
using BellaNex.Properties;

namespace BellaNex.Utilities
{
    public class OnGHLoad : GH_AssemblyPriority
    {
    #region Assembly Priority Loader
        public override GH_LoadingInstruction PriorityLoad()
        {
            // ########################################
            // Load Custom Tab Icon
            Grasshopper.Instances.ComponentServer.AddCategoryIcon("Melvofen", Resources.z);
            Grasshopper.Instances.ComponentServer.AddCategorySymbolName("Melvofen", 'z');
            // ########################################
            // Check EULA
            var userAccepted = EULAStore.UserAcceptedEULA();
            // ########################################
            if (!userAccepted)
            {
                // Present the EULA to the user
                var accepted = EULAStore.e();
                // A false result aborts loading without storing anything, so the prompt appears
                // again on the next load. Otherwise acceptance is saved and later loads skip this
                // branch.
                if (!accepted)
                {
                    // Declined (Abort loading without saving acceptance)
                    return GH_LoadingInstruction.Abort;
                }
                // Accepted (Save encrypted acceptance)
                EULAStore.SaveEncryptedAcceptance("accepted");
            }
            // ########################################
            return GH_LoadingInstruction.Proceed;
        }
    }
    #endregion
}
