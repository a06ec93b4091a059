/*
 * Bridges a native iOS ad tracker to C# events. The constructor pins this object with a GCHandle,
 * creates the native tracker with that handle's pointer, and registers twenty-four static
 * callbacks with it. When native code invokes one, it passes the handle pointer back. The callback
 * turns the pointer into this instance and, if the matching event has subscribers, wraps the
 * native info pointer in event args and raises the event. Twelve callbacks carry per-ad tracker
 * info and twelve carry ad-unit info. Destroy releases the native tracker, Dispose also frees the
 * handle, and the finalizer calls Dispose.
 */
using System;
using System.Runtime.InteropServices;
using VelneDor.Api;
using VelneDor.Common;
using AOT;

namespace VelneDor.Platforms.iOS
{
    public class DorneZoTrackerClient : IDorneZoTrackerClient, IDisposable
    {
        /// <summary>
        /// Native tracker created in the constructor. It is replaced only through TrackerPtr, so
        /// the previous one is released first.
        /// </summary>
        private IntPtr mTrackerPtr;
        /// <summary>
        /// Pointer form of the GCHandle to this instance. It is given to native code as the
        /// tracker-client argument and turned back into the instance in every callback. It is set
        /// to zero once Dispose frees the handle.
        /// </summary>
        private IntPtr mTrackerClientPtr;

        private IntPtr TrackerPtr
        {
            get { return mTrackerPtr; }
            // Releases the pointer currently held before storing the new one. Assigning
            // IntPtr.Zero, as Destroy does, therefore both releases the native tracker and clears
            // the field. Writing mTrackerPtr directly would skip the release.
            set
            {
                Externs.TXADRelease(mTrackerPtr);
                mTrackerPtr = value;
            }
        }

        public DorneZoTrackerClient()
        {
            // GCHandle.Alloc without a handle type makes a normal handle, which keeps this
            // instance reachable by the garbage collector until Dispose frees it. The static
            // callbacks depend on this handle to find the instance again from a raw pointer.
            mTrackerClientPtr = (IntPtr)GCHandle.Alloc(this);
            // The handle pointer is handed to the native tracker at creation. The trackerClient
            // argument each callback receives is resolved through this handle by
            // IntPtrToDorneZoTrackerClient.
            mTrackerPtr = Externs.TXADCreateTracker(mTrackerClientPtr);
            // Every callback has the same two-IntPtr signature, so the compiler cannot catch two
            // swapped arguments here. Keep them in the order the extern expects, or native
            // notifications will raise the wrong events.
            Externs.TXADSetTrackerCallbacks(mTrackerPtr, TrackAdRequestCallback, TrackAdLoadedCallback,
                TrackAdFailedToLoadCallback, TrackAdCallShowCallback, TrackAdShownCallback, TrackAdClickedCallback,
                TrackAdSkippedCallback, TrackAdClosedCallback, TrackVideoStartedCallback,
                TrackVideoCompletedCallback, TrackRewardedCallback, TrackRewardFailedCallback,
                TrackAdUnitRequestCallback, TrackAdUnitLoadedCallback, TrackAdUnitFailedToLoadCallback,
                TrackAdUnitCallShowCallback, TrackAdUnitShownCallback, TrackAdUnitClickedCallback,
                TrackAdUnitSkippedCallback, TrackAdUnitClosedCallback, TrackAdUnitVideoStartedCallback,
                TrackAdUnitVideoCompletedCallback, TrackAdUnitRewardedCallback, TrackAdUnitRewardFailedCallback
            );
        }

        /// <summary>
        /// Each event is raised only from its matching static callback below, with this instance as
        /// sender. If an event has no subscribers, no args are built for it.
        /// </summary>
        public event EventHandler<TrackerEventArgs> OnAdRequest;
        public event EventHandler<TrackerEventArgs> OnAdLoaded;
        public event EventHandler<TrackerEventArgs> OnAdFailedToLoad;
        public event EventHandler<TrackerEventArgs> OnAdCallShow;
        public event EventHandler<TrackerEventArgs> OnAdShown;
        public event EventHandler<TrackerEventArgs> OnAdClicked;
        public event EventHandler<TrackerEventArgs> OnAdSkipped;
        public event EventHandler<TrackerEventArgs> OnAdClosed;
        public event EventHandler<TrackerEventArgs> OnVideoStarted;
        public event EventHandler<TrackerEventArgs> OnVideoCompleted;
        public event EventHandler<TrackerEventArgs> OnRewarded;
        public event EventHandler<TrackerEventArgs> OnRewardFailed;

