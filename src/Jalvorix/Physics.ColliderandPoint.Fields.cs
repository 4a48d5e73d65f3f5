/*
 * Pairs a collider with a local point and that point's previous position.
 */
using UnityEngine;

namespace Jalvorix {
	public static partial class Physics {
		public partial struct ColliderandPoint {
			public Collider collider;
			Vector3 localpoint;
			Vector3 previousPoint;
		}
	}
}
