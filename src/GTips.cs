/*
 * Shows short text tips. It clones the MaingTip template under this object, writes the message
 * into the clone's first child Text and destroys the clone two seconds later. Callers reach it
 * through _instance, which is set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GTips : MonoBehaviour
{
    public static GTips _instance;
    public GameObject MaingTip;
    private Text tInfo;

    private void Awake()
    {
        _instance = this;
    }
	
    private void Start()
    {

    }

    public void ShowInfo(string info)
    {
        CreateGTips(info);
    }

    private void CreateGTips(string info)
    {
        GameObject tip = Instantiate(MaingTip);
        // SetParent keeps world position by default, so the local position and scale are reset
        // afterwards to centre the tip at unit size.
        tip.transform.SetParent(this.gameObject.transform);
        tip.transform.localPosition = new Vector3(0, 0, 0);
        tip.transform.localScale = new Vector3(1, 1, 1);
        tip.SetActive(true);
        tip.GetComponentInChildren<Text>().text = info;
        StartCoroutine(IDestroy(tip));
    }

    IEnumerator IDestroy(GameObject obj)
    {
       

        // The wait runs on this component, so deactivating this object stops the coroutine before
        // Destroy is reached.
        yield return new WaitForSeconds(2f);

        Destroy(obj);
    }

    private void SetActiv()
    {
        Destroy(this.gameObject);
    }
	
    private void Update()
    {

    }
}
