// Stand-in for Unity's UI: Canvas and CanvasScaler, the Graphic components Image and Text with
// Font, Button with its onClick event and colours, Outline, the EventSystems pointer interfaces,
// RectTransformUtility and PlayerPrefs. Nothing is drawn and no layout is computed: a rect's
// screen place is the sum of its anchored positions up to its canvas.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Font : Object
    {
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum VerticalWrapMode { Truncate, Overflow }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    public class Camera : Behaviour
    {
    }

    public static class RectTransformUtility
    {
        /// <summary>Screen-space overlay only: the rect's lower-left corner on screen.</summary>
        private static Vector2 ScreenCorner(RectTransform rect)
        {
            Vector2 position = Vector2.zero;
            for (Transform t = rect; t is RectTransform r && t.GetComponent<Canvas>() == null; t = t.parent!)
                position += r.anchoredPosition;
            return position - new Vector2(rect.sizeDelta.x * rect.pivot.x, rect.sizeDelta.y * rect.pivot.y);
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint)
        {
            Vector2 local = screenPoint - ScreenCorner(rect);
            return local.x >= 0 && local.y >= 0 && local.x <= rect.sizeDelta.x && local.y <= rect.sizeDelta.y;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera? cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - ScreenCorner(rect) - new Vector2(rect.sizeDelta.x * rect.pivot.x, rect.sizeDelta.y * rect.pivot.y);
            return true;
        }
    }

    /// <summary>Kept in memory for the process, as the player's preferences would be on disk.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> Values = new();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object? v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object? v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void Save() { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Internal rather than private, so Instantiate's copy of a derived event (ButtonClickedEvent) gets its own lists.
        internal readonly List<UnityAction> _listeners = new();
        internal readonly List<UnityAction> _persistentListeners = new();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        /// <summary>Removes the listeners added from code; the ones wired in the scene stay, as in Unity.</summary>
        public void RemoveAllListeners() => _listeners.Clear();

        /// <summary>Stand-in only: a listener wired in the scene (a persistent call), which RemoveAllListeners keeps.</summary>
        public void AddPersistentListener(UnityAction call) => _persistentListeners.Add(call);

        public void Invoke() { foreach (UnityAction call in _persistentListeners.Concat(_listeners).ToArray()) call(); }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        private Vector2 _referenceResolution = new Vector2(800, 600);
        public ScaleMode uiScaleMode { get; set; }
        public float matchWidthOrHeight { get; set; }

        /// <summary>The screen is taken to be of the reference size, so the canvas rect gets that size.</summary>
        public Vector2 referenceResolution
        {
            get => _referenceResolution;
            set { _referenceResolution = value; if (transform is RectTransform rect) rect.sizeDelta = value; }
        }
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public Sprite? sprite { get; set; }
        public Type type { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public Font? font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool supportRichText { get; set; } = true;
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public VerticalWrapMode verticalOverflow { get; set; }

        /// <summary>The height its lines need, at a line height of 1.15 times the font size.</summary>
        public float preferredHeight => string.IsNullOrEmpty(text) ? 0f : text.Split('\n').Length * fontSize * 1.15f;
    }

    public class Outline : MonoBehaviour
    {
        public Color effectColor { get; set; } = Color.black;
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);
    }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public float fadeDuration { get; set; }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Graphic? targetGraphic { get; set; }
        public ColorBlock colors { get; set; }
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A click reaches the listeners only while the button is active and interactable.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && IsInteractable()) onClick.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Unity's scene manager; the plug-in imports the namespace without calling it.</summary>
    public static class SceneManager
    {
    }
}
