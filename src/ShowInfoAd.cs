/*
 * Shows a native ad as a singleton. Awake publishes _instance, and Start configures and
 * initializes the ad SDK, then requests the first ad. RequestMixViewAd builds a MixViewAd sized
 * from the screen and subscribes its events. Load failures drive a retry loop through errorCount
 * across two placement IDs. Other scripts check readiness, show and hide the ad through the
 * instance, and do not toggle this object.
 */
using VelneDor.Api;
using UnityEngine;
using UnityEngine.UI;

public class ShowInfoAd : MonoBehaviour
{
    private MixViewAd mixViewAd;
    public static ShowInfoAd _instance;

    /// <summary>
    /// Consecutive load failures; reset on success and after the eleventh failure.
    /// </summary>
    int errorCount = 0;
    #region global方法

    /// <summary>
    /// Returns {width, height} in Android dp. Width is 85% of the screen width in pixels, and
    /// height is that width times 590/690. Example: a 1000 px screen gives 850 px wide and about
    /// 726.8 px high before conversion.
    /// </summary>
    public static float[] px2dip()
    {
        var ppi = Screen.dpi;
        var wPx = Screen.width * 0.85f;
        var hPx = Screen.height;


        var ww = wPx / hPx;

        var wDp = JavaAndUnity._instance.UnityPxToAndroidDP(wPx);
        var hDp = JavaAndUnity._instance.UnityPxToAndroidDP((wPx / 690f) * 590f);
        return  new float[] { wDp, hDp } ;
    }
    #endregion


    #region 信息流广告

    private void RequestMixViewAd(string placementId)
    {
        
        
        
        mixViewAd = new MixViewAd(placementId);
        var nativeAdLayout = new NativeAdLayout("dornezo_ads_nativead_large_1.xml");
        mixViewAd.SetNativeAdLayout(nativeAdLayout);
     
        float[] adSize =  px2dip();
        mixViewAd.SetAndroidWidth(adSize[0]);
        mixViewAd.SetAndroidHeight(adSize[1]);
        mixViewAd.SetExpressAdSize(adSize[0], adSize[1]);

        Debug.Log("mmmmmmmmWWWW----" + adSize[0]);
        Debug.Log("mmmmmmmmHHHH----" + adSize[1]);

        mixViewAd.SetPositionRelative(AdPosition.Bottom, 0, -10);

        // Ad generic callbacks
        mixViewAd.OnAdLoaded += HandleOnAdLoaded;
        mixViewAd.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        mixViewAd.OnAdShown += HandleOnAdShown;
        mixViewAd.OnAdClicked += HandleOnAdClicked;
        mixViewAd.OnAdClosed += HandleOnAdClosed;

        mixViewAd.LoadAd();
        
    }



    public void HandleOnAdLoaded(object sender, System.EventArgs args)
    {
        errorCount = 0;
        print("HandleOnAdLoaded广告请求成功时调用");
    }

    /// <summary>
    /// Failures 1 to 10 in a row reload with the fallback placement. The 11th resets the count and
    /// returns to the primary placement. Each reload replaces mixViewAd with a new ad.
    /// </summary>
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        errorCount++;
        Debug.Log("mmmmmmm失败次数" + errorCount);

        if (errorCount > 10)
        {
            errorCount = 0;
            RequestMixViewAd("YOUR_DORNEZO_PLACEMENT_ID");
            return;
        }

        RequestMixViewAd("YOUR_DORNEZO_FALLBACK_PLACEMENT_ID");


        print("HandleOnAdFailedToLoad event received with error: "
                             + args.AdError);
    }

    public void HandleOnAdShown(object sender, System.EventArgs args)
    {
        print("HandleOnAdShown  广告展示时调用");
    }

    public void HandleOnAdClicked(object sender, System.EventArgs args)
    {
        print("HandleOnAdClicked 广告点击时调用");
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        print("HandleOnAdClosed 广告关闭时调用");
    }

   
    public void ShowMixViewAd()
    {

      

        // Shows nothing when no ad has finished loading.
        if (InfoAdIsReady())
        {



            mixViewAd.Show();
        }

        
    }

    public bool InfoAdIsReady()
    {
        return mixViewAd.IsReady();
    }


    /// <summary>
    /// Preloads the next ad right after hiding, so a later InfoAdIsReady can return true.
    /// </summary>
    public void CloseMixViewAd()
    {
        mixViewAd.Hide();
        mixViewAd.LoadAd();
    }
    #endregion
    /// <summary>
    /// Sets _instance before any Start runs, so other scripts can use it from their own Start.
    /// </summary>
    private void Awake()
    {
        _instance = this;
    }
    void Start()
    {
        string appID = "YOUR_DORNEZO_APP_ID";

        DorneZoAds.SetGdprConsent(true);

        DorneZoAds.SetLogEnable(true);

        DorneZoAds.SetSegment(new Segment());

        DorneZoAds.Init(appID);

        RequestMixViewAd("YOUR_DORNEZO_PLACEMENT_ID");
    }
}
