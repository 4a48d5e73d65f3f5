/*
 * Three-bone limb (upper, lower, end) with a hinge axis given in bone-local space.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Kinematics {
    [Serializable]
	public partial struct Limp {
		public Limp(Transform _upper, Transform _lower, Transform _end, Vector3 _hingeaxis, bool _flipped) {
			upper = _upper;
			lower = _lower;
			end = _end;
			defaultaxis = _hingeaxis;
			flipAxis = _flipped;
		}

		public Vector3 Axis() {
			// Averages the local axis as seen from both bones, so a twist in either bone tilts the
			// result; normalized afterwards because TransformVector includes scale.
			return (upper.TransformVector(defaultaxis) + lower.TransformVector(defaultaxis)).normalized;
		}
	}
}
