using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The studio's top bar; StudioBehavior reaches it through Panel_Header.
    /// </summary>
    public class HeaderPanel : MonoBehaviour
    {
        public static HeaderPanel I;

        void Awake()
        {
            I = this;
        }
    }
}
