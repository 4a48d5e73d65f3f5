/*
 * Ties a point to a collider in the collider's local space, so it moves with the collider's
 * transform, and can snap it to the collider's lowest point.
 */
using Jalvorix.Smartsuit;
using System;
using UnityEngine;

namespace Jalvorix {
	public static partial class Physics {
		[Serializable]
		public partial struct ColliderandPoint {

			public Vector3 worldPoint {
				get {
					// Recomputed on each read, so moving or rotating the collider moves the
					// returned world point.
					return collider.transform.TransformPoint( localpoint );
				}
				set {
					localpoint = collider.transform.InverseTransformPoint( value );
				}
			}

			public void UpdateToLowestPoint () {
				var worldspace = LowestPointOnCollider( collider );
				localpoint = collider.transform.InverseTransformPoint( worldspace );
				
			}

			public Vector3 GetLowestPoint () {
				return LowestPointOnCollider( collider );
			}
			public void StorePoint () {
				// StorePoint snaps first, so previousPoint always holds the lowest point at the
				// moment of the call.
				UpdateToLowestPoint();
				previousPoint = worldPoint;
			}

			public Vector3 getPreviousPoint () {
				return previousPoint;
			}
		}
	}
}
