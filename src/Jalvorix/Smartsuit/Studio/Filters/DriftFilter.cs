/*
 * Removes horizontal hip drift by letting the user pin where the hips should start and end. A
 * preprocessing pass records each frame's hip world position and filter weight into hipCache.
 * EndProprocessing turns that cache into a normalized cumulative travel map. Afterwards,
 * AfterFrame shifts the hips by an offset that blends from the start correction to the end
 * correction as the frame moves along that map. Both passes use the hips transform that Start
 * looks up.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Kinematics;
using Jalvorix.Smartsuit.Studio;


namespace Jalvorix.Smartsuit.Studio.Filters
{
    [FilterClass("DriftFix", true, 90, false)]
    public class DriftFilter : Filter
    {
        /// <summary>
        /// Set once the user start and end positions have been filled. While false, Start triggers
        /// preprocessing and EndProprocessing fills them from the recording.
        /// </summary>
        [StudioSerializable]
        public bool valuesSet;
        [FilterParam(Title = "Start", UseWidget = true)]
        public Vector3 userStartPosition;
        [FilterParam(Title = "End", UseWidget = true)]
        public Vector3 userEndPosition;
        /// <summary>
        /// Hip positions at the first and last cached frame; the user positions are measured
        /// against these.
        /// </summary>
        Vector3 startPosition, endPosition;
        Transform hips;

        public override Color GetCurveColor(int i)
        {
            return Colors.Filter.DriftFix;
        }

        protected override void Start()
        {
            base.Start();
            processed = false;

            if (!hips)
                hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
            if (!valuesSet)
                RunPreprocess();
        }

        /// <summary>
        /// One entry per frame: xyz is the hip world position and w is the filter weight at that
        /// frame.
        /// </summary>
        Vector4[] hipCache;
        struct driftfloat { public float value; }
        /// <summary>
        /// After processing, entry i holds the weighted hip travel up to frame i+1 divided by the
        /// total, so the last entry is exactly 1.
        /// </summary>
        driftfloat[] driftactionmap = null;

        bool processed = false;
        private void prepcache()
        {
            if (hipCache !=null && hipCache.Length != RawPlayback.currentRecording.FramesCount)
                hipCache = null;
            hipCache = new Vector4[TotalFrames];
            Debug.Log(hipCache.Length);
        }

        public override void StartPreprocessing()
        {
            // Cleared so that AfterFrame records into the cache during the pass instead of
            // applying the correction.
            processed = false;
            prepcache();

            base.StartPreprocessing();
        }
        public override void EndProprocessing()
        {
            postprocessdrift();
            processed = true;
            if (!valuesSet)
                ResetCurves();
            else
            {
                // User values already exist, so only the recorded positions are refreshed. Unlike
                // ResetCurves, this keeps their y, which hipPosition zeroes anyway.
                startPosition = hipCache[0];
                endPosition = hipCache[hipCache.Length - 1];
    
            }

            base.EndProprocessing();
            Debug.Log("Drift Processed " + FilteredActor.name + " frames: " + GetFrameByRelativeTime(1) +" cache: "+driftactionmap.Length);
        }

        public override bool ResetCurves()
        {
            base.ResetCurves();

            if (processed)
            {
                startPosition = hipCache[0];
                // Get hips local space x/z pos for the start and end.
                startPosition.y = 0;
                endPosition = hipCache[hipCache.Length - 1];
                endPosition.y = 0;
                
                // Copying the recorded positions gives zero correction, because userbias and
                // fullbias in hipPosition both become zero vectors.
                userStartPosition = startPosition;
                userEndPosition = endPosition;
                
                valuesSet = true;
                NotifyChange();
            }
            return true;
        }

        void postprocessdrift()
        {


            driftactionmap = new driftfloat[hipCache.Length];

            Vector3 biassum = (endPosition - startPosition);
            biassum.y = 0;

            Vector3 bias_direction_normalised = (biassum).normalized;
            float amountsum = 0;
            for (int i = 0; i < hipCache.Length - 1; i++)
            {
                // Each step is scaled by the earlier frame's weight, so frames where the filter
                // weight is zero add no travel.
                Vector3 dif = (hipCache[i + 1] - hipCache[i]) * hipCache[i].w;
                amountsum += Mathf.Pow(dif.magnitude, (1f));

                driftactionmap[i].value = amountsum;
          
            }
            // With no movement or all-zero weights the total would be 0. Using 1 keeps the
            // division finite, and the last entry becomes 1.
            if (amountsum <= 0)
                amountsum = 1;
            driftactionmap[driftactionmap.Length - 1].value = amountsum;

            // Example: steps of 1 and 3 units at weight 1 over three frames give raw [1, 4, 4],
            // normalized to [0.25, 1, 1].
            for (int i = 0; i < driftactionmap.Length; i++)
            {
                driftactionmap[i].value = driftactionmap[i].value / amountsum;
            }

            Debug.Log("sum"+ amountsum);
        }

        /// <summary>
        /// Returns the mean of the 2*feather entries from index-feather to index+feather-1, with
        /// indices clamped to the array. This smooths the blend factor around the frame.
        /// </summary>
        float sample(int index, int feather)
        {
            float r = 0;
            for (int i = 0; i < feather * 2; i++)
                r += driftactionmap[Mathf.Clamp(index - feather + i, 0, driftactionmap.Length - 1)].value;
            r = (r / feather) / 2;
            return r;
        }
        Vector3 hipPosition(int frame)
        {
            Vector3 userbias = userStartPosition - startPosition;
            // This equals userEndPosition - endPosition, the correction at the last frame.
            // Example: user start equals start, end is (10,0,0) and user end is (8,0,2). The
            // offset grows from zero to (-2,0,2), passing (-1,0,1) at half the weighted travel.
            Vector3 fullbias = userbias + (startPosition - endPosition) - (userStartPosition - userEndPosition);


            userbias.y = 0;
            fullbias.y = 0;

            frame = Mathf.Clamp(frame, 0, hipCache.Length - 1);
            return (Vector3)hipCache[frame] +  Vector3.Lerp(userbias, fullbias, sample(frame, 10));
        }

       
        protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            normalizedTime = NormalizedTime; // the frame's time comes in seconds; the curves are keyed over 0..1
            // The correction is written only when both arrays cover this frame; during
            // preprocessing, processed is false, so the frame is recorded instead.
            if (processed && hipCache != null && driftactionmap != null && hipCache.Length > currentFrame && driftactionmap.Length > currentFrame)
            {
                hips.transform.position = hipPosition(currentFrame);

            }
            else if (Preprocessing)
            {

                Vector3 pos = hips.transform.position;
                float weight = Weight(normalizedTime);
                hipCache[currentFrame] = new Vector4(pos.x, pos.y, pos.z, weight);
            }
        }

        public override bool HasGizmo
        {
            get { return true; }
        }
        protected override void OnRemove()
        {
        }

        protected override void Update()
        {
            if (!ShowGizmo)
                return;

            if (ShowGizmo)
            {
                float level = 0.02f;

                if (processed)
                {
                    Vector3[] points = new Vector3[100];


                    for (int i = 0; i < points.Length; i++)
                    {
                        // i/100 runs from 0 to 0.99, spreading 100 points over the cache, all
                        // drawn flat at the gizmo height.
                        float index = ((float)i) / ((float)points.Length); //divide points along trajectory
                        int frame = Mathf.FloorToInt(hipCache.Length*index);
                        Vector3 p = hipPosition(frame);
                        p.y = level;
                        points[i] = p;




                    }
                    LineDrawer.DrawLine(points, Color.white, LineDrawer.LineType.Floor);
                }
                else if (!Preprocessing)
                    LineDrawer.DrawLine(new Vector3[] { new Vector3(userStartPosition.x, level, userStartPosition.z), new Vector3(userEndPosition.x, level, userEndPosition.z) }, Color.white, LineDrawer.LineType.Floor);
            }
        }


    }

}
