/*
 * Settings panel. On start it shows the vibration and music flags read through GM on the InnerBox
 * object, and the toggle methods flip those flags in PlayerPrefs while updating the labels, icons
 * and background audio. Other buttons open a page in a UniWebView on this object, show or hide the
 * feedback panel, close the settings view through UIControl, or quit.
 */
using UnityEngine;
using UnityEngine.UI;
public class mySetUp : MonoBehaviour
{
    AudioSource bgAudio;
    public Button voiceBtn;
    public Button shankBtn;
    public Sprite voiceOpenImg;
    public Sprite voiceCloseImg;
    public Sprite shankOpenImg;
    public Sprite shankCloseImg;
    public Text voiceText;
    public Text shankText;
    public Text uidText;
    public GameObject FKView;
    UniWebView curWebView;
    // Start is called before the first frame update
    void Start()
    {
        GameObject mainCamera = GameObject.FindGameObjectsWithTag("MainCamera")[0];
        Component[] components = mainCamera.GetComponents(typeof(AudioSource));
        // Takes the fifth AudioSource on the main camera as the background music, so the order of
        // that camera's AudioSource components matters.
        bgAudio = (AudioSource)components[4];
        GameObject innBox = GameObject.FindGameObjectsWithTag("InnerBox")[0];
        if (innBox.GetComponent<GM>().vibrate())
        {
            shankText.text = "震动:开";
            shankBtn.GetComponent<Image>().sprite = shankOpenImg;
        }
        else
        {
            shankText.text = "震动:关";
            shankBtn.GetComponent<Image>().sprite = shankCloseImg;
        }
        if (innBox.GetComponent<GM>().musicBg())
        {
            // Play and Pause are guarded by isPlaying, so opening the panel does not restart music
            // that is already playing.
            if (!bgAudio.isPlaying)
            {
                bgAudio.Play();
            }
            voiceText.text = "声音:开";
            voiceBtn.GetComponent<Image>().sprite = voiceOpenImg;
        }
        else
        {
            if (bgAudio.isPlaying)
            {
                bgAudio.Pause();
            }
            voiceText.text = "声音:关";
            voiceBtn.GetComponent<Image>().sprite = voiceCloseImg;
        }
        uidText.text = "用户ID:" + JavaAndUnity._instance.GetDefaultParms("userId");
    }
    // Update is called once per frame
    void Update()
    {
    }
    public void setVibrate()//设置震动
    {
        GameObject innBox = GameObject.FindGameObjectsWithTag("InnerBox")[0];
        // Reads the current flag from GM and writes the opposite to the PlayerPrefs key vibrate,
        // with 1 for on and 0 for off.
        if (innBox.GetComponent<GM>().vibrate())//开着的
        {
            PlayerPrefs.SetInt("vibrate", 0);
            shankText.text = "震动:关";
            shankBtn.GetComponent<Image>().sprite = shankCloseImg;
        }
        else//关着的
        {
            PlayerPrefs.SetInt("vibrate", 1);
            shankText.text = "震动:开";
            shankBtn.GetComponent<Image>().sprite = shankOpenImg;
        }
    }
    public void setMusic()//设置音乐
    {

        GameObject innBox = GameObject.FindGameObjectsWithTag("InnerBox")[0];
        if (innBox.GetComponent<GM>().musicBg())//开着的
        {
            if (bgAudio.isPlaying)
            {
                bgAudio.Pause();
            }
            // Music is stored under the key music, with 0 for off and 1 for on.
            PlayerPrefs.SetInt("music", 0);
            voiceText.text = "声音:关";
            voiceBtn.GetComponent<Image>().sprite = voiceCloseImg;
        }
        else//关着的
        {
            if (!bgAudio.isPlaying)
            {
                bgAudio.Play();
            }
            PlayerPrefs.SetInt("music", 1);
            voiceText.text = "声音:开";
            voiceBtn.GetComponent<Image>().sprite = voiceOpenImg;

        }

    }

    public void onBtnGoYHXY()
    {
        ShowWeb("http://policy.example/H5/2048/user-policy.html");
    }
    public void onBtnGoYSXY()
    {
        ShowWeb("http://policy.example/H5/2048/2048-privacy-policy.html");
    }
    public void onBtnGoHelp()
    {
        ShowWeb("https://www.baidu.com/");
    }
    public void onBtnGoFK()//意见反馈
    {
        FKView.SetActive(true);
    }
    public void onBtnCloseFKView()
    {
        FKView.SetActive(false);
    }
    public void onBtnCloseSetup()
    {
        UIControl._instace.CloseUIView("SetView");
    }
    public void onBtnQuitGame()
    {
        Application.Quit();
    }
    /// <summary>
    /// Each call reconfigures the same component and then sets the url, shows the view and loads
    /// the page.
    /// </summary>
    public void ShowWeb(string url)//临时添加
    {
        CreateWebView();
        curWebView.url = url;
        curWebView.Show();
        curWebView.Load();
    }
    private void CreateWebView()
    {
        curWebView = GetComponent<UniWebView>();
        if (curWebView == null)
        {
            curWebView = gameObject.AddComponent<UniWebView>();
        }
        // Removing each handler before adding it keeps exactly one subscription per handler across
        // repeated ShowWeb calls.
        curWebView.OnWebViewShouldClose -= CloseWebView;
        curWebView.OnWebViewShouldClose += CloseWebView;
        curWebView.InsetsForScreenOreitation -= InsetsForScreenOreitation;
        curWebView.InsetsForScreenOreitation += InsetsForScreenOreitation;
        curWebView.toolBarShow = false;
        // Cache and cookies are cleared on every ShowWeb, so no web session carries over between
        // pages.
        curWebView.CleanCache();
        curWebView.CleanCookie();
    }

    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        Debug.Log("OnLoadCompleteTwo");
        if (success)
        {
            webView.Show();

        }
        else
        {
            Debug.Log("Something wrong in webview loading: " + errorMessage);
        }
    }
    /// <summary>
    /// Keeps a 5-unit inset on every edge for any orientation.
    /// </summary>
    private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        return new UniWebViewEdgeInsets(5, 5, 5, 5);
    }
    /// <summary>
    /// Hides the view and returns true, which lets the web view close when the user asks it to.
    /// </summary>
    private bool CloseWebView(UniWebView webView)
    {
        webView.Hide();

        return true;
    }
}
