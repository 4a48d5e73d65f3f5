/*
 * Marks which foot is locked and draws sensor and foot-lock graphics for a Studio actor.
 * LateUpdate reads the first sensor's behavior byte from currentState to choose the foot, then
 * draws the lock mesh at that foot's bone, scaled by realscale, which briefly grows on each foot
 * change and eases back toward scale. When drawSensorCases is on, it also draws a mesh at each
 * sensor's pose. OnDrawGizmos shares the foot and swapped state with LateUpdate and, using the
 * ScaleAvatar foot dimensions, builds toe and heel spheres and recomputes the lock plane only
 * after a foot change.
 */
using UnityEngine;
using Jalvorix.Structs;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// A Show Only Script that sticks a foot to the ground using the Studio API and the Virtual Sensor Parameters
    /// </summary>
    public partial class FootLockingShow : SmartsuitLinked<SmartsuitStudioActor>
    {
        public Jalvorix.Structs.meshGroup mesh;
        public Jalvorix.Structs.meshGroup _VirtualSensor;
        Vector3 lockplane;
        /// <summary>
        /// The scale of the sensor locking graphic
        /// </summary>
        public float scale = 1;

        public bool drawSensorCases = true;

        private bool RightFoot;

        private ScaleAvatar scaler;
        private float realscale = 1;

        /// <summary>
        /// Starts true so the first gizmo pass computes lockplane; LateUpdate sets it on each foot
        /// change and OnDrawGizmos clears it after recomputing.
        /// </summary>
        private bool swapped = true;
        Transform foot;
        // Use this for initialization
        void Start()
        {
            scaler = actor.GetComponent<ScaleAvatar>();
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if (!actor.actorVisible)
                return;
            if (currentState.sensors == null || currentState.sensors.Length == 0)
            {
                return;
            }


            byte behavior = currentState.sensors[0].behavior;
            bool right = false;
            // Only behavior values 7 and 8 are told apart; any other value leaves right false and
            // selects the left foot.
            switch (behavior)
            {
                case 7:
                    right = true;
                    break;
                case 8:
                    right = false;
                    break;
            }

            if (right != RightFoot)
            {
                RightFoot = right;
                // Enlarges the marker on a foot change: from 1 it jumps to 1.2, then the Lerp
                // below at about 0.25 per frame at 60 fps gives 1.15, 1.11 and so on toward scale.
                realscale *= 1.2f;
                swapped = true;
            }

            this.foot = actor.Bone(RightFoot ? HumanBodyBones.RightFoot : HumanBodyBones.LeftFoot);

            if (mesh.Ready)
            {
                Graphics.DrawMesh(mesh.mesh, Matrix4x4.TRS(foot.position, foot.rotation, Vector3.one * realscale), mesh.material, 0);
            }

            // Easing happens after the draw, so the frame of a foot change shows the full enlarged
            // size.
            realscale = Mathf.Lerp(realscale, scale, Time.deltaTime * 15);

            if (drawSensorCases && _VirtualSensor.Ready)
            {
                foreach (MCU sensor in currentState.sensors)
                {
                    Matrix4x4 mtrx = Matrix4x4.TRS(sensor.UnityPosition, sensor.UnityQuaternion, Vector3.one);
                    Graphics.DrawMesh(_VirtualSensor.mesh, mtrx, _VirtualSensor.material, 0);
                }
            }

        }

        private void OnDrawGizmos()
        {
            if (!actor)
                return;

            if (!actor.actorVisible)
                return;

            // foot is assigned only in LateUpdate, so gizmos stay hidden until a visible frame
            // with sensors has run.
            if (foot == null || scaler == null)
                return;


            float heeloffset = scaler.AvatarBody._foot_heel_offset;
            float length = scaler.AvatarBody._foot_length;
            float width = scaler.AvatarBody._foot_width;
            float H = scaler.AvatarBody._foot_height;

            float radius = width / 2;
            Matrix4x4 mtrx = Matrix4x4.TRS(foot.position, foot.rotation, Vector3.one);
            //Read these in from the body object////
            Vector3 toep = new Vector3(0, heeloffset - length + radius, H - radius);
            Vector3 heel = new Vector3(0, heeloffset - radius, H - radius);
            Vector3 endp = mtrx * toep;
            Vector3 start = mtrx * heel;
            if (swapped)
            {
                // The lower of the two transformed ends, dropped by the sphere radius, becomes the
                // marked lock plane and is held until the next foot change.
                lockplane = endp.y < start.y ? endp : start; lockplane.y -= radius;
                swapped = false;
            }

            Gizmos.color = Color.red;
            Gizmos.DrawRay(lockplane, Vector3.forward);
            Gizmos.DrawRay(lockplane, Vector3.back);
            Gizmos.DrawRay(lockplane, Vector3.left);
            Gizmos.DrawRay(lockplane, Vector3.right);

            // Gizmos after this point are drawn in the foot's space, so toep and heel are passed
            // without transforming them.
            Gizmos.matrix = mtrx;
            Gizmos.color = Color.green;
            Gizmos.DrawLine(toep, heel);
            // The lower end is drawn red and the other yellow, matching the choice made for
            // lockplane.
            Gizmos.color = endp.y < start.y ? Color.red : Color.yellow;
            Gizmos.DrawWireSphere(toep, radius);

            Gizmos.color = endp.y < start.y ? Color.yellow : Color.red;
            Gizmos.DrawWireSphere(heel, radius);


        }



    }

}
