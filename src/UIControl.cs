/*
 * Keeps one reachable instance that opens and closes popups by name under the UIViewFather object.
 * Opening reuses an existing child with that name or instantiates the same-named prefab from
 * Resources and renames it, so later lookups find it. Closing only deactivates, so popups keep
 * their state and handlers between openings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIControl : MonoBehaviour
{
    List<GameObject> uiViews = new List<GameObject>();
    public static UIControl _instace;
    GameObject uiFather;
    private void Awake()
    {
        _instace = this;
        uiFather = GameObject.Find("UIViewFather");
    }
    // Start is called before the first frame update
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }
    public void OpenUIView(string uiName)
    {
        Transform t = uiFather.transform.Find(uiName);
        if (t)//ui存在
        {
            t.gameObject.SetActive(true);
        }
        else
        {
            GameObject view = Resources.Load("Prefabs/UIPrefabs/" + uiName) as GameObject;
            view = Instantiate(view, uiFather.transform);
            view.name = uiName;
        }
    }
    public void CloseUIView(string uiName)
    {
        Transform t = uiFather.transform.Find(uiName);
        if (t)//ui存在
        {
            t.gameObject.SetActive(false);
        }
    }
}
