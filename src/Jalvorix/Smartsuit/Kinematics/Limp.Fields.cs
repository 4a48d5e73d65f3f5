/*
 * A limb's three joints, a default axis and a flag to flip it.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Kinematics {
	public partial struct Limp {
		public Transform upper;
		public Transform lower;
		public Transform end;
		public Vector3 defaultaxis;
		public bool flipAxis;
	}
}
