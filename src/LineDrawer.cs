/*
 * Shows a polyline on one of three LineRenderers, chosen by LineType, through the instance last
 * enabled and stored in I. drawLine loads the positions and a tint, enables the renderer and
 * resets ttl. Update then counts ttl down and hides all three lines, so a line stays visible only
 * while it is redrawn.
 */
using UnityEngine;
[RequireComponent(typeof(LineRenderer))]
public class LineDrawer : MonoBehaviour 
{
	public LineRenderer defaultLine;
	public LineRenderer FloorLine;
	public LineRenderer trajectoryLine;
	private int ttl;


	public static LineDrawer I;

	/// <summary>
	/// This block is static and shared by every instance, and it is replaced each time an instance
	/// is enabled.
	/// </summary>
	static MaterialPropertyBlock block;

	public enum LineType {
		Default,
		Floor,
		Trajectory,
		Other = 100
	};

	private void OnEnable() {
		if (I != null && I != this) {
			Debug.LogWarning("I LineDrawer occupied!");
		}
		I = this;
		block = new MaterialPropertyBlock();
	}

	void Start()
	{
		
	}

	/// <summary>
	/// Sums the distances between consecutive positions. It returns 0 when the renderer is null or
	/// holds fewer than two points.
	/// </summary>
	float LengthOf(LineRenderer linerenderer) {
		if ((bool)linerenderer) {
			Vector3[] Points = new Vector3[linerenderer.positionCount];
			if (linerenderer.GetPositions(Points)>1) {
				float TotalDist = 0;
				for (int i = 0; i < Points.Length - 1; i++)
				{
					TotalDist += Vector3.Distance(Points[i], Points[i + 1]);
				}
				return TotalDist;
			}
		}
		return 0;
	}

	public static void DrawLine(Vector3[] positions, Color color, LineType line) {
		if (I != null) {
			I.drawLine(positions, color, line);
		} else {
			Debug.LogWarning("LineDrawer missing");
		}
	}

	protected void drawLine(Vector3[] positions, Color color, LineType line) {
		LineRenderer linerenderer = defaultLine;
		// Default and Other both fall through to defaultLine.
		switch (line) {
			case LineType.Floor:
				linerenderer = FloorLine;
			break;
			case LineType.Trajectory:
				linerenderer = trajectoryLine;
				break;
		}

		if ((bool)linerenderer) {
			linerenderer.positionCount = positions.Length;
			linerenderer.SetPositions(positions);
			// Halves every channel, alpha included, so opaque white becomes (0.5,0.5,0.5,0.5).
			block.SetColor("_TintColor", color/2f);
			linerenderer.SetPropertyBlock(block);
			linerenderer.enabled = true;
			ttl = 0;
		}
	}

	/// <summary>
	/// After drawLine sets ttl to 0, the first Update lowers it to -1 and the second hides the
	/// lines.
	/// </summary>
	void Update()
	{
		if (ttl<0) {
			Hide();
		}else {
			ttl--;
		}
	}

	void Hide() {
		FloorLine.enabled = false;
		trajectoryLine.enabled = false;
		defaultLine.enabled = false;
	}
}
