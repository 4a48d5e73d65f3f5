/*
 * Records a rig's T-pose as local rotation, position and scale per transform, keyed by transform
 * name, with the root stored as "smartsuit". It can also rebuild those positions scaled by
 * ancestor scales. Start captures the pose once the Animator is known, because bone detection
 * needs it, and the scaled view and StoreRootPose read what Start stored. Update shows or hides
 * the model's geometry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class Personality : MonoBehaviour {
        public List<Transform> ignoreBones;
        public Persona persona;
        public SkeletonTarget target;
        public SmartsuitStudioActor actor;
        public GameObject geometry;
        public bool use = true;
        public Sprite icon;

        [HideInInspector]
        public Animator anim;
        public Dictionary<string, Quaternion> tposeLCR = new Dictionary<string, Quaternion>();
        public Dictionary<string, Vector3> tposeLCSR;

        /// <summary>
        /// This is for scaled avatars.
        /// </summary>
        public Dictionary<string, Vector3> tposeLCTScaled {
            get {
                Dictionary<string, Vector3> result = new Dictionary<string, Vector3>();
                // Rebuilt on every read from tposeLCT, so Start must have run first.
                CalcScaledTPose(result, Vector3.one, transform, true);
                return result;
            }
        }

        /// <summary>
        /// Walks the hierarchy depth first; a non-root position is its stored local position times
        /// the product of all ancestor local scales, root included. Example: root scale (2,2,2),
        /// child scale (1,1,1), grandchild stored at (0,1,0) gives (0,2,0). The hips height comes
        /// from ScaleAvatar instead.
        /// </summary>
        void CalcScaledTPose( Dictionary<string, Vector3> pos,  Vector3 accumulatedScale, Transform trans, bool isRoot) {
            pos.Add(
                isRoot ? "smartsuit" : trans.name,
                isRoot ? tposeLCT["smartsuit"] : new Vector3 {
                    x = tposeLCT[trans.name].x * accumulatedScale.x,
                    y = trans == anim.GetBoneTransform(HumanBodyBones.Hips) ?
                        GetComponent<ScaleAvatar>().getLocalHipTposePosition().y : tposeLCT[trans.name].y * accumulatedScale.y,
                    z = tposeLCT[trans.name].z * accumulatedScale.z
            });

            if(isRoot) {
                // The root appears both as "smartsuit" and under its own name; Dictionary.Add
                // throws if two transforms share a name.
                pos.Add(trans.name, pos["smartsuit"]);
            }

            for(int i = 0; i < trans.childCount; i++) {
                CalcScaledTPose(pos, new Vector3 {
                    x = trans.localScale.x * accumulatedScale.x,
                    y = trans.localScale.y * accumulatedScale.y,
                    z = trans.localScale.z * accumulatedScale.z
                }, trans.GetChild(i), false);
            }
        }

        /// <summary>
        /// Goes though all humanoids to see if they are bones.
        /// </summary>
        /// <returns>if it does</returns>
        public bool CheckIsBone( Transform trans ) {
            // Checks the Animator's mapping for the first 55 HumanBodyBones values; headTop also
            // counts as a bone when assigned.
            for(int i = 0; i < 55; i++) {
                HumanBodyBones type = (HumanBodyBones)i;
                if(anim.GetBoneTransform(type) == trans) {
                    return true;
                }
            }
            if(headTop)
                if(trans == headTop)
                    return true;
            return false;
        }


        public Transform headTop;
        public Dictionary<string, bool> isBone = new Dictionary<string, bool>();

        public Dictionary<string, Vector3> tposeLCT = new Dictionary<string, Vector3>();
        public Dictionary<string, Vector3> tposeLCS = new Dictionary<string, Vector3>();

        void StoreTPose( Transform trans, bool isRoot = true ) {
            tposeLCR.Add(isRoot ? "smartsuit" : trans.name, trans.localRotation);
            // The root's position is stored as zero, so it is treated as sitting at the origin.
            tposeLCT.Add(isRoot ? "smartsuit" : trans.name, isRoot ? Vector3.zero : trans.localPosition);
            tposeLCS.Add(isRoot ? "smartsuit" : trans.name, trans.localScale);

            isBone.Add(isRoot ? "smartsuit" : trans.name, CheckIsBone(trans));

            for(int i = 0; i < trans.childCount; i++) {
                StoreTPose(trans.GetChild(i), false);
            }
        }

        public void StoreRootPose( Transform trans ) {
            // Copies the root's entries under another name once; a name already present is left as
            // is.
            if(!tposeLCR.ContainsKey(trans.name)) {
                tposeLCR.Add(trans.name, tposeLCR["smartsuit"]);
                tposeLCT.Add(trans.name, tposeLCT["smartsuit"]);
                tposeLCS.Add(trans.name, tposeLCS["smartsuit"]);
                isBone.Add(trans.name, isBone["smartsuit"]);
            }
        }

        public bool _Use {
            get {
                return use;
            }
            set {
                use = value;
            }
        }

        #region fuedmonobehaviour
        private void Start() {
            // anim must be set before StoreTPose, which calls CheckIsBone.
            anim = GetComponent<Animator>();
            StoreTPose(transform, true);
        }

        private void Update() {
            // Geometry is visible only while this personality is in use and the actor is visible.
            geometry.SetActive(use && actor.actorVisible);
        }
        #endregion
    }
}
