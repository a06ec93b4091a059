/*
 * Bridges Unity and the Android activity. Each outgoing call gets the activity's static "instance"
 * through AndroidJavaClass and calls a method on it by name. Any exception is logged and replaced
 * by a fallback value. The incoming methods take string payloads and pass them to game objects
 * found by tag or by name. Awake caches the default parameters once, and Md5Ad hashes some of them
 * together with a timestamp.
 */
using UnityEngine;
using LitJson;
using System.Security.Cryptography;
using System.Text;

public class JavaAndUnity : MonoBehaviour
{

    /// <summary>
    /// Set in Awake; HaapyTool and the incoming handlers depend on it already being assigned.
    /// </summary>
    public static JavaAndUnity _instance;

    /// <summary>
    /// Caches the result of the last GetAorB or SetAorB call.
    /// </summary>
    public bool AorB;

    public JsonData normalParam;

    private MD5 md5Hash;


    /// <summary>
    /// Raised with the mission id when a rewarded video for NEWNUMBER comes back.
    /// </summary>
    public event EventDispatch MoreNewNumber_Handler;

    /// <summary>
    /// Raised with the raw info string whenever an ad fails.
    /// </summary>
    public event EventDispatch AdErrorBack_Handler;


    void Awake()
    {
        _instance = this;
        // Each key needs its own native call. When the native side is unavailable, every value
        // becomes "error".
        normalParam = new JsonData();
        normalParam["channel"] = GetDefaultParms("channel");
        normalParam["device_id"] = GetDefaultParms("device_id");
        normalParam["package_name"] = GetDefaultParms("package_name");
        normalParam["platform"] = GetDefaultParms("platform");
        normalParam["version_code"] = GetDefaultParms("version_code");
        normalParam["userId"] = GetDefaultParms("userId");
        normalParam["sign"] = GetDefaultParms("sign");
        normalParam["timestamp"] = GetDefaultParms("timestamp");
    }

    public string Md5Ad(string times)
    {
        md5Hash = MD5.Create();
        // Joins channel, package name, device id and the given timestamp in a fixed order. The
        // hash depends on this exact text, separators included.
        string fullString = "channel=" + ((normalParam["channel"])) + "&package_name=" + ((normalParam["package_name"])) + "&device_id" + ((normalParam["device_id"])) + "&timestamp" + times;


        return GetMD5Hash(md5Hash, fullString);
    }

    /// <summary>
    /// 获取MD5
    /// </summary>
    /// <param name="md5Hash"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    string GetMD5Hash(MD5 md5Hash, string input)
    {

        // Convert the input string to a byte array and compute the hash.
        byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

        // Create a new Stringbuilder to collect the bytes
        // and create a string.
        StringBuilder sBuilder = new StringBuilder();

        // Loop through each byte of the hashed data 
        // and format each one as a hexadecimal string.
        for (int i = 0; i < data.Length; i++)
        {
            // "x2" writes two lowercase hex digits per byte, so a 16-byte MD5 digest gives a
            // 32-character string.
            sBuilder.Append(data[i].ToString("x2"));
        }

        // Return the hexadecimal string.
        return sBuilder.ToString();
    }

    public void SetAorB(bool AorBType)
    {
        // Writes to the static instance rather than to this.
        _instance.AorB = AorBType;
    }

    public bool GetAorB()
    {
        try
        {
            AndroidJavaClass ajc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            AndroidJavaObject instance = ajc.GetStatic<AndroidJavaObject>("instance");
            // The assignment caches the native result in AorB and returns it in one step.
            return _instance.AorB = instance.Call<bool>("getIsCheck");
        }
        catch (System.Exception e)
        {
            Debug.Log("获取a/b面失败:" + e);
            // On failure, for example when not running on Android, the flag falls back to false.
            return _instance.AorB = false;
        }
    }

    public void SetHeadIcon(string headUrl)
    {
        // Expects an object named PlayerIcon that carries a HeadPortraitBtnController; without it
        // this line throws.
        GameObject.Find("PlayerIcon").GetComponent<HeadPortraitBtnController>().portraitImageUrl(headUrl);
    }


    public string GetDefaultParms(string Key)
    {
        try
        {
            AndroidJavaClass ajc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            AndroidJavaObject instance = ajc.GetStatic<AndroidJavaObject>("instance");
            return instance.Call<string>("GetDefaultParms", Key);
        }
        catch (System.Exception e)
        {
            Debug.Log("获取Key失败:" + e);
            // The sentinel "error" is what gets stored in normalParam when the call fails.
            return "error";
        }
    }
    //px dp的转换
    public float UnityPxToAndroidDP(float px)
    {
        try
        {
            AndroidJavaClass ajc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            AndroidJavaObject instance = ajc.GetStatic<AndroidJavaObject>("instance");


            return instance.Call<float>("UnityPxToAndroidDP", px);
        }
        catch (System.Exception e)
        {
            Debug.Log("获取Dp失败:" + e);
            // Returns -1 so that callers can tell a failed conversion apart from a real value.
            return -1;
        }

    }

