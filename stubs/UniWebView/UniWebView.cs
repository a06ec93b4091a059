// Stand-in for the UniWebView plug-in (a native web view): it keeps the url, the tool-bar flag, the two
// start settings and the visibility, and prints what it loads and shows.
using System;
using System.IO;
using UnityEngine;

public enum UniWebViewOrientation { Portrait, LandScape }

public struct UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
    {
        top = aTop;
        left = aLeft;
        bottom = aBottom;
        right = aRight;
    }

    public override string ToString() { return "(" + top + ", " + left + ", " + bottom + ", " + right + ")"; }
}

public class UniWebView : MonoBehaviour
{
    public delegate bool WebViewShouldCloseDelegate(UniWebView webView);
    public delegate UniWebViewEdgeInsets InsetsForScreenOrientationDelegate(UniWebView webView, UniWebViewOrientation orientation);

    public event WebViewShouldCloseDelegate OnWebViewShouldClose;
    public event InsetsForScreenOrientationDelegate InsetsForScreenOreitation;

    public string url;
    public bool toolBarShow;
    public bool loadOnStart;
    public bool autoShowWhenLoadComplete;

    public bool visible { get; private set; }

    void Start()
    {
        if (!loadOnStart) return;
        Load();
        if (autoShowWhenLoadComplete) Show();
    }

    public void Load()
    {
        string content = url != null && url.StartsWith("file://") ? File.ReadAllText(new Uri(url).LocalPath) : null;
        Debug.Log("UniWebView Load " + url + (content != null ? " (" + content.Length + " chars) " + string.Join(" ", content.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)) : ""));
    }

    public void LoadHTMLString(string htmlString, string baseUrl)
    {
        Debug.Log("UniWebView LoadHTMLString " + htmlString);
    }

    string Insets()
    {
        return InsetsForScreenOreitation == null ? "" : " insets " + InsetsForScreenOreitation(this, UniWebViewOrientation.Portrait);
    }

    public void Show()
    {
        visible = true;
        Debug.Log("UniWebView Show " + url + " toolbar " + toolBarShow + Insets());
    }

    public void Hide()
    {
        visible = false;
        Debug.Log("UniWebView Hide " + url + Insets());
    }

    public void CleanCache() { Debug.Log("UniWebView CleanCache"); }

    public void CleanCookie() { Debug.Log("UniWebView CleanCookie"); }

    /// <summary>The user closes the page (back key or tool bar): the game is asked whether it should close; if so it is hidden.</summary>
    public void UserClose()
    {
        bool close = OnWebViewShouldClose == null || OnWebViewShouldClose(this);
        Debug.Log("UniWebView user close: " + (close ? "closes" : "stays"));
        if (close && visible) Hide();
    }
}

public static class UniWebViewHelper
{
    /// <summary>A file URL into the folder Application.streamingAssetsPath names.</summary>
    public static string streamingAssetURLForPath(string path)
    {
        return new Uri(Path.Combine(Application.streamingAssetsPath, path)).AbsoluteUri;
    }
}
