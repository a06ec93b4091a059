/*
 * Declares the platform-invoke surface that the iOS platform layer calls. Every function is
 * imported from "__Internal", the name used for native symbols linked into the app binary itself
 * rather than a separate library. The declarations cover global SDK setup, tracker callbacks and
 * info getters, and a create/configure/load/show/destroy set for each ad format. They also cover
 * native layout and network config builders, plus getters over segments, line items, ad units,
 * load modes and auto-load configs. Native objects cross as opaque IntPtr values that the caller
 * holds and passes back. BannerClient, for example, releases its banner pointer through
 * TXADRelease.
 */
using System;
using System.Runtime.InteropServices;
using VelneDor.Api;

namespace VelneDor.Platforms.iOS
{
    /// <summary>
    /// Every member is static extern, so the class holds no state and each call goes straight to
    /// native code. Callback parameters use delegate types declared in the client classes, such as
    /// BannerClient, InterstitialClient and DorneZoTrackerClient. Those delegate signatures must
    /// agree with the native function pointer types, because marshaling relies on them. The
    /// ad-creation functions for banner, interstitial, rewarded video, mix view and mix full screen
    /// take a client context pointer first. BannerClient supplies its GCHandle pointer there and
    /// receives it back in each callback.
    /// </summary>
    internal class Externs
    {
        /* 标准的oc对象指针释放方法 */
        [DllImport("__Internal")]
        internal static extern void TXADRelease(IntPtr obj);
        
        /* DorneZoCore相关方法 */

        [DllImport("__Internal")]
        internal static extern void TXADInit(string appId);
        // GDPR 是否同意广告投放个性化
        [DllImport("__Internal")]
        internal static extern void TXADSetGdprConsent(bool consent);
        // 打开Log打印
        [DllImport("__Internal")]
        internal static extern void TXADSetLogEnable(bool enable);
        // 测试模式开关
        [DllImport("__Internal")]
        internal static extern void TXADSetTestMode(bool testMode);
        // 测试服务端
        [DllImport("__Internal")]
        internal static extern void TXADSetTestServer(string testServer);
        // 统一开启全局所有广告源的debug模式
        [DllImport("__Internal")]
        internal static extern void TXADSetGlobalNetworkDebugMode(bool debugMode);
        // 开启某个广告源debug模式
        [DllImport("__Internal")]
        internal static extern void TXADSetNetworkDebugMode(int network, bool debugMode);
        // 统一开启全局所有广告源的测试模式
        [DllImport("__Internal")]
        internal static extern void TXADSetGlobalNetworkTestMode(bool testMode);
        // 开启某个广告源测试模式
        [DllImport("__Internal")]
        internal static extern void TXADSetNetworkTestMode(int network, bool testMode);
        // 进入后台是否暂停
        [DllImport("__Internal")]
        internal static extern void TXADSetiOSAppPauseOnBackground(bool pause);
        // 设置全局所有广告源的网络配置
        [DllImport("__Internal")]
        internal static extern void TXADSetGlobalNetworkConfigs(IntPtr networkConfigs);
        // 设置广告分层
        [DllImport("__Internal")]
        internal static extern void TXADSetSegment(IntPtr segment);
        // 设置全局lineItem过滤回调
        [DllImport("__Internal")]
        internal static extern void TXADSetLineItemFilterCallback(DorneZoClient.TXADLineItemFilterCallback lineItemFilterCallback);
        // 获取Uid
        [DllImport("__Internal")]
        internal static extern string TXADGetUid();
        
