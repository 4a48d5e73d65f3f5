using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Put on an animator that several AnimatorCopyPose components copy from: its rest pose is
    /// sampled once, on first use, and shared by all of them.
    /// </summary>
    public class AnimatorCopySource : MonoBehaviour
    {
        AnimatorCopyPose.aniset originalPose;
        bool sampled;

        public AnimatorCopyPose.aniset OriginalPose
        {
            get
            {
                if (!sampled)
                {
                    originalPose.init(GetComponent<Animator>());
                    sampled = true;
                }
                return originalPose;
            }
        }
    }
}
