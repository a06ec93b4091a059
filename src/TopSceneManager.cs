/*
 * Counts down once a second after a one-second delay and activates the web view at zero; the tenth
 * tick, for example, shows 0s and stops the repeat.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopSceneManager : MonoBehaviour
{

    public GameObject webview;
    public Text countDownText;
    private int countDown = 10;//倒计数


    void Start()
    {
        InvokeRepeating("Show", 1, 1);//调用show这个方法
    }
    void Show()
    {
        countDown--;
        countDownText.text = "Show web view in " + countDown + "s";
        if (countDown == 0)
        {
            webview.SetActive(true);
            CancelInvoke();//完成后取消掉
        }
    }
}
