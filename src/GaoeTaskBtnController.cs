using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;



public class GaoeTaskBtnController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Asks the activity's static instance to open the task screen. Any exception from the Java
    /// bridge is swallowed, so a failed call makes the tap do nothing.
    /// </summary>
    public void clickGaoeTaskBtn()
    {

        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            jc.GetStatic<AndroidJavaObject>("instance").Call("showGaoeTask");
        }
        catch (Exception e)
        {

        }

    }
}
