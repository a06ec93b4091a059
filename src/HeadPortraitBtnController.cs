/*
 * Shows the avatar and the settings button only when JavaAndUnity._instance.GetAorB() is true, and
 * then loads any cached avatar URL from PlayerPrefs. Tapping the portrait asks the host activity
 * to handle the tap until an image has loaded. The host later delivers a URL to portraitImageUrl,
 * which caches it and downloads the image. GetImageByWWW and GetImageByUnityWebRequest are general
 * helpers that load any image URL into a given Image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;
using System.Text;



public class HeadPortraitBtnController : MonoBehaviour
{
	public Image image;

	public GameObject mainSetIcon;

	/// <summary>
	/// Avatar URL read from PlayerPrefs in Start.
	/// </summary>
	private string headUrl;

	/// <summary>
	/// Set once an avatar sprite has been assigned; from then on clickPortraitBtn returns at once.
	/// </summary>
	private bool isLoadHead;
    // Start is called before the first frame update
    void Start()
    {

        if (JavaAndUnity._instance.GetAorB())
        {
			//头像显示
			this.gameObject.SetActive(true);

			//设置按钮显示
			mainSetIcon.SetActive(true);

			//头像加载
			
			headUrl = PlayerPrefs.GetString("headUrl");
			// A missing key gives an empty string, so no download starts on first launch.
			if (!string.IsNullOrEmpty(headUrl))
			{
				StartCoroutine(loadPortraitImage(headUrl));
			}
		}
        else
        {

			//头像隐藏
			this.gameObject.SetActive(false);

			//设置按钮隐藏
			mainSetIcon.SetActive(false);
		}
      
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	public void onOpenSet()
    {

		UIControl._instace.OpenUIView("SetView");

	}


    public void clickPortraitBtn()
    {

		if(isLoadHead)
        {
			return;
        }

		try
        {
			// A bridge exception is logged and not rethrown, so a failed call leaves the button
			// usable for another try.
			AndroidJavaClass jc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
			jc.GetStatic<AndroidJavaObject>("instance").Call("clickPortrait");
		}
        catch (Exception e)
        {
			Debug.Log("头像错误"+e);
		}
    }


	public void portraitImageUrl(string img_url)
    {

		// Saves and downloads only when no URL is cached or the new URL differs, so sending the
		// same URL twice does nothing the second time.
		if (PlayerPrefs.GetString("headUrl") == "" || PlayerPrefs.GetString("headUrl") == null || img_url != PlayerPrefs.GetString("headUrl"))
		{

			PlayerPrefs.SetString("headUrl", img_url);
			StartCoroutine(this.loadPortraitImage(img_url));

		}
	}



	private IEnumerator loadPortraitImage(string url)
	{
		WWW www = new WWW(url);//创建www类  
		yield return www;//返回www对象  
		// On error nothing changes and isLoadHead stays false, so later portrait taps still reach
		// the host.
		if (www.error == null)//如果没有错误  
		{
			print("---load Succeed---");
			Texture2D texture = www.texture;
			// The rect covers the whole texture, and the 0.5, 0.5 pivot centres the sprite.
			Sprite mySprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			image.sprite = mySprite;
			isLoadHead = true;
		}
	}

	#region//下载图片方法
	/// <summary>
	/// 根据图片URL地址，获取在线图片并显示到UI的铂金界面上
	/// </summary>
	/// <param name="_imageComp">UI铂金界面上的Image组件</param>
	/// <param name="_url">图片URL地址</param>
	public void GetImageByWWW(Image _imageComp, string _url)
	{
		StartCoroutine(WWWGetData(_imageComp, _url));
	}

	/// <summary>
	/// 根据图片URL地址，通过UnityWebRequest获取在线图片并显示到UI的铂金界面上
	/// </summary>
	/// <param name="_imageComp">UI铂金界面上的Image组件</param>
	/// <param name="_url">图片URL地址</param>
	public void GetImageByUnityWebRequest(Image _imageComp, string _url)
	{
		StartCoroutine(UnityWebRequestGetData(_imageComp, _url));
	}

	/// <summary>
	/// 通过WWW下载文件
	/// </summary>
	/// <param name="_imageComp"></param>
	/// <param name="_url"></param>
	/// <returns></returns>
	IEnumerator WWWGetData(Image _imageComp, string _url)
	{
		//实例化WWW对象之后自动发送请求
		using (WWW www = new WWW(_url))
		{
			//等待请求完成
			yield return www;
			//判断是否含有错误信息
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.Log(www.error);
			}
			else if (www.isDone)//请求完成
			{
				//获取图片纹理宽高
				int _width = 1920;
				int _height = 1080;
				// LoadImageIntoTexture replaces the texture's size with that of the downloaded
				// image, so the 1920x1080 start size does not limit the result.
				Texture2D texture = new Texture2D(_width, _height);
				www.LoadImageIntoTexture(texture);//将图片信息赋给贴图
												  //使用图片纹理创建Sprite
				Sprite m_sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				_imageComp.sprite = m_sprite;//将Sprite赋给image组件
			}
		}//请求完成后，系统自动销毁该www对象
	}
	/// <summary>
	/// 通过UnityWebRequest下载文件
	/// </summary>
	/// <param name="_imageComp"></param>
	/// <param name="_url"></param>
	/// <returns></returns>
	IEnumerator UnityWebRequestGetData(Image _imageComp, string _url)
	{
		//实例化UnityWebRequest对象
		using (var uwr = UnityWebRequestTexture.GetTexture(_url))
		{//指定下载文件类型为贴图类型，这一类型已经继承了DownloadHandler类
		 //开始请求并等待请求完成
			yield return uwr.SendWebRequest();
			//判断是否有错误信息
			if (uwr.isHttpError || uwr.isNetworkError)
			{
				Debug.Log(uwr.error);
			}
			//请求完成
			else if (uwr.isDone)
			{
				//获取请求资源的宽度和高度
				int _width = DownloadHandlerTexture.GetContent(uwr).width;
				int _height = DownloadHandlerTexture.GetContent(uwr).height;
				//获取请求资源的信息
				Texture2D texture = new Texture2D(_width, _height);
				Sprite m_sprite = Sprite.Create(DownloadHandlerTexture.GetContent(uwr), new Rect(0, 0, _width, _height), new Vector2(0.5f, 0.5f));
				_imageComp.sprite = m_sprite;//将Sprite赋给image组件
											 //释放其他不再使用的资源
				Resources.UnloadUnusedAssets();
			}
		}//释放UnityWebRequest对象
	}
	#endregion
}
