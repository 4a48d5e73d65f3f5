using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Acts as a line tools. Lines the two RectTransform's between each other in localspace
/// </summary>
public class UILineTools
{
	/// <summary>
	/// Positions the two d.
	/// </summary>
	/// <param name="point">Point.</param>
	/// <param name="camera">Camera.</param>
	/// <param name="world">World.</param>
	public static void TwoDeePosition (RectTransform point, Camera camera, Vector3 world)
	{

		if (point == null) {
			return;
		}
		// Mapping needs the camera's render texture size; without it the point is left where it
		// is.
		if (!camera.targetTexture) {
			Debug.Log ("Target texture not assigned for " + camera.name);
			return;
		}
		Vector2 texturesize = new Vector2 (camera.targetTexture.width, camera.targetTexture.height);
		Vector2 worldPosO = camera.WorldToScreenPoint (world);
		Vector2 panelsize = point.parent.GetComponent<RectTransform> ().rect.size;
		point.anchorMax = Vector2.zero;
		point.anchorMin = Vector2.zero;
		// Scales texture pixels to panel units from the bottom-left corner; e.g. texture 1024
		// wide, panel 512 wide, screen x 200 gives 100.
		point.anchoredPosition = new Vector2 ((panelsize.x * 1f / texturesize.x) * worldPosO.x,
			(panelsize.y * 1f / texturesize.y) * worldPosO.y);
	}


	/// <summary>
	/// Set a RawTexture size accordingly to its aspect ratio
	/// </summary>
	/// <param name="rectt">Rectt.</param>
	/// <param name="rawImage">Raw image.</param>
	/// <param name="aspect">Aspect.</param>
	public static void TileRawTexture (RectTransform rectt, RawImage rawImage, float aspect = 1f)
	{
		Vector2 size = rectt.sizeDelta;
		Rect rect = rawImage.uvRect;
		// Texture repeats in proportion to the rect's width over height; e.g. 400x100 with aspect
		// 1 tiles 4 times.
		float f = 1f * size.x / size.y;
		rect.width = f * aspect;
		rawImage.uvRect = rect;
	}


	/// <summary>
	/// Lines the UI.
	/// Sets the line to the correct angle and position to connect the two.
	/// Set the pivot of the line to the left in the middle.
	/// </summary>
	/// <param name="anchorA">Anchor a.</param>
	/// <param name="anchorB">Anchor b.</param>
	/// <param name="line">Line.</param>
	public static void LineUI (RectTransform anchorA, RectTransform anchorB, RectTransform line, float overshoot = 0)
	{
		// set position of the line
		line.position = (anchorA.position + anchorB.position) / 2;

		// set angle in xy space
		float angleH = Vector3.Angle (Vector3.left, anchorB.position - anchorA.position) * Mathf.Sign (anchorA.position.y - anchorB.position.y);
		line.rotation = Quaternion.Euler (0, 0, angleH);

		// set length of the line
		float Distance = Vector3.Distance (anchorB.position, anchorA.position);
		// Overshoot extends both ends past the points, hence twice the value.
		line.sizeDelta = new Vector2 (Distance + 2 * overshoot, line.sizeDelta.y);
	}
}
