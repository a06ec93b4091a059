/*
 * Converts world positions into local positions inside UI RectTransforms. Each method first
 * projects a world point to screen pixels with the main camera, then maps that pixel into a
 * rectangle's local space. SetUIPosition also moves the UI element to the result. The static
 * _instance is set in Awake, so callers can use it only after that has run.
 */
using UnityEngine;

public class CoordinateTransformation : MonoBehaviour
{
    /// <summary>
    /// Holds whichever instance ran Awake last.
    /// </summary>
    public static CoordinateTransformation _instance;

    private void Awake()
    {
        _instance = this;
    }

    public Vector2 CalPositionAt(RectTransform from, RectTransform at)
    {//3dObject转UI
        Camera camera = Camera.main;
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(camera, from.transform.position);
        Vector2 localpos;
        // Passing the camera suits Screen Space-Camera or World Space canvases; Unity expects null
        // for Screen Space-Overlay.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(at, screenPoint, camera, out localpos);
        Debug.Log("局部坐标位置" + localpos);
        return localpos;
    }

    public Vector3 CalWorldPositionToLocalRect(RectTransform rect, Vector3 worldPosition)
    {
        Vector2 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);

        Vector2 localPosition;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            rect,
            screenPosition,
            Camera.main,
            out localPosition);

        return localPosition;
    }

    /// <summary>
    /// 3d转UI
    /// </summary>
    /// <param name="m_3dObject"></param>
    /// <param name="uiObject"></param>
    public void SetUIPosition(GameObject m_3dObject, RectTransform uiObject)
    {
        Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, m_3dObject.transform.position);
        Vector2 localpos;
        // Maps into the parent's rect with a null camera, as an overlay canvas needs.
        // anchoredPosition changes only when the call returns true.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(uiObject.transform.parent.GetComponent<RectTransform>(), screenPoint, null, out localpos))
        {
            uiObject.anchoredPosition = localpos;
        }
        Debug.Log("局部坐标位置" + uiObject);
    }
}
