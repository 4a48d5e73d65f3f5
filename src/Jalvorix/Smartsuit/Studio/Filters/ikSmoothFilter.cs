/*
 * Smooths the hip and foot paths over time and flattens feet that are holding still. A
 * preprocessing pass stores the torso and both foot end positions per frame in PositionBuffers.
 * Once EndProprocessing marks the data processed, each frame first rotates the feet toward a
 * ground-aligned orientation by a lock blend. It then moves the torso to a feathered sample of its
 * stored path and poses the legs onto feathered foot samples.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

using Jalvorix.Smartsuit.Kinematics;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [Serializable]
    [FilterClass("BodySmooth", false, 10, false)]
    public class ikSmoothFilter : Filter
    {
       


        /// <summary>
        /// Indexes the position buffers; only body, left leg and right leg (0 to 2) are filled.
        /// </summary>
        enum Part { body, leftarm, rightarm, leftleg, rightleg };
        [FilterParam(Title = "Hip Smooth")]
        public int _HipFeather = 8;
        [FilterParam(Title = "Feet Smooth")]
        public int _FeetFeather = 0;

        [FilterParam(Title = "_LockSample")]
        public int _LockSample = 8;

        [FilterParam(Title = "_LockThresh")]
        public float _LockThresh = 0.1f;



        [NonSerialized]
        private bool processed = false;

        private bool doSmooth = true;

        Kinematics.IKbody _body;
        /// <summary>
        /// Five buffers, each TotalFrames long, created in Start.
        /// </summary>
        PositionBuffer[] position;



        public override Color GetCurveColor(int i)
        {
            return Colors.Filter.IKBodySmoothColor;
        }
        protected override void Start()
        {
            base.Start();
            FilteredActor.Actor.AssumeTPose();
            _body = new Kinematics.IKbody(FilteredActor.Actor.GetComponent<Animator>());

            position = new PositionBuffer[5];
            for (int i = 0; i < 5; i++)
                position[i] = new PositionBuffer(TotalFrames);
            processed = false;
        }

        public override bool IsPreprocessable
        {
            get { return true; }
        }

        public override void EndProprocessing()
        {

            base.EndProprocessing();
            processed = true;
        }


        /// <summary>
        /// Treats the foot's -Y as forward and -Z as up. Up is pulled toward world up by how much
        /// it already faces up: a dot of 1 makes it fully world up, while 0 or less leaves it
        /// unchanged. Forward is made perpendicular to it. LookRotation(-tup, -tdir) sends -Z to
        /// tup and -Y to tdir, so the result keeps the input's axis convention.
        /// </summary>
        Quaternion FootAlignment(Quaternion footCurrent, Vector3 debugposition)
        {
            Vector3 forward = footCurrent * new Vector3(0, -1, 0);
            Vector3 up = footCurrent * new Vector3(0, 0, -1);

            float factor_stepflat = Mathf.Lerp(Mathf.Abs(Vector3.Dot(forward, Vector3.up)), -0.5f, 2f);
            float factor_verticalstep = Mathf.Max(Vector3.Dot(up, Vector3.up), 0);
            Vector3 tup = Vector3.Lerp(up, Vector3.up, factor_verticalstep);
            Vector3 tdir = new Vector3(forward.x, Mathf.Lerp(forward.y, 0, factor_stepflat), forward.z);
            Vector3.OrthoNormalize(ref tup, ref tdir);
            Debug.DrawRay(debugposition, tup, Color.green);
            Debug.DrawRay(debugposition, tdir, Color.cyan);
            return Quaternion.LookRotation(-tup, -tdir);
        }
        protected override void AfterFrame(float time, int currentFrame, Frame frame)
        {
            base.AfterFrame(time, currentFrame, frame);
            float groundDistanceBreakpoint = 0.01f;
           

            // Positions are stored by frame index during preprocessing, so playback reads back the
            // data recorded for the same frame.
            if (Preprocessing)
            {
                position[(int)Part.body].Store(CurrentFrame, _body.Torso);
                position[1].Store(CurrentFrame, _body.LeftLeg.end.position);
                position[2].Store(CurrentFrame, _body.RightLeg.end.position);
            }

            if (doSmooth && !Preprocessing)
            {
                if (processed)
                {
           

                    // The lock blend sets how strongly each foot is aligned; rotations are
                    // adjusted before the legs are posed onto their smoothed positions.
                    float footLockBlendLeft = position[1].LockBlend(CurrentFrame, _LockSample, _LockThresh);
                    float footLockBlendRight = position[2].LockBlend(CurrentFrame, _LockSample, _LockThresh);

                    Quaternion currentLeft = _body.LeftLeg.end.rotation;
                    Quaternion currentRight = _body.RightLeg.end.rotation;


                    _body.LeftLeg.end.rotation = Quaternion.Lerp(currentLeft, FootAlignment(currentLeft, _body.LeftLeg.end.position), footLockBlendLeft);
                    _body.RightLeg.end.rotation = Quaternion.Lerp(currentRight, FootAlignment(currentRight, _body.RightLeg.end.position), footLockBlendRight);

                    Vector3 lowestpointleft = Physics.LowestPointOnCollider(_body.LeftLeg.end.GetComponent<Collider>());
                    Vector3 lowestpointright = Physics.LowestPointOnCollider(_body.RightLeg.end.GetComponent<Collider>());

                    _body.Torso = position[(int)Part.body].Sample(CurrentFrame, _HipFeather);
                    IKTools.Pose(_body.LeftLeg, position[1].Sample(CurrentFrame, _FeetFeather));
                    IKTools.Pose(_body.RightLeg, position[2].Sample(CurrentFrame, _FeetFeather));
                }
            }
        }


        /// <summary>
        /// Draws the last 100 frames of the three recorded paths at every second frame. Red is the
        /// raw sample and green is the sample smoothed with the hip feather.
        /// </summary>
        protected override void Update()
        {
            int jumpsize = 1;
            int offset = (CurrentFrame % jumpsize);
            for (int i = offset; i < 100; i += 2)
            {
                int index = CurrentFrame - 100 + i;
                for (int partindex = 0; partindex < 3; partindex++)
                {
                    Debug.DrawLine(position[partindex].Sample(index, 0), position[partindex].Sample(index + 1, 0), Color.red);
                    Debug.DrawLine(position[partindex].Sample(index, _HipFeather), position[partindex].Sample(index + 1, _HipFeather), Color.green);
                }
            }
        }
    }

}
