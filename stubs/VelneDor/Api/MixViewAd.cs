// Stand-in for the VelneDor SDK's MixViewAd (VelneDor.Api): a mixed view (feed) ad that hands every
// call on to the iOS layer's MixViewClient and passes the client's events on as its own.
using System;
using UnityEngine;
using VelneDor.Common;
using VelneDor.Platforms.iOS;

namespace VelneDor.Api
{
    public class MixViewAd
    {
        private readonly IMixViewClient mClient;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdShown;
        public event EventHandler<EventArgs> OnAdClicked;
        public event EventHandler<EventArgs> OnAdClosed;

        public MixViewAd(string adUnitId)
        {
            mClient = new MixViewClient(adUnitId);
            mClient.OnAdLoaded += (sender, args) => Raise(OnAdLoaded, args);
            mClient.OnAdFailedToLoad += (sender, args) => Raise(OnAdFailedToLoad, args);
            mClient.OnAdShown += (sender, args) => Raise(OnAdShown, args);
            mClient.OnAdClicked += (sender, args) => Raise(OnAdClicked, args);
            mClient.OnAdClosed += (sender, args) => Raise(OnAdClosed, args);
        }

        public void SetNativeAdLayout(NativeAdLayout layout)
        {
            mClient.SetNativeAdLayout(layout);
        }

        public void SetAndroidWidth(float widthDp)
        {
            mClient.SetAndroidWidth(widthDp);
        }

        public void SetAndroidHeight(float heightDp)
        {
            mClient.SetAndroidHeight(heightDp);
        }

        public void SetExpressAdSize(float width, float height)
        {
            mClient.SetExpressAdSize(width, height);
        }

        public void SetPositionRelative(AdPosition position, int offsetX, int offsetY)
        {
            mClient.SetPositionRelative(position, offsetX, offsetY);
        }

        public void LoadAd()
        {
            mClient.LoadAd();
        }

        public bool IsReady()
        {
            return mClient.IsReady();
        }

        public void Show()
        {
            mClient.Show();
        }

        public void Hide()
        {
            mClient.Hide();
        }

        /// <summary>
        /// The events arrive on native callbacks, which an exception must not cross; a handler's
        /// exception is logged, as Unity logs one thrown from a callback.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args)
        {
            try
            {
                handler?.Invoke(this, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}
