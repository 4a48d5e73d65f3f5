using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Turns an expand arrow: openAngle degrees when open, none when closed.
    /// </summary>
    public class spinnerhelper : MonoBehaviour
    {
        public float openAngle = 180;

        public void Set(bool open)
        {
            transform.localEulerAngles = new Vector3(0, 0, open ? openAngle : 0);
        }
    }
}
