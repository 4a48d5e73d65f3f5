/*
 * Queues named meshes to be drawn for one frame. Callers set a gizmo's pose and color through the
 * static DrawGizmo, and LateUpdate renders each queued gizmo once on the static layer, then clears
 * its flag.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class GizmoDrawer : MonoBehaviour {
	public int Layer;
	private static int _layer;

	[System.Serializable]
	public partial class StudioGizmo {
		public string name;
		public bool draw = false;

		public Mesh mesh;
		public Material material;

		public Vector3 position, scale = Vector3.one;
		public Quaternion rotation;

		private MaterialPropertyBlock block;

		public Matrix4x4 TRS {
			get {
				return Matrix4x4.TRS(position, rotation, scale);
			}
		}


		public void Draw() {
			if (draw) {
				// Draw clears the flag after one DrawMesh call, so a gizmo stays visible only if
				// it is set again every frame.
				Graphics.DrawMesh(mesh, TRS, material, _layer, null, 0, block);
				draw = false;
			}
		}

		int shader_color_id;

		/// <summary>
		/// Init must run before Set, because Set writes the color into the property block created
		/// here.
		/// </summary>
		public void Init() {
			block = new MaterialPropertyBlock();
			block.Clear();
			shader_color_id = Shader.PropertyToID("_Color");
		}

		public void Set(Vector3 pos, Quaternion rot, Vector3 scl, Color color) {
			position = pos;
			rotation = rot;
			scale = scl;
			block.SetColor(shader_color_id, color);
			draw = true;
		}
	}

	public List<StudioGizmo> gizmos;

	public static GizmoDrawer I;

	public Mesh Cube, Sphere;

	void OnEnable() {
		I = this;
		foreach (StudioGizmo a in I.gizmos) {
			a.Init();
		}
	}

	/// <summary>
	/// Every gizmo with a matching name is updated, so duplicate names all draw. A name that
	/// matches nothing does nothing.
	/// </summary>
	public static void DrawGizmo(string gizmoname, Vector3 position, Quaternion rotation, Vector3 scale, Color color) {
		foreach (var gismo in I.gizmos) {
			if (gismo.name == gizmoname) {
				gismo.Set(position, rotation, scale, color);
			}
		}
	}

	void LateUpdate() {
		foreach (var gizmo in gizmos) {
			gizmo.Draw();
		}
	}
}