    public JsonData GetDefaultParmsForUnity()
    {
        return normalParam;
    }


    /// <summary>
    /// 信息流广告回调
    /// </summary>
    /// <param name="info"></param>
    public void OnSetMainProgress(string info)
    {
        Debug.Log("返回来的值 " + info);
        // Expects JSON that has "money" and "progress" keys. For example,
        // {"progress":0.5,"money":1.2} passes 0.5 and 1.2 to float.Parse.
        JsonData json = JsonMapper.ToObject(info);
        string money = json["money"].ToString();
        string progress = json["progress"].ToString();
        // Uses the first object tagged InnerBox as the holder of GM.
        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().setMainUpRewardPro(float.Parse(progress), float.Parse(money));

        // A full-screen interstitial follows the progress update only when ADConfig allows it for
        // "1".
        if (ADConfig._instance.quanPingIsShow("1"))
        {
            showFullInterstitialAd();
        }



    }

    //广告播放失败的回调
    public void OnErrorBack(string info)
    {
        Debug.Log("广告加载失败返回来的值 " + info);
        // Subscribers are notified before the item-specific handling below.
        AdErrorBack_Handler?.Invoke(info);
        if (info == MissionId.LEFTITEMGET)
        {
            // Both item ids end the item flow the same way.
            GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().ItemHappyGetOver();   
        }
        else if (info == MissionId.RIGHTITEMGET)
        {
            GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().ItemHappyGetOver();
        }
        
    }



    /// <summary>
    /// 显示插屏广告
    /// </summary>
    public void showInterstitialAd()
    {
        try
        {
            AndroidJavaClass ajc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            AndroidJavaObject instance = ajc.GetStatic<AndroidJavaObject>("instance");


            instance.Call("showInterstitialAd");
        }
        catch (System.Exception e)
        {

            Debug.Log("获取showInterstitialAd失败:" + e);
        }

    }

    /// <summary>
    /// 显示全屏插屏广告
    /// </summary>
    public void showFullInterstitialAd()
    {
        try
        {
            AndroidJavaClass ajc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            AndroidJavaObject instance = ajc.GetStatic<AndroidJavaObject>("instance");


            instance.Call("showFullInterstitialAd");
        }
        catch (System.Exception e)
        {

            Debug.Log("获取loadFullInterstitialAd失败:" + e);
        }

    }

    /// <summary>
    /// 播放激励视频广告
    /// </summary>
    /// <param name="parms">Parms.</param>
    public void showRewardedVideo(string parms)
    {
        try
        {
            AndroidJavaClass ajc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            AndroidJavaObject instance = ajc.GetStatic<AndroidJavaObject>("instance");


            instance.Call("showRewardedVideo", parms);
        }
        catch (System.Exception e)
        {

            Debug.Log("获取showInterstitialAd失败:" + e);
        }

    }

    /// <summary>
    /// 播放激励视频广告 回调
    /// </summary>
    /// <param name="info"></param>
    public void showRewardedVideoBack(string info)
    {
        Debug.Log("激励视频返回：" + info);
        // info holds a MissionId value. Each recognised id sends the reward to its own receiver;
        // any other id only reaches Post_TOP.
        if (info == MissionId.SUSPEND)
        {
            //挂机
            GameObject.Find("RedPackView").GetComponent<RedPackView>().GetServerReward(TouchUIType.MainUISuspend, MissionId.SUSPEND, 3);
        }
        else if (info == MissionId.LEVELUP)
        {
            //自动升级
            GameObject.Find("RedPackView").GetComponent<RedPackView>().GetServerReward(TouchUIType.AutoLevelUp, MissionId.LEVELUP, 2);

        }
        else if (info == MissionId.NEWNUMBER)
        {
            MoreNewNumber_Handler(info);
        }
        else if (info == MissionId.LEFTITEMGET)
        {
            GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().ShowADBackForItem(info);
        }
        else if (info == MissionId.RIGHTITEMGET)
        {
            GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().ShowADBackForItem(info);
        }

        // Runs after every rewarded-video callback, whether or not the id matched.
        RequestServer._instance.Post_TOP();
    }

}
