/*
 * Test buttons that ask the host activity's static instance to run showLingqian or showWatchVideo.
 * Exceptions from the bridge are caught and ignored, so outside Android, or when the host lacks
 * the method, a tap has no effect.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;



public class TestBtnController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void clickTestLingqianBtn() {

        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            jc.GetStatic<AndroidJavaObject>("instance").Call("showLingqian");
        }
        catch (Exception e)
        {

        }

    }

    public void clickTestWatchVideoBtn()
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            jc.GetStatic<AndroidJavaObject>("instance").Call("showWatchVideo");
        }
        catch (Exception e)
        {

        }
    }

}
