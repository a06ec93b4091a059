using System.Collections.Generic;  //C#集合命名空间
using UnityEngine;

public class LocalHTMLSceneManager : MonoBehaviour
{
    public string fileName;
    public string htmlText;
    public void LoadFromFile()//加载文件
    {
        UniWebView webview = CreateWebView();
        // fileName is a path inside StreamingAssets.
        webview.url = UniWebViewHelper.streamingAssetURLForPath(fileName);
        webview.Load();
        webview.Show();
    }
    public void LoadFromText()//加载文本
    {
        UniWebView webview = CreateWebView();
        // A null base URL is passed with the HTML text.
        webview.LoadHTMLString(htmlText, null);
        webview.Show();
    }
    UniWebView CreateWebView()//创建网页
    {
        // Reuses the object named WebView if one exists, and its UniWebView component if it has
        // one.
        GameObject go = GameObject.Find("WebView");
        if (go == null)
        {
            go = new GameObject("WebView");
        }
        UniWebView webview = go.GetComponent<UniWebView>();
        if (webview == null)
        {
            webview = go.AddComponent<UniWebView>();
        }
        webview.toolBarShow = true;
        return webview;
    }
}
