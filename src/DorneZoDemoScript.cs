/*
 * Shows a native ad: Start configures and initializes the ad SDK, then RequestMixViewAd builds a
 * MixViewAd sized from the screen, subscribes its events and loads it. Load failures drive a retry
 * loop through errorCount that switches between two placement IDs. ShowMixViewAd and
 * CloseMixViewAd toggle both this object and the ad.
 */
using System;
using UnityEngine;
using VelneDor.Api;
using UnityEngine.UI;

public class DorneZoDemoScript : MonoBehaviour
{
    /// <summary>
    /// Replaced on every RequestMixViewAd call, so Show, Hide and IsReady act on the latest
    /// request.
    /// </summary>
    private MixViewAd mixViewAd;
    int errorCount = 0;
    public void Start()
    {
       
        string appID = "YOUR_DORNEZO_APP_ID";
        
        DorneZoAds.SetGdprConsent(true);

        DorneZoAds.SetLogEnable(true);

        DorneZoAds.SetSegment(new Segment());

        // Consent, logging and segment are set before Init, and the first ad request comes after
        // Init.
        DorneZoAds.Init(appID);

        RequestMixViewAd("YOUR_DORNEZO_PLACEMENT_ID");
    }


    #region global方法

    /// <summary>
    /// Returns {width, height} in Android dp. Width is 85% of the screen width in pixels, and
    /// height is that width times 431.244/766.656. Example: a 1000 px screen gives 850 px wide and
    /// about 478.1 px high before conversion.
    /// </summary>
    public static float[] px2dip()
    {
        var ppi = Screen.dpi;
        var wPx = Screen.width * 0.85f;
        var hPx = Screen.height;


        var ww = wPx / hPx;

        var wDp = JavaAndUnity._instance.UnityPxToAndroidDP(wPx);
        var hDp = JavaAndUnity._instance.UnityPxToAndroidDP((wPx / 766.656f) * 431.244f);
        return new float[] { wDp, hDp };
    }
    #endregion

    #region 信息流横幅广告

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

        // Anchors the ad to the bottom edge with offsets 0 and -10.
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
        print("HandleOnAdLoaded event received");
    }

    /// <summary>
    /// Failures 1 to 10 in a row reload with the fallback placement. The 11th resets the count and
    /// returns to the primary placement. This cycle repeats until a load succeeds and
    /// HandleOnAdLoaded zeroes the count.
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
        print("HandleOnAdShown event received");
    }

    public void HandleOnAdClicked(object sender, System.EventArgs args)
    {
        print("HandleOnAdClicked event received");
    }

    public void HandleOnAdClosed(object sender, System.EventArgs args)
    {
        print("HandleOnAdClosed event received");
    }

   
    public void ShowMixViewAd()
    {
        // The object is activated even when no ad is ready, in which case nothing is shown.
        gameObject.SetActive(true);
        if (mixViewAd.IsReady())
        {
            mixViewAd.Show();
        }
    }

    


    public void CloseMixViewAd()
    {
        mixViewAd.Hide();
        // Starts loading the next ad right after hiding, so a later ShowMixViewAd can find one
        // ready.
        mixViewAd.LoadAd();
        
        Debug.Log("点击到广告了关闭B"+ mixViewAd.IsReady().ToString());
        gameObject.SetActive(false);
    }
    #endregion
}
