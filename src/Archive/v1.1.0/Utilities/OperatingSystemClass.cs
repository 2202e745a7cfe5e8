/*
 * Reports the current platform through three static checks that query the runtime on every access,
 * and Name combines them into a display string.
 */
using System.Runtime.InteropServices;

namespace BellaNex.Archive.v1._1._0.Utilities
{
    public class OperatingSystemClass
    {
        public static bool _IsWindows => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

        public static bool _IsMacOS => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

        public static bool _IsLinux => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

        public static string Name
        {
            get
            {
                // Windows is tested first, then macOS, then Linux; any other platform yields
                // "Unknown OS".
                if (_IsWindows)
                    return "Windows";
                else if (_IsMacOS)
                    return "macOS";
                else if (_IsLinux)
                    return "Linux";
                else
                    return "Unknown OS";
            }
        }
    }
}
