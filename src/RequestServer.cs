/*
 * Talks to a JSON backend over HTTP POST. Each public Post_ method builds a body from device
 * parameters, a timestamp and a signature, and passes it through Form_Conversion. HttpPost sends
 * it, and on success DispatchInfo maps the endpoint path back to one of eight events carrying the
 * raw response text. Awake publishes the singleton and shows a loading view that ShowLoadingView
 * hides after two seconds, setting background music at the same time. Start sends the home page
 * request when GetAorB() is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using LitJson;
using UnityEngine;
using UnityEngine.Networking;

public class RequestServer : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other scripts reach the single instance through it.
    /// </summary>
    public static RequestServer _instance;

    //LoadingView
    public GameObject LoadingView;

    //接口域名
    public string _Domain = "https://api.hp2048.example";
    //接口
    private string home_page = "/hp/api/v1/home_page";
    private string redEnvelopeList = "/hp/api/v1/redEnvelope/list";
    private string redEnvelopeNext = "/hp/api/v1/redEnvelope/next";
    private string redEnvelopeSubmit = "/hp/api/v1/redEnvelope/submit";
    private string combine = "/hp/api/v1/combine";
    private string ops = "/hp/api/v1/prop/ops";
    private string top = "/hp/api/v1/home/top";
    private string check = "/hp/api/v1/prop/check";

    /// <summary>
    /// Each event receives the raw response text of its endpoint. The matching path field is both
    /// appended to _Domain for the request and compared in DispatchInfo, so each path must stay
    /// distinct from the others.
    /// </summary>
    public event EventDispatch Home_page_Handler;
    public event EventDispatch RedEnvelopeList_Handler;
    public event EventDispatch RedEnvelopeNext_Handler;
    public event EventDispatch RedEnvelopeSubmit_Handler;
    public event EventDispatch Combine_Handler;
    public event EventDispatch OPS_Handler;
    public event EventDispatch TOP_Handler;
    public event EventDispatch CHECK_Handler;

    private void Awake()
    {
        _instance = this;
        // Shown at once; ShowLoadingView hides it two seconds later.
        this.LoadingView.SetActive(true);
        StartCoroutine("ShowLoadingView");

    }

    public static long GetTimestamp()
    {
        // Milliseconds since the Unix epoch in UTC. For example, 1.5 seconds after midnight on 1
        // January 1970 UTC gives 1500.
        TimeSpan ts = DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1);
        return (long)ts.TotalMilliseconds;
    }

    IEnumerator ShowLoadingView()
    {
        yield return new WaitForSeconds(2);

        LoadingView.SetActive(false);

        var cameras = GameObject.FindGameObjectsWithTag("MainCamera");
        // Takes the fifth AudioSource (index 4) on the first object tagged MainCamera, so that
        // camera needs at least five AudioSource components in a fixed order. VibrateBtnController
        // picks the same one.
        Component[] components = cameras[0].GetComponents(typeof(AudioSource));
        AudioSource bgAudio = (AudioSource)components[4];
        // Playback follows GM.musicBg() on the first InnerBox-tagged object: play if it is true
        // and not already playing, pause if it is false and playing.
        if (GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().musicBg())
        {
            if (!bgAudio.isPlaying)
            {
                bgAudio.Play();
            }
        }
        else
        {
            if (bgAudio.isPlaying)
            {
                bgAudio.Pause();
            }
        }
    }
    
    void Start()
    {
        // The home page request is sent at start only when GetAorB() returns true.
        if (JavaAndUnity._instance.GetAorB())
        {
            Post_Home_Page();
        }
    }

    void Update()
    {
      
    }

    #region Request

    /// <summary>
    /// Sends a GET to the full url given and logs failures. The response is not dispatched.
    /// </summary>
    private IEnumerator HttpGet(string url)
    {
        UnityWebRequest www = UnityWebRequest.Get(url);
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log("GET失败:" + www.error);
        }
    }
 

    private IEnumerator HttpPost(string apiUrl, string jsonD)
    {
        //拼接url
        string URL = _Domain + apiUrl;
        //获取数据
        byte[] bodyRaw = Encoding.UTF8.GetBytes(jsonD);
        // The URL is the domain plus apiUrl, but only apiUrl is passed to DispatchInfo, because
        // dispatch matches on the path fields.
        UnityWebRequest requestPost = new UnityWebRequest(URL, "POST");
        requestPost.uploadHandler = new UploadHandlerRaw(bodyRaw);
        requestPost.downloadHandler = new DownloadHandlerBuffer();
        // Timeout is in seconds.
        requestPost.timeout = 60;
        requestPost.SetRequestHeader("Content-Type", "application/json;charset=utf-8");

    
        //发送
        yield return requestPost.SendWebRequest();
        // On a network or HTTP error only the error is logged and no event is raised.
        if (requestPost.isNetworkError || requestPost.isHttpError)
        {
            Debug.Log(requestPost.error);
        }
        else
        {
            string serverBack = requestPost.downloadHandler.text;
            //分发～
            DispatchInfo(apiUrl, serverBack);
        }
        // Runs on both branches once the request has finished.
        requestPost.Dispose();
    }

    /// <summary>
    /// Downloads a texture from a fixed URL into a local variable.
    /// </summary>
    IEnumerator GetTexture()
    {
        UnityWebRequest www = UnityWebRequestTexture.GetTexture("https://c-ssl.duitang.com/uploads/item/201706/10/20170610192627_yhAMN.thumb.1000_0.jpeg");
        yield return www.SendWebRequest();


        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Texture myTexture = ((DownloadHandlerTexture)www.downloadHandler).texture;
        }
    }

    /// <summary>
    /// Posts a multipart form with one data section and one file section to a fixed URL, then logs
    /// the outcome.
    /// </summary>
    private IEnumerator Upload()
    {
        List<IMultipartFormSection> formData = new List<IMultipartFormSection>();
        formData.Add(new MultipartFormDataSection("field1=foo&field2=bar"));
        formData.Add(new MultipartFormFileSection("my file data", "myfile.txt"));

        UnityWebRequest www = UnityWebRequest.Post("http://www.my-server.com/myform", formData);
        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Form upload complete!");
        }
    }


    #endregion

    #region 接口,读取数据

    /// <summary>
    /// 1 首页数据
    /// </summary>
    public void Post_Home_Page()
    {

        // Every Post_ method builds the same base body: device_id, platform, package_name,
        // version_code, channel and userId from GetDefaultParmsForUnity, plus a timestamp. The
        // sign is computed by Md5Ad from that timestamp's string form, so it changes with each
        // request.
        JsonData data = new JsonData();
        JsonData defaultParmas = JavaAndUnity._instance.GetDefaultParmsForUnity();
        data["device_id"] = defaultParmas["device_id"];
        data["platform"] = defaultParmas["platform"];
        data["package_name"] = defaultParmas["package_name"];
        data["version_code"] = defaultParmas["version_code"];
        data["channel"] = defaultParmas["channel"];
        data["timestamp"] = JavaAndUnity._instance.GetDefaultParms("timestamp");
        data["sign"] = JavaAndUnity._instance.Md5Ad(data["timestamp"].ToString());
        data["userId"] = defaultParmas["userId"];
        // The JSON text goes through Form_Conversion before it is posted.
        string jsonData = Form_Conversion(data.ToJson());
        StartCoroutine(HttpPost(home_page, jsonData));
    }

    public void Post_RedEnvelope_List(int lv = -1)
    {

        JsonData data = new JsonData();
        JsonData defaultParmas = JavaAndUnity._instance.GetDefaultParmsForUnity();
        data["device_id"] = defaultParmas["device_id"];
        data["platform"] = defaultParmas["platform"];
        data["package_name"] = defaultParmas["package_name"];
        data["version_code"] = defaultParmas["version_code"];
        data["channel"] = defaultParmas["channel"];
        data["userId"] = defaultParmas["userId"];
        data["timestamp"] = JavaAndUnity._instance.GetDefaultParms("timestamp");
        data["sign"] = JavaAndUnity._instance.Md5Ad(data["timestamp"].ToString());
        // A level above zero is sent as given; the default -1, or zero, falls back to GM.lv of the
        // first InnerBox object. Here level is sent as a number, while Post_RedEnvelopeNext sends
        // it as a string.
        if (lv > 0)
        {
            data["level"] = lv;
        }
        else
        {
            data["level"] = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().lv;
        }
        
        
        
        string jsonData = Form_Conversion(data.ToJson());
        StartCoroutine(HttpPost(redEnvelopeList, jsonData));
    }

    public void Post_RedEnvelopeNext(TouchUIType touchUIType, string parms, int otherLV = -1, int newNumber = -1)
    {
        int lv = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().lv;


        JsonData data = new JsonData();
        JsonData defaultParmas = JavaAndUnity._instance.GetDefaultParmsForUnity();
        data["device_id"] = defaultParmas["device_id"];
        data["platform"] = defaultParmas["platform"];
        data["package_name"] = defaultParmas["package_name"];
        data["version_code"] = defaultParmas["version_code"];
        data["channel"] = defaultParmas["channel"];
        data["userId"] = defaultParmas["userId"];
        data["timestamp"] = JavaAndUnity._instance.GetDefaultParms("timestamp");
        data["sign"] = JavaAndUnity._instance.Md5Ad(data["timestamp"].ToString());

        // Level depends on the caller's type. BottomUISuspend sends otherLV, MainUISuspend the
        // current GM level, and AutoLevelUp the level below it (lv 5 gives "4"). NewNumberGet
        // sends an empty level plus firstNumber. Any other type sends no level key.
        if (touchUIType == TouchUIType.BottomUISuspend)
        {
            data["level"] = otherLV.ToString();
        }
        else if (touchUIType == TouchUIType.MainUISuspend)
        {
            data["level"] = lv.ToString();
        }
        else if (touchUIType == TouchUIType.AutoLevelUp)
        {
            data["level"] = (lv - 1).ToString();
        }
        else if(touchUIType == TouchUIType.NewNumberGet)
        {
            data["level"] = "";
            data["firstNumber"] = newNumber;
        }

        data["missionId"] = parms;
        string jsonData = Form_Conversion(data.ToJson());
        StartCoroutine(HttpPost(redEnvelopeNext, jsonData));
    }

    public void Post_RedEnvelopeSubmit(TouchUIType touchUIType, string rewardF ,string parms, bool canUseLevelParms, int UIViewType, int firstNumber = 0, bool isMultiply = false)
    {
        JsonData data = new JsonData();
        JsonData defaultParmas = JavaAndUnity._instance.GetDefaultParmsForUnity();
        int lv = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().lv;
        data["device_id"] = defaultParmas["device_id"];
        data["platform"] = defaultParmas["platform"];
        data["package_name"] = defaultParmas["package_name"];
        data["version_code"] = defaultParmas["version_code"];
        data["channel"] = defaultParmas["channel"];
        data["userId"] = defaultParmas["userId"];
        data["timestamp"] = JavaAndUnity._instance.GetDefaultParms("timestamp");
        data["sign"] = JavaAndUnity._instance.Md5Ad(data["timestamp"].ToString());

        // Level is set in two passes: first lv - 1 or passReward's tempLv, then UIViewType 3 or 4
        // overwrites it, so UIViewType wins. Example: lv 7 with canUseLevelParms true and
        // UIViewType 3 sends level 7 as a number, not "6".
        if (canUseLevelParms)
        {
            data["level"] = (lv - 1).ToString();
        }
        else
        {
            // Needs a GameObject named passReward with a passRewardAndSuspend component whenever
            // canUseLevelParms is false, even if UIViewType later overwrites the level.
            data["level"] = GameObject.Find("passReward").GetComponent<passRewardAndSuspend>().tempLv;
        }

        if (UIViewType == 3)
        {
            data["level"] = lv;
        }
        else if (UIViewType == 4)
        {
            data["level"] = "";
            data["firstNumber"] = firstNumber; //第一个数3,6
            data["isMultiply"] = isMultiply;//是否是乘法
        }

        
        // reward and missionId are added on every path, after the level logic.
        data["reward"] = rewardF;//报酬

        data["missionId"] = parms;
        string jsonData = Form_Conversion(data.ToJson());
        StartCoroutine(HttpPost(redEnvelopeSubmit, jsonData));
        
    }

    /// <summary>
    /// 5,提交在一起
    /// </summary>
    /// <param name="Count">Count</param>
    public void Post_Combine(int Count)
    {
        JsonData data = new JsonData();
        JsonData defaultParmas = JavaAndUnity._instance.GetDefaultParmsForUnity();
        data["device_id"] = defaultParmas["device_id"];
        data["platform"] = defaultParmas["platform"];
        data["package_name"] = defaultParmas["package_name"];
        data["version_code"] = defaultParmas["version_code"];
        data["channel"] = defaultParmas["channel"];
        data["userId"] = defaultParmas["userId"];
        data["timestamp"] = JavaAndUnity._instance.GetDefaultParms("timestamp");
        data["sign"] = JavaAndUnity._instance.Md5Ad(data["timestamp"].ToString());
        // Count is sent unchanged under the key count.
        data["count"] = Count;
        string jsonData = Form_Conversion(data.ToJson());
        StartCoroutine(HttpPost(combine, jsonData));
    }

    /// <summary>
    /// 6 道具操作
    /// </summary>
    public void Post_OPS(int opsType, int itemType, string missionId)
    {
        JsonData data = new JsonData();
        JsonData defaultParmas = JavaAndUnity._instance.GetDefaultParmsForUnity();
        data["device_id"] = defaultParmas["device_id"];
        data["platform"] = defaultParmas["platform"];
        data["package_name"] = defaultParmas["package_name"];
        data["version_code"] = defaultParmas["version_code"];
        data["channel"] = defaultParmas["channel"];
        data["userId"] = defaultParmas["userId"];
        data["timestamp"] = JavaAndUnity._instance.GetDefaultParms("timestamp");
        data["sign"] = JavaAndUnity._instance.Md5Ad(data["timestamp"].ToString());
        data["missionId"] = missionId;
        data["opsType"] = opsType;
        // itemType goes out under the key type, the same key Post_OPSCANUSE uses for pType.
        data["type"] = itemType; 

        string jsonData = Form_Conversion(data.ToJson());
        StartCoroutine(HttpPost(ops, jsonData));
    }

    /// <summary>
    /// 7 Top数据
    /// </summary>
    public void Post_TOP()
    {

        JsonData data = new JsonData();
        JsonData defaultParmas = JavaAndUnity._instance.GetDefaultParmsForUnity();
        data["device_id"] = defaultParmas["device_id"];
        data["platform"] = defaultParmas["platform"];
        data["package_name"] = defaultParmas["package_name"];
        data["version_code"] = defaultParmas["version_code"];
        data["channel"] = defaultParmas["channel"];
        data["timestamp"] = JavaAndUnity._instance.GetDefaultParms("timestamp");
        data["sign"] = JavaAndUnity._instance.Md5Ad(data["timestamp"].ToString());
        data["userId"] = defaultParmas["userId"];
        string jsonData = Form_Conversion(data.ToJson());
        StartCoroutine(HttpPost(top, jsonData));
    }


    /// <summary>
    /// 8 道具广告验证
    /// </summary>
    public void Post_OPSCANUSE(int pType,string missionId)
    {

        JsonData data = new JsonData();
        JsonData defaultParmas = JavaAndUnity._instance.GetDefaultParmsForUnity();
        data["device_id"] = defaultParmas["device_id"];
        data["platform"] = defaultParmas["platform"];
        data["package_name"] = defaultParmas["package_name"];
        data["version_code"] = defaultParmas["version_code"];
        data["channel"] = defaultParmas["channel"];
        data["timestamp"] = JavaAndUnity._instance.GetDefaultParms("timestamp");
        data["sign"] = JavaAndUnity._instance.Md5Ad(data["timestamp"].ToString());
        data["userId"] = defaultParmas["userId"];
        data["type"] = pType;
        data["missionId"] = missionId;
        string jsonData = Form_Conversion(data.ToJson());
        StartCoroutine(HttpPost(check, jsonData));
    }

    #endregion



    public string Form_Conversion(string begin)
    {
        string pattern = "(?i)\\\\[uU]([0-9a-f]{4})";
        string result = new Regex(pattern).Replace(begin, m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString());
        return result;
    }



    /// <summary>
    /// Maps the endpoint path back to its event and passes the raw response text; a path that
    /// matches none of the fields is ignored. Each event is raised without a null check, so a
    /// handler must be subscribed before the response for its endpoint arrives.
    /// </summary>
    public void DispatchInfo(string apiUrl,string serverBackInfo)
    {
        if (apiUrl == home_page)//1
        {
            Home_page_Handler(serverBackInfo);
        }
        else if (apiUrl == redEnvelopeList)//2
        {
            RedEnvelopeList_Handler(serverBackInfo);
        }
        else if(apiUrl == redEnvelopeNext)//3
        {
            RedEnvelopeNext_Handler(serverBackInfo);
        }
        else if (apiUrl == redEnvelopeSubmit)//4
        {
            RedEnvelopeSubmit_Handler(serverBackInfo);
        }
        else if (apiUrl == combine) //5
        {
            Combine_Handler(serverBackInfo);
        }
        else if (apiUrl == ops) //6
        {
            OPS_Handler(serverBackInfo);
        }
        else if (apiUrl == top) //7
        {
            TOP_Handler(serverBackInfo);
        }
        else if (apiUrl == check) //8
        {
            CHECK_Handler(serverBackInfo);
        }

    }   
}
