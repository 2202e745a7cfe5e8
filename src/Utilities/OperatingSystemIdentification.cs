/*
 * Reports the current operating system by querying the runtime's platform checks.
 */
namespace BellaNex.Utilities
{
    public class OperatingSystemClass
    {
        public static bool _IsWindows => System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Windows);
        public static bool _IsMacOS => System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.OSX);
        public static bool _IsLinux => System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux);

        public static string Name
        {
            get {

                string _OSName = "";

                // The checks run in the order Windows, macOS, Linux, and the first match wins. Any
                // other platform yields "Unknown", so Name is never empty.
                if(_IsWindows == true) { _OSName = "Windows"; }
                else if(_IsMacOS == true) { _OSName = "macOS"; }
                else if(_IsLinux == true) { _OSName = "Linux"; }
                else { _OSName = "Unknown"; }

                return _OSName;
                }
        }
    }
}
