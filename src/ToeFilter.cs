/*
 * Bends each toe so that its tip meets the floor at y = 0. Optionally, it also pushes each leg up
 * through IK so the foot collider's lowest point does not sink below zero. Start builds one Foot
 * record per side and captures the toe's rest local rotation. AfterFrame restores that rotation
 * before each bend so bends do not accumulate, and disabling or destroying the filter restores it
 * as well. Live actors get full weight, while recordings use the first weight curve.
 */
using UnityEngine;
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Kinematics;

	[FilterClass("Toe Bend", true, 100, true, FilterGroup.NONE)]
    public class ToeFilter : Filter
    {
        [FilterParam(Title = "Feet above Floor", SupportsLive = true)]
        public bool KeepFeetAboveGround;

        public override Color GetCurveColor(int i)
        {
            return Colors.Filter.ToeColor;
        }

        public override bool IsPreprocessable { get { return false; } }

        Foot[] feet;

        protected override void Start()
        {
            base.Start();

            feet = new Foot[] {
                new Foot(FilteredActor.Actor, true),
                new Foot(FilteredActor.Actor, false)
            };
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }

        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            base.AfterFrame(time, currentFrame, frame);

            foreach (var foot in feet)
            {
                float weight = FilteredActor.Actor.isLive ? 1 : Weight(NormalizedTime, 0);
                if (KeepFeetAboveGround)
                {
                    Vector3 deepestPoint = Jalvorix.Physics.LowestPointOnCollider(foot.foot.GetComponent<Collider>());
                    // Only downward penetration is corrected: a lowest point at y -0.03 gives a
                    // 0.03 push, and a point above the floor gives 0.
                    float yOffset = Mathf.Max(-deepestPoint.y, 0);

                    Vector3 translateVec = new Vector3(0, yOffset * weight);

                    if (foot.right)
                    {
                        IKTools.Push(FilteredActor.Kinematic.RightLeg, translateVec);
                    }
                    else
                    {
                        IKTools.Push(FilteredActor.Kinematic.LeftLeg, translateVec);
                    }
                }
                // The toe is reset first, so the positions read below come from the unbent toe.
                foot.toe.localRotation = foot.initRotation;
                Vector3 toePos = foot.toe.position;
                Vector3 toeRight = foot.toe.right;
                Vector3 tipPos = foot.tip.position;
                // A tip below the floor is raised to 0, or to the toe joint's height if that joint
                // is itself below 0.
                if (tipPos.y < 0)
                    tipPos.y = Mathf.Min(toePos.y, 0);

                // The plane passes through the toe joint with the toe's right axis as its normal.
                // Casting from the tip along the flattened right axis slides the tip into that
                // plane, so the bend stays a rotation about the toe's side axis.
                Plane planeAlongToe = new Plane(toeRight, toePos);

                float enter = 0;
                Ray ray = new Ray(tipPos, new Vector3(toeRight.x, 0, toeRight.z));
                if (planeAlongToe.Raycast(ray, out enter))
                {
                    tipPos = ray.GetPoint(enter);
                }

                Vector3 targetForward = (tipPos - toePos).normalized;
                Vector3 upwards = Vector3.Cross(targetForward, toeRight);
                upwards = Vector3.ProjectOnPlane(upwards, toeRight);

                // Local +Z points along upwards and local +Y points opposite the toe-to-tip
                // direction.
                Quaternion targetRot = Quaternion.LookRotation(upwards, -targetForward);
                foot.toe.rotation = Quaternion.Lerp(foot.toe.rotation, targetRot, weight);
            }
        }

        void ResetToes()
        {
            foreach (var foot in feet)
            {
                foot.toe.localRotation = foot.initRotation;
            }
        }

        public override void OnFilterDisabled()
        {
            base.OnFilterDisabled();
            ResetToes();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ResetToes();
        }


        /// <summary>
        /// tip is the toe's first child, and initRotation is the toe's local rotation at Start,
        /// which every reset returns to.
        /// </summary>
        struct Foot
        {
            public Transform foot;
            public Transform toe;
            public Transform tip;
            public Quaternion initRotation;
            public bool right;

            public Foot(SmartsuitStudioActor actor, bool right)
            {
                this.right = right;
                foot = actor.Bone(right ? HumanBodyBones.RightFoot : HumanBodyBones.LeftFoot);
                toe = actor.Bone(right ? HumanBodyBones.RightToes : HumanBodyBones.LeftToes);
                tip = toe.GetChild(0);
                initRotation = toe.localRotation;

            }
        }
    }