        /* Tracker相关方法 */
        // 创建Tracker
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateTracker(IntPtr trackerClient);
        // 设置tracker的回调方法
        [DllImport("__Internal")]
        internal static extern void TXADSetTrackerCallbacks(
            IntPtr tracker,
            DorneZoTrackerClient.TXADTrackAdRequestCallback adRequestCallback,
            DorneZoTrackerClient.TXADTrackAdLoadedCallback adLoadedCallback,
            DorneZoTrackerClient.TXADTrackAdFailedToLoadCallback adFailedToLoadCallback,
            DorneZoTrackerClient.TXADTrackAdCallShowCallback adCallShowCallback,
            DorneZoTrackerClient.TXADTrackAdShownCallback adShownCallback,
            DorneZoTrackerClient.TXADTrackAdClickedCallback adClickedCallback,
            DorneZoTrackerClient.TXADTrackAdSkippedCallback adSkippedCallback,
            DorneZoTrackerClient.TXADTrackAdClosedCallback adClosedCallback,
            DorneZoTrackerClient.TXADTrackVideoStartedCallback videoStartedCallback,
            DorneZoTrackerClient.TXADTrackVideoCompletedCallback videoCompletedCallback,
            DorneZoTrackerClient.TXADTrackRewardedCallback rewardedCallback,
            DorneZoTrackerClient.TXADTrackRewardFailedCallback rewardFailedCallback,
            DorneZoTrackerClient.TXADTrackAdUnitRequestCallback adUnitRequestCallback,
            DorneZoTrackerClient.TXADTrackAdUnitLoadedCallback adUnitLoadedCallback,
            DorneZoTrackerClient.TXADTrackAdUnitFailedToLoadCallback adUnitFailedToLoadCallback,
            DorneZoTrackerClient.TXADTrackAdUnitCallShowCallback adUnitCallShowCallback,
            DorneZoTrackerClient.TXADTrackAdUnitShownCallback adUnitShownCallback,
            DorneZoTrackerClient.TXADTrackAdUnitClickedCallback adUnitClickedCallback,
            DorneZoTrackerClient.TXADTrackAdUnitSkippedCallback adUnitSkippedCallback,
            DorneZoTrackerClient.TXADTrackAdUnitClosedCallback adUnitClosedCallback,
            DorneZoTrackerClient.TXADTrackAdUnitVideoStartedCallback adUnitVideoStartedCallback,
            DorneZoTrackerClient.TXADTrackAdUnitVideoCompletedCallback adUnitVideoCompletedCallback,
            DorneZoTrackerClient.TXADTrackAdUnitRewardedCallback adUnitRewardedCallback,
            DorneZoTrackerClient.TXADTrackAdUnitRewardFailedCallback adUnitRewardFailedCallback);
        // 获取TrackerInfo中的LineItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetTrackerInfoLineItem(IntPtr trackerInfo);
        // 获取TrackerInfo中的AdContentInfo
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetTrackerInfoAdContentInfo(IntPtr trackerInfo);
        // 获取AdUnitInfo中的AdUnit
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetAdUnitInfoAdUnit(IntPtr adUnitInfo);
        // 获取AdUnitInfo中的AdContentInfo
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetAdUnitInfoAdContentInfo(IntPtr adUnitInfo);
        // 获取AdContentInfo中的LineItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetAdContentInfoLineItem(IntPtr adContentInfo);
        // 获取AdContentInfo中的title
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoTitle(IntPtr adContentInfo);
        // 获取AdContentInfo中的subTitle
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoSubTitle(IntPtr adContentInfo);
        // 获取AdContentInfo中的body
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoBody(IntPtr adContentInfo);
        // 获取AdContentInfo中的advertiser
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoAdvertiser(IntPtr adContentInfo);
        // 获取AdContentInfo中的callToAction
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoCallToAction(IntPtr adContentInfo);
        // 获取AdContentInfo中的isApp
        [DllImport("__Internal")]
        internal static extern int TXADGetAdContentInfoIsApp(IntPtr adContentInfo);
        // 获取AdContentInfo中的类型
        [DllImport("__Internal")]
        internal static extern int TXADGetAdContentInfoContentType(IntPtr adContentInfo);
        // 获取AdContentInfo中renderType
        [DllImport("__Internal")]
        internal static extern int TXADGetAdContentInfoRenderType(IntPtr adContentInfo);
        // 获取AdContentInfo中的adMode
        [DllImport("__Internal")]
        internal static extern int TXADGetAdContentInfoAdMode(IntPtr adContentInfo);
        // 获取AdContentInfo中的iconUrl
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoIconUrl(IntPtr adContentInfo);
        // 获取AdContentInfo中的imageUrl
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoImageUrl(IntPtr adContentInfo);
        // 获取AdContentInfo中的clickUrl
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoClickUrl(IntPtr adContentInfo);
        // 获取AdContentInfo中的videoUrl
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoVideoUrl(IntPtr adContentInfo);
        // 获取AdContentInfo中的videoDuration
        [DllImport("__Internal")]
        internal static extern int TXADGetAdContentInfoVideoDuration(IntPtr adContentInfo);
        // 获取AdContentInfo中的rating
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoRating(IntPtr adContentInfo);
        // 获取AdContentInfo中的store
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoStore(IntPtr adContentInfo);
        // 获取AdContentInfo中的price
        [DllImport("__Internal")]
        internal static extern string TXADGetAdContentInfoPrice(IntPtr adContentInfo);

