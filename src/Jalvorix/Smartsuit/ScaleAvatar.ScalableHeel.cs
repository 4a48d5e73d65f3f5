/*
 * Records a foot, heel and toe layout relative to a ground reference, then repositions the heel
 * and toe to a new ankle height, heel offset and foot length.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit {
	public partial class ScaleAvatar : MonoBehaviour {
		private partial struct scalableHeel {
			Transform _foot, _heel, _toe;
			Vector3 ankleHeight, heelOffset, toePosition, toeToHeel;
			float toeAspect;

			public scalableHeel (Transform reference, Transform foot, Transform heel, Transform toe, float footlength) {
				_foot = foot;
				_heel = heel;
				_toe = toe;
				// Projects the foot onto the reference's local y=0 plane, and the ankle height is
				// measured as the vector from the foot to that point.
				var localFoot = reference.InverseTransformPoint( foot.position );
				var groundPoint = reference.TransformPoint( new Vector3( localFoot.x, 0f, localFoot.z ) );
				ankleHeight = _foot.InverseTransformPoint( groundPoint );
				heelOffset = _foot.InverseTransformPoint( heel.position + foot.position - groundPoint );
				toePosition = _heel.InverseTransformPoint( toe.position );
				toeToHeel = _heel.InverseTransformPoint( toe.position );
				// Ratio of the current heel-to-toe distance to footlength. For example, a distance
				// of 0.2 with footlength 0.25 gives 0.8.
				toeAspect = 1f / footlength * ( _heel.position - _toe.position ).magnitude;
			}

			public float getHeight () {
				return _foot.TransformVector( ankleHeight ).magnitude;
			}

			public void setSize (float ankle, float length, float offset, Transform reference) {
				// Only the reference's z scale is used, for both the ankle and offset vectors.
				float scale = reference.lossyScale.z;
				var ankleVector = _foot.TransformVector( ankleHeight ).normalized * ankle * scale;
				var offsetVector = _foot.TransformVector( heelOffset ).normalized * offset * scale;
				var toeDirection = _heel.TransformVector( toeToHeel );
				_heel.position = _foot.position + ankleVector + offsetVector;
				Debug.DrawRay( _foot.position, ankleVector, Color.yellow );
				Debug.DrawRay( _foot.position, offsetVector, Color.red );
				// The toe direction is kept, and the distance is length / scale * toeAspect. For
				// example, length 0.3, scale 1 and aspect 0.8 place the toe 0.24 from the heel.
				_toe.position = _heel.position + toeDirection.normalized * length / scale * toeAspect;
			}
		}
	}
}
