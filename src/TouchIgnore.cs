/*
 * Checks whether the pointer is over UI by raycasting through the current EventSystem. It runs
 * once in Awake and again on each mouse-down or drag GUI event, storing the result in isTouchUI.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TouchIgnore : MonoBehaviour, ICanvasRaycastFilter  
{
	
	private bool isTouchUI = false;
	private void Awake()
	{
		isTouchUI = IsPointerOverUIObject(Input.mousePosition);
    Debug.Log("1鼠标按下时是否是ui：" + isTouchUI);
	}

	void OnGUI () {
		if (Event.current.type == EventType.MouseDown ||
			Event.current.type == EventType.MouseDrag ||
			Event.current.type == EventType.MouseDown) {
			isTouchUI = IsPointerOverUIObject(Input.mousePosition);
			Debug.Log("鼠标按下时是否是ui：" + isTouchUI);
		}
	}

    /// <summary>
    /// Always true, so every point on this object's graphic counts as a valid raycast target.
    /// </summary>
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return true;
    }
    public bool IsPointerOverUIObject(Vector2 screenPosition)
    {
        //实例化点击事件  
        PointerEventData eventDataCurrentPosition = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
        //将点击位置的屏幕坐标赋值给点击事件  
        eventDataCurrentPosition.position = new Vector2(screenPosition.x, screenPosition.y);

        List<RaycastResult> results = new List<RaycastResult>();
        //向点击处发射射线  
        UnityEngine.EventSystems.EventSystem.current.RaycastAll(eventDataCurrentPosition, results);

        // True if the raycast hits at least one UI element at the position.
        return results.Count > 0;
    }
}
