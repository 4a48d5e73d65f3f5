/*
 * Test fields: a public vector array and a private vector marked StudioSerializable.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
	public partial class ArrayTestFilter {
		public Vector3[] v3Array;
		[StudioSerializable]
		Vector3 privateVector;
	}
}
