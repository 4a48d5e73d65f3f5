using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Put on an animator that AnimatorCopyPose components copy from: its rest pose is sampled once,
    /// in Awake before any frame moves it, and shared by every copy made later.
    /// </summary>
    public class AnimatorCopySource : MonoBehaviour
    {
        AnimatorCopyPose.aniset originalPose;

        public AnimatorCopyPose.aniset OriginalPose { get { return originalPose; } }

        void Awake()
        {
            originalPose.init(GetComponent<Animator>());
        }
    }
}
