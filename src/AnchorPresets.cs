using UnityEngine;

/// <summary>
/// The nine anchor points of a RectTransform, top row first.
/// </summary>
public enum AnchorPresets { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

public static class RectTransformExtensions
{
    /// <summary>
    /// Puts both anchors on the preset's point, e.g. MiddleCenter gives (0.5, 0.5).
    /// </summary>
    public static void SetAnchor(this RectTransform t, AnchorPresets preset)
    {
        var point = new Vector2((int)preset % 3 * 0.5f, 1 - (int)preset / 3 * 0.5f);
        t.anchorMin = point;
        t.anchorMax = point;
    }
}