        // For AdUnit tracker callback
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitRequest;
        /// <summary>
        /// Ad-unit events carry TrackerAdUnitEventArgs built by FromAdUnitInfo instead of the
        /// TrackerEventArgs used by the per-ad events above.
        /// </summary>
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitLoaded;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitFailedToLoad;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitShown;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitCallShow;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitClicked;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitSkipped;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitClosed;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitVideoStarted;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitVideoCompleted;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitRewarded;
        public event EventHandler<TrackerAdUnitEventArgs> OnAdUnitRewardFailed;

        /// <summary>
        /// Clearing the pointer goes through the TrackerPtr setter, which releases the native
        /// tracker.
        /// </summary>
        public void Destroy()
        {
            TrackerPtr = IntPtr.Zero;
        }

        public void Dispose()
        {
            // The native tracker is released before the handle is freed, so the handle outlives
            // the tracker that was given its pointer.
            Destroy();
            // The zero check makes a repeated Dispose, such as the finalizer's call after an
            // explicit one, skip freeing the handle again. GCHandle.Free throws on a handle that
            // is already freed.
            if (mTrackerClientPtr != IntPtr.Zero)
            {
                GCHandle.FromIntPtr(mTrackerClientPtr).Free();
                mTrackerClientPtr = IntPtr.Zero;
            }
        }

        ~DorneZoTrackerClient()
        {
            // Finalization goes through the same Dispose path as an explicit call, including the
            // guarded handle free.
            Dispose();
        }

        /// <summary>
        /// Wraps the native pointer in two layers without reading it. TrackerInfoClient's
        /// constructor only stores the pointer, and native reads happen later when GetLineItem or
        /// GetAdContentInfo is called.
        /// </summary>
        private static TrackerEventArgs FromTrackerInfo(IntPtr trackInfo)
        {
            return new TrackerEventArgs
            {
                TrackerInfo = new TrackerInfo(new TrackerInfoClient(trackInfo))
            };
        }

        /// <summary>
        /// MonoPInvokeCallback names the delegate type native code uses for this static method.
        /// Ahead-of-time compiled iOS builds need it to produce an entry point that native code can
        /// call.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADTrackAdRequestCallback))]
        private static void TrackAdRequestCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            // Resolves the instance the native tracker was created for from the handle pointer it
            // passes back.
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            // Reading the event into a local first means a subscriber removed on another thread
            // between the null check and the call cannot turn the call into a null dereference.
            var handler = client.OnAdRequest;
            if (handler != null)
            {
                // Args are built only when at least one handler is attached, so an unobserved
                // native notification allocates nothing.
                var eventArgs = FromTrackerInfo(trackerInfo);
                // Sender is the resolved client, not the raw pointer. The args hold the native
                // trackerInfo pointer as received.
                handler(client, eventArgs);
            }
        }

