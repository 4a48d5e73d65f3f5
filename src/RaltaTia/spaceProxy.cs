/*
 * Places a satellite around one sphere so that its spacing follows a satellite around another
 * sphere, scaling a near band and a wide band separately for each pair, and draws the result with
 * debug lines. Each SpaceSystem takes its radii from SphereColliders and its moon Transform.
 * RetargetSpace reads the original system, moves the target satellite and returns a closeness
 * value.
 */
using UnityEngine;
namespace RaltaTia {
	[ExecuteInEditMode]
    public class spaceProxy : MonoBehaviour {
        public bool dorotation;
        public SpaceSystem referenceSpace, targetSpace;

        [System.Serializable]
        public struct SpaceSystem {
            public Transform body, satellite, moon;
            public float SurfaceRadius, DistanceRadius;
            public void setDistance(Vector3 p) {
                DistanceRadius = (p - body.position).magnitude;
            }

            public void init() {
                if (body != null) {
                    SurfaceRadius = radius(body);
                    if (moon != null) {
                        setDistance(moon.position);
                    }
                }
            }
            /// <summary>
            /// DistanceRadius must be positive, which init provides only when a moon is set away
            /// from the body pivot.
            /// </summary>
            public bool ready => body != null && satellite != null && DistanceRadius > 0;
        }
        static float maxAxis(Vector3 vec) {
            return Mathf.Max(vec.x, Mathf.Max(vec.y, vec.z));
        }
        static float radius(Transform trans) {
            // World radius is the collider radius times the largest lossy scale axis: radius 0.5
            // at scale (2, 3, 1) gives 1.5. A Transform without a SphereCollider throws here.
            return trans.GetComponent<SphereCollider>().radius * maxAxis(trans.lossyScale);
        }
        static Vector4 sphere(SphereCollider sphereCollider, bool offset = false) {
            var t = sphereCollider.transform;
            Vector4 center = t.TransformPoint(sphereCollider.center);

            // With offset set, the center is taken relative to the transform position, giving the
            // collider's world-space offset from its pivot.
            if (offset) { center -= (Vector4)t.position; }
            center.w = sphereCollider.radius * maxAxis(t.lossyScale);

            return center;
        }
        static Vector4 sphere(Transform trans, bool offset = false) {
            return sphere(trans.GetComponent<SphereCollider>(), offset);
        }
        static void DrawAxis(Transform trans) {
            Debug.DrawRay(trans.position, trans.rotation * Vector3.forward, Color.blue);
            Debug.DrawRay(trans.position, trans.rotation * Vector3.up, Color.green);
            Debug.DrawRay(trans.position, trans.rotation * Vector3.left, Color.red);
        }
		static float unclampedLerp(float min, float max, float value) {
			return (value - min) / (max - min);
		}
		public static float RetargetSpace(ref SpaceSystem original, ref SpaceSystem target, bool useRotation = false) {
            // init() first refreshes both radii from the colliders and the moons, so a system
            // whose DistanceRadius comes from its moon is ready once the moon is set.
            original.init();
            target.init();
            if (!(original.ready && target.ready)) { return 0; }

            Vector4 satelliiteOriginalSphere = sphere(original.satellite);
            Vector4 satelliiteTargetSphere = sphere(target.satellite, true);
            Vector4 bodyOriginalSphere = sphere(original.body);
            Vector4 bodyTargetSphere = sphere(target.body);
            float satelliiteRadius = satelliiteOriginalSphere.w;
            float satelliiteTargetRadius = satelliiteTargetSphere.w;
            Vector3 moonOffset = satelliiteOriginalSphere - bodyOriginalSphere;
            float moonDistance = moonOffset.magnitude;
			// nearFactor is 0 when the satellite surface touches the body surface and 1 when the
			// satellite center sits at DistanceRadius, and it keeps growing past 1 beyond that.
			// offsetFactor reaches 1 once the spheres no longer overlap.
			float nearFactor = Mathf.Max(0, unclampedLerp(original.SurfaceRadius, original.DistanceRadius - satelliiteRadius, moonDistance - satelliiteRadius));
			float offsetFactor = Mathf.InverseLerp(0, original.SurfaceRadius + satelliiteRadius, moonDistance);
			// Example: an original surface of 1, satellite radius 0.5, DistanceRadius 5.5 and
			// center gap 3.5 give nearFactor 0.5 and offsetFactor 1. With a target surface of 2,
			// satellite radius 1 and DistanceRadius 9, nearOffset is 3 and wideNearOffset is 3, so
			// the target center sits 6 units along the original direction.
			float nearOffset = (satelliiteTargetRadius + target.SurfaceRadius) * offsetFactor;
			float wideNearOffset = ((target.DistanceRadius - target.SurfaceRadius) - satelliiteTargetRadius) * nearFactor;
			Vector3 targetOffset = (moonOffset.normalized) * (nearOffset + wideNearOffset);
            if (useRotation) {
                // Expresses the offset in the original body's local axes and replays it in the
                // target body's axes, so the placement follows the relative orientation of the two
                // bodies.
                Vector3 RelativeRotation = original.body.InverseTransformDirection(targetOffset);
                targetOffset = target.body.TransformDirection(RelativeRotation);

                DrawAxis(original.body);
                DrawAxis(target.body);
            }

            Vector3 targetMoonPosition = (Vector3)bodyTargetSphere + (targetOffset);
            // Subtracting the collider's own offset puts the sphere center, not the pivot, at the
            // computed point.
            target.satellite.position = targetMoonPosition - (Vector3)satelliiteTargetSphere;
			Vector3 ogMoonPos = (Vector3)bodyTargetSphere;
			Vector3 near = ogMoonPos + (targetOffset.normalized * nearOffset);
			Vector3 outer = near + (targetOffset.normalized * Mathf.Clamp01(wideNearOffset));
			Vector3 validZone = outer + (targetOffset.normalized * Mathf.Max(0, wideNearOffset - 1));

			Debug.DrawLine(ogMoonPos, near, Color.red);
			Debug.DrawLine(near, outer, Color.green);
			Debug.DrawLine(outer, validZone, Color.yellow);

			// Returns 1 while the satellite is in the near band and falls to 0 once the wide
			// offset reaches one world unit; a wide offset of 0.25 gives 0.75.
			return 1f - Mathf.Clamp01(wideNearOffset);
        }

        void Update() {
		}
	}
}