        /* 横幅广告相关方法 */

        // 创建原生 BannerAd 对象
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateBannerAd(IntPtr bannerClient, string adUnitId);

        // 设置 TXADBannerAd 对象（横幅广告）回调方法
        [DllImport("__Internal")]
        internal static extern void TXADSetBannerAdCallbacks(IntPtr bannerAd,
            BannerClient.TXADBannerAdDidReceiveAdCallback adReceivedCallback,
            BannerClient.TXADBannerAdDidFailToReceiveAdWithErrorCallback adFailedCallback,
            BannerClient.TXADBannerAdWillPresentScreenCallback willPresentCallback,
            BannerClient.TXADBannerAdDidDismissScreenCallback didDismissCallback,
            BannerClient.TXADBannerAdWillLeaveApplicationCallback willLeaveCallback);
        
        // 设置 BannerAd 尺寸
        [DllImport("__Internal")]
        internal static extern void TXADSetBannerAdSize(IntPtr bannerAd, int adSize);

        // 设置 Banner 尺寸
        [DllImport("__Internal")]
        internal static extern void TXADSetBannerAdExpressAdSize(IntPtr bannerAd, float width, float height);
        
        // 设置 Banner 静音
        [DllImport("__Internal")]
        internal static extern void TXADSetBannerAdMuted(IntPtr bannerAd, bool muted);

        // 设置 Banner 广告源配置
        [DllImport("__Internal")]
        internal static extern void TXADSetBannerAdNetworkConfigs(IntPtr bannerAd, IntPtr networkConfigs);

        // 设置 Banner lineItem过滤回调
        [DllImport("__Internal")]
        internal static extern void TXADSetBannerLineItemFilterCallback(IntPtr bannerAd,
            BannerClient.TXADAdLineItemFilterCallback lineItemFilterCallback);

        // 加载 Banner 广告
        [DllImport("__Internal")]
        internal static extern void TXADLoadBannerAd(IntPtr bannerAd);

        // Banner 广告是否准备就绪
        [DllImport("__Internal")]
        internal static extern bool TXADIsBannerAdReady(IntPtr bannerAd);

        // 获取已准备就绪的 Banner LineItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetBannerAdReadyLineItem(IntPtr bannerAd);

        // 展示 Banner 广告
        [DllImport("__Internal")]
        internal static extern void TXADShowBanner(IntPtr bannerAd);

        // 隐藏 Banner 广告
        [DllImport("__Internal")]
        internal static extern void TXADHideBannerAd(IntPtr bannerAd);

        // 设置 Banner 广告位置
        [DllImport("__Internal")]
        internal static extern void TXADSetBannerAdPosition(IntPtr bannerAd, int position);

        // 设置 Banner 广告位置坐标
        [DllImport("__Internal")]
        internal static extern void TXADSetBannerAdPositionWithPos(IntPtr bannerAd, int x, int y);

        // 销毁 Banner 广告
        [DllImport("__Internal")]
        internal static extern void TXADDestroyBannerView(IntPtr bannerAd);
        
        /* 插屏广告相关方法 */
        
        // 创建原生 InterstitialAd 对象
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateInterstitialAd(IntPtr interstitialClient, string adUnitId);

        // 设置 TXADInterstitialAd 对象（插屏广告）回调方法
        [DllImport("__Internal")]
        internal static extern void TXADSetInterstitialAdCallbacks(IntPtr interstitialAd,
            InterstitialClient.TXADInterstitialDidReceiveAdCallback adReceivedCallback,
            InterstitialClient.TXADInterstitialDidFailToReceiveAdWithErrorCallback adFailedCallback,
            InterstitialClient.TXADInterstitialWillPresentScreenCallback willPresentCallback,
            InterstitialClient.TXADInterstitialWillLeaveApplicationCallback willLeaveCallback,
            InterstitialClient.TXADInterstitialVideoStartCallback videoStartCallback,
            InterstitialClient.TXADInterstitialVideoCompleteCallback videoCompleteCallback,
            InterstitialClient.TXADInterstitialDidDismissScreenCallback didDismissCallback);

