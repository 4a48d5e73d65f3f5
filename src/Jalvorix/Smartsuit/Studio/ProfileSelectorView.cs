using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The profile list of the body dimensions panel (held by the panel, nothing more).
    /// </summary>
    public class ProfileSelectorView : MonoBehaviour
    {
    }
}
