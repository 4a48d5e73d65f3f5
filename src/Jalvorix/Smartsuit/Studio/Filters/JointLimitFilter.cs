/*
 * Straightens the hips, legs and feet each frame by rebuilding their world rotations from fixed
 * axis rules. AfterFrame copies the current world rotations of HumanBodyBones Hips through
 * RightToes into rotations. It rewrites the entries enabled by the Hip, Legs and Feet switches,
 * then blends each bone toward its rewritten rotation by the filter weight. Because the filter is
 * not preprocessable, it acts on the live frame only.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [System.Serializable]
    [FilterClass("Joint Limit", priority: -10)]
    public class JointLimitFilter : Filter
    {
        [FilterParam(Title = "Fix Hip")]
        public bool Hip = true;
        [FilterParam(Title = "Fix Legs")]
        public bool Legs = true;
        [FilterParam(Title = "Fix Feet")]
        public bool Feet = true;
        [FilterParam(Title = "Heading adaptspeed")]
        public float adaptSpeed = 1f;
        public override bool IsPreprocessable { get { return false; } }

        public override Color GetCurveColor(int i)
        {
            return Colors.Filter.JointLimitColor;
        }

        /// <summary>
        /// Indexed by HumanBodyBones value. Bones the rig lacks stay null and are skipped
        /// everywhere.
        /// </summary>
        Transform[] bones = new Transform[21];
        Quaternion[] rotations = new Quaternion[21];
        Quaternion[] original = new Quaternion[21];
        float[] headingoffsets = new float[21];
        float blend = 1f;
        Vector3 debugpos;
        protected override void Start()
        {
            base.Start();
            blend = 1;
            for (int i = 0; i < rotations.Length; i++)
            {
                bones[i] = FilteredActor.Actor.Bone((HumanBodyBones)i);

                if (bones[i])
                    rotations[i] = bones[i].rotation;
            }
        }

        /// <summary>
        /// Turns a world rotation by angle degrees about world up.
        /// </summary>
        private Quaternion spin(float angle, Quaternion quat)
        {
            return Quaternion.AngleAxis(angle, Vector3.up)*quat;
        }
        private Quaternion getBone(HumanBodyBones bone)
        {
            return rotations[(int)bone];
        }

        private void setBone(HumanBodyBones bone, Quaternion rotation)
        {
            rotations[(int)bone] = rotation;
        }

        /// <summary>
        /// Premultiplies the offset onto the bone and recurses down the leg chain, so starting from
        /// Hips it reaches both upper legs, lower legs and feet.
        /// </summary>
        private void propagateRotation(HumanBodyBones startbone, Quaternion offset)
        {
            setBone(startbone, offset * getBone(startbone));
            switch (startbone)
            {
                case HumanBodyBones.Hips:
                    propagateRotation(HumanBodyBones.LeftUpperLeg, offset);
                    propagateRotation(HumanBodyBones.RightUpperLeg, offset);
                    break;
                case HumanBodyBones.LeftUpperLeg:
                        propagateRotation(HumanBodyBones.LeftLowerLeg, offset);
                    break;
                case HumanBodyBones.RightUpperLeg:
                    propagateRotation(HumanBodyBones.RightLowerLeg, offset);
                    break;
                case HumanBodyBones.LeftLowerLeg:
                    propagateRotation(HumanBodyBones.LeftFoot, offset);
                    break;
                case HumanBodyBones.RightLowerLeg:
                    propagateRotation(HumanBodyBones.RightFoot, offset);
                    break;
            }
        }

        /// <summary>
        /// Takes the right axis as carried by q2 relative to q1 and flattens it onto the ground
        /// plane. It returns the angle between that and right, signed by the forward component.
        /// </summary>
        float headingoffset(float current, Quaternion q1, Quaternion q2)
        {
            Vector3 dir = q2 * Quaternion.Inverse(q1) * Vector3.right;
            dir.y = 0; //block out height
            float angle = Vector3.Angle(dir, Vector3.right);
            angle *= Mathf.Sign(Vector3.Dot(Vector3.forward, dir)); //right vector on forward direction determines sign
            Debug.DrawRay(debugpos, dir, Color.yellow);
            return angle;

        }
        public override void OnLiveActorReset()
        {
        }
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            base.AfterFrame(time, currentFrame, frame);

        headingoffsets[0] = 0;
            for (int i = 0; i < rotations.Length; i++)
            {

                // Each frame starts again from the incoming pose, so corrections do not build up
                // across frames.
                if (bones[i]) 
                {
                        original[i] = bones[i].rotation;


                    rotations[i] = spin(headingoffsets[i], original[i]);
                    
                }
            }
            if (Hip)
            {
                // LookRotation keeps the hips' forward axis but rebuilds up from world up,
                // removing roll about that axis. The spine is then set halfway between the hips
                // turned 180° about z and the chest.
                setBone(HumanBodyBones.Hips, Quaternion.LookRotation(getBone(HumanBodyBones.Hips) * Vector3.forward, Vector3.up));
                setBone(HumanBodyBones.Spine, Quaternion.Lerp( getBone(HumanBodyBones.Hips)*Quaternion.Euler(0,0,180), getBone(HumanBodyBones.Chest), 0.5f));
            }
            if (Legs)
            {
                // Each upper leg's forward is forced onto the hips' side axis, +x for left and -x
                // for right. Each lower leg takes its upper leg's forward. Every bone keeps its
                // own up as the hint.
                setBone(HumanBodyBones.LeftUpperLeg, Quaternion.LookRotation(getBone(HumanBodyBones.Hips)*new Vector3(1, 0,0), getBone(HumanBodyBones.LeftUpperLeg) * Vector3.up));
                setBone(HumanBodyBones.RightUpperLeg, Quaternion.LookRotation(getBone(HumanBodyBones.Hips) * new Vector3(-1, 0, 0), getBone(HumanBodyBones.RightUpperLeg) * Vector3.up));
                setBone(HumanBodyBones.LeftLowerLeg, Quaternion.LookRotation(getBone(HumanBodyBones.LeftUpperLeg) * Vector3.forward, getBone(HumanBodyBones.LeftLowerLeg) * Vector3.up));
                setBone(HumanBodyBones.RightLowerLeg, Quaternion.LookRotation(getBone(HumanBodyBones.RightUpperLeg) * Vector3.forward, getBone(HumanBodyBones.RightLowerLeg) * Vector3.up));

            }
            if (Feet)
            {



                // Each foot looks along its lower leg's forward, using its own forward as the up
                // hint, then gets a fixed Euler turn mirrored in z between sides. The toes copy
                // the foot.
                setBone(HumanBodyBones.LeftFoot, Quaternion.LookRotation(getBone(HumanBodyBones.LeftLowerLeg)* Vector3.forward, getBone(HumanBodyBones.LeftFoot) * Vector3.forward) * Quaternion.Euler(-90, 0, 90));
                setBone(HumanBodyBones.RightFoot, Quaternion.LookRotation(getBone(HumanBodyBones.RightLowerLeg) * Vector3.forward, getBone(HumanBodyBones.RightFoot) * Vector3.forward) * Quaternion.Euler(-90, 0, -90));

                setBone(HumanBodyBones.LeftToes, getBone(HumanBodyBones.LeftFoot));
                setBone(HumanBodyBones.RightToes, getBone(HumanBodyBones.RightFoot));
            }

            // Weight 0 leaves the pose untouched; weight 1 applies the rebuilt rotations fully.
            // Ascending index sets each parent before its children, so a child's world rotation is
            // not disturbed after it is written.
            float modifier = Weight(NormalizedTime);
            for (int i = 0; i < rotations.Length; i++)
            {
                if (bones[i])
                {

                    bones[i].rotation = Quaternion.Lerp(bones[i].rotation, spin(headingoffsets[i], rotations[i]), modifier);
                }
            }
        }
    }
}
