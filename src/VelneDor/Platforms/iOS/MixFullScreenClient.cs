using System;
using System.Runtime.InteropServices;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Wraps one native mixed full-screen ad. It uses the same GCHandle scheme as
    /// InterstitialClient: the handle is passed to native code and freed only in Dispose.
    /// </summary>
    public class MixFullScreenClient : IMixFullScreenClient, IDisposable
    {
        /// <summary>
        /// Replace this only through MixFullScreenAdPtr, so that the previous native object is
        /// released.
        /// </summary>
        private IntPtr mMixFullScreenAdPtr;
        /// <summary>
        /// Context pointer passed to native code. Callbacks use it to find this instance.
        /// </summary>
        private IntPtr mMixFullScreenClientPtr;
        /// <summary>
        /// Read by the static LineItemFilterCallback through the handle.
        /// </summary>
        private LineItemFilter mLineItemFilter;

        #region event

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdShown;
        public event EventHandler<EventArgs> OnAdClicked;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        #endregion

        private IntPtr MixFullScreenAdPtr
        {
            get => mMixFullScreenAdPtr;
            set
            {
                // Releases the old native object before overwriting it. On the first assignment
                // the old value is IntPtr.Zero.
                Externs.TXADRelease(mMixFullScreenAdPtr);
                mMixFullScreenAdPtr = value;
            }
        }

        public MixFullScreenClient(string adUnitId)
        {
            // Allocated before the native ad is created, because the create call receives it.
            mMixFullScreenClientPtr = (IntPtr)GCHandle.Alloc(this);
            MixFullScreenAdPtr = Externs.TXADCreateMixFullScreenAd(mMixFullScreenClientPtr, adUnitId);

            // Callback order must match the native setter's parameters. Here dismiss comes before
            // leave-application, which differs from the interstitial order.
            Externs.TXADSetMixFullScreenAdCallbacks(MixFullScreenAdPtr,
                MixFullScreenDidReceiveAdCallback,
                MixFullScreenDidFailToReceiveAdWithErrorCallback,
                MixFullScreenWillPresentScreenCallback,
                MixFullScreenDidDismissScreenCallback,
                MixFullScreenWillLeaveApplicationCallback);
        }

        /// <summary>
        /// Sets the BannerAdSize of the banner ad.
        /// </summary>
        /// <param name="adSize">
        /// Set adSize of the Banner ad.
        /// </param>
        public void SetBannerAdSize(BannerAdSize adSize)
        {
            // The enum is passed as its underlying int. The native layer must use the same
            // numbering.
            Externs.TXADSetMixFullScreenAdBannerAdSize(MixFullScreenAdPtr, (int) adSize);
        }

        /// <summary>
        /// Sets the NativeAdLayout of the native ad.
        /// </summary>
        /// <param name="layout">
        /// Set the NativeAdLayout of the native ad.
        /// </param>
        public void SetNativeAdLayout(NativeAdLayout layout)
        {
            // A null layout is ignored, and any earlier layout stays in effect.
            if (layout != null)
            {
                var layoutPtr = Utils.ToUnityNativeAdLayout(layout);
                Externs.TXADSetMixFullScreenAdLayout(MixFullScreenAdPtr, layoutPtr);
            }
        }

        /// <summary>
        /// Sets the size of the express ad view.
        /// </summary>
        /// <param name="width"> Set the width for express ad view.</param>
        /// <param name="height"> Set the height for express ad view.</param>
        public void SetExpressAdSize(float width, float height)
        {
            Externs.TXADSetMixFullScreenAdExpressAdSize(MixFullScreenAdPtr, width, height);
        }

        /// <summary>
        /// Sets whether to mute the video ad.
        /// </summary>
        /// <param name="muted">
        /// Set it to <c>true</c> to mute the video ad, Set it to <c>false</c> to play the video ad with sound.
        /// </param>
        public void SetMuted(bool muted)
        {
            Externs.TXADSetMixFullScreenAdMuted(MixFullScreenAdPtr, muted);
        }

        /// <summary>
        /// Sets network configuration.
        /// </summary>
        /// <param name="networkConfigs">
        /// Network configurations.
        /// </param>
        public void SetNetworkConfigs(NetworkConfigs networkConfigs)
        {
            Externs.TXADSetMixFullScreenAdNetworkConfigs(MixFullScreenAdPtr, Utils.ToNetworkConfigs(networkConfigs));
        }

        /// <summary>
        /// Sets the line item filter callback to filter out line items you don’t want to display.
        /// This callback will be called when selecting a line item to load an ad.
        /// </summary>
        /// <param name="filter">
        /// Set the line item filter to filter conditions.
        /// </param>
        public void SetLineItemFilter(LineItemFilter filter)
        {
            // A null filter is ignored. There is no way to unregister a filter that is already
            // set.
            if (filter != null)
            {
                mLineItemFilter = filter;
                Externs.TXADSetMixFullScreenAdLineItemFilterCallback(MixFullScreenAdPtr, LineItemFilterCallback);
            }
        }

        /// <summary>
        /// Sets whether to allow users to close ads by physically pressing the back button.And the Android platform will take effect, and the iOS platform will not take effect.
        /// </summary>
        /// Defaults to <c>true</c>
        /// <param name="enable">
        /// Set it to <c>true</c> that user can close ads by physically pressing the back button, Set it to <c>false</c> to that user can not close ads by pressing back button.
        /// </param>
        public void SetBackPressEnable(bool enable){
        }

        /// <summary>
        /// 发送一个请求来加载广告
        /// </summary>
        public void LoadAd()
        {
            Externs.TXADLoadMixFullScreenAd(MixFullScreenAdPtr);
        }

        /// <summary>
        /// Indicates whether the ad is loaded and can be show.。
        /// </summary>
        /// <returns>If the ad is ready,return <c>true</c>, otherwise return <c>false</c>.</returns>
        public bool IsReady()
        {
            return Externs.TXADIsMixFullScreenAdReady(MixFullScreenAdPtr);
        }

        /// <summary>
        /// Gets the line item that can display ads.
        /// </summary>
        /// <returns>
        /// The line item that can display ads.
        /// </returns>
        public LineItem GetReadyLineItem()
        {
            // The returned wrapper reads the native line item lazily.
            return new LineItem(new LineItemClient(Externs.TXADGetMixFullScreenAdReadyLineItem(MixFullScreenAdPtr)));
        }

        /// <summary>
        /// Presents the ad on the screen.
        /// </summary>
        public void Show()
        {
            Externs.TXADShowMixFullScreenAd(MixFullScreenAdPtr);
        }

        /// <summary>
        /// Presents the ad on the screen.
        /// </summary>
        /// <param name="sceneId">
        /// 广告展示场景标记位
        /// </param>
        public void Show(string sceneId)
        {
            Externs.TXADShowMixFullScreenAdWithSceneId(MixFullScreenAdPtr, sceneId);
        }

        /// <summary>
        /// Destroys the ad. The ad is no longer usable after calling this method.
        /// </summary>
        public void Destroy()
        {
            // The native destroy call runs first. Assigning zero through the setter then releases
            // the pointer.
            Externs.TXADDestroyMixFullScreenAd(MixFullScreenAdPtr);
            MixFullScreenAdPtr = IntPtr.Zero;
        }

        public void Dispose()
        {
            // Destroy runs before the handle is freed, so callbacks fired during destroy can still
            // resolve this client.
            Destroy();
            // The zero check and reset let Dispose run more than once without freeing the handle
            // twice.
            if (mMixFullScreenClientPtr != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(mMixFullScreenClientPtr).Free();
                mMixFullScreenClientPtr = IntPtr.Zero;
            }
            // Prevents the finalizer from freeing the GCHandle a second time.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Runs only if Dispose was skipped. While the GCHandle is allocated, the object is not
        /// collected.
        /// </summary>
        ~MixFullScreenClient()
        {
            Dispose();
        }

        //======================CallBacks
        internal delegate void TXADMixFullScreenAdDidReceiveAdCallback(IntPtr mixFullScreenClient);

        /// <summary>
        /// Static, with MonoPInvokeCallback, so that AOT can expose it to native code. The instance
        /// comes from the handle argument.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TXADMixFullScreenAdDidReceiveAdCallback))]
        private static void MixFullScreenDidReceiveAdCallback(IntPtr mixFullScreenClient)
        {
            var baseClient = IntPtrToMixFullScreenClient(mixFullScreenClient);
            baseClient.OnAdLoaded?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate void TXADMixFullScreenAdDidFailToReceiveAdWithErrorCallback(IntPtr mixFullScreenClient,
            int errorCode,
            string errorMessage);

        [AOT.MonoPInvokeCallback(typeof(TXADMixFullScreenAdDidFailToReceiveAdWithErrorCallback))]
        private static void MixFullScreenDidFailToReceiveAdWithErrorCallback(IntPtr mixFullScreenClient,
            int errorCode,
            string errorMessage)
        {
            var baseClient = IntPtrToMixFullScreenClient(mixFullScreenClient);
            // The error object is created only when there is a subscriber.
            if (baseClient.OnAdFailedToLoad != null)
            {
                AdFailedToLoadEventArgs args = new AdFailedToLoadEventArgs();
                args.AdError = new AdError(new AdErrorClient(errorCode, errorMessage));
                baseClient.OnAdFailedToLoad.Invoke(baseClient, args);
            }
        }

        internal delegate void TXADMixFullScreenAdWillPresentScreenCallback(IntPtr mixFullScreenClient);

        [AOT.MonoPInvokeCallback(typeof(TXADMixFullScreenAdWillPresentScreenCallback))]
        private static void MixFullScreenWillPresentScreenCallback(
            IntPtr mixFullScreenClient)
        {
            var baseClient = IntPtrToMixFullScreenClient(mixFullScreenClient);
            baseClient.OnAdShown?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate void TXADMixFullScreenAdDidDismissScreenCallback(IntPtr mixFullScreenClient);

        [AOT.MonoPInvokeCallback(typeof(TXADMixFullScreenAdDidDismissScreenCallback))]
        private static void MixFullScreenDidDismissScreenCallback(
            IntPtr mixFullScreenClient)
        {
            var baseClient = IntPtrToMixFullScreenClient(mixFullScreenClient);
            baseClient.OnAdClosed?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate void TXADMixFullScreenAdWillLeaveApplicationCallback(IntPtr mixFullScreenClient);

        /// <summary>
        /// Leaving the application is reported as a click.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TXADMixFullScreenAdWillLeaveApplicationCallback))]
        private static void MixFullScreenWillLeaveApplicationCallback(
            IntPtr mixFullScreenClient)
        {
            var baseClient = IntPtrToMixFullScreenClient(mixFullScreenClient);
            baseClient.OnAdClicked?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate bool TXADAdLineItemFilterCallback(IntPtr mixFullScreenClient, IntPtr lineItem);

        [AOT.MonoPInvokeCallback(typeof(TXADAdLineItemFilterCallback))]
        private static bool LineItemFilterCallback(IntPtr mixFullScreenClient, IntPtr lineItem)
        {
            // Registered only after a non-null filter was stored. Returning true accepts the line
            // item.
            return IntPtrToMixFullScreenClient(mixFullScreenClient).mLineItemFilter
                .Accept(new LineItem(new LineItemClient(lineItem)));
        }

        /// <summary>
        /// The handle must still be allocated when this is called.
        /// </summary>
        private static MixFullScreenClient IntPtrToMixFullScreenClient(IntPtr mixFullScreenClient)
        {
            return GCHandle.FromIntPtr(mixFullScreenClient).Target as MixFullScreenClient;
        }
    }
}
