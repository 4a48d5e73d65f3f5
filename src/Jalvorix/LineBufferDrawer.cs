/*
 * Arrow keeps its latest awakened instance in the static I, and the static Draw forwards to that
 * instance. Each call draws a debug ray and queues a tinted arrow mesh for this frame. LineBuffer
 * draws its stored points as consecutive debug segments.
 */
using System;
using UnityEngine;

namespace Jalvorix {
	public class Arrow : MonoBehaviour {
		public static Arrow I;

		[Serializable]
		public struct meshGroup {
			public Mesh mesh;
			public Material material;
		}

		public meshGroup _arrow;

		private MaterialPropertyBlock block;
		public int layer = 0;

		private void Awake() {
			I = this;
			block = new MaterialPropertyBlock();
			block.Clear();
		}

		public void draw(Vector3 start, Vector3 point, Color color) {
			Debug.DrawRay(start, point, color);

			block.SetColor("_Color", color);

			// The mesh's forward axis is turned along point and scaled uniformly by its length, so
			// a point of (0,0,2) draws the mesh twice its size.
			Graphics.DrawMesh(_arrow.mesh, Matrix4x4.TRS(start, Quaternion.LookRotation(point), Vector3.one * point.magnitude),_arrow.material,layer, null,0,block);
		}

		public static void Draw(Vector3 start, Vector3 point, Color color) {
			I.draw(start, point, color);
		}
	}

	public partial class LineBuffer {
		public LineBuffer(int count, Color linecolor) {
			points = new Vector3[count];
			color = linecolor;
		}

		/// <summary>
		/// Both bounds are exclusive, so the defaults of -1 and 10000000 cover every segment.
		/// Drawing stops at the first zero point after the start.
		/// </summary>
		public void Draw(int from = -1, int to = 10000000) {
			for (int i = 0; i < points.Length - 1; i++) {
				if (i > from && i < to) {
					if (points[i+1] == Vector3.zero) {
						return;
					}
					Debug.DrawLine(points[i], points[i + 1],color);
				}
			}
		}
	}
}
