/*
 * Shows or hides a help panel depending on the A/B flag from JavaAndUnity. Its button handlers
 * open policy pages in a UniWebView or toggle a feedback view. Start reads JavaAndUnity._instance,
 * which must already be set by that script's Awake. Each web page reuses a single UniWebView
 * component on this object.
 */
using UnityEngine;

public class HaapyTool : MonoBehaviour
{
    public GameObject FKView;
    private UniWebView curWebView = null;

    void Start()
    {
        // The feedback view always starts hidden, whichever branch follows.
        FKView.SetActive(false);
        // A true flag deactivates this whole object, so none of its buttons can be pressed. When
        // the native call fails the flag is false and the object stays active.
        if (JavaAndUnity._instance.GetAorB())
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onBtnGoYHXY()
    {
        ShowWeb("http://policy.example/H5/2048/user-policy.html");
    }


    public void onBtnGoYSXY()
    {
        ShowWeb("http://policy.example/H5/2048/2048-privacy-policy.html");
    }

    public void onBtnGoFK()
    {
        FKView.SetActive(true);
    }


    public void onBtnCloseFKView()
    {
        FKView.SetActive(false);
    }

    public void ShowWeb(string url)
    {
        // CreateWebView has to run first because it is what assigns curWebView.
        CreateWebView();
        curWebView.url = url;
        curWebView.Show();
        curWebView.Load();
    }

    /// <summary>
    /// The component on this object is reused. Handlers are taken off before they are added, so
    /// CloseWebView runs once per close however often ShowWeb is called.
    /// </summary>
    private void CreateWebView()
    {
        curWebView = GetComponent<UniWebView>();
        if (curWebView == null)
        {
            curWebView = gameObject.AddComponent<UniWebView>();
        }
        curWebView.OnWebViewShouldClose -= CloseWebView;
        curWebView.OnWebViewShouldClose += CloseWebView;

        curWebView.InsetsForScreenOreitation -= this.InsetsForScreenOreitation;
        curWebView.InsetsForScreenOreitation += this.InsetsForScreenOreitation;
        // Each time the view is prepared, the toolbar is hidden and the cache and cookies are
        // cleared, so every page load starts from an empty state.
        curWebView.toolBarShow = false;
        curWebView.CleanCache();
        curWebView.CleanCookie();
    }

    private void OnLoadComplete(UniWebView webView, bool success, string errorMessage)
    {
        Debug.Log("OnLoadComplete");
        if (success)
        {
            webView.Show();
        }
        else
        {
            Debug.Log("Something wrong in webview loading: " + errorMessage);
        }
    }

    private UniWebViewEdgeInsets InsetsForScreenOreitation(UniWebView webView, UniWebViewOrientation orientation)
    {
        // Returns an inset of 5 on every edge, whatever the orientation.
        return new UniWebViewEdgeInsets(5, 5, 5, 5);
    }

    private bool CloseWebView(UniWebView webView)
    {
        webView.Hide();
        // Hides the view and answers true to the close request.
        return true;
    }
}
