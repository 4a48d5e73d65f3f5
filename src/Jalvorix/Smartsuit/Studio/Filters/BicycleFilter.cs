/*
 * Test filter that builds a square-wave key curve during preprocessing and, during playback, pulls
 * the hips toward a stored position by that curve's weight. In preprocessing, curve 0 flips
 * between 0 and 1 every 0.025 of normalized time. In playback, the hips are blended toward a point
 * found from the target joint and pos. Its column display draws fixed sine waves that do not
 * depend on the clip.
 */
using System;
using UnityEngine;
using Jalvorix.Smartsuit;


namespace Jalvorix.Smartsuit.Studio.Filters
{
    [FilterClass("Bicycle", false, 999, true, FilterGroup.NONE)]
    public class BicycleFilter : Filter
    {
        public Quaternion quat;
        public Vector3 pos;
        #region fields

        [FilterParam(Title = "Joint name")]
        public string jointName = "JalvorixGuy_Hips";

        [FilterParam(Title = "EditorString", EditorOnly = true)]
        public string editorString = "hello";

        private float nextStep;
        /// <summary>
        /// Normalized-time step between toggles: 0.025 gives 40 flips, or 20 on/off cycles, over
        /// the clip.
        /// </summary>
        private float preproessStep = 0.025f;
        private float val;

        private Transform target;


        #endregion


        #region visuals/exposed_to_inspector

        public override Color32 GetColumnColor(uint index, float relativeColumn)
        {
            switch (index)
            {
                case 0:
                    return Color.green * 0.5f;

                case 1:
                default:
                    return Color.blue * 0.5f;
            }
        }

        /// <summary>
        /// Fixed sine columns around 0.5. Column 0 has amplitude 0.25 and completes 2.5 periods
        /// across the display; column 1 has amplitude 0.3 and completes 5.
        /// </summary>
        public override float GetColumnHeight(uint index, float relativeColumn)
        {
            switch (index)
            {
                case 0:
                    return 0.5f + 0.25f * Mathf.Sin(relativeColumn * 10f * Mathf.PI / 2f);

                case 1:
                default:
                    return 0.5f + 0.3f * Mathf.Sin(relativeColumn * 20f * Mathf.PI / 2f);
            }
        }

        public override bool UseFilling()
        {
            return true;
        }


        public override int CurveCount
        {
            get
            {
                return 2;
            }
        }

        [FilterFunc(Title = "EditorFunc", EditorOnly = true)]
        public void EditorFunc()
        {
        }

        public override Color GetCurveColor(int i)
        {
            switch (i)
            {
                case 0:
                    return UnityEngine.Color.cyan;
                case 1:
                default:
                    return UnityEngine.Color.green;
            }
        }

        public override string GetCurveName(int i)
        {
            switch (i)
            {
                case 0:
                    return "Left foot";
                case 1:
                default:
                    return "Right foot";
            }
        }

        public override bool UseWholeKeys
        {
            get
            {
                return true;
            }
        }

        public override bool IsPreprocessable
        {
            get
            {
                return true;
            }
        }

        #endregion


        #region filter_func


        /// <summary>
        /// Puts playback speed back to 1 and unsubscribes itself, so it runs at most once per
        /// subscription.
        /// </summary>
        void RawPlayback_OnFinishLoop()
        {
            RawPlayback.PlaybackSpeedS = 1;
            RawPlayback.OnFinishLoop -= RawPlayback_OnFinishLoop;
        }

        [FilterFunc(Title = "Test Func")]
        public void TestFunc()
        {
            Debug.Log("TestFunc called");
        }
        #endregion

        protected override void Start()
        {
            MarkDirty();
            Debug.LogError("Bicycle Filter executes Start");
        }

        protected override void BeforeFrame(float normalizedTime, int currentFrame)
        {

        }

        public override void OnStartLoop()
        {
        }

        protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1

            if (target == null)
            {
                target = this.FilteredActor.transform.Find(jointName);
            }


            if (Preprocessing)
            {
                // At the start of a pass, curve 0 is cleared and the step schedule restarts.
                if (normalizedTime == 0f) { ClearKeys(0f, 0f, 0); nextStep = 0f; }

                // At most one toggle per frame. If frames are further apart than the step, the
                // toggles fall behind the schedule.
                if (normalizedTime >= nextStep)
                {
                    val = val == 1f ? 0 : 1;
                    Weight(normalizedTime, val, 0);
                    nextStep += preproessStep;
                    NotifyChange();
                }
            }
            else
            {
                // The weight of curve 0 sets how far the hips move: 0 leaves them, 1 applies the
                // full correction.
                float lWeight = Weight(normalizedTime, 0);

                Vector3 target2Pelvis = (target.transform.position - pos);
                Transform pelvis = this.FilteredActor.transform.Find("JalvorixGuy_Hips");
                // Shifts the hips by the target's offset from pos. With the default joint name,
                // the target is the hips themselves, so correct equals pos.
                Vector3 correct = pelvis.transform.position - target2Pelvis;


                pelvis.transform.position = Vector3.Lerp(pelvis.transform.position, correct, lWeight);
            }

        }
    }
}
