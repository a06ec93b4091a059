/*
 * Shows one new-number red-envelope popup and takes it from the offer to the result.
 * FristNewNumberControl creates it and gives it an index. SetUI parses the server JSON and, for
 * the NEWNUMBER mission, stores the number, the reward and both mission ids, then starts a delayed
 * feed ad. onNormalGet submits at once, while onDoubleGet asks for a rewarded video whose
 * callback, onSHowADForNewUser, submits the double mission id. Several popups can exist under one
 * parent and all receive the same global events, so handlers compare the parent's
 * CurrentViewControl with their own index before acting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///每天第一次点击新数字红包领取之后再显示的界面
/// </summary>
public class EveryNewNumberView : MonoBehaviour
{
    /// <summary>
    /// Set by SetUI from the parent's counter; the submit and video handlers compare it with the
    /// parent's CurrentViewControl to decide whether a shared event belongs to this popup.
    /// </summary>
    private int viewIndex = -1;//显示时候的下标
    public GameObject XinXiLiu;
    FristNewNumberControl parentControl;
    public GameObject OneView;
    public Text OneNumTxt;
    public Text OneRewardTxt;
    public GameObject CongratulationView;
    public Text CongratulationAwardTxt;
    private int newNumber = -1;
    private string rewardBack;
    private string missionIdTemp;
    private string missionIdTempDouble;
    /// <summary>
    /// Set only by onDoubleGet, so an ad error closes this popup only after the user has asked for
    /// the double-reward video.
    /// </summary>
    private bool isSend;

    /// <summary>
    /// The ad-error event is global and reaches every open popup; isSend is what limits the close
    /// to popups that requested a video.
    /// </summary>
    private void onCloseViewOnAdError(string info)
    {
        Debug.Log("广告加载失败新数字--" + info);
        Debug.Log("广告加载失败新数字状态--" + isSend);
        if (isSend)
        {
            Debug.Log("mmmmm1--");
            XinXiLiu.SetActive(false);
            Debug.Log("mmmmm2--");
            ShowInfoAd._instance.CloseMixViewAd();
            Debug.Log("mmmmm3--");
            Destroy(gameObject);
        }
    }

    void Start()//初始化
    {
        parentControl = gameObject.transform.parent.GetComponent<FristNewNumberControl>();
        RequestServer._instance.RedEnvelopeSubmit_Handler += onSetOpenView;
        JavaAndUnity._instance.MoreNewNumber_Handler += onSHowADForNewUser;
        JavaAndUnity._instance.AdErrorBack_Handler += onCloseViewOnAdError;
    }

    /// <summary>
    /// Guards both singletons because either may already be destroyed at scene teardown when this
    /// object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        if (RequestServer._instance != null)
        {
            RequestServer._instance.RedEnvelopeSubmit_Handler -= onSetOpenView;
        }
        if (JavaAndUnity._instance != null)
        {
            JavaAndUnity._instance.MoreNewNumber_Handler -= onSHowADForNewUser;
            JavaAndUnity._instance.AdErrorBack_Handler -= onCloseViewOnAdError;
        }
    }

    void Update()
    {
    }
    /// <summary>
    /// Waits one second before checking the feed ad, then shows the ad holder only if an ad is
    /// ready and hides it otherwise.
    /// </summary>
    protected IEnumerator ReqInfoAd()
    {
        //设置信息流
        yield return new WaitForSeconds(1);
        if (ShowInfoAd._instance.InfoAdIsReady())
        {
            ShowInfoAd._instance.ShowMixViewAd();
            XinXiLiu.SetActive(true);
        }
        else
        {
            XinXiLiu.SetActive(false);
        }
    }

    public void SetUI(string info, int index)//更新界面内容
    {
        // Set here as well as in Start because the parent calls SetUI straight after Instantiate,
        // before Start has run, and every handler below needs the parent.
        parentControl = gameObject.transform.parent.GetComponent<FristNewNumberControl>();
        viewIndex = index;
        RootObject response = LitJson.JsonMapper.ToObject<RootObject>(info);
        // For any other mission nothing is filled in, so OneView stays as the prefab left it.
        if (response.data.missionId == MissionId.NEWNUMBER)
        {
            StartCoroutine("ReqInfoAd");
            CongratulationView.SetActive(false);
            newNumber = response.data.firstNumber;
            rewardBack = response.data.reward;
            missionIdTemp = response.data.missionId;
            missionIdTempDouble = response.data.missionIdDouble;
            OneNumTxt.text = newNumber.ToString();
            OneRewardTxt.text = rewardBack;
            OneView.SetActive(true);
        }
    }

    public void onNormalGet()
    {
        // Makes this popup the current target so that only its onSetOpenView reacts to the submit
        // result.
        parentControl.CurrentViewControl = viewIndex;
        // Normal claim submits the single mission id with the last argument false; the double path
        // in onSHowADForNewUser passes the double id and true.
        RequestServer._instance.Post_RedEnvelopeSubmit(TouchUIType.NewNumberGet, rewardBack, missionIdTemp, false, 4, newNumber, false);
    }

    public void onDoubleGet()
    {
        parentControl.CurrentViewControl = viewIndex;
        // Arms onCloseViewOnAdError before the video is requested, so a failing video closes this
        // popup.
        isSend = true;
        JavaAndUnity._instance.showRewardedVideo(MissionId.NEWNUMBER);
    }

    public void onSHowADForNewUser(string info)
    {
        // Video callbacks for other missions are ignored; for this mission only the popup that
        // called onDoubleGet submits.
        if (info == MissionId.NEWNUMBER)
        {
            if (parentControl.CurrentViewControl == viewIndex)
            {
                RequestServer._instance.Post_RedEnvelopeSubmit(TouchUIType.NewNumberGet, rewardBack, missionIdTempDouble, false, 4, newNumber, true);
            }
        }
    }
    public void onSetOpenView(string info)
    {
        // The submit-result event is global, so popups other than the current one return here.
        if (parentControl.CurrentViewControl != viewIndex)
        {
            return;
        }
        Debug.Log("新数字看完视频info---" + info);
        RootObject response = LitJson.JsonMapper.ToObject<RootObject>(info);
        if (response.code == 0)
        {
            if (response.data.missionId == MissionId.NEWNUMBER)
            {
                OneView.SetActive(false);
                CongratulationView.SetActive(true);
                string awardInfo = "";
                // Type 1 shows the amount as sent with the 元 suffix, type 2 goes through
                // FormatMoney, and any other type leaves the text empty.
                if (response.data.addMoneyType == 1)
                {
                    awardInfo = response.data.redEnvelopeAdd + "元";
                }
                else if (response.data.addMoneyType == 2)
                {
                    awardInfo = FormatMoney.FormatGameMoney(response.data.addMoneyType, float.Parse(response.data.redEnvelopeAdd));
                }
                CongratulationAwardTxt.text = awardInfo;
                float rate = float.Parse(response.data.rate);
                // Updates the main progress bar on the first object tagged InnerBox with the
                // parsed rate and current balance, both of which must be numeric strings.
                GameObject innBox = GameObject.FindGameObjectsWithTag("InnerBox")[0];
                innBox.GetComponent<GM>().setMainUpRewardPro(rate, float.Parse(response.data.redEnvelopeCurrent));
            }
        }
        else
        {
            GTips._instance.ShowInfo(response.msg);
        }
    }

    /// <summary>
    /// Dismissing the result hides the feed ad and destroys this popup, and OnDestroy then removes
    /// its handlers.
    /// </summary>
    public void HappyGetOver()
    {
        ShowInfoAd._instance.CloseMixViewAd();
        XinXiLiu.SetActive(false);
        Destroy(gameObject);
    }
}
