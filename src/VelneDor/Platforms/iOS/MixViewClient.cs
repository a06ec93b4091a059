using System;
using System.Runtime.InteropServices;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Wraps one native mixed view ad that can be positioned, shown and hidden. Its lifetime
    /// follows the same GCHandle scheme as the other clients.
    /// </summary>
    public class MixViewClient : IMixViewClient, IDisposable
    {
        /// <summary>
        /// Assign only through MixViewAdPtr, so that the old native object is released.
        /// </summary>
        private IntPtr mMixViewAdPtr;
        /// <summary>
        /// Handle of this instance, passed to native code and echoed back on every callback.
        /// </summary>
        private IntPtr mMixViewClientPtr;
        /// <summary>
        /// Stored for the static filter callback to reach.
        /// </summary>
        private LineItemFilter mLineItemFilter;

        #region event

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdShown;
        public event EventHandler<EventArgs> OnAdClicked;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        #endregion

        private IntPtr MixViewAdPtr
        {
            get => mMixViewAdPtr;
            set
            {
                // Releases the replaced pointer. On the first set it is still IntPtr.Zero.
                Externs.TXADRelease(mMixViewAdPtr);
                mMixViewAdPtr = value;
            }
        }

        public MixViewClient(string adUnitId)
        {
            // Must exist before the create call that receives it.
            mMixViewClientPtr = (IntPtr)GCHandle.Alloc(this);
            MixViewAdPtr = Externs.TXADCreateMixViewAd(mMixViewClientPtr, adUnitId);

            // Callbacks are passed in the native setter's parameter order, with dismiss before
            // leave-application.
            Externs.TXADSetMixViewAdCallbacks(MixViewAdPtr,
                MixViewAdDidReceiveAdCallback,
                MixViewAdDidFailToReceiveAdWithErrorCallback,
                MixViewAdWillPresentScreenCallback,
                MixViewAdDidDismissScreenCallback,
                MixViewAdWillLeaveApplicationCallback);
        }

        /// <summary>
        /// Sets the position of the banner ad view.
        /// </summary>
        /// <param name="position">
        /// Set position of the banner ad view.
        /// </param>
        public void SetPosition(AdPosition position)
        {
            // The AdPosition enum is sent as an int. Native values must match the enum order.
            Externs.TXADSetMixViewAdPosition(MixViewAdPtr, (int)position);
        }

        /// <summary>
        ///  Sets the position of the banner ad view.
        /// </summary>
        /// <param name="x">
        /// The x coordinate.
        /// </param>
        /// <param name="y">
        /// The y coordinate.
        /// </param>
        public void SetPosition(int x, int y)
        {
            // Absolute coordinates are passed unchanged. The units are whatever the native layer
            // expects.
            Externs.TXADSetMixViewAdPositionWithPos(MixViewAdPtr, x, y);
        }

        /// <summary>
        /// Sets the position of the banner ad view.
        /// </summary>
        /// <param name="position">
        /// Set position of the banner ad view.
        /// </param>
        /// <param name="offsetX">
        /// X-axis offset based on position.
        /// </param>
        /// <param name="offsetY">
        /// Y-axis offset based on position.
        /// </param>
        public void SetPositionRelative(AdPosition position, int offsetX, int offsetY)
        {
            // Anchors the view to a preset position, then shifts it by the two offsets.
            Externs.TXADSetMixViewAdPositionRelative(MixViewAdPtr, (int)position, offsetX, offsetY);
        }

        /// <summary>
        /// Sets the BannerAdSize of the banner ad view.
        /// </summary>
        /// <param name="adSize">
        /// Set BannerAdSize of the banner ad view.
        /// </param>
        public void SetBannerAdSize(BannerAdSize adSize)
        {
            // The enum is passed as its int value.
            Externs.TXADSetMixViewAdBannerAdSize(MixViewAdPtr, (int) adSize);
        }


        /// <summary>
        /// Sets the size of the express ad view.
        /// </summary>
        /// <param name="width">
        /// Set the width of the express ad view. The unit is DP, and the default is MATCH_PARENT
        /// </param>
        /// <param name="height">
        /// Set the height of the express ad view. The unit is DP, and the default is auto.
        /// </param>
        public void SetExpressAdSize(float width, float height)
        {
            Externs.TXADSetMixViewAdExpressAdSize(MixViewAdPtr, width, height);
        }

        /// <summary>
        /// Sets whether to mute the video ad.
        /// </summary>
        /// <param name="muted">
        /// Set it to <c>true</c> to mute the video ad, Set it to <c>false</c> to play the video ad with sound.
        /// </param>
        public void SetMuted(bool muted)
        {
            Externs.TXADSetMixViewAdMuted(MixViewAdPtr, muted);
        }

        /// <summary>
        /// Sets the NativeAdLayout of the native ad.
        /// </summary>
        /// <param name="layout">
        /// Set the NativeAdLayout of the native ad.
        /// </param>
        public void SetNativeAdLayout(NativeAdLayout layout)
        {
            // A null layout is skipped, leaving any previous layout in place.
            if (layout != null)
            {
                var layoutPtr = Utils.ToUnityNativeAdLayout(layout);
                Externs.TXADSetMixViewAdLayout(MixViewAdPtr, layoutPtr);
            }
        }

        /// <summary>
        /// Sets network configuration.
        /// </summary>
        /// <param name="networkConfigs">
        /// Network configurations.
        /// </param>
        public void SetNetworkConfigs(NetworkConfigs networkConfigs)
        {
            Externs.TXADSetMixViewAdNetworkConfigs(MixViewAdPtr, Utils.ToNetworkConfigs(networkConfigs));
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
            // A null filter is ignored. A filter that was set earlier stays registered.
            if (filter != null)
            {
                mLineItemFilter = filter;
                Externs.TXADSetMixViewAdLineItemFilterCallback(MixViewAdPtr, LineItemFilterCallback);
            }
        }

        /// <summary>
        /// Sets the width of the banner he body view.
        /// </summary>
        /// <param name="widthPx">
        /// Set the width of the banner he body view.
        /// </param>
        public void SetWidth(int widthPx)
        {
        }

        /// <summary>
        /// Sets the height of the banner the body view.
        /// </summary>
        /// <param name="heightPx">
        /// Set the height of the banner the body view.
        /// </param>
        public void SetHeight(int heightPx)
        {
        }

        /// <summary>
        /// The width of the banner to the Android port.
        /// </summary>
        /// <param name="widthDp">
        /// The width of the banner to the Android port.
        /// </param>
        public void SetAndroidWidth(float widthDp)
        {
        }

        /// <summary>
        /// The height of the banner to the Android port.
        /// </summary>
        /// <param name="heightDp">
        /// The height of the banner to the Android port.
        /// </param>
        public void SetAndroidHeight(float heightDp)
        {
            
        }

        /// <summary>
        /// Sends an ad request to load an banner ad.
        /// </summary>
        public void LoadAd()
        {
            Externs.TXADLoadMixViewAd(MixViewAdPtr);
        }

        /// <summary>
        /// Indicates whether the banner ad is loaded and can be shown.
        /// </summary>
        /// <returns><c>true</c> if the banner ad can be shown, otherwise <c>false</c>.</returns>
        public bool IsReady()
        {
            return Externs.TXADIsMixViewAdReady(MixViewAdPtr);
        }

        /// <summary>
        /// The line item that can display ads.
        /// </summary>
        /// <returns>
        /// The line item that can display ads.
        /// </returns>
        public LineItem GetReadyLineItem()
        {
            return new LineItem(new LineItemClient(Externs.TXADGetMixViewAdReadyLineItem(MixViewAdPtr)));
        }

        /// <summary>
        /// Show the MixView ad .
        /// </summary>
        public void Show()
        {
            // Presents the loaded view. Hide removes it from view, while Destroy tears it down.
            Externs.TXADShowMixView(MixViewAdPtr);
        }


        /// <summary>
        /// 展示一个视图广告+间插屏广告
        /// </summary>
        /// <param name="sceneId">
        /// 广告展示场景标记位
        /// </param>
        public void Show(string sceneId)
        {
            Externs.TXADShowMixViewWithSceneId(MixViewAdPtr, sceneId);
        }


        /// <summary>
        /// Hide the MixView ad.
        /// </summary>
        public void Hide()
        {
            // Hides the view without destroying it, so Show can be called again.
            Externs.TXADHideMixViewAd(MixViewAdPtr);
        }

        /// <summary>
        /// Destroys the banner ad.
        /// </summary>
        public void Destroy()
        {
            // The native destroy call runs first, then assigning zero releases the pointer.
            Externs.TXADDestroyMixViewAd(MixViewAdPtr);
            MixViewAdPtr = IntPtr.Zero;
        }

        public void Dispose()
        {
            // Destroy runs while the handle is still valid, then the handle is freed.
            Destroy();
            // The zero check and reset let Dispose run more than once without freeing the handle
            // twice.
            if (mMixViewClientPtr != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(mMixViewClientPtr).Free();
                mMixViewClientPtr = IntPtr.Zero;
            }
            // Without this, the finalizer would call Dispose and free the handle twice.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reached only if Dispose was never called.
        /// </summary>
        ~MixViewClient()
        {
            Dispose();
        }

        //======================CallBacks
        internal delegate void TXADMixViewAdDidReceiveAdCallback(IntPtr mixViewClient);

        /// <summary>
        /// Marked for AOT so that native code can call this static method. The client is found from
        /// the handle.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TXADMixViewAdDidReceiveAdCallback))]
        private static void
            MixViewAdDidReceiveAdCallback(IntPtr mixViewClient)
        {
            var baseClient = IntPtrToMixViewClient(mixViewClient);
            baseClient.OnAdLoaded?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate void TXADMixViewAdDidFailToReceiveAdWithErrorCallback(IntPtr mixViewClient,
            int errorCode,
            string errorMessage);

        [AOT.MonoPInvokeCallback(typeof(TXADMixViewAdDidFailToReceiveAdWithErrorCallback))]
        private static void MixViewAdDidFailToReceiveAdWithErrorCallback(IntPtr mixViewClient, int errorCode,
            string errorMessage)
        {
            var baseClient = IntPtrToMixViewClient(mixViewClient);
            // Builds the error only when there is a subscriber.
            if (baseClient.OnAdFailedToLoad != null)
            {
                AdFailedToLoadEventArgs args = new AdFailedToLoadEventArgs();
                args.AdError = new AdError(new AdErrorClient(errorCode, errorMessage));
                baseClient.OnAdFailedToLoad.Invoke(baseClient, args);
            }
        }

        internal delegate void TXADMixViewAdWillPresentScreenCallback(IntPtr mixViewClient);

        [AOT.MonoPInvokeCallback(typeof(TXADMixViewAdWillPresentScreenCallback))]
        private static void MixViewAdWillPresentScreenCallback(
            IntPtr mixViewClient)
        {
            var baseClient = IntPtrToMixViewClient(mixViewClient);
            baseClient.OnAdShown?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate void TXADMixViewAdDidDismissScreenCallback(IntPtr mixViewClient);

        [AOT.MonoPInvokeCallback(typeof(TXADMixViewAdDidDismissScreenCallback))]
        private static void MixViewAdDidDismissScreenCallback(IntPtr mixViewClient)
        {
            var baseClient = IntPtrToMixViewClient(mixViewClient);
            baseClient.OnAdClosed?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate void TXADMixViewAdWillLeaveApplicationCallback(IntPtr mixViewClient);

        /// <summary>
        /// The leave-application event is surfaced as a click.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TXADMixViewAdWillLeaveApplicationCallback))]
        private static void MixViewAdWillLeaveApplicationCallback(
            IntPtr mixViewClient)
        {
            var baseClient = IntPtrToMixViewClient(mixViewClient);
            baseClient.OnAdClicked?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate bool TXADAdLineItemFilterCallback(IntPtr mixViewAdClient, IntPtr lineItem);

        [AOT.MonoPInvokeCallback(typeof(TXADAdLineItemFilterCallback))]
        private static bool LineItemFilterCallback(IntPtr mixViewClient, IntPtr lineItem)
        {
            // Reached only after a non-null filter was set. The result decides whether this line
            // item is used.
            return IntPtrToMixViewClient(mixViewClient).mLineItemFilter
                .Accept(new LineItem(new LineItemClient(lineItem)));
        }

        /// <summary>
        /// Valid only while the handle has not been freed.
        /// </summary>
        private static MixViewClient IntPtrToMixViewClient(IntPtr mixViewClient)
        {
            return GCHandle.FromIntPtr(mixViewClient).Target as MixViewClient;
        }
    }
}
