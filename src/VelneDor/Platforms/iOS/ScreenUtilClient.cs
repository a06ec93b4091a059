using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Process-wide singleton that reports screen orientation and device type from native code.
    /// </summary>
    public class ScreenUtilClient : IScreenUtilClient
    {
        /// <summary>
        /// Created eagerly during type initialization; the private constructor stops other
        /// instances.
        /// </summary>
        private static ScreenUtilClient sInstance = new ScreenUtilClient();

        public static ScreenUtilClient Instance => sInstance;

        private ScreenUtilClient()
        {
            
        }

        /// <summary>
        /// Determines whether the screen is portrait.
        /// </summary>
        public bool IsPortrait()
        {
            return Externs.TXADScreen_IsPortrait();
        }

        /// <summary>
        /// Determines whether the current device is tablet.
        /// </summary>
        public bool IsTablet()
        {
            return Externs.TXADScreen_IsTablet();
        }
    }
}
