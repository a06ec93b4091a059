using UnityEngine;

public class AllEnum : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

/// <summary>
/// Mission keys are compared as strings, for example in ADConfig. Use these members rather than
/// retyping the literals.
/// </summary>
public static class MissionId{

	public static string SUSPEND = "suspense_red_envelope_reward";
	public static string LEVELUP = "level_red_envelope_reward";
	public static string NEWNUMBER = "first_red_envelope_reward";


    //物品奖励
    public static string LEFTITEMGET = "add_props_color_ball";
    public static string LEFTITEMUSE = "consume_props_color_ball";
    public static string RIGHTITEMGET = "add_props_bomb";
    public static string RIGHTITEMUSE = "consume_props_bomb";


}

/// <summary>
/// Handler of a server response or a host callback; it receives the response text.
/// </summary>
public delegate void EventDispatch(string info);

/// <summary>
/// Which screen or event asked for a red envelope; RequestServer picks the level field by it.
/// </summary>
public enum TouchUIType
{
    BottomUISuspend,
    MainUISuspend,
    AutoLevelUp,
    NewNumberGet,
    MainUILevelUp
}
