// Stand-in for the VelneDor SDK's client interfaces (VelneDor.Common), which each platform layer
// implements. Members are declared only where the project calls through the interface: the
// VelneDor.Api classes through IDorneZoClient, IMixViewClient and IAdErrorClient; the others stay
// empty.
using System;
using VelneDor.Api;

namespace VelneDor.Common
{
    public interface IDorneZoClient
    {
        void Init(string appId);
        void SetGdprConsent(bool consent);
        void SetLogEnable(bool enable);
        void SetSegment(Segment segment);
    }

    public interface IMixViewClient
    {
        event EventHandler<EventArgs> OnAdLoaded;
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        event EventHandler<EventArgs> OnAdShown;
        event EventHandler<EventArgs> OnAdClicked;
        event EventHandler<EventArgs> OnAdClosed;

        void SetNativeAdLayout(NativeAdLayout layout);
        void SetAndroidWidth(float widthDp);
        void SetAndroidHeight(float heightDp);
        void SetExpressAdSize(float width, float height);
        void SetPositionRelative(AdPosition position, int offsetX, int offsetY);
        void LoadAd();
        bool IsReady();
        void Show();
        void Hide();
    }

    public interface IAdErrorClient
    {
        int GetCode();
        string GetMessage();
    }

    public interface IBannerClient
    {
    }

    public interface IInterstitialClient
    {
    }

    public interface IRewardedVideoClient
    {
    }

    public interface IMixFullScreenClient
    {
    }

    public interface ISplashClient
    {
    }

    public interface IDorneZoTrackerClient
    {
    }

    public interface IScreenUtilClient
    {
    }

    public interface ISegmentClient
    {
    }

    public interface ILineItemClient
    {
    }

    public interface IAdUnitClient
    {
    }

    public interface ILoadModeClient
    {
    }

    public interface IAutoLoadConfigClient
    {
    }

    public interface IRewardItemClient
    {
    }

    public interface IAdContentInfoClient
    {
    }

    public interface ITrackerInfoClient
    {
    }

    public interface ITrackerAdUnitInfoClient
    {
    }
}
