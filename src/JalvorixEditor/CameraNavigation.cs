using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace JalvorixEditor
{
    /// <summary>
    /// The studio camera's navigation. The camera keeps looking at a focus point from where it stands;
    /// a focused actor's centre of gravity is the focus point, followed each frame while autoFollow is on.
    /// </summary>
    public class CameraNavigation : MonoBehaviour
    {
        public static CameraNavigation I { get; private set; }

        public Camera navCamera;
        public bool autoFollow;
        public SmartsuitStudioActor focusedActor;

        private Vector3 focusPoint;
        private Vector3 initialPosition;
        private Quaternion initialRotation;

        void Awake()
        {
            I = this;
            if (navCamera == null) navCamera = GetComponent<Camera>();
            initialPosition = navCamera.transform.position;
            initialRotation = navCamera.transform.rotation;
            focusPoint = initialPosition + initialRotation * Vector3.forward;
        }

        void LateUpdate()
        {
            if (autoFollow && focusedActor) JumpFocus();
        }

        public void Focus(Vector3 point)
        {
            focusedActor = null;
            MoveFocus(point);
        }

        public void Focus(SmartsuitStudioActor actor)
        {
            focusedActor = actor;
            JumpFocus();
        }

        /// <summary>
        /// Moves the view at once onto the focused actor, or back onto the focus point.
        /// </summary>
        public void JumpFocus()
        {
            MoveFocus(focusedActor ? focusedActor.CenterOfGravity() : focusPoint);
        }

        public void ToggleFollow()
        {
            autoFollow = !autoFollow;
        }

        public void ResetToInitial()
        {
            focusedActor = null;
            navCamera.transform.SetPositionAndRotation(initialPosition, initialRotation);
            focusPoint = initialPosition + initialRotation * Vector3.forward;
        }

        // The camera moves with the focus point, so it keeps its distance and direction to it.
        private void MoveFocus(Vector3 point)
        {
            navCamera.transform.position += point - focusPoint;
            navCamera.transform.LookAt(point);
            focusPoint = point;
        }
    }
}
