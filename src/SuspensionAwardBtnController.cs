/*
 * On tap, asks the host activity to show the suspension award and then hides the object tagged
 * SuspensionAward. toastText shows a short Android toast holding the text of any object.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;



public class SuspensionAwardBtnController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void clickSuspensionAwardBtn() {
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.company.product.OverrideUnityActivity");
            jc.GetStatic<AndroidJavaObject>("instance").Call("showSuspensionAward");

            // Runs only if the host call did not throw, so the award button stays visible when the
            // bridge fails. FindGameObjectWithTag finds only active objects.
            GameObject.FindGameObjectWithTag("SuspensionAward").SetActive(false);
        }
        catch (Exception e)
        {

        }


    }


    void toastText(System.Object str)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
		AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
		// Toasts must be created on the Android UI thread, so the work is posted through
		// runOnUiThread.
		currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
		{
			AndroidJavaObject charSequence = new AndroidJavaObject("java.lang.String", str.ToString());
			Toast.CallStatic<AndroidJavaObject>("makeText", context, charSequence, Toast.GetStatic<int>("LENGTH_SHORT")).Call("show");
		}));
	}
}