        // 设置 Interstitial 尺寸
        [DllImport("__Internal")]
        internal static extern void TXADSetInterstitialAdExpressAdSize(IntPtr interstitialAd, float width, float height);

        // 设置 Interstitial 静音
        [DllImport("__Internal")]
        internal static extern void TXADSetInterstitialAdMuted(IntPtr interstitialAd, bool muted);
        
        // 设置 Interstitial 广告源配置
        [DllImport("__Internal")]
        internal static extern void TXADSetInterstitialAdNetworkConfigs(IntPtr interstitialAd, IntPtr networkConfigs);

        // 设置 Interstitial lineItem过滤回调
        [DllImport("__Internal")]
        internal static extern void TXADSetInterstitialLineItemFilterCallback(IntPtr interstitialAd,
            InterstitialClient.TXADAdLineItemFilterCallback lineItemFilterCallback);
        
        // 加载 Interstitial 广告
        [DllImport("__Internal")]
        internal static extern void TXADLoadInterstitialAd(IntPtr interstitialAd);

        // Interstitial 广告是否准备就绪
        [DllImport("__Internal")]
        internal static extern bool TXADIsInterstitialAdReady(IntPtr interstitialAd);

        // 获取已准备就绪的 Interstitial LineItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetInterstitialAdReadyLineItem(IntPtr interstitialAd);

        // 展示 Interstitial 广告
        [DllImport("__Internal")]
        internal static extern void TXADShowInterstitialAd(IntPtr interstitialAd);

        // 展示 Interstitial 广告（带场景id）
        [DllImport("__Internal")]
        internal static extern void TXADShowInterstitialAdWithSceneId(IntPtr interstitialAd, string sceneId);

        // 销毁 Interstitial 广告
        [DllImport("__Internal")]
        internal static extern void TXADDestroyInterstitialAd(IntPtr interstitialAd);
        
        /* 激励视频相关方法 */
        
        // 创建原生 RewardedVideoAd 对象
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateRewardedVideoAd(IntPtr rewardedVideoClient, string adUnitId);

        // 设置 TXADRewardedVideoAd 对象（激励视频）回调方法
        [DllImport("__Internal")]
        internal static extern void TXADSetRewardedVideoAdCallbacks(IntPtr rewardedVideoAd,
            RewardedVideoClient.TXADRewardVideoDidReceiveAdCallback adReceivedCallback,
            RewardedVideoClient.TXADRewardVideoDidOpenCallback didOpenCallback,
            RewardedVideoClient.TXADRewardVideoWillLeaveApplicationCallback willLeaveAppCallback,
            RewardedVideoClient.TXADRewardVideoDidCloseCallback didCloseCallback,
            RewardedVideoClient.TXADRewardVideoDidFailToReceiveAdWithErrorCallback adFailToReeciveCallback,
            RewardedVideoClient.TXADRewardVideoDidStartCallback didStartCallback,
            RewardedVideoClient.TXADRewardVideoDidCompleteCallback didCompleteCallback,
            RewardedVideoClient.TXADRewardVideoDidRewardCallback didRewardCallback,
            RewardedVideoClient.TXADRewardVideoDidFailedToRewardCallback didFailedToRewardCallback);
        
        // 设置 RewardedVideo 静音
        [DllImport("__Internal")]
        internal static extern void TXADSetRewardedVideoAdMuted(IntPtr rewardedVideoAd, bool muted);
        
        // 设置 RewardedVideo 广告源配置
        [DllImport("__Internal")]
        internal static extern void TXADSetRewardedVideoAdNetworkConfigs(IntPtr rewardedVideoAd, IntPtr networkConfigs);

        // 设置 RewardedVideo lineItem过滤回调
        [DllImport("__Internal")]
        internal static extern void TXADSetRewardedVideoAdLineItemFilterCallback(IntPtr rewardedVideoAd,
            RewardedVideoClient.TXADAdLineItemFilterCallback lineItemFilterCallback);

        // 加载 RewardedVideo 广告
        [DllImport("__Internal")]
        internal static extern void TXADLoadRewardedVideoAd(IntPtr rewardedVideoAd);

