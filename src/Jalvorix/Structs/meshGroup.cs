/*
 * Serializable mesh and material bundle; Ready checks only mesh and the first material, never
 * material2 or material3.
 */
using UnityEngine;

namespace Jalvorix.Structs
{
	[System.Serializable]
	public struct meshGroup
	{
		public Mesh mesh;
		public Material material;
		public Material material2; //perhaps optional
		public Material material3; //perhaps optional

		public bool Ready
		{
			get { return mesh != null && material != null; }
		}
	}
}
