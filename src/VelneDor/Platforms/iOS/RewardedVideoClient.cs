/*
 * Wraps one native rewarded video ad for iOS, forwarding each public call to Externs with the
 * stored ad pointer and turning native callbacks back into C# events. The constructor allocates a
 * GCHandle to itself, passes it to native code when creating the ad, and then registers static
 * callbacks. Each callback receives that handle value, recovers the client from it and raises the
 * matching event on it. The ad pointer is held behind a property whose setter hands the previous
 * pointer to TXADRelease. Destroy clears the ad, and Dispose, also run by the finalizer,
 * additionally frees the handle.
 */
using System;
using System.Runtime.InteropServices;
using AOT;
using VelneDor.Api;
using VelneDor.Common;

namespace VelneDor.Platforms.iOS
{
    public class RewardedVideoClient : IRewardedVideoClient
    {
        /// <summary>
        /// In these callback signatures the first IntPtr is the GCHandle value that the constructor
        /// gave to TXADCreateRewardedVideoAd, not the native ad pointer.
        /// IntPtrToRewardedVideoClient turns it back into the instance.
        /// </summary>
        internal delegate void TXADRewardVideoDidReceiveAdCallback(IntPtr rewardedVideoClient);

        internal delegate void TXADRewardVideoDidOpenCallback(IntPtr rewardedVideoClient);

        internal delegate void TXADRewardVideoWillLeaveApplicationCallback(IntPtr rewardedVideoClient);

        internal delegate void TXADRewardVideoDidCloseCallback(IntPtr rewardedVideoClient);

        internal delegate void TXADRewardVideoDidFailToReceiveAdWithErrorCallback(IntPtr rewardedVideoClient, int errorCode, string errorMessage);

        internal delegate void TXADRewardVideoDidStartCallback(IntPtr rewardedVideoClient);

        internal delegate void TXADRewardVideoDidCompleteCallback(IntPtr rewardedVideoClient);

        internal delegate void TXADRewardVideoDidRewardCallback(IntPtr rewardedVideoClient, string rewardType, int rewardAmount);

        internal delegate void TXADRewardVideoDidFailedToRewardCallback(IntPtr rewardedVideoClient);

        /// <summary>
        /// Returns the filter's Accept result to native code for one line item, so the callback
        /// must answer synchronously.
        /// </summary>
        internal delegate bool TXADAdLineItemFilterCallback(IntPtr rewardedVideoClient, IntPtr lineItem);

        /// <summary>
        /// Raised from the static callbacks with this client as sender. With no subscribers the
        /// null-conditional invoke does nothing.
        /// </summary>
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdShown;
        public event EventHandler<EventArgs> OnAdClicked;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnVideoStarted;
        public event EventHandler<EventArgs> OnVideoCompleted;
        public event EventHandler<RewardedEventArgs> OnRewarded;
        public event EventHandler<EventArgs> OnRewardFailed;

        private IntPtr mRewardedVideoAdPtr;

        /// <summary>
        /// Every assignment first passes the old pointer to TXADRelease and then stores the new
        /// one. On the constructor's first assignment the old value is still IntPtr.Zero.
        /// </summary>
        private IntPtr RewardedVideoAdPtr
        {
            get => mRewardedVideoAdPtr;
            set
            {
                Externs.TXADRelease(mRewardedVideoAdPtr);
                mRewardedVideoAdPtr = value;
            }
        }

        /// <summary>
        /// IntPtr form of a GCHandle to this object, giving native code a value that can be turned
        /// back into this instance. IntPtr.Zero once Dispose has freed it.
        /// </summary>
        private IntPtr mRewardedVideoClientPtr;

        private LineItemFilter mLineItemFilter;

