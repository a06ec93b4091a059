using UnityEngine;

public class ContinueBtnController : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Plays the eighth AudioSource on the main camera, hides the menu and restarts through GM.
    /// </summary>
    public void clickContinueBtn() {
        AudioSource audio = (AudioSource)GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponents(typeof(AudioSource))[7];
        audio.Play();
        GameObject.FindGameObjectsWithTag("Menu")[0].SetActive(false);
        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().restartGame();
    }
}
