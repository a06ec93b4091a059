/*
 * Runs a cube-launching merge game. Awake finds and hides the UI panels by tag, stacks a starting
 * set of numbered cubes on the board and readies the first cube to launch. OnGUI turns a press,
 * drag and release into a sideways position and a forward velocity, adds the launched cube to
 * _cubesInBox and schedules the next one with Invoke. Update ends the game when a tracked cube
 * sits behind the line object, and moves or reports cash rewards. Server replies arrive as JSON
 * strings through the handlers subscribed in Start and are parsed with LitJson. Many branches
 * switch on JavaAndUnity._instance.AorB or GetAorB(), choosing between server-supplied level and
 * cash state and the local scoreLevel table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using LitJson;
using UnityEngine.Networking;

/// <summary>
/// Awake uses LeftItem, RightItem and GXHDITEM before any code here assigns them, so they must be
/// set on the component beforehand. The GameObject it sits on also needs a Rigidbody.
/// </summary>
public class GM : MonoBehaviour
{
    /// <summary>
    /// With AorB true the target is the server-supplied _rightEXP. Otherwise the first scoreLevel
    /// entry whose index is at least level is returned, so level 1 gives scoreLevel[1] = 3 and
    /// level 3 gives 24. A level of 0 or less gives 1, and 23 or more finds no entry and returns 0.
    /// </summary>
    public int getNextLevelScore(int level) {
        if (JavaAndUnity._instance.AorB)
        {
            return _rightEXP;
        }
        else {
            for (int i = 0; i < scoreLevel.Length; ++i)
            {
                if (i > (level - 1))
                {
                    return scoreLevel[i];
                }
            }
            return 0;
        }
    }
    
    /// <summary>
    /// Every cube on the board. Update scans it for game over, createPlayer and createNormalNewCube
    /// read its tags, OnGUI appends each launched cube, and removeAllCubes replaces it with an
    /// empty list.
    /// </summary>
    public List<GameObject> _cubesInBox = new List<GameObject>();
    /// <summary>
    /// Set true whenever createSpecialCube makes that cube and false when the player taps one in
    /// OnGUI. MainItemUse refuses to make a new one unless the flag is true.
    /// </summary>
    public bool _cubes_Mage_exists = true;
    public bool _cubes_Bomb_exists = true;
    /// <summary>
    /// Index i holds the tag and prefab suffix of the level-i cube, each value doubling the one
    /// before, from "2" at index 0 to "524288" at index 18. getLevelByTag and the Prefabs/Cube_
    /// paths depend on this order.
    /// </summary>
    public string[] _cubeLevel = new string[] { "2", "4", "8", "16", "32", "64", "128", "256", "512", "1024", "2048", "4096", "8192", "16384", "32768", "65536", "131072", "262144", "524288" };
    public int _score;
    private Vector3 _createPoint;

    /// <summary>
    /// Where the cube waiting to be launched is placed. Awake sets it to (0, 1.12, -4) before any
    /// cube is created.
    /// </summary>
    public Vector3 _startPoint;
    /// <summary>
    /// The cube sitting at _startPoint that the next drag moves and the next release launches. It
    /// keeps pointing at the launched cube until createPlayer replaces it.
    /// </summary>
    public GameObject _prepareCube;
    public GameObject _bombCube;
    public GameObject _mageCube;

    bool isTouchUI = false;
    Vector3 touchFirst;
    /// <summary>
    /// Drag distance in GUI pixels that maps to the full sideways limit in OnGUI.
    /// </summary>
    float _maxTouchSliderDistance = 200;
    /// <summary>
    /// _isReadyForLaunch gates dragging and releasing, and _isReadyForChange gates swapping in a
    /// tapped special cube. Both become true only in createPlayer.
    /// </summary>
    bool _isReadyForLaunch = false;
    bool _isReadyForChange = false;

    public Vector3 tagPos;
    bool isGameOver = false;
    /// <summary>
    /// Density given to every cube's Rigidbody. The GM object's own Rigidbody gets 1000 in Awake.
    /// </summary>
    float cubeDesnity = 10;
    GameObject GameOVerpanel;
    public GameObject cashPanel;

    public GameObject diamondPanel;
    public GameObject suspensionAwardPanel;
    public bool isCashGetting = false;
    bool cashMoving = false;

    /// <summary>
    /// Becomes 1 when a launch schedules createPlayer and 2 once createPlayer has run. The restart
    /// paths create a cube themselves only at 2, because at 1 the pending Invoke will still create
    /// one.
    /// </summary>
    public int _isFinishCreatingPrepareCube;
    public string maxCubeTag = "2";

    /// <summary>
    /// Counted up by cashAddFinish. Above 99999 the reward is shown on the diamond panel instead of
    /// the cash panel.
    /// </summary>
    public int _todayScore = 0;
    public float cashBalance = 0;
    public int diamondBalance = 0;
    private Camera worldCam;


    GameObject line;
    Text cashTxtBalance;
    Slider cashSlider;
    Text cashTxtHint;
    Text scoreText;
    Text levelText;
    Text cashPanelText;

    bool isSetOver = false;
    /// <summary>
    /// Ascending score thresholds for levels 1 to 23, used by getLevel and getNextLevelScore only
    /// when AorB is false.
    /// </summary>
    int[] scoreLevel = new int[] { 1, 3, 12, 24, 48, 96, 150, 250, 400, 600, 900, 1300, 1800, 2500, 3500, 4600, 6000, 7800, 9600, 12000, 15000, 20000, 28000 };
    public int lv = 1;
    /// <summary>
    /// Points needed per level when AorB is true. setMainInfo and updateTop replace it with the
    /// server's levelIntegral.
    /// </summary>
    public int _rightEXP = 15000;
    /// <summary>
    /// Update sends this count through Post_Combine, or triggers a home page request when it
    /// exceeds 10, and then resets it to zero.
    /// </summary>
    public int compoundNum = 0;
    public GameObject NewNumberGetView;
    public List<int> FirstNewNumberList;
    public bool isTouchSuspendReward = true;
    /// <summary>
    /// Score at which createPlayer's chance of a chosen cube reaches its cap. With 1500, a score of
    /// 750 gives half the cap.
    /// </summary>
    public int singleOpsIntegral = 1500;
    public List<propConfigList> opsList;
    
    public GameObject LeftItem;
    public GameObject RightItem;
    public GameObject GXHDITEM;
    /// <summary>
    /// With AorB true, each call whose score reaches _rightEXP adds one to lv, zeroes _score, sets
    /// the level-up flags and returns the new lv. Calling it again with the same argument raises
    /// the level again. With AorB false it has no side effects and only maps the score to a level.
    /// </summary>
    public int getLevel(int score)
    {
        if (JavaAndUnity._instance.AorB)
        {
            // Integer division, so for a positive _rightEXP this holds exactly when score >=
            // _rightEXP. For example, 14999 / 15000 is 0. A _rightEXP of 0 throws
            // DivideByZeroException.
            if (score/_rightEXP >= 1)
            {
                lv = lv + 1;


                _score = 0;
                isTouchSuspendReward = false;
                canRequestIsLvevlUp = true;
                // Requires an active object named "passReward" carrying passRewardAndSuspend;
                // otherwise Find returns null and this line throws.
                GameObject.Find("passReward").GetComponent<passRewardAndSuspend>().isCanUseLevel = true;
                return lv;
            }
            else {
                return lv;
            }

        }
        else {
            // Scans from the highest threshold down and returns the first one met, plus one. A
            // score of 50 first meets 48 at index 4 and gives level 5, and any score below 1 falls
            // through to level 1.
            for (int i = scoreLevel.Length - 1; i >= 0; i--)
            {
                if (score >= scoreLevel[i])
                {
                    return i + 1;
                }
            }

            return 1;
        }
    }

    void setRandomColorBox()
    {

    }

    /// <summary>
    /// Set true by getLevel when the level rises.
    /// </summary>
    public bool canRequestIsLvevlUp;
    float Swidth;
    float Sheight;
    /// <summary>
    /// Each FindGameObjectsWithTag(...)[0] throws if no object has that tag, so every tagged panel
    /// must exist and be active when the scene loads. The panels are hidden straight after being
    /// found. createRandomCubes must run before createPlayer, because createPlayer picks its cube
    /// from the board in _cubesInBox.
    /// </summary>
    void Awake()
    {
        Swidth = Screen.width;
        Sheight = Screen.height;

        transform.gameObject.GetComponent<Rigidbody>().SetDensity(1000);
        var cameras = GameObject.FindGameObjectsWithTag("MainCamera");
        worldCam = cameras[0].GetComponent<Camera>();
        GameOVerpanel = GameObject.FindGameObjectsWithTag("Menu")[0];
        GameOVerpanel.SetActive(false);
        cashPanel = GameObject.FindGameObjectsWithTag("CashPanel")[0];
        cashPanel.SetActive(false);
        diamondPanel = GameObject.FindGameObjectsWithTag("DiamondPanel")[0];
        diamondPanel.SetActive(false);
        line = GameObject.FindGameObjectsWithTag("line")[0];
        suspensionAwardPanel = GameObject.FindGameObjectsWithTag("SuspensionAward")[0];
        // With GetAorB() false, the bomb and mage cubes are spawned at fixed side spots for the
        // player to tap. With it true, they are only created on demand through MainItemUse.
        if (JavaAndUnity._instance.GetAorB())
        {
            suspensionAwardPanel.SetActive(false);
            LeftItem.SetActive(true);
            RightItem.SetActive(true);
            GameObject.FindGameObjectsWithTag("MoneyBg")[0].SetActive(true);
        }
        else
        {
            LeftItem.SetActive(false);
            RightItem.SetActive(false);
            suspensionAwardPanel.SetActive(false);
            GameObject.FindGameObjectsWithTag("MoneyBg")[0].SetActive(false);
            createSpecialCube("Mage");
            createSpecialCube("Bomb");
        }

        _startPoint = new Vector3(0f, 1.12f, -4f);
        createRandomCubes();
        createPlayer();

        // WaitForSeconds uses scaled time, so the "aim" object stays visible longer if
        // Time.timeScale drops to 0 first. Find returns only active objects, so "aim" must still
        // be active at that point.
        StartCoroutine(removeAim());

        // The cash text, slider and hint exist only in this case. setMainInfo, updateTop,
        // setMainUpRewardPro and the cash code in Update use them and therefore need GetAorB() to
        // have been true here.
        if (JavaAndUnity._instance.GetAorB())
        {
            cashTxtBalance = GameObject.FindGameObjectsWithTag("CashBalance")[0].GetComponent<Text>();
            cashSlider = GameObject.Find("CashSlider").GetComponent<Slider>();
            cashTxtHint = GameObject.Find("CashHintText").GetComponent<Text>();
        }
        scoreText = GameObject.FindGameObjectsWithTag("ScoreText")[0].GetComponent<Text>();
        levelText = GameObject.FindGameObjectsWithTag("LevelText")[0].GetComponent<Text>();
        // Passing true includes inactive children, which is needed because cashPanel was
        // deactivated a few lines earlier.
        cashPanelText = cashPanel.GetComponentInChildren<Text>(true);
        GXHDITEM.SetActive(false);
    }
    public System.Collections.IEnumerator removeAim() {
        yield return new WaitForSeconds(5);

        GameObject.Find("aim").SetActive(false);
    }

    /// <summary>
    /// Home page reply handler. The importer lets JSON integers fill string fields such as hpLevel,
    /// and it is registered again on each call. On code 0 it applies the ad gaps, level, score,
    /// level target, cash progress and item counts, saves lv for createRandomCubes and getData,
    /// then requests the reward list. Any other code shows the server message.
    /// </summary>
    public void setMainInfo(string info) {
        JsonMapper.RegisterImporter<int, string>((int input) =>
        {
            return input.ToString();
        });
        RootObject data = JsonMapper.ToObject<RootObject>(info);
        if (data.code == 0)
        {
            JavaAndUnity._instance.SetHeadIcon(data.data.headImg);
            FirstNewNumberList = data.data.firstNumberList;
            ADConfig._instance.SetFullScreenGap(data.data.fullScreenGap);
            ADConfig._instance.SetInterScreenGap(data.data.interScreenGap);
            ADConfig._instance.SetFullScreenLevel(data.data.fullScreenLevel);

            lv = int.Parse(data.data.hpLevel);
            PlayerPrefs.SetInt("lv", lv);
            singleOpsIntegral = data.data.singleOpsIntegral;
            _score = int.Parse(data.data.hpIntegral);
            _rightEXP = int.Parse(data.data.levelIntegral);

            levelText.text = "Lv." + lv;
            scoreText.text = "" + _score + "/" + _rightEXP;

            // Fraction of the level bar: 600 points of a 1500 target gives a fill of 0.4.
            float leftPro = ((float)_score / (float)_rightEXP);
            GameObject.FindGameObjectsWithTag("Canvas")[0].transform.Find("ScoreProg").gameObject.GetComponent<Image>().fillAmount = (leftPro);

            cashTxtBalance.text = data.data.redEnvelope;
            // rate is a completion percentage, so progress is what remains. A rate of "62.5" gives
            // 37.5, shown as "37.50" in the hint, and a slider value of 0.625.
            float progress = 100f - float.Parse(data.data.rate);

            string hintInfo = "";
            // A rate of 100 or more leaves nothing remaining and shows the full-progress hint.
            if (progress <= 0)
            {
                hintInfo = "进度已满100%,可进行提现";
            }
            else
            {
                cashTxtHint.transform.parent.gameObject.SetActive(true);
                hintInfo = String.Format("差{0}%即可提现 看视频增加进度",(100f-float.Parse(data.data.rate)).ToString("f2"));
            }
            cashTxtHint.text = hintInfo;
            cashSlider.value = float.Parse(data.data.rate) / 100;

            opsList = data.data.propConfigList;
            setMainItem(opsList);
            RequestServer._instance.Post_RedEnvelope_List(-1);
        }
        else { GTips._instance.ShowInfo(data.msg); }
    }

    /// <summary>
    /// Lerps from the position at start to pos over time seconds of scaled time, yielding once per
    /// frame. Vector3.Lerp clamps f to 1, so the last frame lands exactly on pos. A time of 0 makes
    /// f infinite, which snaps to pos on the first frame and stops.
    /// </summary>
    IEnumerator MoveTo(Transform tr, Vector3 pos, float time)
    {
        float t = 0;
        Vector3 startPos = tr.position;
        while (true)
        {
            t += Time.deltaTime;
            float f = t / time;
            tr.position = Vector3.Lerp(startPos, pos, f);
            if (f >= 1)
            {
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Delayed second half of a positive combine reward. It re-parses the same reply, waits 0.4 s
    /// while MoveTo flies the panel toward MoneyBg, then plays a sound, hides the panel and applies
    /// the server's cash, score and level. _rightEXP is kept, so the score text and fill still use
    /// the old target.
    /// </summary>
    IEnumerator setCashTextVoid(string info) {


        RootObject mainData = JsonMapper.ToObject<RootObject>(info);
        // The AudioSource components on the main camera are picked by position: index 4 is the
        // background track that game over pauses and restarts resume, 5 plays at game over, 6
        // plays when the board is filled, and 8 here. The camera therefore needs at least nine of
        // them in that order.
        AudioSource bgAudio = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[8] as AudioSource; 
        yield return new WaitForSeconds(0.4f);
        if (!bgAudio.isPlaying)
        {
            if (musicOther())
            {
                bgAudio.Play();
            }

        }
        cashPanel.SetActive(false);
        cashMoving = false;
        cashBalance = float.Parse(mainData.data.redEnvelopeCurrent);
        cashTxtBalance.text = mainData.data.redEnvelopeCurrent;
        _score = int.Parse(mainData.data.integral);
        lv = mainData.data.level;
        levelText.text = "Lv." + lv;
        scoreText.text = "" + _score + "/" + _rightEXP;

        float leftPro = ((float)(_score) / (float)_rightEXP);
        GameObject.FindGameObjectsWithTag("Canvas")[0].transform.Find("ScoreProg").gameObject.GetComponent<Image>().fillAmount = (leftPro);
    }

    /// <summary>
    /// Combine reply handler. A positive redEnvelopeAdd animates the panel and applies the new
    /// balance through setCashTextVoid, and zero or less just hides the panel. levelStatus asks for
    /// the level-up reward and that level's list, and suspenseStatus refreshes the list with -1.
    /// </summary>
    public void setMerageInfo(string info) {
        RootObject data = JsonMapper.ToObject<RootObject>(info);
        if (data.code == 0)
        {
            Vector3 movePos = GameObject.FindGameObjectsWithTag("MoneyBg")[0].transform.position;
            cashPanelText.text ="+"+ data.data.redEnvelopeAdd;
            if (float.Parse(data.data.redEnvelopeAdd) > 0)
            {
                StartCoroutine(MoveTo(cashPanel.transform, movePos, 0.5f));
                StartCoroutine(setCashTextVoid(info));
            }
            else{
                cashPanel.SetActive(false);
                cashMoving = false;

            }
            if (data.data.levelStatus)
            {
                RequestServer._instance.Post_RedEnvelopeNext(TouchUIType.AutoLevelUp, MissionId.LEVELUP, -1,-1);
                RequestServer._instance.Post_RedEnvelope_List(data.data.level);
            }
            if (data.data.suspenseStatus)
            {
                RequestServer._instance.Post_RedEnvelope_List(-1);

            }

        }
        else
        {
            // Clearing this lets restartGame and MainItemUse work again after a failed report.
            CanStartUpdateGet = false;

            GTips._instance.ShowInfo(data.msg); }
    }
    /// <summary>
    /// Entries of type 1 drive LeftItem and type 2 RightItem, and other types are ignored. A
    /// positive count hides the add button and shows the count. A count of 0 shows the add button
    /// but leaves the previous number in the text. When two entries share a type, the later one
    /// decides.
    /// </summary>
    public void setMainItem(List<propConfigList> itemList) {

        opsList = itemList;
        for (int i = 0; i < opsList.Count; i++)
        {
            if (opsList[i].type == 1)
            {
                if (opsList[i].count > 0)
                {
                    LeftItem.transform.Find("AddBtn").transform.gameObject.SetActive(false);
                    LeftItem.GetComponentInChildren<Text>().text = opsList[i].count + "";
                }
                else
                {
                    LeftItem.transform.Find("AddBtn").transform.gameObject.SetActive(true);

                }
            }
            else if (opsList[i].type == 2)
            {
                if (opsList[i].count > 0)
                {
                    RightItem.transform.Find("AddBtn").transform.gameObject.SetActive(false);
                    RightItem.GetComponentInChildren<Text>().text = opsList[i].count + "";
                }
                else
                {
                    RightItem.transform.Find("AddBtn").transform.gameObject.SetActive(true);
                }
            }

        }

    }
    /// <summary>
    /// Swaps the waiting cube for a special one, but only while no launch is in flight, the current
    /// cube is not already that special cube and the item count is positive. The count is read by
    /// list position, index 1 for use type 1 and index 0 for use type 2, so opsList must hold at
    /// least two entries.
    /// </summary>
    public void MainItemUse(int UseType) {
        if (UseType == 1)
        {
            if (_prepareCube != null && _cubes_Mage_exists && CanStartUpdateGet==false && _prepareCube.tag !="mage" && opsList[1].count > 0)
            {
                // DestroyImmediate removes the old cube in this frame, before createSpecialCube
                // places the new one at the same _startPoint. Destroy would wait until the end of
                // the frame.
                DestroyImmediate(_prepareCube);
                createSpecialCube("Mage");
                return;
            }
        }
        else if (UseType == 2)
        {
            if (_prepareCube != null && _cubes_Bomb_exists && CanStartUpdateGet == false && _prepareCube.tag != "bomb" && opsList[0].count > 0)
            {
                DestroyImmediate(_prepareCube);
                createSpecialCube("Bomb");
            }
        }
    }
    /// <summary>
    /// Reply to the Post_OPSCANUSE request sent by MainItemAdd. When canReceive is false a tip is
    /// shown. Otherwise a rewarded video starts with the left or right mission id matching the item
    /// type, and types other than 1 and 2 do nothing.
    /// </summary>
    public void CheckPop(string info) {
        RootObject data = JsonMapper.ToObject<RootObject>(info);
        if (data.code == 0)
        {

            int propType = data.data.type;
            bool isUse = data.data.canReceive;

            Debug.Log("道具获得"+ propType);
            if (isUse == false)
            {
                GTips._instance.ShowInfo("今日获得道具的机会已用完，继续加油");
            }
            else
            {
                        if (propType == 1 && isUse == true)
                        {
                            JavaAndUnity._instance.showRewardedVideo(MissionId.LEFTITEMGET);
                        }
                        else if (propType == 2 && isUse == true)
                        {
                            JavaAndUnity._instance.showRewardedVideo(MissionId.RIGHTITEMGET);
                        }
            }
        }
        else { 
            GTips._instance.ShowInfo(data.msg);
        }


    }
    /// <summary>
    /// Maps use type 1 or 2 to its mission id and asks the server whether that item can be
    /// obtained. Any other value is sent with an empty mission id.
    /// </summary>
    public void MainItemAdd(int UseType) {
        string missionid = "";
        if (UseType == 1) { missionid = MissionId.LEFTITEMGET; }
        else if (UseType == 2) { missionid = MissionId.RIGHTITEMGET; }
        RequestServer._instance.Post_OPSCANUSE(UseType,missionid );
    }

    /// <summary>
    /// Turns a finished rewarded video into an item claim: Post_OPS with 1 and item type 1 or 2
    /// matching the mission id. Other mission ids are ignored.
    /// </summary>
    public void ShowADBackForItem(string missionid) {
        if (missionid == MissionId.LEFTITEMGET)
        {
            RequestServer._instance.Post_OPS(1, 1, MissionId.LEFTITEMGET);
        }else if (missionid == MissionId.RIGHTITEMGET)
        {
            RequestServer._instance.Post_OPS(1, 2, MissionId.RIGHTITEMGET);
        }
    }
    /// <summary>
    /// OPS reply handler. For the two get missions it opens the GXHDITEM popup with the left or
    /// right image, adding the info ad only when one is ready. Use missions change no view. Every
    /// successful reply refreshes the item buttons through setMainItem.
    /// </summary>
    public void ItemCallBack(string info) {
        Debug.Log("道具领取/使用回调-" + info);
        RootObject data = JsonMapper.ToObject<RootObject>(info);
        if (data.code == 0)
        {
            if (data.data.reqMissionId == MissionId.LEFTITEMUSE || data.data.reqMissionId == MissionId.RIGHTITEMUSE)
            {
            }
            else if (data.data.reqMissionId == MissionId.LEFTITEMGET)
            {
                GameObject congratulationViewLeft = GXHDITEM.transform.Find("CongratulationView").gameObject;
                GXHDITEM.SetActive(true);
                if (ShowInfoAd._instance.InfoAdIsReady())
                {
                    ShowInfoAd._instance.ShowMixViewAd();
                    GXHDITEM.transform.Find("InfoAD").gameObject.SetActive(true);
                }
                else
                {

                    GXHDITEM.transform.Find("InfoAD").gameObject.SetActive(false);
                }
                congratulationViewLeft.transform.Find("LeftImg").gameObject.SetActive(true);
                congratulationViewLeft.transform.Find("RithtImg").gameObject.SetActive(false);

            }
            else if (data.data.reqMissionId == MissionId.RIGHTITEMGET)
            {
                GameObject congratulationViewRight = GXHDITEM.transform.Find("CongratulationView").gameObject;
                GXHDITEM.SetActive(true);

                if (ShowInfoAd._instance.InfoAdIsReady())
                {
                    Debug.Log("打开信息流炸弹道具");
                    ShowInfoAd._instance.ShowMixViewAd();
                    GXHDITEM.transform.Find("InfoAD").gameObject.SetActive(true);

                }
                else
                {

                    GXHDITEM.transform.Find("InfoAD").gameObject.SetActive(false);
                }
                congratulationViewRight.transform.Find("LeftImg").gameObject.SetActive(false);
                congratulationViewRight.transform.Find("RithtImg").gameObject.SetActive(true);
            }
            setMainItem(data.data.propConfigList);
        }
        else {
            GTips._instance.ShowInfo(data.msg);
        }
        
    }
    /// <summary>
    /// Undoes what ItemCallBack opened: closes the mixed-view ad, hides its holder and hides the
    /// popup.
    /// </summary>
    public void ItemHappyGetOver() {
        
        ShowInfoAd._instance.CloseMixViewAd();
        GXHDITEM.transform.Find("InfoAD").gameObject.SetActive(false);
        GXHDITEM.SetActive(false);
    }

    /// <summary>
    /// TOP reply handler. It repeats setMainInfo's cash hint and slider logic, except that full
    /// progress forces the slider to 1, and refreshes score and target while keeping the current
    /// lv. A non-zero code is ignored silently.
    /// </summary>
    public void updateTop(string info)
    {
        RootObject mainInfo = JsonMapper.ToObject<RootObject>(info);
        if (mainInfo.code == 0)
        {
            float progress = 100 - float.Parse(mainInfo.data.rate);
            string hintInfo = "";
            if (progress <= 0)
            {
                hintInfo = "进度已满100%,可进行提现";
                cashSlider.value = 1;
                cashTxtHint.text = hintInfo;
                
            }
            else
            {
                cashTxtHint.transform.parent.gameObject.SetActive(true);
                hintInfo = String.Format("差{0}%即可提现 看视频增加进度", (100f - float.Parse(mainInfo.data.rate)).ToString("f2"));
                cashSlider.value = float.Parse(mainInfo.data.rate) / 100;
                cashTxtHint.text = hintInfo;
            }

            _score = int.Parse(mainInfo.data.hpIntegral);
            _rightEXP = int.Parse(mainInfo.data.levelIntegral);
            levelText.text = "Lv." + lv;
            scoreText.text = "" + _score + "/" + _rightEXP;

            float leftPro = ((float)(_score) / (float)_rightEXP);
            GameObject.FindGameObjectsWithTag("Canvas")[0].transform.Find("ScoreProg").gameObject.GetComponent<Image>().fillAmount = (leftPro);
        }
    }

    /// <summary>
    /// Subscribes the server reply handlers. With AorB false it shows local progress against
    /// getNextLevelScore: lv 1 with score 0 shows "0/3" and an empty bar.
    /// </summary>
    void Start()
    {
        RequestServer._instance.Home_page_Handler += new EventDispatch(setMainInfo);
        RequestServer._instance.Combine_Handler += new EventDispatch(setMerageInfo);
        RequestServer._instance.OPS_Handler += new EventDispatch(ItemCallBack);
        RequestServer._instance.TOP_Handler += new EventDispatch(updateTop);
        RequestServer._instance.CHECK_Handler += new EventDispatch(CheckPop);

        if (JavaAndUnity._instance.AorB == false)
        {
            int nextLevelScore = getNextLevelScore(lv);
            scoreText.text = "" + _score + "/" + nextLevelScore;
            levelText.text = "Lv." + lv;

            float leftPro = ((float)(_score) / (float)nextLevelScore);

            GameObject.FindGameObjectsWithTag("Canvas")[0].transform.Find("ScoreProg").gameObject.GetComponent<Image>().fillAmount = (leftPro);
        }

        // PlayerPrefs.GetString returns "" for a missing key, so each FRIST_NUM_ key, such as
        // FRIST_NUM_2, is created as "false" once and existing values are kept.
        for (int i = 0; i < _cubeLevel.Length; i++)
        {
            int itemNum = int.Parse(_cubeLevel[i]);
            string key = "FRIST_NUM_" + itemNum;
            if (PlayerPrefs.GetString(key) == "")
            {
                PlayerPrefs.SetString(key, "false");
            }

        }
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for keys that were never saved, so a fresh install loads score
    /// 0 and lv 0.
    /// </summary>
    void getData()
    {
        _score = PlayerPrefs.GetInt("score");
        lv = PlayerPrefs.GetInt("lv");
    }

    /// <summary>
    /// CanRestartGameNO becomes true when a cube is ready or the game ends. CanStartUpdateGet is
    /// true from a launch until the next createPlayer, game over or failed combine reply.
    /// </summary>
    public bool CanRestartGameNO = false;
    public bool CanStartUpdateGet = false;
    /// <summary>
    /// With GetAorB() true, a restart happens only when allowed and no launch is in flight, and it
    /// consumes the permission. With GetAorB() false it always restarts. Both paths reload saved
    /// score and level, clear the board, resume the background track if music is on, refill the
    /// board and undo the pause set by Update.
    /// </summary>
    public void restartGame()
    {
        
        if (JavaAndUnity._instance.GetAorB()&& CanRestartGameNO && !CanStartUpdateGet)
        {
            CanRestartGameNO = false;
            print("restartGame");
            getData();
            removeAllCubes();
            AudioSource bgAudio = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[4] as AudioSource;
            if (!bgAudio.isPlaying)
            {
                if (musicBg())
                {
                    bgAudio.Play();
                }

            }
            createRandomCubes();
            // At 1, the Invoke scheduled by the last launch will still create the waiting cube, so
            // creating one here would add a second cube.
            if (_isFinishCreatingPrepareCube == 2)
            {
                createPlayer();
            }
            isGameOver = false;
            Time.timeScale = 1.0f;
        }
        if (!JavaAndUnity._instance.GetAorB())
        {
            print("a面restartGame");
            getData();
            removeAllCubes();
            AudioSource bgAudio = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[4] as AudioSource;
            if (!bgAudio.isPlaying)
            {
                if (musicBg())
                {
                    bgAudio.Play();
                }

            }
            createRandomCubes();
            if (_isFinishCreatingPrepareCube == 2)
            {
                createPlayer();
            }
            isGameOver = false;
            Time.timeScale = 1.0f;
        }
    }

    /// <summary>
    /// With GetAorB() false the panel is always hidden, whatever active says.
    /// </summary>
    public void showSuspensionAwardPanel(bool active) {

        if (JavaAndUnity._instance.GetAorB() == false)
        { suspensionAwardPanel.SetActive(false); }
        else {            
            suspensionAwardPanel.SetActive(active);
            
        }
    }


    /// <summary>
    /// Saves score and maxCubeTag, then rebuilds the board like restartGame but without its guards.
    /// The score text here shows only the score, not score over target.
    /// </summary>
    public void reLoadGame()
    {
        PlayerPrefs.SetInt("score", _score);
        PlayerPrefs.SetString("record", maxCubeTag);

        GameObject.FindGameObjectsWithTag("ScoreText")[0].GetComponent<Text>().text = _score + "";
        GameObject.FindGameObjectsWithTag("LevelText")[0].GetComponent<Text>().text = "Lv." + lv;

        removeAllCubes();
        AudioSource bgAudio = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[4] as AudioSource;
        if (!bgAudio.isPlaying)
        {
            if (musicBg())
            {
                bgAudio.Play();
            }
            
        }

        createRandomCubes();
        if (_isFinishCreatingPrepareCube == 2)
        {
            createPlayer();
        }
        isGameOver = false;
        Time.timeScale = 1.0f;

    }


    /// <summary>
    /// Destroy takes effect at the end of the frame. The list is replaced with an empty one so
    /// later additions start from zero.
    /// </summary>
    private void removeAllCubes()
    {

        for (int i = 0; i < _cubesInBox.Count; ++i)
        {
            Destroy(_cubesInBox[i]);
        }
        Destroy(_prepareCube);
        _cubesInBox = new List<GameObject>();
    }

    private void createBomb() { createSpecialCube("Bomb"); }
    private void createMage() { createSpecialCube("Mage"); }

    /// <summary>
    /// Loads Prefabs/Cube_Mage, or Prefabs/Cube_Bomb for any type other than "Mage". With GetAorB()
    /// true the cube is placed at _startPoint and becomes _prepareCube. Otherwise it waits at a
    /// side spot, x -1.2 for mage and 1.2 for bomb, to be tapped in OnGUI. Either way it joins
    /// _cubesInBox only after launch.
    /// </summary>
    private void createSpecialCube(string type)
    {
        GameObject cube = Resources.Load("Prefabs/Cube_" + type) as GameObject;
        if (type == "Mage")
        {

            if (JavaAndUnity._instance.GetAorB())
            {

                _mageCube = Instantiate(cube);
                _mageCube.transform.position = _startPoint;
                _mageCube.transform.gameObject.GetComponent<Rigidbody>().SetDensity(cubeDesnity);
                
                _cubes_Mage_exists = true;
                _prepareCube = _mageCube;
            }
            else {

                _mageCube = Instantiate(cube);
                _mageCube.transform.position = new Vector3(-1.2f, 1f, -6.2f);
                _mageCube.transform.gameObject.GetComponent<Rigidbody>().SetDensity(cubeDesnity);
                
                _cubes_Mage_exists = true;
            

            }
            
        }
        else
        {


        if (JavaAndUnity._instance.GetAorB())
        {
            _bombCube = Instantiate(cube);
            _bombCube.transform.position = _startPoint;
            _bombCube.transform.gameObject.GetComponent<Rigidbody>().SetDensity(cubeDesnity);
            _cubes_Bomb_exists = true;
            _prepareCube = _bombCube;
            }
            else {

                _bombCube = Instantiate(cube);
                _bombCube.transform.position = new Vector3(1.2f, 1f, -6.2f);
                _bombCube.transform.gameObject.GetComponent<Rigidbody>().SetDensity(cubeDesnity);
                _cubes_Bomb_exists = true;

            }
        }


    }
    /// <summary>
    /// Nothing here runs after game over. Otherwise it checks each tracked cube against the line,
    /// then moves or reports cash rewards.
    /// </summary>
    void Update()
    {
        if (isGameOver == true)
        {
            return;
        }

        float limitZ = line.transform.position.z;

        for (int i = 0; i < _cubesInBox.Count; ++i)
        {
            float velocityZ = _cubesInBox[i].GetComponent<Rigidbody>().velocity.z;
            // A cube ends the game once its centre, less 0.45, is behind the line's z while it is
            // not moving forward. With the line at z -3, a stopped cube at z -2.6 gives -3.05 and
            // ends the game. A cube still moving forward with positive z velocity never triggers
            // it.
            if (_cubesInBox[i].transform.position.z - 0.45 < limitZ && velocityZ <= 0)
            {
                isGameOver = true;

                setGameOverView();
                // Time.timeScale 0 freezes physics, scaled-time coroutines and pending Invoke
                // calls until a restart sets it back to 1.
                Time.timeScale = 0;

                Component[] components = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource));
                AudioSource bgAudioPause = components[4] as AudioSource;

                if (bgAudioPause.isPlaying)
                {
                    bgAudioPause.Pause();
                }
                if (vibrate()) { Handheld.Vibrate(); }
                AudioSource gameoverAudio = components[5] as AudioSource;
                if (musicOther()) { gameoverAudio.Play(); }
                CanRestartGameNO = true;
                CanStartUpdateGet = false;
                // Only the first cube found ends the game. The rest are not checked once
                // isGameOver is set.
                break;
            }
        }



        // Runs only while isCashGetting is still true and the panel is showing after cashCanMove
        // has set cashMoving, one second after cashAddFinish. cashAddFinish1 clears isCashGetting
        // after 1.05 s.
        if (isCashGetting == true && cashMoving == true && cashPanel.activeSelf == true)
        {
            if (JavaAndUnity._instance.AorB)
            {
                // Cleared at once, so each reward is reported only once.
                cashMoving = false;
                // More than ten merges since the last post fetch the whole home page instead of
                // posting a combine count; either way the count starts again.
                if (compoundNum > 0)
                {
                    if (compoundNum > 10)
                    {
                        RequestServer._instance.Post_Home_Page();
                        compoundNum = 0;
                    }
                    else {
                        Debug.Log("操作完一次的数量" + compoundNum);
                        RequestServer._instance.Post_Combine(compoundNum);
                        compoundNum = 0;
                        // Computed only for the log line below; nothing else uses it.
                        float leftPro = ((float)(_score) / (float)_rightEXP);
                        Debug.Log("操作完一次的进度" + leftPro);
                    }

                }
            }
            else {
                // Moves the panel toward MoneyBg at up to 1500 screen units per second. Within 5
                // units it plays the sound, hides the panel and adds 1 to the locally kept
                // balance.
                Vector3 movePos = GameObject.FindGameObjectsWithTag("MoneyBg")[0].transform.position;
                cashPanel.transform.position = Vector3.MoveTowards(cashPanel.transform.position, movePos, 1500 * Time.deltaTime);
                cashPanelText.text = "+1";
                if (Vector3.Distance(cashPanel.transform.position, movePos) <= 5)
                {
                    AudioSource bgAudio = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[8] as AudioSource;
                    if (!bgAudio.isPlaying)
                    {
                        if (musicOther())
                        {
                            bgAudio.Play();
                        }

                    }
                    cashPanel.SetActive(false);
                    cashMoving = false;
                    cashBalance += 1;
                    cashTxtBalance.text = "" + cashBalance;
                }
            }
        }
    }

    /// <summary>
    /// Returns the cube level for a numeric tag, so "16" gives 3. Tags not in _cubeLevel, such as
    /// "bomb" and "mage", give -1, which the callers treat as the lowest level.
    /// </summary>
    public int getLevelByTag(string tag)
    {
        for (int i = 0; i < _cubeLevel.Length; ++i)
        {
            if (tag == _cubeLevel[i])
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The saved lv is 0 or more in normal play, since GetInt returns 0 when the key is missing, so
    /// the fixed patterns below are used. The random else branch runs only for a negative saved
    /// value.
    /// </summary>
    private void createRandomCubes()
    {
        if (PlayerPrefs.GetInt("lv") >= 0)
        {
            // Random.Range with integers excludes the upper bound, so randomCount is 1, 2 or 3.
            // Each value picks how many layers to stack and which two slot indices to fill.
            int randomCount = UnityEngine.Random.Range(1, 4);
            int n;//行数

            int m;//每行可用的列数

            int[] randIndexArry;
            if (randomCount == 1)
            {
                n = 1;
                m = 2;
                randIndexArry = new int[] { 3, 0 };

            }
            else if (randomCount == 2)
            {
                n = 2;
                m = 2;
                randIndexArry = new int[] { 0, 4 };
            }
            else if (randomCount == 3)
            {
                n = 3;
                m = 2;
                randIndexArry = new int[] { 1, 3 };
            }
            else
            {
                n = 1;
                m = 2;
                randIndexArry = new int[] { 3, 0 };
            }

            // Layer i uses the 2^i cube: layer 1 is Cube_2, layer 2 Cube_4 and layer 3 Cube_8.
            // Each layer places every chosen index on both sides, so randomCount 3 builds 3 layers
            // of 4, which is 12 cubes.
            for (int i = 1; i < n + 1; ++i)
            {//在第n层生成；

                for (int j = 0; j < m; ++j)
                {
                    //每层取m个，顺时针左右形成两个 
                    int randomIndex = randIndexArry[j];

                    createCubeAtIndex(randomIndex, (int)Math.Pow(2, i), i, "left");
                    createCubeAtIndex(randomIndex, (int)Math.Pow(2, i), i, "right");


                }
            }
            AudioSource happyRainAudio = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[6] as AudioSource;
            if (musicOther()) { happyRainAudio.Play(); }
        }
        else {
            // Picks 2 to 5 distinct slot indices from 0 to 5 and 1 to 3 layers. The sound is
            // delayed by playReadyGo instead of played at once.
            int randomCount = UnityEngine.Random.Range(2, 6);//m层块数量：2-5
            int n = UnityEngine.Random.Range(1, 4); //n是层数：1-3层
            int[] randIndexArry = getRandPos(5, randomCount);
            for (int i = 1; i < n + 1; ++i)
            {//在第n层生成；

                for (int j = 0; j < randomCount; ++j)
                {
                    int randomIndex = randIndexArry[j];
                    createCubeAtIndex(randomIndex, (int)Math.Pow(2, i), i, "left");
                    createCubeAtIndex(randomIndex, (int)Math.Pow(2, i), i, "right");
                }
            }
            AudioSource happyRainAudio = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[6] as AudioSource;
            if (musicOther()) { StartCoroutine(playReadyGo(happyRainAudio)); }

        }

    }

    /// <summary>
    /// GameObject.Find sees only active objects, so the 2.1 s delay applies only while a
    /// LoadingImage object is showing.
    /// </summary>
    IEnumerator playReadyGo(AudioSource audio)
    {
        float waitTime;
        if (GameObject.Find("LoadingImage"))
        {
            waitTime = 2.1f;
        }
        else
        {
            waitTime = 0;
        }
        yield return new WaitForSeconds(waitTime);
        audio.Play();
    }
    /// <summary>
    /// index 0 to 5 selects a slot. index / 3 gives column 0 or 1, so x is -1.5 or -0.5 on the left
    /// and mirrored to 1.5 or 0.5 on the right. index % 3 gives z 4.5, 3.5 or 2.5, and y = 0.4 +
    /// 0.92 per layer. Index 4 on the left in layer 2 lands at (-0.5, 2.24, 3.5). The tag argument
    /// is the prefab number, not a GameObject tag.
    /// </summary>
    private void createCubeAtIndex(int index, int tag, int layer, string leftOrRight)
    {
        GameObject cube = Instantiate(Resources.Load("Prefabs/Cube_" + tag) as GameObject);
        //place on the board

        float x = 0;
        if (leftOrRight == "left")
        {
            x = -1.5f + (int)Math.Floor(index * 1.0f / 3);//toInt  -1.5 -0.5 0.5 1.5
        }
        else
        {
            x = -(-1.5f + (int)Math.Floor(index * 1.0f / 3));//toInt  -1.5 -0.5 0.5 1.5
        }
        float z = 4.5f - 1 * (int)Math.Floor((float)(index % 3));// -1.5 -0.5 0.5 1.5
            float y = 0.4f + layer * 0.92f;

            cube.transform.position = new Vector3(x, y, z);
        cube.transform.gameObject.GetComponent<Rigidbody>().SetDensity(cubeDesnity);

        string cubeName = string.Format("index{0}--tag{1}--layer{2}--leftOrRight-{3}", index, tag, layer, leftOrRight);
        cube.name = cubeName;
        _cubesInBox.Add(cube);
    }

    /// <summary>
    /// Draws n distinct values from 0 to m inclusive by removing each pick from the candidate list.
    /// With m = 5 there are six candidates, so n up to 6 works. A larger n leaves the list empty
    /// and indexing it throws.
    /// </summary>
    private int[] getRandPos(int m, int n)
    {
        int[] resultArry = new int[n];
        System.Collections.Generic.List<int> temp = new System.Collections.Generic.List<int>();
        for (int i = 0; i < m + 1; ++i)
        {
            temp.Add(i);
        }
        for (int i = 0; i < n; ++i)
        {

            int tempLimitCount = temp.Count;
            int randIndex = UnityEngine.Random.Range(0, tempLimitCount);

            int randPos = temp[randIndex];
            temp.RemoveAt(randIndex);
            resultArry[i] = randPos;

        }
        return resultArry;
    }
    /// <summary>
    /// Chooses the next cube to launch. randHappy is 0 to 100, and the cap grows with score: with
    /// score 600 and singleOpsIntegral 1500, 600*100/1500 = 40, so a roll of 20 or less, 21 of 101
    /// outcomes, tries to pick a level that none of the reachable cubes already has. Score 0 leaves
    /// only a roll of 0. Every other case uses createNormalNewCube, and the method always ends by
    /// re-arming the drag, launch and restart flags.
    /// </summary>
    private void createPlayer()
    {
        int randHappy = UnityEngine.Random.Range(0, 101);
        float leftHappyPro = Math.Min(_score * 100 / singleOpsIntegral, 100);

        if (randHappy <= leftHappyPro * 0.5)
        {
            var cubeSize = 0.45;
            //方块可用的最左边的位置 
            List<GameObject> notBlockArry = new List<GameObject>();
            for (int i = 0; i < _cubesInBox.Count; ++i)
            {
                GameObject tempCube = _cubesInBox[i];

                int tempInstanceID = tempCube.GetInstanceID();


                float tempCubePositionX = tempCube.transform.position.x;
                float tempCubePositionZ = tempCube.transform.position.z;

                // A cube's free span starts at three cube widths, 1.35, either side of it, clipped
                // to the board edges at -2 and 2. Neighbours within four widths, 1.8, can narrow
                // it. For a cube at x 0, a nearer cube at x -0.5 moves the left bound to -0.05,
                // leaving 1.4, which is still usable. Another at 0.3 moves the right bound to
                // -0.15, leaving less than 0.9, so the cube is blocked.
                float possXCanUse = Math.Max(tempCubePositionX - (3 * (float)cubeSize), -2);
                float possXCanUseRight = Math.Min(tempCubePositionX + (3 * (float)cubeSize), 2);
                float canUpXStart = Math.Max(tempCubePositionX - (4 * (float)cubeSize), -2);
                float canUpXEnd = Math.Min(tempCubePositionX + (4 * (float)cubeSize), 2);
                bool canUseIt = true;
                for (int j = 0; j < _cubesInBox.Count; ++j)
                {
                    if (tempInstanceID != _cubesInBox[j].GetInstanceID())
                    {
                        float indexXPos = _cubesInBox[j].transform.position.x;
                        // Only cubes with a smaller z, on the side toward _startPoint's z of -4,
                        // can narrow the span.
                        if (_cubesInBox[j].transform.position.z < tempCubePositionZ)
                        {


                            if ((indexXPos >= canUpXStart && indexXPos <= tempCubePositionX))
                            {
                                possXCanUse = indexXPos + (float)cubeSize;
                            }
                            else if ((indexXPos > tempCubePositionX && indexXPos < canUpXEnd))
                            {
                                possXCanUseRight = indexXPos - (float)cubeSize;
                            }
                            // Checked after each neighbour, so one narrowing below two cube widths
                            // marks the cube blocked and stops the scan.
                            if ((possXCanUseRight - possXCanUse) < (2 * (float)cubeSize)) { canUseIt = false; break; }
                        }
                    }
                }
                if (canUseIt) { notBlockArry.Add(tempCube); }
            }


            if (notBlockArry.Count > 0)
            {
                List<int> canuseArry = new List<int>();
                for (int i = 0; i < notBlockArry.Count; ++i)
                {
                    int indexTag = getLevelByTag(notBlockArry[i].tag);
                    canuseArry.Add(indexTag);
                }
                // Example: reachable levels {0, 2} with a highest board level of 3 make the loop
                // below choose level 1, which is Cube_4.
                int maxLevel = 0;
                for (int i = 0; i < _cubesInBox.Count; ++i)
                {
                    if (getLevelByTag(_cubesInBox[i].tag) > maxLevel) { maxLevel = getLevelByTag(_cubesInBox[i].tag); }
                }
                bool hadDo = false;
                for (int i = 0; i < 20; ++i)
                {
                    // Picks the lowest cube level, up to the highest level on the board, that none
                    // of the reachable cubes carries. Special cubes map to -1, so they never raise
                    // maxLevel. Since i never exceeds maxLevel (at most 18), the index stays inside
                    // _cubeLevel even though the loop runs to 20.
                    if ((!canuseArry.Contains(i)) && i <= maxLevel)
                    {
                        GameObject cube = Resources.Load("Prefabs/Cube_" + _cubeLevel[i]) as GameObject;
                        _prepareCube = Instantiate(cube);
                        _prepareCube.transform.position = _startPoint;
                        _prepareCube.transform.gameObject.GetComponent<Rigidbody>().SetDensity(cubeDesnity);
                        hadDo = true;
                        break;
                    }
                }
                // Happens when every level from 0 to the board's highest is already among the
                // reachable cubes.
                if (!hadDo)
                {
                    createNormalNewCube();
                }
            }
            else {
                createNormalNewCube();
            }
        }
        else
        {
            createNormalNewCube();
        }
        _isReadyForChange = true;
        _isReadyForLaunch = true;
        // Ends the in-flight state, so MainItemUse and the GetAorB() restart path accept input
        // again.
        CanStartUpdateGet = false;
        CanRestartGameNO = true;
        _isFinishCreatingPrepareCube = 2;
    }

    /// <summary>
    /// Picks a low level from the floor of the board's average level. An average of 2 or more draws
    /// from 0 up to floor(avg / 2) - 1, since the upper bound is excluded: avg 5 gives level 0 or
    /// 1, and avg 2 or 3 gives only 0. Averages of 0 or 1 draw from 0 to avg. Special cubes add -1
    /// to the sum, and an empty board gives level 0, Cube_2.
    /// </summary>
    private void createNormalNewCube()
    {
        int avg = 0;
        int randIndex = 0;
        for (int i = 0; i < _cubesInBox.Count; ++i)
        {
            avg += getLevelByTag(_cubesInBox[i].tag);
        }
        if (_cubesInBox.Count > 0)
        {
            int avgInt = (int)Math.Floor((float)avg / _cubesInBox.Count);
            if (avgInt >= 2)
            {
                randIndex = UnityEngine.Random.Range(0, (int)Math.Floor(avgInt / 2f));
            }
            else
            {
                randIndex = UnityEngine.Random.Range(0, avgInt + 1);
            }
        }
        else {
            randIndex = 0; }
        
        GameObject cube = Resources.Load("Prefabs/Cube_" + _cubeLevel[randIndex]) as GameObject;
        _prepareCube = Instantiate(cube);
        _prepareCube.transform.position = _startPoint;
        _prepareCube.transform.gameObject.GetComponent<Rigidbody>().SetDensity(cubeDesnity);



    }

    /// <summary>
    /// Called by Invoke 1.5 s after a special cube is tapped, so the tap and the launch drag stay
    /// separate. _isReadyForChange stays false until the next createPlayer.
    /// </summary>
    void launchSpecailCubeFinish()
    {
        _isReadyForLaunch = true;
    }

    /// <summary>
    /// Counts a hit from any raycaster registered with the current EventSystem, so any UI graphic
    /// that blocks raycasts under the point counts.
    /// </summary>
    public bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(screenPosition.x, screenPosition.y);

        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, results);

        return results.Count > 0;
    }
    /// <summary>
    /// Press, drag and release each arrive here as GUI events. isTouchUI is decided on the press
    /// and reused by the drag and release, so a gesture that starts on UI never moves or launches a
    /// cube. Any exception is printed and that event is dropped.
    /// </summary>
    void OnGUI()
    {

        try
        {
            if (Event.current.type == EventType.MouseDown)
            {
                isTouchUI = IsPointerOverUIObject(Input.mousePosition);
                if (isTouchUI == false)
                {
                    RaycastHit hit;

                    if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
                    {
                        GameObject targetGameObject = hit.collider.gameObject;
                        string targetTag = targetGameObject.tag;
                        if (targetTag == "bomb" || targetTag == "mage")
                        {

                            print("点中道具:" + targetTag);
                            print("_isReadyForChange:" + _isReadyForChange);

                            // With AorB true a tap only clears the flag and pauses launching. The
                            // tapped object is not moved and _prepareCube is unchanged.
                            if (JavaAndUnity._instance.AorB)
                            {
                                if (_isReadyForChange == true && _prepareCube.tag != "bomb" && _prepareCube.tag != "mage")
                                {
                                    _isReadyForChange = false;
                                    _isReadyForLaunch = false;
                                    if (targetTag == "bomb") { _cubes_Bomb_exists = false; }
                                    if (targetTag == "mage") { _cubes_Mage_exists = false; }
                                    Invoke("launchSpecailCubeFinish", 1.5f);
                                    return;
                                }
                            }
                            else {
                                // With AorB false the waiting cube is destroyed and the tapped
                                // side cube is moved to _startPoint to become the one launched.
                                if (_isReadyForChange == true && _prepareCube.tag != "bomb" && _prepareCube.tag != "mage")
                                {
                                    _isReadyForChange = false;
                                    _isReadyForLaunch = false;
                                    Destroy(_prepareCube);
                                    targetGameObject.transform.position = _startPoint;
                                    _prepareCube = targetGameObject;
                                    if (targetTag == "bomb") { _cubes_Bomb_exists = false; }
                                    if (targetTag == "mage") { _cubes_Mage_exists = false; }

                                    Invoke("launchSpecailCubeFinish", 1.5f);
                                    return;
                                }
                            }
                        }
                    }



                    // Event.mousePosition is in GUI coordinates, with y pointing down, unlike the
                    // Input.mousePosition used for the raycast. Only x is compared later, so the
                    // difference does not matter.
                    touchFirst = Event.current.mousePosition;
                }
                else { return; }

            }

            else if (Event.current.type == EventType.MouseDrag)
            {
                if (_isReadyForLaunch == false) { return; }
                if (isTouchUI == false)
                {

                    // The drag sets an absolute x rather than an offset: 100 px gives 100 / 200 *
                    // 1.45 = 0.725, and 200 px or more is clamped to 1.45 on either side.
                    float dragDistance = Event.current.mousePosition.x - touchFirst.x;
                    float limitHorDistance = 1.45f;


                    if (dragDistance > 0)
                    {
                        float dragDistanceShow = Mathf.Min(dragDistance / _maxTouchSliderDistance * limitHorDistance, limitHorDistance);
                        Vector3 tempVector3 = _prepareCube.transform.position;
                        tempVector3.x = dragDistanceShow;
                        _prepareCube.transform.position = tempVector3;
                    }
                    else
                    {
                        float dragDistanceShow = Mathf.Max(dragDistance / _maxTouchSliderDistance * limitHorDistance, -limitHorDistance);
                        Vector3 tempVector3 = _prepareCube.transform.position;
                        tempVector3.x = dragDistanceShow;
                        _prepareCube.transform.position = tempVector3;
                    }
                }
                else { return; };
            }
            else if (Event.current.type == EventType.MouseUp)
            {
                if (_isReadyForLaunch == false) { return; }
                if (isTouchUI == false)
                {
                    _isReadyForChange = false;
                    _isReadyForLaunch = false;
                    touchFirst = Vector2.zero;
                    float defaultVelocity = 20f;
                    float velocity = defaultVelocity;
                    // Higher-level cubes launch faster: Cube_2, level 0, gets 20, and level 18
                    // gets 20 + 6 * 18 / 19 ≈ 25.7. Bomb and mage tags are not in _cubeLevel and
                    // keep 20.
                    if (Array.IndexOf(_cubeLevel, _prepareCube.tag) > -1)
                    {
                        velocity = defaultVelocity + 6f * getLevelByTag(_prepareCube.tag) / 19f;
                    }
                    _prepareCube.GetComponent<Rigidbody>().velocity = new Vector3(0.0f, 0.0f, velocity);

                    // From here Update watches the launched cube for game over.
                    _cubesInBox.Add(_prepareCube);
                    print("总方块:" + _cubesInBox.Count);

                    // The next cube appears 1.3 s later with AorB true and 1.5 s later otherwise.
                    // With AorB false, a launched bomb or mage is also replaced at its side spot
                    // after 2 s.
                    if (JavaAndUnity._instance.AorB)
                    {
                            if (isGameOver == false)
                            {
                                _isFinishCreatingPrepareCube = 1;
                                Invoke("createPlayer", 1.3f);
                            }
                    }
                    else
                    {


                        if (isGameOver == false)
                        {
                            _isFinishCreatingPrepareCube = 1;
                            Invoke("createPlayer", 1.5f);
                        }
                        if (_prepareCube.tag == "bomb")
                        {
                            Invoke("createBomb", 2f);
                        }

                        if (_prepareCube.tag == "mage")
                        {
                            Invoke("createMage", 2f);
                        }
                    }

                    // Blocks MainItemUse and the GetAorB() restart path until createPlayer clears
                    // it.
                    CanStartUpdateGet = true;
                }
            }
        }
        catch (Exception exception)
        {
            print("Exception:" + exception);
        }
    }

    /// <summary>
    /// Places the cash panel, or the diamond panel once _todayScore passes 99999, at the screen
    /// point of the world position myPos. The panel is shown only when GetAorB() is true. The timer
    /// coroutines then open Update's cash window after 1.0 s and close it after 1.05 s.
    /// </summary>
    public void cashAddFinish(Vector3 myPos)
    {
        if (_todayScore <= 99999)
        {

            if (JavaAndUnity._instance.GetAorB())
            {
                cashPanelText.text = "";
                cashPanel.SetActive(true);
                cashPanel.transform.position = worldCam.WorldToScreenPoint(myPos);

            }
            else
            {
                cashPanel.SetActive(false);
                cashPanel.transform.position = worldCam.WorldToScreenPoint(myPos);
            }
            StartCoroutine(cashAddFinish1());
            StartCoroutine(cashCanMove());
        }
        else
        {
            if (JavaAndUnity._instance.GetAorB())
            {
                diamondPanel.SetActive(true);
            }
            else
            {
                diamondPanel.SetActive(false);
            }
            diamondPanel.transform.position = worldCam.WorldToScreenPoint(myPos);
            StartCoroutine(cashAddFinish1());
            StartCoroutine(cashCanMove());
        }


        _todayScore = _todayScore + 1;
        StartCoroutine(cashAddFinish1());
        StartCoroutine(cashCanMove());
    }


    public IEnumerator cashAddFinish1()
    {
        yield return new WaitForSeconds(1.05f);
        isCashGetting = false;
    }
    public IEnumerator cashCanMove()
    {
        yield return new WaitForSeconds(1.0f);
        cashMoving = true;
    }

    /// <summary>
    /// PlayerPrefs defaults to 1, so vibration is on until the "vibrate" setting is saved as
    /// something else.
    /// </summary>
    public bool vibrate()
    {
        if (PlayerPrefs.GetInt("vibrate", 1) == 1) { return true; } else { return false; }

    }


    public bool musicBg()
    {
        if (PlayerPrefs.GetInt("music", 1) == 1) { return true; } else { return false; }

    }

    /// <summary>
    /// Sound effects follow the same "music" setting as the background track.
    /// </summary>
    public bool musicOther()
    {
        return musicBg();
    }

    /// <summary>
    /// progress is a percentage: 80 sets the slider to 0.8 and the hint to "20.00", and 100 or more
    /// shows the full-progress hint.
    /// </summary>
    public void setMainUpRewardPro(float progress, float money)
    {
        cashBalance = money;
        cashTxtBalance.text = "" + cashBalance;
        cashSlider.value = progress / 100;
        float left = 100f - progress;
        string hintInfo = "";
        if (left <= 0)
        {
            hintInfo = "进度已满100%,可进行提现";
        }
        else
        {
            cashTxtHint.transform.parent.gameObject.SetActive(true);
            hintInfo = String.Format("差{0}%即可提现 看视频增加进度", left.ToString("f2"));
        }
        cashTxtHint.text = hintInfo;
    }


    public void setMainUpCheckPointProgress(float left, float right,int lv) {
    }


    /// <summary>
    /// Writes lv into the game-over text with a rich-text size tag, then shows the panel. With AorB
    /// false the continue button label is also replaced.
    /// </summary>
    public void setGameOverView() {
        string lvText =string.Format("您已完成冲关<size=55>{0}</size>关", lv);
        
        
        GameOVerpanel.transform.Find("GradeLvNumText").GetComponent<Text>().text = lvText;

        GameOVerpanel.SetActive(true);

        if (JavaAndUnity._instance.AorB == false)
        {
            GameOVerpanel.transform.Find("ContinueBtn").GetComponentInChildren<Text>().text = "继续游戏";
        }
    }
}