        // RewardedVideo 广告是否准备就绪
        [DllImport("__Internal")]
        internal static extern bool TXADIsRewardedVideoAdReady(IntPtr rewardedVideoAd);

        // 获取已准备就绪的 RewardedVideo LineItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetRewardedVideoAdReadyLineItem(IntPtr rewardedVideoAd);

        // 获取 RewardedVideo 激励广告奖励
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetRewardedVideoAdRewardItem(IntPtr rewardedVideoAd);

        // 展示 RewardedVideo 广告
        [DllImport("__Internal")]
        internal static extern void TXADShowRewardedVideoAd(IntPtr rewardedVideoAd);

        // 展示 RewardedVideo 广告（带场景id）
        [DllImport("__Internal")]
        internal static extern void TXADShowRewardedVideoAdWithSceneId(IntPtr rewardedVideoAd, string sceneId);

        // 销毁 RewardedVideo 广告
        [DllImport("__Internal")]
        internal static extern void TXADDestroyRewardedVideoAd(IntPtr rewardedVideoAd);
        
        // 获取激励广告成功时，返回的 RewardItem 中的奖励 type
        [DllImport("__Internal")]
        internal static extern string TXADGetRewardItemType(IntPtr rewardItem);

        // 获取激励广告成功时，返回的 RewardItem 中的奖励 amount
        [DllImport("__Internal")]
        internal static extern int TXADGetRewardItemAmount(IntPtr rewardItem);
        
        /* 混合视图Banner相关方法 */
        
        // 创建原生 MixViewAd 对象
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateMixViewAd(IntPtr mixViewClient, string adUnitId);

        // 设置 TXADMixViewAd 对象（MixViewBanner广告）回调方法
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdCallbacks(IntPtr mixViewAd,
            MixViewClient.TXADMixViewAdDidReceiveAdCallback adReceivedCallback,
            MixViewClient.TXADMixViewAdDidFailToReceiveAdWithErrorCallback adFailedCallback,
            MixViewClient.TXADMixViewAdWillPresentScreenCallback willPresentCallback,
            MixViewClient.TXADMixViewAdDidDismissScreenCallback didDismissCallback,
            MixViewClient.TXADMixViewAdWillLeaveApplicationCallback willLeaveCallback);
        
        // 设置 MixViewBanner 尺寸
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdBannerAdSize(IntPtr mixViewAd, int adSize);

        // 设置 MixViewBanner 自定义视图
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdLayout(IntPtr mixViewAd, IntPtr layout);

        // 设置 MixViewBanner 尺寸
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdExpressAdSize(IntPtr mixViewAd, float width, float height);
        
        // 设置 MixViewBanner 静音
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdMuted(IntPtr mixViewAd, bool muted);
        
        // 设置 MixViewBanner 广告源配置
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdNetworkConfigs(IntPtr mixViewAd, IntPtr networkConfigs);

        // 设置 MixViewBanner lineItem过滤回调
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdLineItemFilterCallback(IntPtr mixViewAd,
            MixViewClient.TXADAdLineItemFilterCallback lineItemFilterCallback);
        
        // 加载 MixViewBanner 广告
        [DllImport("__Internal")]
        internal static extern void TXADLoadMixViewAd(IntPtr mixViewAd);

        // MixViewBanner 广告是否准备就绪
        [DllImport("__Internal")]
        internal static extern bool TXADIsMixViewAdReady(IntPtr mixViewAd);

        // 获取已准备就绪的 MixViewBanner LineItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetMixViewAdReadyLineItem(IntPtr mixViewAd);

        // 展示 MixViewBanner 广告
        [DllImport("__Internal")]
        internal static extern void TXADShowMixView(IntPtr mixViewAd);
        
        // 展示 MixViewBanner 广告（带场景id）
        [DllImport("__Internal")]
        internal static extern void TXADShowMixViewWithSceneId(IntPtr mixViewAd, string sceneId);

        // 隐藏 MixViewBanner 广告
        [DllImport("__Internal")]
        internal static extern void TXADHideMixViewAd(IntPtr mixViewAd);

        // 设置 MixViewBanner 广告位置
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdPosition(IntPtr mixViewAd, int position);

        // 设置 MixViewBanner 广告位置坐标
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdPositionWithPos(IntPtr mixViewAd, int x, int y);

