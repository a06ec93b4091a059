// Stand-in for the Unity engine's UI: rect transforms, texts, images, sliders, buttons and the
// event system's raycast over UI rectangles.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>A UI object's transform: position is its centre in screen pixels, sizeDelta its size.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect { get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); } }

        /// <summary>The rectangle on the screen.</summary>
        public Rect screenRect
        {
            get
            {
                Vector3 p = position;
                return new Rect(p.x - sizeDelta.x / 2, p.y - sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
            }
        }

        internal override void CopyTo(Component clone, Func<object, object> remap)
        {
            base.CopyTo(clone, remap);
            ((RectTransform)clone).sizeDelta = sizeDelta;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>With a camera the world point is projected; without one a UI position is already on the screen.</summary>
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }

        /// <summary>The screen point relative to the rectangle's centre; true when the rectangle's plane is hit,
        /// as Unity answers whether or not the point lies inside, and the screen-space plane always is.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 centre = rect.position;
            localPoint = new Vector2(screenPoint.x - centre.x, screenPoint.y - centre.y);
            return true;
        }
    }

    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        internal override void Attached() { current = this; }

        /// <summary>The active UI graphics whose rectangle holds the point, topmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            List<GameObject> scene = new List<GameObject>(Engine.SceneObjects);
            for (int i = scene.Count - 1; i >= 0; i--)
            {
                GameObject go = scene[i];
                if (!go.activeInHierarchy || !(go.transform is RectTransform rt)) continue;
                UnityEngine.UI.Graphic g = go.GetComponent<UnityEngine.UI.Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget) continue;
                if (rt.screenRect.Contains(eventData.position)) raycastResults.Add(new RaycastResult { gameObject = go });
            }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}

namespace UnityEngine.Events
{
    /// <summary>Present so that the namespace exists; the scripts call nothing in it.</summary>
    public class UnityEvent { }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Present so that the namespace exists; the scripts call nothing in it.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.UI
{
    public class Graphic : UnityEngine.EventSystems.UIBehaviour
    {
        public bool raycastTarget = true;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        float fill = 1f;

        public Sprite sprite;

        public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
    }

    public class Selectable : UnityEngine.EventSystems.UIBehaviour { }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        float current;

        public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
    }
}
