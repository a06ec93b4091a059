/*
 * Drives the vibration and sound toggle buttons. Start hides the object when GetAorB() is true;
 * otherwise it finds the buttons and the background AudioSource, then sets labels from GM. The
 * setVibrate and setMusic handlers flip the stored "vibrate" and "music" preferences and update
 * labels and playback.
 */
using UnityEngine;
using UnityEngine.UI;

public class VibrateBtnController : MonoBehaviour
{
    //设置震动按钮
    public Button btnVibrate;
    public Text textVibrate;


    //设置音乐按钮
    public Text textMusic;

    public AudioSource as1;
    // Start is called before the first frame update
    void Start()
    {
        
        // When GetAorB() is true the controls stay hidden and no lookups run.
        if (JavaAndUnity._instance.GetAorB())
        {
            gameObject.SetActive(false);
            return;
        }

        Component[] components = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource));
        // The same fifth AudioSource on the MainCamera object that RequestServer uses for
        // background music.
        as1 = (AudioSource)components[4];

        btnVibrate = GameObject.Find("VibrateBtn").GetComponent<Button>();
        textVibrate = btnVibrate.transform.Find("Text").GetComponent<Text>();

        if (GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().vibrate())
        {
            // Labels name the action a tap performs: "关闭震动" (turn vibration off) when vibration is
            // on.
            textVibrate.text = "关闭震动";
        }
        else
        {
            textVibrate.text = "开启震动";
        }




        textMusic = GameObject.Find("VoiceBtn/Text").GetComponent<Text>();
        if (GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().musicBg())
        {
            if (!as1.isPlaying)
            {
                as1.Play();
            }
            textMusic.text = "关闭声音";

        }
        else
        {
            if (as1.isPlaying)
            {
                as1.Pause();
            }
            textMusic.text = "开启声音";
        }
        gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void setVibrate()
    {
        // Stores the opposite of what GM.vibrate() reports: 0 when it is on, 1 when it is off.
        if (GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().vibrate())
        {
            PlayerPrefs.SetInt("vibrate", 0);
            textVibrate.text = "开启震动";
        }
        else
        {
            PlayerPrefs.SetInt("vibrate", 1);
            textVibrate.text = "关闭震动";
        }
    }

    public void setMusic()
    {
        // Pauses and stores 0 when GM.musicBg() is true; otherwise it plays and stores 1.
        if (GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().musicBg())
        {
            if (as1.isPlaying)
            {
                as1.Pause();
            }


            PlayerPrefs.SetInt("music", 0);
            textMusic.text = "开启声音";
        }
        else
        {
            if (!as1.isPlaying)
            {
                as1.Play();
            }

            PlayerPrefs.SetInt("music", 1);
            textMusic.text = "关闭声音";
        }
    }


}
