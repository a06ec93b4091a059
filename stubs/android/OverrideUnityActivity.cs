// Stand-in for the Android host app (the activity that embeds the game). The scripts find it by
// its Java class name; it answers from the start's settings and prints one line for each native
// screen or ad it is asked to show.
using System;
using UnityEngine;

namespace com.company.product
{
    public class OverrideUnityActivity
    {
        public static OverrideUnityActivity instance;

        /// <summary>The side the game shows: true is side B.</summary>
        public bool isCheck;
        /// <summary>Whether a rewarded video is watched to the end or fails.</summary>
        public bool videoWatched = true;
        public float density = 3f;
        public string channel = "standin";
        public string deviceId = "device-1";
        public string packageName = "com.company.product";
        public string platform = "android";
        public string versionCode = "1";
        public string userId = "user-1";

        static void Show(string what) { Debug.Log("Host: " + what); }

        public bool getIsCheck() { return isCheck; }

        public string GetDefaultParms(string key)
        {
            switch (key)
            {
                case "channel": return channel;
                case "device_id": return deviceId;
                case "package_name": return packageName;
                case "platform": return platform;
                case "version_code": return versionCode;
                case "userId": return userId;
                case "timestamp": return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString();
                default: throw new ArgumentException("no default parameter " + key);
            }
        }

        public float UnityPxToAndroidDP(float px) { return px / density; }

        /// <summary>Plays the video; on the next frame the game hears how it ended.</summary>
        public void showRewardedVideo(string mission)
        {
            Show("showRewardedVideo " + mission + (videoWatched ? " watched" : " failed"));
            string callback = videoWatched ? "showRewardedVideoBack" : "OnErrorBack";
            Engine.NextFrame(() => GameObject.Find("JavaAndUnity").SendMessage(callback, mission));
        }

        public void showInterstitialAd() { Show("showInterstitialAd"); }

        public void showFullInterstitialAd() { Show("showFullInterstitialAd"); }

        public void showCash() { Show("showCash"); }

        public void showApply() { Show("showApply"); }

        public void showGaoeTask() { Show("showGaoeTask"); }

        public void clickPortrait() { Show("clickPortrait"); }

        public void showSuspensionAward() { Show("showSuspensionAward"); }

        public void showLingqian() { Show("showLingqian"); }

        public void showWatchVideo() { Show("showWatchVideo"); }

        public void UnityCallJavaToSting(string text) { Show("UnityCallJavaToSting " + text); }
    }
}

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static com.company.product.OverrideUnityActivity currentActivity
        {
            get { return com.company.product.OverrideUnityActivity.instance; }
        }
    }
}
