/*
 * Drives the shared red-envelope popup for the SUSPEND and LEVELUP missions, which UIControl opens
 * and closes by name. Each time the popup is enabled it reads the pending response from
 * passRewardAndSuspend, fills the offer panel and shows the feed ad if one is ready. OpenRedPack
 * either requests a rewarded video or, for SUSPEND without video, submits at once. The submit
 * result reaches onSetOpenView, which switches to the opened panel and updates the balance text
 * and the main progress bar. Closing only deactivates the popup, so OnDisable resets it to the
 * offer panel for the next opening.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

//红包状态
public enum REDSTATE
{
    HIDDEN,//隐藏
    SHOW,//现实
    OPEN,//打开
    UNOPEN//未打开
}

/// <summary>
/// 获取后台给的红包需要确定的消息
/// </summary>
public class RedPackView : MonoBehaviour
{
    public GameObject XinXiLiu;//信息流
    public string RedType = "-1";//红包类型
    public string reward = "0";//显示的红包里的额度，大红包加过级用掉该字段
    public RootObject issuedData;
    // 红包界面上
    public GameObject NormalReadPackBG;//界面
    public Text TopText;//顶部文字
    public Text MiddleText;//中间文字
    public Text BottomText;//底部提示

    // 已领取的界面上
    public GameObject OpenReadPackBG;//界面
    public Text TipText;//顶部文字
    public Text TipTwoText;//顶部文字
    public Text AddMoneyText;//增加资金
    public Text BalanceText;//余额

    private void Start()
    {
        Debug.Log("广告加载失败awake");
        // There is no OnDestroy unsubscribe, so onCloseViewOnAdError removes both handlers itself
        // before destroying the object.
        RequestServer._instance.RedEnvelopeSubmit_Handler += onSetOpenView;
        JavaAndUnity._instance.AdErrorBack_Handler += onCloseViewOnAdError;
    }
    /// <summary>
    /// Runs on any ad error while subscribed; it removes both handlers first because the object is
    /// destroyed right after, and the next OpenUIView then instantiates a fresh copy.
    /// </summary>
    public void onCloseViewOnAdError(string info)
    {
        Debug.Log("广告加载失败红包--00");
        RequestServer._instance.RedEnvelopeSubmit_Handler -= onSetOpenView;
        JavaAndUnity._instance.AdErrorBack_Handler -= onCloseViewOnAdError;
        Debug.Log("广告加载失败红包--0" + info);
        XinXiLiu.SetActive(false);
        Debug.Log("广告加载失败红包--1" + info);
        ShowInfoAd._instance.CloseMixViewAd();
        Debug.Log("广告加载失败红包--2");
        Destroy(gameObject);
    }
    private void OnEnable()
    {
        Debug.Log("广告失败回调");
        // GameObject.Find returns only active objects, so the object named passReward must be
        // active when this popup opens.
        issuedData = GameObject.Find("passReward")
            .GetComponent<passRewardAndSuspend>().onShowRedPackData;
        if (issuedData != null)
        {
            onSetNormalRedPackView(issuedData);
        }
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

    /// <summary>
    /// CloseUIView only deactivates the popup, so resetting the panels here makes the next OnEnable
    /// start on the offer panel.
    /// </summary>
    private void OnDisable()
    {
        ShowInfoAd._instance.CloseMixViewAd();
        OpenReadPackBG.SetActive(false);
        NormalReadPackBG.SetActive(true);
    }

    //初始化红包界面
    void onSetNormalRedPackView(RootObject rootObject)
    {
        RedType = rootObject.data.missionId;
        reward = rootObject.data.reward;
        BottomText.text = "看视频领取";
        // SUSPEND shows the watch-video hint only when ADConfig allows a video for it, and LEVELUP
        // always shows it; other mission ids only reset BottomText's wording.
        if (RedType == MissionId.SUSPEND)
        {
            TopText.text = "现金红包";
            if (ADConfig._instance.videoIsShow(RedType))
            {
                BottomText.transform.gameObject.SetActive(true);
            }
            else
            {
                BottomText.transform.gameObject.SetActive(false);
            }
        }
        else if (RedType == MissionId.LEVELUP)
        {
            TopText.text = "过关红包";
            BottomText.text = "看视频领取";
            BottomText.transform.gameObject.SetActive(true);
        }
    }

    //红包打开的响应函数
    public void OpenRedPack()//领取界面红包
    {
        // SUSPEND without an allowed video stores SuspendADNum as 1 and submits directly with UI
        // type 3; otherwise the offer panel is hidden and a video is requested.
        if (RedType == MissionId.SUSPEND)
        {
            if (ADConfig._instance.videoIsShow(RedType))
            {
                JavaAndUnity._instance.showRewardedVideo(RedType); NormalReadPackBG.SetActive(false);
            }
            else
            {
                PlayerPrefs.SetInt("SuspendADNum", 1);
                GetServerReward(TouchUIType.MainUISuspend, MissionId.SUSPEND, 3);
            }
        }
        else if (RedType == MissionId.LEVELUP)
        {
            JavaAndUnity._instance.showRewardedVideo(RedType);
            NormalReadPackBG.SetActive(false);
        }
    }
    public void onSetOpenView(string info)
    {
        RootObject response = LitJson.JsonMapper.ToObject<RootObject>(info);
        if (response.code == 0)
        {
            // Every successful submit, whatever its mission, asks the server for the envelope list
            // again.
            RequestServer._instance.Post_RedEnvelope_List(-1);
            if (response.data.missionId == MissionId.SUSPEND)
            {
                ADConfig._instance.SetSuspendCount(true);
                NormalReadPackBG.SetActive(false);
                OpenReadPackBG.SetActive(true);
                TipText.text = "现金红包";
                TipTwoText.text = "玩游戏就能不断获取现金红包";
                string addMoneyInfo = "";
                string balanceInfo = "";
                // Type 1 prints the raw amount with 元, type 2 uses FormatMoney, and any other type
                // leaves the line empty.
                if (response.data.addMoneyType == 1)
                {
                    addMoneyInfo = string.Format("<size=60><color=red><b>{0}元</b></color></size>\n\n已存入红包账号, 可用于提现", response.data.redEnvelopeAdd);
                }
                else if (response.data.addMoneyType == 2)
                {
                    addMoneyInfo = string.Format("<size=60><color=red><b>{0}</b></color></size>\n\n已存入红包账号, 可用于提现", FormatMoney.FormatGameMoney(response.data.addMoneyType, float.Parse(response.data.redEnvelopeAdd)));
                }
                // Uses redEnvelopeCurrent and withdrawDiff as sent; for example, 1.5 and 8.5 give
                // 余额:1.5元 and 再赚8.5元即可提现.
                balanceInfo = string.Format("<size=35><color=red>余额:{0}元</color></size>\n\n再赚{1}元即可提现",
                    response.data.redEnvelopeCurrent, response.data.withdrawDiff);

                AddMoneyText.text = addMoneyInfo;
                BalanceText.text = balanceInfo;
                //pgbar_nextone进度
                float rate = float.Parse(response.data.rate);
                GameObject innBox = GameObject.FindGameObjectsWithTag("InnerBox")[0];
                innBox.GetComponent<GM>().setMainUpRewardPro(rate, float.Parse(response.data.redEnvelopeCurrent));
            }
            else if (response.data.missionId == MissionId.LEVELUP)
            {
                // Repeats the SUSPEND display and differs only in recording a level-up count
                // instead of a suspend count.
                ADConfig._instance.SetLevelUpCount(true);
                NormalReadPackBG.SetActive(false);
                OpenReadPackBG.SetActive(true);
                TipText.text = "现金红包";
                TipTwoText.text = "玩游戏就能不断获取现金红包";
                string addMoneyInfo = "";
                string balanceInfo = "";
                if (response.data.addMoneyType == 1)
                {
                    addMoneyInfo = string.Format("<size=60><color=red><b>{0}元</b></color></size>\n\n已存入红包账号, 可用于提现", response.data.redEnvelopeAdd);
                }
                else if (response.data.addMoneyType == 2)
                {
                    addMoneyInfo = string.Format("<size=60><color=red><b>{0}</b></color></size>\n\n已存入红包账号, 可用于提现", FormatMoney.FormatGameMoney(response.data.addMoneyType, float.Parse(response.data.redEnvelopeAdd)));
                }
                balanceInfo = string.Format("<size=35><color=red>余额:{0}元</color></size>\n\n再赚{1}元即可提现",
                    response.data.redEnvelopeCurrent, response.data.withdrawDiff);

                AddMoneyText.text = addMoneyInfo;
                BalanceText.text = balanceInfo;
                //pgbar_nextone进度
                float rate = float.Parse(response.data.rate);
                GameObject innBox = GameObject.FindGameObjectsWithTag("InnerBox")[0];
                innBox.GetComponent<GM>().setMainUpRewardPro(rate, float.Parse(response.data.redEnvelopeCurrent));
            }
        }
        else
        {
            // On a failed submit the popup is closed before the server message is shown.
            UIControl._instace.CloseUIView("RedPackView");
            GTips._instance.ShowInfo(response.msg);
        }
    }

    /// <summary>
    /// Closing from the offer panel may show a full-screen interstitial if ADConfig allows one for
    /// this mission; any other mission closes without an ad.
    /// </summary>
    public void CloseRedPackViewOnNormal()//关闭界面
    {
        if (RedType == MissionId.SUSPEND)
        {
            if (ADConfig._instance.quanPingIsShow(RedType))
            {
                JavaAndUnity._instance.showFullInterstitialAd();
            }
        }
        else if (RedType == MissionId.LEVELUP)
        {
            if (ADConfig._instance.quanPingIsShow(RedType))
            {
                JavaAndUnity._instance.showFullInterstitialAd();
            }
        }
        UIControl._instace.CloseUIView("RedPackView");
    }
    /// <summary>
    /// Closing from the opened panel uses the chaPing check for SUSPEND and LEVELUP, while for any
    /// other mission the interstitial is requested without a check.
    /// </summary>
    public void CloseRedPackViewOnOpen()//关闭界面
    {
        UIControl._instace.CloseUIView("RedPackView");
        if (RedType == MissionId.SUSPEND)
        {
            if (ADConfig._instance.chaPingIsShow(RedType))
            {
                JavaAndUnity._instance.showInterstitialAd();
            }
        }
        else if (RedType == MissionId.LEVELUP)
        {
            if (ADConfig._instance.chaPingIsShow(RedType))
            {
                JavaAndUnity._instance.showInterstitialAd();
            }
        }
        else
        {
            JavaAndUnity._instance.showInterstitialAd();
        }
    }
    /// <summary>
    /// Submits the stored reward together with isCanUseLevel, which passRewardAndSuspend sets to
    /// false when the level-up badge is tapped.
    /// </summary>
    public void GetServerReward(TouchUIType touchUIType, string rewardType, int UIType)
    {
        bool isCanUseLevel = GameObject.Find("passReward").GetComponent<passRewardAndSuspend>().isCanUseLevel;
        RequestServer._instance.Post_RedEnvelopeSubmit(touchUIType, reward, rewardType, isCanUseLevel, UIType, 0, false);
    }
}