        /// <summary>
        /// Same shape as TrackAdRequestCallback; only the event that is read and raised differs.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADTrackAdLoadedCallback))]
        private static void TrackAdLoadedCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdLoaded;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        /// <summary>
        /// Failure notifications carry the same tracker-info args as successful ones; no error
        /// detail is added on this side.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADTrackAdFailedToLoadCallback))]
        private static void TrackAdFailedToLoadCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdFailedToLoad;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdCallShowCallback))]
        private static void TrackAdCallShowCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdCallShow;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdShownCallback))]
        private static void TrackAdShownCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdShown;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdClickedCallback))]
        private static void TrackAdClickedCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdClicked;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdSkippedCallback))]
        private static void TrackAdSkippedCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdSkipped;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdClosedCallback))]
        private static void TrackAdClosedCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdClosed;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackVideoStartedCallback))]
        private static void TrackVideoStartedCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnVideoStarted;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackVideoCompletedCallback))]
        private static void TrackVideoCompletedCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnVideoCompleted;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        /// <summary>
        /// Reward outcomes, successful or failed, reuse the per-ad tracker-info args like every
        /// other per-ad event.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADTrackRewardedCallback))]
        private static void TrackRewardedCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnRewarded;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackRewardFailedCallback))]
        private static void TrackRewardFailedCallback(IntPtr trackerClient, IntPtr trackerInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnRewardFailed;
            if (handler != null)
            {
                var eventArgs = FromTrackerInfo(trackerInfo);
                handler(client, eventArgs);
            }
        }


        /// <summary>
        /// Ad-unit counterpart of FromTrackerInfo. The pointer goes into TrackerAdUnitInfoClient,
        /// whose getters read the ad unit and content info from native code only when called.
        /// </summary>
        private static TrackerAdUnitEventArgs FromAdUnitInfo(IntPtr adUnitInfo)
        {
            return new TrackerAdUnitEventArgs
            {
                TrackerAdUnitInfo = new TrackerAdUnitInfo(new TrackerAdUnitInfoClient(adUnitInfo))
            };
        }

        /// <summary>
        /// The ad-unit callbacks mirror the per-ad callbacks above. They differ only in the event
        /// they raise and in building args through FromAdUnitInfo.
        /// </summary>
        [MonoPInvokeCallback(typeof(TXADTrackAdUnitRequestCallback))]
        private static void TrackAdUnitRequestCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitRequest;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitLoadedCallback))]
        private static void TrackAdUnitLoadedCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitLoaded;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitFailedToLoadCallback))]
        private static void TrackAdUnitFailedToLoadCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitFailedToLoad;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitCallShowCallback))]
        private static void TrackAdUnitCallShowCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitCallShow;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitShownCallback))]
        private static void TrackAdUnitShownCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitShown;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitClickedCallback))]
        private static void TrackAdUnitClickedCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitClicked;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitSkippedCallback))]
        private static void TrackAdUnitSkippedCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitSkipped;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitClosedCallback))]
        private static void TrackAdUnitClosedCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitClosed;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitVideoStartedCallback))]
        private static void TrackAdUnitVideoStartedCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitVideoStarted;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitVideoCompletedCallback))]
        private static void TrackAdUnitVideoCompletedCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitVideoCompleted;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitRewardedCallback))]
        private static void TrackAdUnitRewardedCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitRewarded;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        [MonoPInvokeCallback(typeof(TXADTrackAdUnitRewardFailedCallback))]
        private static void TrackAdUnitRewardFailedCallback(IntPtr trackerClient, IntPtr adUnitInfo)
        {
            var client = IntPtrToDorneZoTrackerClient(trackerClient);
            var handler = client.OnAdUnitRewardFailed;
            if (handler != null)
            {
                var eventArgs = FromAdUnitInfo(adUnitInfo);
                handler(client, eventArgs);
            }
        }

        /// <summary>
        /// This requires a pointer produced by GCHandle.Alloc that has not yet been freed; a freed
        /// or zero pointer makes FromIntPtr throw. The as cast returns null if the target is not a
        /// DorneZoTrackerClient.
        /// </summary>
        private static DorneZoTrackerClient IntPtrToDorneZoTrackerClient(IntPtr trackerClient)
        {
            return GCHandle.FromIntPtr(trackerClient).Target as DorneZoTrackerClient;
        }

        /// <summary>
        /// Each delegate type matches one static callback and is named in that callback's
        /// MonoPInvokeCallback attribute. All of them take the client handle pointer first and a
        /// native info pointer second.
        /// </summary>
        internal delegate void TXADTrackAdCallShowCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackAdClickedCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackAdClosedCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackAdFailedToLoadCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackAdLoadedCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackAdRequestCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackAdShownCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackAdSkippedCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackAdUnitCallShowCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitClickedCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitClosedCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitFailedToLoadCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitLoadedCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitRequestCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitRewardFailedCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitRewardedCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitShownCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitSkippedCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitVideoCompletedCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackAdUnitVideoStartedCallback(IntPtr trackerClient, IntPtr adUnitInfo);
        internal delegate void TXADTrackRewardFailedCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackRewardedCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackVideoCompletedCallback(IntPtr trackerClient, IntPtr trackerInfo);
        internal delegate void TXADTrackVideoStartedCallback(IntPtr trackerClient, IntPtr trackerInfo);
    }
}
