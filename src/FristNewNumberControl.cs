/*
 * Listens for the next-red-envelope server event and, for a NEWNUMBER mission with a positive
 * reward, spawns one popup child with an increasing index. Children write CurrentViewControl
 * before acting, so only the popup the user touched handles the shared submit and video events.
 */
using UnityEngine;

/// <summary>
/// 获取第一次点击新数字红包时候的弹框信息
/// </summary>
public class FristNewNumberControl : MonoBehaviour
{
    public int CurrentViewControl = -1;//用来判断当前控制的view，多个界面进入方法时候只让当前需要操作的界面执行
    private int viewIndex;//每次生成界面时候的下标

    private void Awake()
    {
    }

    private void OnEnable()
    {

    }

    private void OnDisable()
    {
    }

    void Start()
    {
        RequestServer._instance.RedEnvelopeNext_Handler += onShowRedPackView;
    }

    private void OnDestroy()
    {
        // The server singleton may already be gone at scene teardown.
        if (RequestServer._instance != null)
        {
            RequestServer._instance.RedEnvelopeNext_Handler -= onShowRedPackView;
        }
    }
    public void onShowRedPackView(string info)
    {
        RootObject response = LitJson.JsonMapper.ToObject<RootObject>(info);
        if (response.code == 0)
        {
            if (response.data.missionId == MissionId.NEWNUMBER)
            {
                // A reward of zero or below, for example "0", spawns no popup.
                if (float.Parse(response.data.reward) <= 0)
                {
                    Debug.Log("没奖励");
                    return;
                }
                // Incremented before spawning, so the first popup gets index 1 and the next gets
                // 2, and an index is not handed out twice while this object lives.
                viewIndex = viewIndex + 1;
                var prefab = Resources.Load("Prefabs/UIPrefabs/NewNumberBg") as GameObject;

                GameObject showView;
                showView = Instantiate(prefab, gameObject.transform);
                showView.transform.gameObject.GetComponent<EveryNewNumberView>().SetUI(info, viewIndex);
                showView.name = "name" + "——" + viewIndex;
            }
        }
    }
}
