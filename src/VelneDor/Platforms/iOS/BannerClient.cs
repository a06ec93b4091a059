/*
 * Wraps one native iOS banner ad object behind IBannerClient and forwards each setter, load, show,
 * hide and query to the matching native function, passing the stored banner pointer. The
 * constructor pins this instance with a GCHandle and gives the handle's pointer to the native side
 * as a context value. Native code later passes that same pointer to the static callbacks, which
 * turn it back into the instance and raise its events. The callbacks are registered right after
 * creation. Dispose tears down in a fixed order: destroy the native view, release the pointer,
 * then free the handle.
 */
using System;
using System.Runtime.InteropServices;
using AOT;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class BannerClient : IBannerClient, IDisposable
    {
        /// <summary>
        /// Native banner object. Both the constructor and Destroy write it through BannerAdPtr, so
        /// the pointer being replaced is released first.
        /// </summary>
        private IntPtr mBannerAdPtr;
        /// <summary>
        /// Pointer form of the GCHandle to this instance. Native code echoes it back to every
        /// callback, and IntPtr.Zero marks it as already freed.
        /// </summary>
        private IntPtr mBannerClientPtr;

        /// <summary>
        /// The setter hands the old pointer to TXADRelease before storing the new one. The first
        /// assignment, in the constructor, therefore passes IntPtr.Zero. Destroy's assignment of
        /// Zero is the step that releases the banner.
        /// </summary>
        private IntPtr BannerAdPtr {
            get => mBannerAdPtr;
            set {
                Externs.TXADRelease(mBannerAdPtr);
                mBannerAdPtr = value;
            }
        }

        /// <summary>
        /// Filter consulted by LineItemFilterCallback. It stays null until SetLineItemFilter
        /// receives a non-null filter.
        /// </summary>
        private LineItemFilter mLineItemFilter;

        public BannerClient(string adUnitId) {
            // A default GCHandle keeps this object reachable while the handle exists, so callbacks
            // can resolve it. The handle must exist before TXADCreateBannerAd, which receives it
            // as its context.
            mBannerClientPtr = (IntPtr)GCHandle.Alloc(this);
            BannerAdPtr = Externs.TXADCreateBannerAd(mBannerClientPtr, adUnitId);
            // The method groups convert to the delegate types declared at the end of the class.
            // Each handler is static and finds its instance through the context pointer.
            Externs.TXADSetBannerAdCallbacks(BannerAdPtr,
                BannerAdDidReceiveAdCallback,
                BannerAdDidFailToReceiveAdWithErrorCallback,
                BannerAdWillPresentScreenCallback,
                BannerAdDidDismissScreenCallback,
                BannerAdWillLeaveApplicationCallback);
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdShown;
        public event EventHandler<EventArgs> OnAdClicked;
        public event EventHandler<EventArgs> OnAdClosed;

        public void SetPosition(BannerAdPosition position) {
            Externs.TXADSetBannerAdPosition(BannerAdPtr, (int)position);
        }

        public void SetPosition(int x, int y) {
            Externs.TXADSetBannerAdPositionWithPos(BannerAdPtr, x, y);
        }

        public void SetAdSize(BannerAdSize adSize) {
            Externs.TXADSetBannerAdSize(BannerAdPtr, (int)adSize);
        }

        public void SetExpressAdSize(float width, float height) {
            Externs.TXADSetBannerAdExpressAdSize(BannerAdPtr, width, height);
        }

        public void SetMuted(bool muted) {
            Externs.TXADSetBannerAdMuted(BannerAdPtr, muted);
        }

        public void SetNetworkConfigs(NetworkConfigs networkConfigs) {
            Externs.TXADSetBannerAdNetworkConfigs(BannerAdPtr, Utils.ToNetworkConfigs(networkConfigs));
        }

        /// <summary>
        /// A null filter is ignored, leaving any earlier filter and registration in place. The
        /// field is set before registration, so it already holds the filter when native code can
        /// first call the callback.
        /// </summary>
        public void SetLineItemFilter(LineItemFilter filter) {
            if (filter != null) {
                mLineItemFilter = filter;
                Externs.TXADSetBannerLineItemFilterCallback(BannerAdPtr, LineItemFilterCallback);
            }
        }

        public void LoadAd() {
            Externs.TXADLoadBannerAd(BannerAdPtr);
        }

        public bool IsReady() {
            return Externs.TXADIsBannerAdReady(BannerAdPtr);
        }

        /// <summary>
        /// Each call builds a new LineItem wrapper around whatever pointer native code returns for
        /// the ready item.
        /// </summary>
        public LineItem GetReadyLineItem() {
            return new LineItem(new LineItemClient(Externs.TXADGetBannerAdReadyLineItem(BannerAdPtr)));
        }

        public void Show() {
            Externs.TXADShowBanner(BannerAdPtr);
        }

        public void Hide() {
            Externs.TXADHideBannerAd(BannerAdPtr);
        }

        /// <summary>
        /// After the native view is destroyed, assigning Zero through the property releases the
        /// native object. Later calls then pass IntPtr.Zero.
        /// </summary>
        public void Destroy() {
            Externs.TXADDestroyBannerView(BannerAdPtr);
            BannerAdPtr = IntPtr.Zero;
        }

        /// <summary>
        /// The native banner is torn down while the handle is still valid, and the handle is freed
        /// last. The Zero check makes a second Dispose skip Free.
        /// </summary>
        public void Dispose() {
            Destroy();
            if (mBannerClientPtr != IntPtr.Zero) {
                ((GCHandle)mBannerClientPtr).Free();
                mBannerClientPtr = IntPtr.Zero;
            }
            GC.SuppressFinalize(this);
        }

        ~BannerClient() {
            Dispose();
        }

        #region 回调代理方法

        /// <summary>
        /// Native load-success entry point: resolves the instance from its context pointer and
        /// raises OnAdLoaded with empty args if any handler is attached.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADBannerAdDidReceiveAdCallback))]
        private static void BannerAdDidReceiveAdCallback(IntPtr bannerClient) {
            var bc = IntPtrToBannerClient(bannerClient);
            if (bc.OnAdLoaded != null) {
                bc.OnAdLoaded(bc, EventArgs.Empty);
            }
        }

        [MonoPInvokeCallback(typeof(TXADBannerAdDidFailToReceiveAdWithErrorCallback))]
        private static void BannerAdDidFailToReceiveAdWithErrorCallback(IntPtr bannerClient, int errorCode, string errorMessage) {
            var bc = IntPtrToBannerClient(bannerClient);
            if (bc.OnAdFailedToLoad != null) {
                // The native error code and message are wrapped into an AdErrorClient and an
                // AdError, but only when a handler exists.
                var args = new AdFailedToLoadEventArgs {
                    AdError = new AdError(new AdErrorClient(errorCode, errorMessage))
                };
                bc.OnAdFailedToLoad(bc, args);
            }
        }

        /// <summary>
        /// The native will-present-screen notice is raised as OnAdShown.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADBannerAdWillPresentScreenCallback))]
        private static void BannerAdWillPresentScreenCallback(IntPtr bannerClient) {
            var bc = IntPtrToBannerClient(bannerClient);
            if (bc.OnAdShown != null) {
                bc.OnAdShown(bc, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The native dismiss notice is raised as OnAdClosed.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADBannerAdDidDismissScreenCallback))]
        private static void BannerAdDidDismissScreenCallback(IntPtr bannerClient) {
            var bc = IntPtrToBannerClient(bannerClient);
            if (bc.OnAdClosed != null) {
                bc.OnAdClosed(bc, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The native will-leave-application notice is raised as OnAdClicked. The banner registers
        /// no separate click callback.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADBannerAdWillLeaveApplicationCallback))]
        private static void BannerAdWillLeaveApplicationCallback(IntPtr bannerClient) {
            var bc = IntPtrToBannerClient(bannerClient);
            if (bc.OnAdClicked != null) {
                bc.OnAdClicked(bc, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Native code passes the candidate line item, and the returned bool tells it whether to
        /// accept that item.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADAdLineItemFilterCallback))]
        private static bool LineItemFilterCallback(IntPtr bannerClient, IntPtr lineItem) {
            var bc = IntPtrToBannerClient(bannerClient);
            return bc.mLineItemFilter.Accept(new LineItem(new LineItemClient(lineItem)));
        }

        /// <summary>
        /// Reverses the constructor's cast from GCHandle to IntPtr. The `as` cast yields null if
        /// the handle's target is not a BannerClient.
        /// </summary>
        private static BannerClient IntPtrToBannerClient(IntPtr bannerClient) {
            var gcHandle = GCHandle.FromIntPtr(bannerClient);
            return gcHandle.Target as BannerClient;
        }

        #endregion
        
        #region 回调代理声明

        /// <summary>
        /// These delegate shapes must match the function pointers that TXADSetBannerAdCallbacks and
        /// TXADSetBannerLineItemFilterCallback expect. errorMessage arrives from native code
        /// marshaled as a string.
        /// </summary>
        internal delegate void TXADBannerAdDidDismissScreenCallback(IntPtr bannerClient);
        internal delegate void TXADBannerAdDidFailToReceiveAdWithErrorCallback(IntPtr bannerClient, int errorCode, string errorMessage);
        internal delegate void TXADBannerAdDidReceiveAdCallback(IntPtr bannerClient);
        internal delegate void TXADBannerAdWillLeaveApplicationCallback(IntPtr bannerClient);
        internal delegate void TXADBannerAdWillPresentScreenCallback(IntPtr bannerClient);
        internal delegate bool TXADAdLineItemFilterCallback(IntPtr bannerClient, IntPtr lineItem);

        #endregion
    }
}
