/*
 * Holds ad pacing settings and decides whether a full-screen or interstitial ad may show right
 * now. Gap and level values arrive as text through the setters and are parsed. Show counters for
 * the suspend and level-up rewards are saved in PlayerPrefs and reloaded in Start. When a check
 * method returns true it also raises a cooldown flag, and Update counts seconds until the matching
 * gap passes and then clears it, so each kind allows at most one show per gap. Awake must run
 * before other scripts read _instance.
 */
using UnityEngine;

public class ADConfig : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently awakened ADConfig replaces any earlier one.
    /// </summary>
    public static ADConfig _instance;

    /// <summary>
    /// Full-screen cooldown in seconds; stays 40 until SetFullScreenGap replaces it.
    /// </summary>
    float FullScreenGap = 40;
    float InterScreenGap = 30;
    /// <summary>
    /// Minimum GM level before quanPingIsShow can return true.
    /// </summary>
    int FullScreenLevel = 4;
    int TableScreenLevel = 4;
    int GetMerageAndBoomItem = 2;
    /// <summary>
    /// Mirrors of the PlayerPrefs counters; both start at 0 when nothing is stored, since GetInt
    /// then returns 0.
    /// </summary>
    int SuspendADNum;
    int LvADNum;

    /// <summary>
    /// True while the full-screen cooldown runs; Update adds to FullTimes only while it is set.
    /// </summary>
    bool FullCanTimeStart = false;
    float FullTimes = 0;
    bool InterCanTimeStart = false;
    float InterTimes = 0;

    public void SetFullScreenGap(string timeS) {

        // float.Parse throws on non-numeric text, and the previous gap then stays in place.
        FullScreenGap = float.Parse(timeS);

    }
    public float GetFullScreenGap()
    {

        return FullScreenGap;

    }

    public void SetInterScreenGap(string timeS)
    {

        InterScreenGap = float.Parse(timeS);

    }
    public float GetInterScreenGap()
    {

        return InterScreenGap;

    }
    public void SetFullScreenLevel(string levels)
    {

        FullScreenLevel = int.Parse(levels);
        // TableScreenLevel always follows the full-screen level.
        TableScreenLevel = FullScreenLevel;

    }
    public int GetFullScreenLevel()
    {

        return FullScreenLevel;

    }

    //插屏广告显示次数 累加
    public void SetSuspendCount(bool canAdd)
    {
        if (canAdd)
        {

            SuspendADNum++;
            // Saved on every increment so the count survives restarts and chaPingIsShow can read
            // it back.
            PlayerPrefs.SetInt("GetSupendCount", SuspendADNum);
        }

    }

    //插屏广告显示次数 累加
    public void SetLevelUpCount(bool canAdd)
    {
        if (canAdd)
        {

            LvADNum++;
            PlayerPrefs.SetInt("GetLvRewardCount", LvADNum);
        }

    }


    // Start is called before the first frame update
    void Awake()
    {
        _instance = this;
    }
    void Start()
    {
        // Restores the saved counts; without this, the next increment would start again from 1 and
        // overwrite the stored value.
        SuspendADNum = PlayerPrefs.GetInt("GetSupendCount");
        LvADNum = PlayerPrefs.GetInt("GetLvRewardCount");
    }

    // Update is called once per frame
    void Update()
    {
        if (FullCanTimeStart)
        {
            FullTimes += Time.deltaTime;

            // Example: with a 40-second gap at 60 fps, about 0.0167 s is added per frame, so the
            // flag clears after roughly 2400 frames. The timer resets to 0 and drops any
            // overshoot.
            if (FullTimes >= FullScreenGap)
            {
                Debug.Log(FullTimes + "  秒了--全屏");
                FullTimes = 0;
                FullCanTimeStart = false;

            }
        }
        if (InterCanTimeStart)
        {
            InterTimes += Time.deltaTime;

            if (InterTimes >= InterScreenGap)
            {
                Debug.Log(InterTimes + "  秒了--插屏");
                InterTimes = 0;
                InterCanTimeStart = false;

            }
        }
    }


    /// <summary>
    /// 是否可以展示天降红包类型
    /// </summary>
    /// <param name="redType"></param>
    /// <returns></returns>
    public bool videoIsShow(string redType)
    {
        // Only the suspend type is gated here; every other type returns true.
        if (redType == MissionId.SUSPEND)
        {
            if (PlayerPrefs.GetInt("SuspendADNum") >= 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return true;
        }

    }


    /// <summary>
    /// 插屏时间是否结束
    /// </summary>
    /// <returns></returns>
    public bool chaPingIsShow(string redType)
    {

        // Suspend and level-up need a saved count of at least 4, while the first-number type skips
        // the count check. All three share one interstitial cooldown, so showing one blocks the
        // others until InterScreenGap seconds pass.
        if (redType == MissionId.SUSPEND )
        {
            if (PlayerPrefs.GetInt("GetSupendCount") >= 4 )
            {
                if (InterCanTimeStart == false)
                {
                    // A true result also starts the cooldown, so a second call inside the gap
                    // returns false.
                    InterCanTimeStart = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else if (redType == MissionId.LEVELUP)
        {
            if (PlayerPrefs.GetInt("GetLvRewardCount") >= 4 )
            {
                if (InterCanTimeStart == false)
                {
                    InterCanTimeStart = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else if (redType == MissionId.NEWNUMBER)
        {
            if (InterCanTimeStart == false)
            {
                InterCanTimeStart = true;
                return true;
            }
            else
            {
                return false;
            }
        }

        // Any type not listed above is never shown.
        return false;
    }

    /// <summary>
    /// 是否显示全屏
    /// </summary>
    /// <returns></returns>
    public bool quanPingIsShow(string type)
    {


        // Reads the level from the GM on the first object tagged InnerBox and throws if there is
        // none. Example: with FullScreenLevel 4, level 3 gives false, while level 4 gives true
        // once and then false until the gap passes.
        int curLv = GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().lv;

        if (curLv >= FullScreenLevel)
        {
            if (FullCanTimeStart == false)
            {
                FullCanTimeStart = true;
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }


    }





}
