/*
 * Supplies per-column height, color, fill mode and a refresh id for relative drawing.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Drawing {

    public interface IRelativeBrush {
        float GetColumnHeight(uint index, float relativeColumn);
        Color32 GetColumnColor(uint index, float relativeColumn);
        bool UseFilling();
        uint RefreshID();
    }
}
