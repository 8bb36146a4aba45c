/*
 * Reports whether the runtime identifies the OS as Unix.
 */
namespace Belvedex.System {
    public static class Platform {
        public static bool IsLinux {
            get { return global::System.Environment.OSVersion.Platform == global::System.PlatformID.Unix; }
        }
    }
}
