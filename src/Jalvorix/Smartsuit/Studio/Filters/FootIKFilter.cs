/*
 * Plants the feet using per-foot contact weights from a WalkFilter, or this filter's own weight
 * when none is found. When a foot's weight rises past 0.5, its position is latched. While the
 * weight stays above 0.5, the foot is pulled toward the latched x/z at the height that puts its
 * lowest point on y = 0, solved through that leg's IKLimp, and its world rotation is then
 * restored. With PullToFloor set, the hips also drop by the largest weighted lowest-point height.
 */
using UnityEngine;
using Jalvorix.Smartsuit;


namespace Jalvorix.Smartsuit.Studio.Filters
{
    [System.Serializable]
    [FilterClass("Foot IK")]
    public class FootIKFilter : Filter
    {
        private Animator animator;
        private IKLimp leftfoot;
        private IKLimp rightfoot;
        [FilterParam(Title= "Distance")]
        public float distance;
        [FilterParam(Title = "PullToFloor")]
        public bool doPullDown;
        Transform target;
        Transform lfoot;
        Transform rfoot;
        Transform hips;


        /// <summary>
        /// Starts from the limb's own position and keeps the per-collider lowest point with the
        /// smallest y among colliders on the limb and its children.
        /// </summary>
        Vector3 LowestPoint(Transform limb)
        {
            Collider[] c = limb.GetComponentsInChildren<Collider>();
            Vector3 lowestpos = limb.position;
            for (int i = 0; i < c.Length; i++)
            {

                Vector3 cast = Physics.LowestPointOnCollider(c[i]);
                Debug.DrawRay(limb.position, cast, Color.yellow);
                if (cast.y < lowestpos.y)
                    lowestpos = cast;
            }

            if (c.Length == 0)
            {
                Debug.DrawRay(limb.position, Vector3.down, Color.yellow);
            }
            lowestpos.x = c.Length;
            return lowestpos;
        }


        [FilterParam(Title ="Show Before")]
        public bool showBefore;
        [FilterParam(Title = "Show After")]
        public bool showAfter;

        protected override void Start()
        {
            base.Start();
            animator = FilteredActor.GetComponent<Animator>();

            lfoot = FilteredActor.Actor.Bone(HumanBodyBones.LeftFoot);
            rfoot = FilteredActor.Actor.Bone(HumanBodyBones.RightFoot);

            // The IKLimp instances are built after this pose, which turns the upper legs ±45°
            // about local z from the T-pose.
            FilteredActor.Actor.AssumeTPose();
            FilteredActor.Actor.Bone(HumanBodyBones.LeftUpperLeg).localRotation = Quaternion.Euler(0, 0, 45);
            FilteredActor.Actor.Bone(HumanBodyBones.RightUpperLeg).localRotation = Quaternion.Euler(0, 0, -45);
            leftfoot = new IKLimp(lfoot);
            rightfoot = new IKLimp(rfoot);

            hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
            if (!walkfilter)
            {
                walkfilter = GetFilterOfType<WalkFilter>();
                if (!walkfilter) Debug.LogError("WalkFilter not found");
            }
        }
        /// <summary>
        /// Looked up in Start, and again on each AfterFrame while still missing.
        /// </summary>
        private WalkFilter walkfilter;
        /// <summary>
        /// Contact state from the previous frame; comparing against it finds the frame where a foot
        /// lands.
        /// </summary>
        private bool _leftdown;
        private bool _rightdown;
        private Vector3 _leftpos;
        private Vector3 _rightpos;

        protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1
           

            float leftWeight = Weight(normalizedTime);
            float rightWeight = leftWeight;
            if (walkfilter)
            {
                leftWeight = walkfilter.Weight(normalizedTime, 0);
                rightWeight = walkfilter.Weight(normalizedTime, 1);

                
            }
            else
            {
                walkfilter = GetFilterOfType<WalkFilter>();
                Debug.Log("Finding walkfilter");
            }
            bool leftdown = leftWeight > 0.5f;
            bool rightdown = rightWeight > 0.5f;
            Quaternion leftRotation = lfoot.rotation;
            Quaternion rightRotation = rfoot.rotation;

            Vector3 leftPos = lfoot.position;
            Vector3 rightPos = rfoot.position;

            // The position is latched only on the frame the foot goes down, so it stays fixed for
            // the whole contact.
            if (leftdown!=_leftdown)
            {
                    if (leftdown)
                        _leftpos = leftPos;
                    _leftdown = leftdown;
            }
                if (rightdown != _rightdown)
                {
                    if (rightdown)
                        _rightpos = rightPos;
                    _rightdown = rightdown;
                }


            Vector3 lowestPointOnFoot = LowestPoint(lfoot);
            Vector3 lowestPointOnFoot2 = LowestPoint(rfoot);

            Debug.DrawLine(leftPos, lowestPointOnFoot, Color.red);
            Debug.DrawRay(leftPos, lowestPointOnFoot, Color.red);

            // gap is the foot origin's height above its lowest point, so placing the origin at y =
            // gap puts that point on y = 0. min is the lowest point's y, floored at 0.
            float gap = rightPos.y - lowestPointOnFoot2.y;
            float min = rightPos.y - gap;

            float gap1 = leftPos.y - lowestPointOnFoot.y;
            float min1 = leftPos.y - gap1;
            if (min < 0)
                min = 0;
            if (min1 < 0)
                min1 = 0;

            // Example: right lowest point at 0.05 with weight 1, and left at 0.02 with weight 0.6,
            // gives max(0.05, 0.012) = 0.05.
            float shift = Mathf.Max(min * rightWeight, min1 * leftWeight);

            leftPos.y = Mathf.Lerp(leftPos.y, gap1,leftWeight);
            rightPos.y = Mathf.Lerp(rightPos.y, gap,rightWeight);
    

            // At weight 1 the target is exactly the latched x/z at floor-contact height; at weight
            // 0 the foot stays where it is.
            leftPos = Vector3.Lerp(leftPos, new Vector3(_leftpos.x,gap1,_leftpos.z), leftWeight);
            rightPos = Vector3.Lerp(rightPos, new Vector3(_rightpos.x, gap,_rightpos.z), rightWeight);


            Vector3 hipPos = hips.position;
            hipPos.y -= shift;
            if (doPullDown)
                hips.position = hipPos;


            if (leftdown)
            {
                leftfoot.Solve(leftPos);

                // Restoring the rotation captured before solving keeps the IK from changing the
                // foot's orientation.
                lfoot.rotation = leftRotation;
            }
            if (rightdown)
            {
                rightfoot.Solve(rightPos);

                    rfoot.rotation = rightRotation;
            }
            Debug.Log("left: "+leftWeight +" right:"+rightWeight);

        }
    }

}
