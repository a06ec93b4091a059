using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;



public class ReloadBtnController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void clickReloadBtn() {

        // Needs the first MainCamera-tagged object to carry at least eight AudioSources. Index 7
        // is the extra sound.
        AudioSource audio = (AudioSource)GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[7];//额外准备的声音
        audio.Play();


        // Hides the menu before GM reloads the game.
        GameObject.FindGameObjectsWithTag("Menu")[0].SetActive(false);
        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().reLoadGame();
    }
}
