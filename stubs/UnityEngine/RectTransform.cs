// Stand-in for Unity's RectTransform: the layout fields UI code sets; no layout is computed.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        /// <summary>
        /// Unlike Unity, rect here ignores the anchors, the pivot and the parent: it always starts
        /// at (0, 0) and is exactly sizeDelta in size.
        /// </summary>
        public Rect rect => new Rect(0, 0, sizeDelta.x, sizeDelta.y);

        public enum Axis { Horizontal, Vertical }

        /// <summary>Sets the width or height, keeping the anchors.</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);

        internal void CopyRect(RectTransform from)
        {
            anchorMin = from.anchorMin;
            anchorMax = from.anchorMax;
            pivot = from.pivot;
            anchoredPosition = from.anchoredPosition;
            sizeDelta = from.sizeDelta;
            offsetMin = from.offsetMin;
            offsetMax = from.offsetMax;
        }
    }
}
