/*
 * Bridges Unity and Android. UnityCallJava calls a method on the current UnityPlayer activity.
 * javaToUnity and RotateCube are entry points the host can message: the first writes its text to
 * the str label, and the second rotates the but object about the up axis by an angle parsed from
 * the text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;

public class CallEachAndroidAndUnity : MonoBehaviour {
    public GameObject but;
    public Text str;

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {

    }

    //让安卓工程打印出随机名字
    public static void UnityCallJava()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jc.GetStatic<AndroidJavaObject>("currentActivity").Call("UnityCallJavaToSting", "测试参数");
    }

    //让unity工程显示安卓传来的字符串
    public void javaToUnity(string strInfo)
    {
        str.text = strInfo;
    }
    //让unity工程旋转
    public void RotateCube(string angle)
    {
        but.transform.Rotate(Vector3.up, float.Parse(angle));
    }
}
