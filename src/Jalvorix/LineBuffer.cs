/*
 * Holds a line's points and the one colour they share.
 */
using UnityEngine;

namespace Jalvorix {
	public partial class LineBuffer {
		public Vector3[] points;
		public Color color;
	}
}