        public RewardedVideoClient(string placementName)
        {
            // The handle has to exist before the ad is created, because the create call takes it
            // as the value to pass back in callbacks.
            mRewardedVideoClientPtr = (IntPtr)GCHandle.Alloc(this);
            RewardedVideoAdPtr = Externs.TXADCreateRewardedVideoAd(mRewardedVideoClientPtr, placementName);
            // Static methods are registered because, under AOT, native code can only call static
            // methods marked MonoPInvokeCallback. The instance is found through the handle
            // instead.
            Externs.TXADSetRewardedVideoAdCallbacks(RewardedVideoAdPtr,
                RewardedVideoDidReceiveAdCallback,
                RewardedVideoDidOpenCallback,
                RewardedVideoWillLeaveApplicationCallback,
                RewardedVideoDidCloseCallback,
                RewardedVideoDidFailToReceiveAdWithErrorCallback,
                RewardedVideoDidStartCallback,
                RewardedVideoDidCompleteCallback,
                RewardedVideoDidRewardCallback,
                RewardedVideoDidFailedToRewardCallback);
        }

        /// <summary>
        /// Sets whether the rewarded video will muted. This is only available for this placement.
        /// </summary>
        public void SetMuted(bool muted)
        {
            Externs.TXADSetRewardedVideoAdMuted(RewardedVideoAdPtr, muted);
        }

        /// <summary>
        /// Sets the network configs. They are only for this placement.
        /// </summary>
        public void SetNetworkConfigs(NetworkConfigs networkConfigs)
        {
            Externs.TXADSetRewardedVideoAdNetworkConfigs(RewardedVideoAdPtr, Utils.ToNetworkConfigs(networkConfigs));
        }

        /// <summary>
        /// Sets the filter for the line item that you do not want to display.
        /// </summary>
        public void SetLineItemFilter(LineItemFilter filter)
        {
            // A null filter is ignored, so any earlier filter and its registration stay in effect.
            if (filter == null)
            {
                return;
            }

            // Stored before the callback is registered, so LineItemFilterCallback always finds a
            // filter once native code can call it.
            mLineItemFilter = filter;
            Externs.TXADSetRewardedVideoAdLineItemFilterCallback(RewardedVideoAdPtr, LineItemFilterCallback);
        }

        /// <summary>
        /// Loads an ad. Before loading ads, ensure that you have called the DorneZoClient::Init function.
        /// </summary>
        public void LoadAd()
        {
            Externs.TXADLoadRewardedVideoAd(RewardedVideoAdPtr);
        }

        /// <summary>
        /// Determines whether the ad is ready to be displayed.
        /// </summary>
        public bool IsReady()
        {
            return Externs.TXADIsRewardedVideoAdReady(RewardedVideoAdPtr);
        }

        /// <summary>
        /// Returns the line item associated with the ready ad.
        /// </summary>
        public LineItem GetReadyLineItem()
        {
            // Wraps whatever pointer native code returns, without checking whether an ad is
            // actually ready.
            return new LineItem(new LineItemClient(Externs.TXADGetRewardedVideoAdReadyLineItem(RewardedVideoAdPtr)));
        }

        /// <summary>
        /// Returns the reward associated with the ready ad.
        /// </summary>
        public RewardItem GetRewardItem()
        {
            return new RewardItem(new RewardItemClient(Externs.TXADGetRewardedVideoAdRewardItem(RewardedVideoAdPtr)));
        }

        /// <summary>
        /// Presents the rewarded video ad modally.
        /// </summary>
        public void Show()
        {
            Externs.TXADShowRewardedVideoAd(RewardedVideoAdPtr);
        }

        /// <summary>
        /// Presents the rewarded video ad modally.
        /// </summary>
        /// <param name="sceneId">This represents where the ad is to be displayed.</param>
        public void Show(string sceneId)
        {
            Externs.TXADShowRewardedVideoAdWithSceneId(RewardedVideoAdPtr, sceneId);
        }

        /// <summary>
        /// Destroys the rewarded video ad instance.
        /// </summary>
        public void Destroy()
        {
            Externs.TXADDestroyRewardedVideoAd(RewardedVideoAdPtr);
            // Goes through the setter, so the destroyed ad's pointer is passed to TXADRelease.
            // Later calls on this client then pass IntPtr.Zero to Externs.
            RewardedVideoAdPtr = IntPtr.Zero;
        }

