// Stand-in for Unity's UI package (UnityEngine.UI): ScrollRect, the layout components and the effects; nothing is drawn, they hold their values.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // The view is the child "Viewport" (or the scroll rect itself), the content the view's first child, as Unity's Scroll View is made.
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        // 0 is the bottom (left) of the content, 1 its top (right), as in Unity.
        public float verticalNormalizedPosition { get { return Get(1); } set { Set(1, value); } }
        public float horizontalNormalizedPosition { get { return Get(0); } set { Set(0, value); } }

        bool Bounds(int axis, out RectTransform content, out float viewMin, out float contentMin, out float hidden)
        {
            var view = transform.Find("Viewport") as RectTransform ?? (RectTransform)transform;
            content = view.childCount > 0 ? view.GetChild(0) as RectTransform : null;
            viewMin = contentMin = hidden = 0f;
            if (content == null) return false;
            var v = view.rect;
            var c = content.rect;
            var min = view.InverseTransformPoint(content.TransformPoint(new Vector3(c.x, c.y, 0f)));
            viewMin = axis == 0 ? v.x : v.y;
            contentMin = axis == 0 ? min.x : min.y;
            hidden = axis == 0 ? c.width - v.width : c.height - v.height;
            return true;
        }
        float Get(int axis)
        {
            if (!Bounds(axis, out _, out var viewMin, out var contentMin, out var hidden)) return 0f;
            if (hidden <= 0f) return viewMin > contentMin + 0.001f ? 1f : 0f;
            return (viewMin - contentMin) / hidden;
        }
        void Set(int axis, float value)
        {
            if (!Bounds(axis, out var content, out var viewMin, out var contentMin, out var hidden)) return;
            float delta = viewMin - value * Math.Max(hidden, 0f) - contentMin;
            var p = content.localPosition;
            if (axis == 0) p.x += delta; else p.y += delta;
            content.localPosition = p;
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_MinHeight = -1f;
        public float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
    }

    /// <summary>
    /// Has no settings and never resizes its RectTransform, unlike Unity's, which sets the rect to
    /// its content's preferred size on the axes it fits.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour { }

    /// <summary>
    /// Cell size and spacing are only stored; children keep the positions set on them, unlike
    /// Unity's, which places each child in a grid cell.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100f, 100f), m_Spacing;
        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    public class Shadow : UIBehaviour
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }
    }
    public class Outline : Shadow { }
}
