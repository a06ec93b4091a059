using System;
using System.Runtime.InteropServices;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Wraps one native interstitial ad for the game. The native side holds a GCHandle to this
    /// object and passes it back on every callback, so the object stays reachable until Dispose
    /// frees that handle.
    /// </summary>
    public class InterstitialClient : IInterstitialClient, IDisposable
    {
        /// <summary>
        /// Native ad object. It is released through the InterstitialAdPtr setter whenever it is
        /// replaced, so assign it only through that property.
        /// </summary>
        private IntPtr mInterstitialAdPtr;
        /// <summary>
        /// GCHandle of this client, passed to native code as the context pointer. It is freed only
        /// in Dispose.
        /// </summary>
        private IntPtr mInterstitialClientPtr;
        /// <summary>
        /// Kept in a field so that LineItemFilterCallback, which is static, can reach the filter
        /// through the handle.
        /// </summary>
        private LineItemFilter mLineItemFilter;

        #region event

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdShown;
        public event EventHandler<EventArgs> OnAdClicked;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        #endregion

        private IntPtr InterstitialAdPtr
        {
            get => mInterstitialAdPtr;
            // Releases the previous native object before storing the new one. On the first
            // assignment the old value is still IntPtr.Zero, so the release call gets a zero
            // pointer.
            set
            {
                Externs.TXADRelease(mInterstitialAdPtr);
                mInterstitialAdPtr = value;
            }
        }

        public InterstitialClient(string adUnitId)
        {
            // The handle must exist before the native ad is created, because the ad is built
            // around it and every callback returns it.
            mInterstitialClientPtr = (IntPtr)GCHandle.Alloc(this);
            // Assigning through the property releases the zero pointer held before the ad exists.
            InterstitialAdPtr = Externs.TXADCreateInterstitialAd(mInterstitialClientPtr, adUnitId);

            // Static methods are passed because they carry MonoPInvokeCallback, which AOT needs
            // for native-to-managed calls. The client instance is recovered from the pointer
            // argument. Video start and video complete are wired but do nothing.
            Externs.TXADSetInterstitialAdCallbacks(InterstitialAdPtr,
                InterstitialDidReceiveAdCallback,
                InterstitialDidFailToReceiveAdWithErrorCallback,
                InterstitialWillPresentScreenCallback,
                InterstitialWillLeaveApplicationCallback,
                InterstitialVideoStartCallback,
                InterstitialVideoCompleteCallback,
                InterstitialDidDismissScreenCallback);
        }



        /// <summary>
        /// Sets the size of the express ad view.
        /// </summary>
        /// <param name="width"> Set the width for express ad view.</param>
        /// <param name="height"> Set the height for express ad view.</param>
        public void SetExpressAdSize(float width, float height)
        {
            Externs.TXADSetInterstitialAdExpressAdSize(InterstitialAdPtr, width, height);
        }

        /// <summary>
        /// Sets whether to mute the video ad.
        /// </summary>
        /// <param name="muted">
        /// Set it to <c>true</c> to mute the video ad, Set it to <c>false</c> to play the video ad with sound.
        /// </param>
        public void SetMuted(bool muted)
        {
            Externs.TXADSetInterstitialAdMuted(InterstitialAdPtr, muted);
        }

        /// <summary>
        /// Sets network configuration.
        /// </summary>
        /// <param name="networkConfigs">
        /// Network configurations.
        /// </param>
        public void SetNetworkConfigs(NetworkConfigs networkConfigs)
        {
            Externs.TXADSetInterstitialAdNetworkConfigs(InterstitialAdPtr, Utils.ToNetworkConfigs(networkConfigs));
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
            // A null filter is ignored, so a filter that is already set stays active. Once
            // registered, the filter cannot be cleared through this method.
            if (filter != null)
            {
                mLineItemFilter = filter;
                Externs.TXADSetInterstitialLineItemFilterCallback(InterstitialAdPtr, LineItemFilterCallback);
            }
        }

        /// <summary>
        /// Sends an ad request to load an interstitial ad.
        /// </summary>
        public void LoadAd()
        {
            Externs.TXADLoadInterstitialAd(InterstitialAdPtr);
        }

        /// <summary>
        /// Indicates whether the interstitial ad is loaded and can be shown.
        /// </summary>
        /// <returns><c>true</c> if the interstitial ad can be shown, otherwise <c>false</c>.</returns>
        public bool IsReady()
        {
            return Externs.TXADIsInterstitialAdReady(InterstitialAdPtr);
        }

        /// <summary>
        /// The line item that can display ads.
        /// <returns>
        /// The line item that can display ads.
        /// </returns>
        /// </summary>
        public LineItem GetReadyLineItem()
        {
            // The returned wrapper holds only the native pointer. Its getters read from the native
            // line item on each call.
            return new LineItem(new LineItemClient(Externs.TXADGetInterstitialAdReadyLineItem(InterstitialAdPtr)));
        }

        /// <summary>
        /// Presents an interstitial ad.
        /// </summary>
        public void Show()
        {
            Externs.TXADShowInterstitialAd(InterstitialAdPtr);
        }

        /// <summary>
        /// 展示一个插屏广告
        /// </summary>
        /// <param name="sceneId">
        /// 广告展示场景标记位
        /// </param>
        public void Show(string sceneId)
        {
            Externs.TXADShowInterstitialAdWithSceneId(InterstitialAdPtr, sceneId);
        }

        /// <summary>
        /// Destroys the interstitial ad.
        /// </summary>
        public void Destroy()
        {
            // After the native destroy call, assigning zero through the setter releases the old
            // pointer. The ad cannot be used afterwards.
            Externs.TXADDestroyInterstitialAd(InterstitialAdPtr);
            InterstitialAdPtr = IntPtr.Zero;
        }

        public void Dispose()
        {
            // Destroy runs first, while the GCHandle is still valid, so native callbacks raised
            // during teardown can still resolve this client.
            Destroy();
            // The zero check and reset let Dispose run more than once without freeing the handle
            // twice.
            if (mInterstitialClientPtr != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(mInterstitialClientPtr).Free();
                mInterstitialClientPtr = IntPtr.Zero;
            }
            // Stops the finalizer from running Dispose a second time, which would free the
            // GCHandle twice.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This finalizer runs only if Dispose was never called. While the GCHandle is held, the
        /// object stays reachable and is not finalized.
        /// </summary>
        ~InterstitialClient()
        {
            Dispose();
        }


        internal delegate void TXADInterstitialDidReceiveAdCallback(IntPtr interstitialClient);

        /// <summary>
        /// The attribute lets AOT builds create a native entry point for this static method. The
        /// delegate type must match the native signature.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TXADInterstitialDidReceiveAdCallback))]
        private static void
            InterstitialDidReceiveAdCallback(IntPtr interstitialClient)
        {
            var baseClient = IntPtrToInterstitialClient(interstitialClient);
            baseClient.OnAdLoaded?.Invoke(baseClient, EventArgs.Empty);
        }


        internal delegate void TXADInterstitialDidFailToReceiveAdWithErrorCallback(IntPtr interstitialClient,
            int errorCode, string errorMessage);

        [AOT.MonoPInvokeCallback(typeof(TXADInterstitialDidFailToReceiveAdWithErrorCallback))]
        private static void InterstitialDidFailToReceiveAdWithErrorCallback(IntPtr interstitialClient,
            int errorCode, string errorMessage)
        {
            var baseClient = IntPtrToInterstitialClient(interstitialClient);
            // The error wrapper is built only when someone is subscribed.
            if (baseClient.OnAdFailedToLoad != null)
            {
                AdFailedToLoadEventArgs args = new AdFailedToLoadEventArgs();
                args.AdError = new AdError(new AdErrorClient(errorCode, errorMessage));
                baseClient.OnAdFailedToLoad.Invoke(baseClient, args);
            }
        }

        internal delegate void TXADInterstitialWillPresentScreenCallback(IntPtr interstitialClient);

        [AOT.MonoPInvokeCallback(typeof(TXADInterstitialWillPresentScreenCallback))]
        private static void InterstitialWillPresentScreenCallback(IntPtr interstitialClient)
        {
            var baseClient = IntPtrToInterstitialClient(interstitialClient);
            baseClient.OnAdShown?.Invoke(baseClient, EventArgs.Empty);
        }


        internal delegate void TXADInterstitialWillLeaveApplicationCallback(IntPtr interstitialClient);

        /// <summary>
        /// The native "will leave application" event is reported to the game as a click.
        /// </summary>
        [AOT.MonoPInvokeCallback(typeof(TXADInterstitialWillLeaveApplicationCallback))]
        private static void InterstitialWillLeaveApplicationCallback(IntPtr interstitialClient)
        {
            var baseClient = IntPtrToInterstitialClient(interstitialClient);
            baseClient.OnAdClicked?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate void TXADInterstitialVideoStartCallback(IntPtr interstitialClient);

        [AOT.MonoPInvokeCallback(typeof(TXADInterstitialVideoStartCallback))]
        private static void InterstitialVideoStartCallback(IntPtr interstitialClient)
        {
        }


        internal delegate void TXADInterstitialVideoCompleteCallback(IntPtr interstitialClient);

        [AOT.MonoPInvokeCallback(typeof(TXADInterstitialVideoCompleteCallback))]
        private static void InterstitialVideoCompleteCallback(IntPtr interstitialClient)
        {
        }


        internal delegate void TXADInterstitialDidDismissScreenCallback(IntPtr interstitialClient);

        [AOT.MonoPInvokeCallback(typeof(TXADInterstitialDidDismissScreenCallback))]
        private static void InterstitialDidDismissScreenCallback(IntPtr interstitialClient)
        {
            var baseClient = IntPtrToInterstitialClient(interstitialClient);
            baseClient.OnAdClosed?.Invoke(baseClient, EventArgs.Empty);
        }

        internal delegate bool TXADAdLineItemFilterCallback(IntPtr interstitialClient, IntPtr lineItem);

        [AOT.MonoPInvokeCallback(typeof(TXADAdLineItemFilterCallback))]
        private static bool LineItemFilterCallback(IntPtr interstitialClient, IntPtr lineItem)
        {
            // Runs only after SetLineItemFilter has stored a non-null filter, because that is the
            // only place the callback is registered. A true result keeps the line item.
            return IntPtrToInterstitialClient(interstitialClient).mLineItemFilter
                .Accept(new LineItem(new LineItemClient(lineItem)));
        }

        /// <summary>
        /// Recovers the managed client from the context pointer. After the handle has been freed,
        /// this lookup is no longer valid.
        /// </summary>
        private static InterstitialClient IntPtrToInterstitialClient(IntPtr interstitialClient)
        {
            return GCHandle.FromIntPtr(interstitialClient).Target as InterstitialClient;
        }
    }
}