        // 设置 MixViewBanner 广告位置关系
        [DllImport("__Internal")]
        internal static extern void TXADSetMixViewAdPositionRelative(IntPtr mixViewAd, int position, int x, int y);

        // 销毁 MixViewBanner 广告
        [DllImport("__Internal")]
        internal static extern void TXADDestroyMixViewAd(IntPtr mixViewAd);
        
        /* 混合视图FullScreen相关方法 */
        
        // 创建原生 MixFullScreenAd 对象
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateMixFullScreenAd(IntPtr mixFullScreenClient, string adUnitId);

        // 设置 TXADMixFullScreenAd 对象（MixFullScreen广告）回调方法
        [DllImport("__Internal")]
        internal static extern void TXADSetMixFullScreenAdCallbacks(IntPtr mixFullScreenAd,
            MixFullScreenClient.TXADMixFullScreenAdDidReceiveAdCallback adReceivedCallback,
            MixFullScreenClient.TXADMixFullScreenAdDidFailToReceiveAdWithErrorCallback adFailedCallback,
            MixFullScreenClient.TXADMixFullScreenAdWillPresentScreenCallback willPresentCallback,
            MixFullScreenClient.TXADMixFullScreenAdDidDismissScreenCallback didDismissCallback,
            MixFullScreenClient.TXADMixFullScreenAdWillLeaveApplicationCallback willLeaveCallback);
        
        // 设置 MixFullScreen 尺寸
        [DllImport("__Internal")]
        internal static extern void TXADSetMixFullScreenAdBannerAdSize(IntPtr mixFullScreenAd, int adSize);

        // 设置 MixFullScreen 自定义视图
        [DllImport("__Internal")]
        internal static extern void TXADSetMixFullScreenAdLayout(IntPtr mixFullScreenAd, IntPtr layout);

        // 设置 MixFullScreen 尺寸
        [DllImport("__Internal")]
        internal static extern void TXADSetMixFullScreenAdExpressAdSize(IntPtr mixFullScreenAd, float width, float height);
        
        // 设置 MixFullScreen 静音
        [DllImport("__Internal")]
        internal static extern void TXADSetMixFullScreenAdMuted(IntPtr mixFullScreenAd, bool muted);
        
        // 设置 MixFullScreen 广告源配置
        [DllImport("__Internal")]
        internal static extern void TXADSetMixFullScreenAdNetworkConfigs(IntPtr mixFullScreenAd, IntPtr networkConfigs);

        // 设置 MixFullScreen lineItem过滤回调
        [DllImport("__Internal")]
        internal static extern void TXADSetMixFullScreenAdLineItemFilterCallback(IntPtr mixFullScreenAd,
            MixFullScreenClient.TXADAdLineItemFilterCallback lineItemFilterCallback);
        
        // 加载 MixFullScreen 广告
        [DllImport("__Internal")]
        internal static extern void TXADLoadMixFullScreenAd(IntPtr mixFullScreenAd);

        // MixFullScreen 广告是否准备就绪
        [DllImport("__Internal")]
        internal static extern bool TXADIsMixFullScreenAdReady(IntPtr mixFullScreenAd);

        // 获取已准备就绪的 MixFullScreen LineItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetMixFullScreenAdReadyLineItem(IntPtr mixFullScreenAd);

        // 展示 MixFullScreen 广告
        [DllImport("__Internal")]
        internal static extern void TXADShowMixFullScreenAd(IntPtr mixFullScreenAd);
        
        // 展示 MixFullScreen 广告（带场景id）
        [DllImport("__Internal")]
        internal static extern void TXADShowMixFullScreenAdWithSceneId(IntPtr mixFullScreenAd, string sceneId);

        // 销毁 MixFullScreen 广告
        [DllImport("__Internal")]
        internal static extern void TXADDestroyMixFullScreenAd(IntPtr mixFullScreenAd);
        
        // 创建原生 NativeAdLayout 对象
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateNativeAdLayout(string layout);
        
        // 添加自定义视图标题区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaTitle(IntPtr layout);
        
        // 添加自定义视图副标题区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaSubTitle(IntPtr layout);
        
        // 添加自定义视图内容区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaBody(IntPtr layout);
        
        // 添加自定义视图广告主提示区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaAdvertiser(IntPtr layout);
        
        // 添加自定义视图安装按钮区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaCallToAction(IntPtr layout);
        
