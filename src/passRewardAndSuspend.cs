/*
 * Combines the level-up reward badge and the floating-ball reward on the main screen. The
 * envelope-list response sets the badge count, the stored level and the floating-ball panel state.
 * Button taps post a next-envelope request. The next-envelope response is kept in
 * onShowRedPackData, which RedPackView reads on enable, and for LEVELUP or SUSPEND it opens that
 * popup.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;

//需求合并过级奖励和悬浮球的信息显示
public class passRewardAndSuspend : MonoBehaviour
{

    public GameObject cornerMark;//角标
    Text passRewardNum;
    public bool isCanUseLevel = true;
    public RootObject onSetPassRewardData = new RootObject();
    public RootObject onShowRedPackData = new RootObject();
    public bool isTOuchSuspendReward;
    /// <summary>
    /// Level from the last successful list response, sent with level-up requests; it stays -1 until
    /// one arrives.
    /// </summary>
    public int tempLv = -1;
    private void Awake()
    {
        cornerMark.SetActive(false);
    }
    // Start is called before the first frame update
    void Start()
    {
        passRewardNum = cornerMark.GetComponentInChildren<Text>(true);
        // GetAorB decides whether this object stays active, and even when it is deactivated the
        // rest of Start still subscribes both handlers.
        if (JavaAndUnity._instance.GetAorB())
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
        RequestServer._instance.RedEnvelopeList_Handler += onSetPassReward;
        RequestServer._instance.RedEnvelopeNext_Handler += onShowRedPackView;//展示界面
    }

    // Update is called once per frame
    void Update()
    {
    }
    public void onSetPassReward(string info)
    {
        onSetPassRewardData = LitJson.JsonMapper.ToObject<RootObject>(info);
        int levelCount = 0;//是否显示角标
        bool isSuspendAward = false;//是否显示悬浮球领取
        if (onSetPassRewardData.code == 0)
        {
            tempLv = onSetPassRewardData.data.level;   //影响悬浮球是否打开，红包随便领
            isSuspendAward = onSetPassRewardData.data.suspendCount == 1;//影响界面
            GameObject innBox = GameObject.FindGameObjectsWithTag("InnerBox")[0];
            innBox.GetComponent<GM>().showSuspensionAwardPanel(isSuspendAward);//根据悬浮球是否领取界面内容展示（悬浮球状态）
            levelCount = onSetPassRewardData.data.levelCount;//显示数量
            // The badge shows only for a positive count, so 3 shows "3"; a count of 0 or a failed
            // response hides it.
            if (levelCount > 0)//不为0的时候
            {
                cornerMark.SetActive(true);
                passRewardNum.text = levelCount.ToString();
            }
            else
            {
                cornerMark.SetActive(false);
            }
        }
        else
        {
            cornerMark.SetActive(false);
        }
    }
    public void onBtnTouchPassReward()//过级奖励点击
    {
        // Relies on the badge text written by onSetPassReward, so a hidden badge or a count of 0
        // shows the no-reward tip instead.
        if (cornerMark.activeSelf && int.Parse(passRewardNum.text) > 0)
        {
            //过级奖励 打开RedPackView
            isCanUseLevel = false;
            // Nothing shown here sets isCanUseLevel back to true; RedPackView sends it with the
            // level-up submit.
            RequestServer._instance.Post_RedEnvelopeNext(TouchUIType.MainUILevelUp, MissionId.LEVELUP, tempLv, -1);
        }
        else
        {
            GTips._instance.ShowInfo("没有待领取红包哦,快去冲关赢红包吧!");
        }
    }
    public void onBtnTouchSuspendReward()//悬浮球点击
    {
        GameObject innBox = GameObject.FindGameObjectsWithTag("InnerBox")[0];
        RequestServer._instance.Post_RedEnvelopeNext(//悬浮球领取
            TouchUIType.MainUISuspend,
            MissionId.SUSPEND,
            innBox.GetComponent<GM>().lv, -1);
        innBox.GetComponent<GM>().isTouchSuspendReward = true;
    }


    public void onShowRedPackView(string info)
    {
        // Stored even when the code is non-zero, so RedPackView always reads the latest response.
        onShowRedPackData = LitJson.JsonMapper.ToObject<RootObject>(info);
        if (onShowRedPackData.code == 0)
        {
            if (onShowRedPackData.data.missionId == MissionId.LEVELUP
            || onShowRedPackData.data.missionId == MissionId.SUSPEND)
            {
                UIControl._instace.OpenUIView("RedPackView");
            }
        }
        else
        {
            GTips._instance.ShowInfo(onShowRedPackData.msg);
        }
    }
}
