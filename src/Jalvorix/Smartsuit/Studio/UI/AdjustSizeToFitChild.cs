/*
 * Copies a target RectTransform's width, height or both onto this object's sizeDelta every frame
 * in LateUpdate, after that frame's Update calls have run. The settings struct picks the axes;
 * with both flags off nothing changes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class AdjustSizeToFitChild : MonoBehaviour
    {
        public RectTransform target;
        RectTransform myTrans;

        public AdjustSizeToFitChildSettings settings;

        void Start()
        {
            myTrans = GetComponent<RectTransform>();
        }

        void LateUpdate()
        {
            // sizeDelta matches the rect size only when this object's anchors meet at one point.
            if (settings.AdjustAll)
                myTrans.sizeDelta = new Vector2(target.rect.width, target.rect.height);
            else if (settings.adjustHorizontal)
                myTrans.sizeDelta = new Vector2(target.rect.width, myTrans.sizeDelta.y);
            else if (settings.adjustVertical)
                myTrans.sizeDelta = new Vector2(myTrans.sizeDelta.x, target.rect.height);
        }
    }

    [System.Serializable]
    public struct AdjustSizeToFitChildSettings
    {
        public bool adjustHorizontal;
        public bool adjustVertical;

        public bool AdjustAll { get { return adjustHorizontal && adjustVertical; } }
    }
}