        // 添加自定义视图 icon 区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaIcon(IntPtr layout);
        
        // 添加自定义视图多媒体区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaMediaView(IntPtr layout);
        
        // 添加自定义视图AdChoices 区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaAdChoices(IntPtr layout);
        
        // 添加自定义视图星级评分区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaRatingView(IntPtr layout);
        
        // 添加自定义视图评分标签区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaRatingLabel(IntPtr layout);
        
        // 添加自定义视图价格区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaPrice(IntPtr layout);
        
        // 添加自定义视图下载区域
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaStore(IntPtr layout);

        // 添加自定义视图根视图类型
        [DllImport("__Internal")]
        internal static extern void TXADAddInteractiveAreaRootView(IntPtr layout);
        
        // 创建原生 NetworkConfigs 对象
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateNetworkConfigs();
        
        // 添加广告源配置
        [DllImport("__Internal")]
        internal static extern void TXADAddNetworkConfig(IntPtr networkConfigs, IntPtr networkConfig);
        
        // 创建原生 Segment 对象
        [DllImport("__Internal")]
        internal static extern IntPtr TXADCreateSegment();
        
        // 获取 Segment 中的 Id
        [DllImport("__Internal")]
        internal static extern string TXADGetSegmentId(IntPtr segment);
        
        // 获取 Segment 中的 Priority
        [DllImport("__Internal")]
        internal static extern int TXADGetSegmentPriority(IntPtr segment);
        
        // 设置 Segment 中的 channel
        [DllImport("__Internal")]
        internal static extern void TXADSetSegmentChannel(IntPtr segment, string channel);
        
        // 获取 Segment 中的 channel
        [DllImport("__Internal")]
        internal static extern string TXADGetSegmentChannel(IntPtr segment);
        
        // 获取 Segment 中的 Condition
        [DllImport("__Internal")]
        internal static extern string TXADGetSegmentCondition(IntPtr segment);
        
        // 获取 LineItem 中的 MediationVersion
        [DllImport("__Internal")]
        internal static extern string TXADGetLineItemMediationVersion(IntPtr lineItem);
        
        // 获取 LineItem 中的 Name
        [DllImport("__Internal")]
        internal static extern string TXADGetLineItemName(IntPtr lineItem);
        
        // 获取 LineItem 中的 AdType
        [DllImport("__Internal")]
        internal static extern int TXADGetLineItemAdType(IntPtr lineItem);
        
        // 获取 LineItem 中的 Network
        [DllImport("__Internal")]
        internal static extern int TXADGetLineItemNetwork(IntPtr lineItem);
        
        // 获取 LineItem 中的 Priority
        [DllImport("__Internal")]
        internal static extern int TXADGetLineItemPriority(IntPtr lineItem);
        
        // 获取 LineItem 中的 Ecpm
        [DllImport("__Internal")]
        internal static extern float TXADGetLineItemEcpm(IntPtr lineItem);
        
        // 获取 LineItem 中的 RequestTimeOut
        [DllImport("__Internal")]
        internal static extern int TXADGetLineItemRequestTimeOut(IntPtr lineItem);
        
        // 获取 LineItem 中的 IsHeaderBidding
        [DllImport("__Internal")]
        internal static extern bool TXADGetLineItemIsHeaderBidding(IntPtr lineItem);
        
        // 获取 LineItem 中的 HeaderBiddingTimeOut
        [DllImport("__Internal")]
        internal static extern int TXADGetLineItemHeaderBiddingTimeOut(IntPtr lineItem);
        
        // 获取 LineItem 中的 ServerExtras
        [DllImport("__Internal")]
        internal static extern string TXADGetLineItemServerExtras(IntPtr lineItem);
        
        // 获取 LineItem 中的 NetworkAdUnitId
        [DllImport("__Internal")]
        internal static extern string TXADGetLineItemNetworkAdUnitId(IntPtr lineItem);
        
        // 获取 LineItem 中的 AdUnit
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetLineItemAdUnit(IntPtr lineItem);
        
        // 获取 AdUnit 中的 Name
        [DllImport("__Internal")]
        internal static extern string TXADGetAdUnitName(IntPtr adUnit);
        
        // 获取 AdUnit 中的 Id
        [DllImport("__Internal")]
        internal static extern string TXADGetAdUnitId(IntPtr adUnit);
        
