/*
 * Shows a measuring ruller for one body dimension and turns the avatar to a chosen yaw.
 * ShowIndicator maps a dimension to a Show method. Each Show method calls ClearIndicators, which
 * resets the ruller and straightens the pose, then aims the panel's ruller at that dimension's
 * pair of transforms and, if asked, sets targetRotation. Update eases the pivot toward
 * targetRotation every frame. RotateDrag moves the same target, so dragging and indicator
 * selection share one rotation.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio
{
    public class DimensionHelper : MonoBehaviour
    {
        public Animator animator;
        public Transform pivot;
        public ScaleAvatar scaleAvatar;
        public BodyDimensionsPanel panel;

        /// <summary>
        /// Target yaw in degrees for the pivot: foot length, ankle height and heel offset set 90,
        /// and every other dimension sets 0.
        /// </summary>
        private float targetRotation;
        public float speed = 10f;
        public float dragSpeed = 1f;

        public Camera cam;

        [System.Serializable]
        public struct TransformPair
        {
            public Transform A;
            public Transform B;
        }

        /// <summary>
        /// Each pair holds the two end transforms the ruller spans for one dimension.
        /// </summary>
        public TransformPair totalHeightPair;
        public TransformPair hipHeightPair;
        public TransformPair shoulderHeightPair;
        public TransformPair hipWidthPair;
        public TransformPair shoulderWidthPair;
        public TransformPair armSpanPair;
        public TransformPair ankleHeightPair;
        public TransformPair footLengthPair;
        public TransformPair heelOffsetPair;

        public ActorPoser actorposer;

        private void Start()
        {
            // A missing animator or panel is filled in at Start, so inspector references take
            // priority.
            if (!animator)
            {   animator = GetComponent<Animator>();    }
            if (panel == null)
            {
                panel = FindObjectOfType<BodyDimensionsPanel>();
            }
        }

        private void Update()
        {
            Vector3 look = cam.transform.position - transform.position;
            Vector3 flatLook = look.normalized;
            flatLook.y = 0;

            float targetRot = pivot.eulerAngles.y;

            // LerpAngle takes the shortest way around, so easing from 350 to 0 passes through 360.
            // With speed 10 and a 0.016 s frame, each frame covers about 16% of the remaining
            // angle. The factor is capped at 1, so frames longer than 0.1 s jump straight to the
            // target.
            targetRot = Mathf.LerpAngle(targetRot, targetRotation, speed * Time.deltaTime);
            // Only yaw is kept; pitch and roll on the pivot are set to zero every frame.
            pivot.eulerAngles = new Vector3(0, targetRot, 0);

        }


        /// <summary>
        /// Every Show method runs this first, so the earlier ruller and any T-pose are reset before
        /// the new dimension is drawn.
        /// </summary>
        public void ClearIndicators()
        {
            panel.ruller.Show(-1);
            if (actorposer)
            {
                actorposer.AssumeStraightPose();
            }

        }

        /// <summary>
        /// horz is true for foot length, arm span, shoulder width, hip width and heel offset, and
        /// false for the heights. rullerset is 0 for the two widths and 1 for everything else.
        /// </summary>
        public void ActivateRuller(TransformPair pair, bool horz = false, int rullerset = 0)
        {
            panel.ruller.setTargets(pair.A, pair.B, horz, rullerset);
        }

        public void ShowIndicator(BodyModel.Dimension dimension)
        {
            // Dimensions not listed only produce a log line, and the current indicator stays as it
            // is.
            switch (dimension)
            {
                case BodyModel.Dimension.TotalHeight:
                    ShowTotalHeightIndicator();
                    break;
                case BodyModel.Dimension.ShoulderHeight:
                    ShowShoulderHeightIndicator();
                    break;
                case BodyModel.Dimension.HipHeight:
                    ShowHipHeightIndicator();
                    break;
                case BodyModel.Dimension.ArmSpan:
                    ShowArmSpanIndicator();
                    break;
                case BodyModel.Dimension.ShoulderWidth:
                    ShowShoulderWidthIndicator();
                    break;
                case BodyModel.Dimension.FootLength:
                    ShowFootLengthIndicator();
                    break;
                case BodyModel.Dimension.AnkleHeight:
                    ShowAnkleHeightIndicator();
                    break;
                case BodyModel.Dimension.HeelOffset:
                    ShowHeelOffsetIndicator();
                    break;
                case BodyModel.Dimension.HipWidth:
                    ShowHipWidthIndicator();
                    break;
                default:
                    Debug.Log("Fuck me");
                    break;

            }
        }

        public void ShowTotalHeightIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(totalHeightPair, false, 1);
            if (changeRotation)
                targetRotation = 0;
        }

        public void ShowFootLengthIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(footLengthPair, true, 1);
            if (changeRotation)
                targetRotation = 90;
        }

        public void ShowArmSpanIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(armSpanPair, true, 1);
            if (changeRotation)
                targetRotation = 0;
            // The T-pose is applied after ClearIndicators has straightened the actor; in the
            // reverse order, the straight pose would undo it.
            if (actorposer)
            {
                actorposer.AssumeTpose();
            }

        }

        public void ShowShoulderHeightIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(shoulderHeightPair, false, 1);
            if (changeRotation)
                targetRotation = 0;
        }

        public void ShowShoulderWidthIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(shoulderWidthPair, true, 0);
            if (changeRotation)
                targetRotation = 0;
        }

        public void ShowHipHeightIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(hipHeightPair, false, 1);
            if (changeRotation)
                targetRotation = 0;
        }

        public void ShowHipWidthIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(hipWidthPair, true, 0);
            if (changeRotation)
                targetRotation = 0;
        }

        public void ShowAnkleHeightIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(ankleHeightPair, false, 1);
            if (changeRotation)
                targetRotation = 90;
        }

        public void ShowHeelOffsetIndicator(bool changeRotation = true)
        {
            ClearIndicators();
            ActivateRuller(heelOffsetPair, true, 1);
            if (changeRotation)
                targetRotation = 90;
        }


        // Drag Helper for Rotating 
        public void RotateDrag(PointerEventData eventData)
        {
            // Positive delta.x lowers the target: with dragSpeed 1, a 30-pixel drag to the right
            // turns the target by −30 degrees, and Update then eases toward it.
            targetRotation -= eventData.delta.x * dragSpeed;
        }

    }
}
