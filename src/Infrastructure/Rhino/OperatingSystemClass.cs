/*
 * Reports which operating system the process runs on by querying RuntimeInformation on every
 * property read, and maps the result to a display name.
 */
using System.Runtime.InteropServices;

namespace BellaNex.Infrastructure.Rhino
{
    public class OperatingSystemClass
    {
        public static bool _IsWindows
        {
            get
            {
                return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
            }
        }

        public static bool _IsMacOS
        {
            get
            {
                return RuntimeInformation.IsOSPlatform(OSPlatform.OSX);
            }
        }

        public static bool _IsLinux
        {
            get
            {
                return RuntimeInformation.IsOSPlatform(OSPlatform.Linux);
            }
        }

        public static string Name
        {
            get
            {
                // Checks run in the order Windows, macOS, Linux, so the first match wins; any
                // other platform, such as FreeBSD, yields "unknown".
                return _IsWindows
                    ? "Windows"
                    : _IsMacOS
                        ? "macOS"
                        : _IsLinux
                            ? "Linux"
                            : "unknown";
            }
        }
    }
}