        // 获取 AdUnit 中的 AdType
        [DllImport("__Internal")]
        internal static extern int TXADGetAdUnitAdType(IntPtr adUnit);
        
        // 获取 AdUnit 中的 LoadMode
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetAdUnitLoadMode(IntPtr adUnit);
        
        // 获取 AdUnit 中的 BannerAdSize
        [DllImport("__Internal")]
        internal static extern int TXADGetAdUnitBannerAdSize(IntPtr adUnit);
        
        // 获取 AdUnit 中的 BannerRefreshInterval
        [DllImport("__Internal")]
        internal static extern int TXADGetAdUnitBannerRefreshInterval(IntPtr adUnit);
        
        // 获取 AdUnit 中的 RewardItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetAdUnitRewardItem(IntPtr adUnit);
        
        // 获取 AdUnit 中的 Segment
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetAdUnitSegment(IntPtr adUnit);
        
        // 获取 AdUnit 中的 LineItemArray
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetAdUnitLineItemArray(IntPtr adUnit);
        
        // 获取 LineItemArray 中的 Count
        [DllImport("__Internal")]
        internal static extern int TXADGetAdUnitLineItemArrayCount(IntPtr lineItemArray);
        
        // 获取 LineItemArray 中的 LineItem
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetAdUnitLineItem(IntPtr lineItemArray, int index);
        
        // 获取 LoadMode 中的 Id
        [DllImport("__Internal")]
        internal static extern int TXADGetLoadModeId(IntPtr loadMode);
        
        // 获取 LoadMode 中的 ParallelCount
        [DllImport("__Internal")]
        internal static extern int TXADGetLoadModeParallelCount(IntPtr loadMode);
        
        // 获取 LoadMode 中的 IsUseWaterfallCacheFirst
        [DllImport("__Internal")]
        internal static extern bool TXADGetLoadModeIsUseWaterfallCacheFirst(IntPtr loadMode);
        
        // 获取 LoadMode 中的 AutoLoadConfig
        [DllImport("__Internal")]
        internal static extern IntPtr TXADGetLoadModeAutoLoadConfig(IntPtr loadMode);
        
        // 获取 AutoLoadConfig 中的 CacheCount
        [DllImport("__Internal")]
        internal static extern int TXADGetAutoLoadConfigCacheCount(IntPtr autoLoadConfig);
        
        // 获取 AutoLoadConfig 中的 ParallelCount
        [DllImport("__Internal")]
        internal static extern int TXADGetAutoLoadConfigParallelCount(IntPtr autoLoadConfig);
        
        // 获取 AutoLoadConfig 中的 MinErrorTime
        [DllImport("__Internal")]
        internal static extern int TXADGetAutoLoadConfigMinErrorTime(IntPtr autoLoadConfig);
        
        // 获取 AutoLoadConfig 中的 MaxErrorTime
        [DllImport("__Internal")]
        internal static extern int TXADGetAutoLoadConfigMaxErrorTime(IntPtr autoLoadConfig);
        
        // 获取 AutoLoadConfig 中的 MinFreezeTime
        [DllImport("__Internal")]
        internal static extern int TXADGetAutoLoadConfigMinFreezeTime(IntPtr autoLoadConfig);
        
        // 获取 AutoLoadConfig 中的 MaxFreezeTime
        [DllImport("__Internal")]
        internal static extern int TXADGetAutoLoadConfigMaxFreezeTime(IntPtr autoLoadConfig);
        
        // 获取 AutoLoadConfig 中的 DelayFactor
        [DllImport("__Internal")]
        internal static extern float TXADGetAutoLoadConfigDelayFactor(IntPtr autoLoadConfig);
        
        // 判断当前是否是竖屏
        [DllImport("__Internal")]
        internal static extern bool TXADScreen_IsPortrait();
        
        // 判断设备是否是平板
        [DllImport("__Internal")]
        internal static extern bool TXADScreen_IsTablet();

        // 获取隐私追踪授权状态
        [DllImport("__Internal")]
        internal static extern int TXADTrackingAuthorizationStatus();

        // 请求隐私追踪授权
        [DllImport("__Internal")]
        internal static extern void TXADRequestTrackingAuthorization(ATTrackingManagerClient.TXADATTrackingAuthorizationCallback callback);
    }
}
