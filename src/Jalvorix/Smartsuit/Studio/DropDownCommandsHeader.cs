using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The header's commands dropdown; the take explorer stays shut while it is open and sits
    /// below the header.
    /// </summary>
    public class DropDownCommandsHeader : MonoBehaviour
    {
        public static DropDownCommandsHeader I;
        public float headerHeight = 60f;

        void Awake()
        {
            I = this;
        }
    }
}
