/*
 * Performs the same retargeting as AnimatorCopyPose, but is driven by the actor's OnAfterFilters
 * event instead of OnNewFrame. It holds its own pair of AnimatorCopyPose.aniset bone sets. Start
 * builds them from the destination Animator and from either an AnimatorCopySource's shared pose or
 * the original Animator. Without a Personality, Update applies the copied pose or the T-pose each
 * frame depending on move.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    public partial class AnimatorCopyPoseFiltered : MonoBehaviour
    {
        public Animator original;//Animator to be copied
        public Animator destination;//Animator to be copy to

        Personality personality;
        AnimatorCopyPose.aniset _orig, _dest;
        public bool move;


        void Reset()
        {
            if (destination == null)
            {
                destination = GetComponent<Animator>();
            }
        }


        void Start()
        {
            personality = GetComponent<Personality>();
            // Updates are tied to this event; OnDestroy removes the same handler.
            if (personality)
                personality.actor.OnAfterFilters += Actor_OnAfterFilters;
            if (destination == null)
            {
                destination = GetComponent<Animator>();
            }

            // With no original the component disables itself before any bone set is built.
            if (original == null)
            {
                // Without an original there is nothing to copy.
                this.enabled = false;
                return;
            }

            _orig = new AnimatorCopyPose.aniset();
            _dest = new AnimatorCopyPose.aniset();
            _dest.init(destination);

            AnimatorCopySource cs = original.GetComponent<AnimatorCopySource>();
            if (cs)
            {
                // The shared pose replaces the set created just above.
                _orig = cs.OriginalPose;
            }
            else
            {
                _orig.init(original);
            }
        }

        private void Actor_OnAfterFilters(ref Frame hub)
        {
            // Copies only while this personality is in use, or while cloning targets its skeleton.
            if (personality._Use || (CloneExportOptions._Cloning && personality.target == CloneExportOptions.skeletonTarget))
            {
                Apply();
            }
        }

        private void OnDestroy()
        {
            if (personality)
                personality.actor.OnAfterFilters -= Actor_OnAfterFilters;
        }

        public void AssumeTpose()
        {
            int BonesCount = 55;
            for (int i = 0; i < BonesCount; i++)
            {
                Quaternion destination;
                if (_dest.tryGet(i, out destination))
                {
                    _dest.getBone(i).rotation = destination;
                }
                _dest.getBone(0).position = _dest.HipPosition;
            }
        }

        public void Apply()
        {
            int success = 0;

            int BonesCount = 55;
            for (int i = 0; i < BonesCount; i++)
            {
                Quaternion original;
                Quaternion destination;
                if (_orig.tryGet(i, out original) && _dest.tryGet(i, out destination))
                {
                    Quaternion dif = Quaternion.Inverse(original) * destination;
                    // Each resolved bone gets the original's current rotation times the stored
                    // offset dif. Unresolved bones keep their rotation.
                    this._dest.getBone(i).rotation = this._orig.getRotation(i) * dif;
                    success++;
                }

            }
            Transform from = _orig.getBone(0);
            Transform to = _dest.getBone(0);

            Vector3 p = from.position;
            // Hip height is scaled by the ratio of the stored hip heights: 0.8 over 1.0 turns an
            // original y of 1.1 into 0.88.
            float h = this._dest.HipPosition.y / _orig.HipPosition.y;
            to.position = new Vector3(p.x, p.y * h, p.z);
        }


        private void Update()
        {
            // With no Personality there is no event subscription, so this Update drives the copy.
            if (!personality)
            {
                if (move)
                    Apply();
                else
                    AssumeTpose();
            }
        }
    }
}
