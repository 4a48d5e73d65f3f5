using Jalvorix.Smartsuit.Studio;
using UnityEngine;

namespace JalvorixEditor
{
    /// <summary>
    /// The studio's orbit camera: it looks at a focus point from a fixed offset and glides there
    /// when the focus moves; with autoFollow on it keeps the focused actor's centre of gravity in
    /// view.
    /// </summary>
    public class CameraNavigation : MonoBehaviour
    {
        public static CameraNavigation I;

        public Camera navCamera;
        public bool autoFollow;
        public SmartsuitStudioActor focusedActor;
        // Fraction of the way to the target covered per second.
        public float glideSpeed = 5;
        public float distance = 5;

        Vector3 focusPoint, initialFocus, initialPosition;
        Quaternion initialRotation;

        void Awake()
        {
            I = this;
            if (!navCamera) navCamera = GetComponent<Camera>() ?? Camera.main;
            initialPosition = navCamera.transform.position;
            initialRotation = navCamera.transform.rotation;
            initialFocus = focusPoint = initialPosition + initialRotation * Vector3.forward * distance;
        }

        public void Focus(Vector3 point)
        {
            focusedActor = null;
            focusPoint = point;
        }

        public void Focus(SmartsuitStudioActor actor)
        {
            focusedActor = actor;
            focusPoint = actor.CenterOfGravity();
        }

        public void ToggleFollow()
        {
            autoFollow = !autoFollow;
        }

        public void ResetToInitial()
        {
            focusedActor = null;
            focusPoint = initialFocus;
            navCamera.transform.position = initialPosition;
            navCamera.transform.rotation = initialRotation;
        }

        /// <summary>
        /// Puts the camera on its target at once instead of gliding there.
        /// </summary>
        public void JumpFocus()
        {
            if (autoFollow && focusedActor) focusPoint = focusedActor.CenterOfGravity();
            navCamera.transform.position = Target();
        }

        Vector3 Target()
        {
            // The camera stays distance away from the focus point, looking along its own forward.
            return focusPoint - navCamera.transform.forward * distance;
        }

        void LateUpdate()
        {
            if (autoFollow && focusedActor) focusPoint = focusedActor.CenterOfGravity();
            navCamera.transform.position = Vector3.Lerp(navCamera.transform.position, Target(), Mathf.Clamp01(glideSpeed * Time.deltaTime));
        }
    }
}
