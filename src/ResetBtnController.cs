using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using LitJson;



public class ResetBtnController : MonoBehaviour
{
    bool CanTouch = true;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void clickRstBtn() {

        // Uses GM on the first InnerBox-tagged object. The [0] index throws if no such object
        // exists.
        GameObject.FindGameObjectsWithTag("InnerBox")[0].GetComponent<GM>().restartGame();
    }

    private void onClickFast()
    {
        CanTouch = true;
    }
}