        /// <summary>
        /// Destroys the rewarded video ad instance.
        /// </summary>
        public void Dispose()
        {
            Destroy();
            // The zero check makes repeated Dispose calls free the handle only once. Destroy
            // itself still runs each time.
            if (mRewardedVideoClientPtr != IntPtr.Zero)
            {
                ((GCHandle)mRewardedVideoClientPtr).Free();
                mRewardedVideoClientPtr = IntPtr.Zero;
            }
            // The object is already cleaned up, so the finalizer is not needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs the same cleanup as Dispose when the object is collected without being disposed.
        /// </summary>
        ~RewardedVideoClient()
        {
            Dispose();
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoDidReceiveAdCallback))]
        private static void RewardedVideoDidReceiveAdCallback(IntPtr rewardedVideoClient)
        {
            // Recovers the client from the handle value and raises OnAdLoaded with it as sender.
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            client.OnAdLoaded?.Invoke(client, EventArgs.Empty);
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoDidOpenCallback))]
        private static void RewardedVideoDidOpenCallback(IntPtr rewardedVideoClient)
        {
            // Maps the native open callback to OnAdShown.
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            client.OnAdShown?.Invoke(client, EventArgs.Empty);
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoWillLeaveApplicationCallback))]
        private static void RewardedVideoWillLeaveApplicationCallback(IntPtr rewardedVideoClient)
        {
            // The native leave-application callback is surfaced as OnAdClicked.
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            client.OnAdClicked?.Invoke(client, EventArgs.Empty);
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoDidCloseCallback))]
        private static void RewardedVideoDidCloseCallback(IntPtr rewardedVideoClient)
        {
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            client.OnAdClosed?.Invoke(client, EventArgs.Empty);
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoDidFailToReceiveAdWithErrorCallback))]
        private static void RewardedVideoDidFailToReceiveAdWithErrorCallback(IntPtr rewardedVideoClient, int errorCode, string errorMessage)
        {
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            // The native error code and message are wrapped into an AdError for subscribers.
            client.OnAdFailedToLoad?.Invoke(client, new AdFailedToLoadEventArgs()
            {
                AdError = new AdError(new AdErrorClient(errorCode, errorMessage))
            });
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoDidStartCallback))]
        private static void RewardedVideoDidStartCallback(IntPtr rewardedVideoClient)
        {
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            client.OnVideoStarted?.Invoke(client, EventArgs.Empty);
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoDidCompleteCallback))]
        private static void RewardedVideoDidCompleteCallback(IntPtr rewardedVideoClient)
        {
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            client.OnVideoCompleted?.Invoke(client, EventArgs.Empty);
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoDidRewardCallback))]
        private static void RewardedVideoDidRewardCallback(IntPtr rewardedVideoClient, string rewardType, int rewardAmount)
        {
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            // The reward type and amount come straight from native code and are wrapped into a
            // RewardItem. For example, type "coin" and amount 10 produce a RewardItem carrying
            // those two values.
            client.OnRewarded?.Invoke(client, new RewardedEventArgs()
            {
                RewardItem = new RewardItem(new RewardItemClient(rewardType, rewardAmount))
            });
        }

        [MonoPInvokeCallback(typeof(TXADRewardVideoDidFailedToRewardCallback))]
        private static void RewardedVideoDidFailedToRewardCallback(IntPtr rewardedVideoClient)
        {
            var client = IntPtrToRewardedVideoClient(rewardedVideoClient);
            // Raised when native code reports that the reward could not be granted.
            client.OnRewardFailed?.Invoke(client, EventArgs.Empty);
        }

        [MonoPInvokeCallback(typeof(TXADAdLineItemFilterCallback))]
        private static bool LineItemFilterCallback(IntPtr rewardedVideoClient, IntPtr lineItem)
        {
            // Only registered after SetLineItemFilter stored a non-null filter, so mLineItemFilter
            // is set by the time this runs.
            return IntPtrToRewardedVideoClient(rewardedVideoClient).mLineItemFilter.Accept(new LineItem(new LineItemClient(lineItem)));
        }

        private static RewardedVideoClient IntPtrToRewardedVideoClient(IntPtr rewardedVideoClient)
        {
            // Target holds the object passed to GCHandle.Alloc. The as cast yields null when that
            // object is not a RewardedVideoClient.
            return ((GCHandle)rewardedVideoClient).Target as RewardedVideoClient;
        }
    }
}
