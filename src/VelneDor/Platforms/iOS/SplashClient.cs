using System;
using System.Runtime.InteropServices;
using AOT;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Splash ad client; the configuration and show methods take no action, so no native splash ad
    /// is ever created or shown.
    /// </summary>
    public class SplashClient : ISplashClient
    {
        private IntPtr mSplashAdPtr;

        /// <summary>
        /// Like the rewarded client, assigning releases the previous native pointer before storing
        /// the new one.
        /// </summary>
        private IntPtr SplashAdPtr
        {
            get => mSplashAdPtr;
            set
            {
                Externs.TXADRelease(mSplashAdPtr);
                mSplashAdPtr = value;
            }
        }

        /// <summary>
        /// Never assigned a handle, so it stays zero and Dispose skips the free.
        /// </summary>
        private IntPtr mSplashClientPtr;

        public SplashClient(string adUnitId)
        {
        }

        /// <summary>
        /// Sets the desired size for this placement, which is used to request the appropriate size for the ad.
        /// </summary>
        public void SetExpressAdSize(float width, float height)
        {
        }

        /// <summary>
        /// Sets whether the splash will muted. This is only available for this placement.
        /// </summary>
        public void SetMuted(bool muted)
        {
        }

        /// <summary>
        /// Sets the custom bottom view of splash.
        /// </summary>
        public void SetBottomView(string bottomView)
        {
        }

        /// <summary>
        /// Sets the text of the splash's bottom.
        /// </summary>
        /// <param name="title">The title of text.</param>
        /// <param name="desc">The description of text.</param>
        public void SetBottomText(string title, string desc)
        {
        }

        /// <summary>
        /// Sets the network configs. They are only for this placement.
        /// </summary>
        public void SetNetworkConfigs(NetworkConfigs networkConfigs)
        {
        }

        /// <summary>
        /// Sets the filter for the line item that you do not want to display.
        /// </summary>
        public void SetLineItemFilter(LineItemFilter filter)
        {
        }

        /// <summary>
        /// Presents the splash ad.
        /// </summary>
        /// <param name="orientation">Orientation of the result view.</param>
        public void Show(SplashOrientation orientation)
        {
        }

        /// <summary>
        /// Presents the splash ad.
        /// </summary>
        /// <param name="sceneId">This represents where the ad is to be displayed.</param>
        /// <param name="orientation">Orientation of the result view.</param>
        public void Show(string sceneId, SplashOrientation orientation)
        {
        }

        /// <summary>
        /// Destroys the splash ad.
        /// </summary>
        public void Destroy()
        {
            // Release only; with no native ad created this passes zero to TXADRelease.
            SplashAdPtr = IntPtr.Zero;
        }

        /// <summary>
        /// Disposes the splash ad.
        /// </summary>
        public void Dispose()
        {
            Destroy();
            // The zero check and reset keep a repeated Dispose, or the finalizer after Dispose,
            // from freeing a handle twice.
            if (mSplashClientPtr != IntPtr.Zero)
            {
                ((GCHandle)mSplashClientPtr).Free();
                mSplashClientPtr = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Runs Dispose on collection; there is no SuppressFinalize, so it still runs after an
        /// explicit Dispose, which the zero check makes harmless.
        /// </summary>
        ~SplashClient()
        {
            Dispose();
        }
    }
}
