/*
 * Holds two button handlers, each asking the host activity's static instance to run showCash or
 * showApply. Any exception from the bridge, for example when running outside Android, is caught
 * and dropped without a log, so the tap then has no effect.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;



public class MoneyTopBtnControlle : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void clickCashBtn()
    {

        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            jc.GetStatic<AndroidJavaObject>("instance").Call("showCash");
        }
        catch (Exception e)
        {

        }

    }

    public void clickApplyBtn()
    {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            jc.GetStatic<AndroidJavaObject>("instance").Call("showApply");
        }
        catch (Exception e)
        {

        }
    }


}
