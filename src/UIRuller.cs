/*
 * Draws a measuring line between two scene transforms on UI laid over a render-texture camera's
 * view. Each Ruller is a set of two end points and a line, and Show activates at most one set.
 * Each frame, Update eases tracked positions toward the targets, projects them into the panel
 * through UILineTools, stretches the line between them and turns the end points to match. With
 * ExecuteInEditMode it also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIRuller : MonoBehaviour
{
	[System.Serializable]
	public struct Ruller
	{
		public string name;
		public RectTransform pointA;
		public RectTransform pointB;
		public RectTransform line;
		/// <summary>
		/// Added at both ends, so the line grows by twice this value.
		/// </summary>
		public float OvershootLength;

		public void setActive (bool active)
		{
			if (pointA) {
				pointA.gameObject.SetActive (active);
			}
			if (pointB) {
				pointB.gameObject.SetActive (active);
			}
			if (line) {
				line.gameObject.SetActive (active);
			}
		}

		public bool ready ()
		{
			return (pointA && pointB && line);
		}
	}

	public Camera renderTextureCamera;

	public Ruller[] rullers;

	/// <summary>
	/// -1 means no set is shown, and Update then does nothing.
	/// </summary>
	int activeset = 0;

	public float tileAspect = 1;

	public Transform transformA;

	public Transform transformB;

	Vector3 pA;

	Vector3 pB;

	public float transitionSpeed;

	public bool tileTexture;

	public bool forceHorizontal;

	public bool showEndPoints;

	private RectTransform[] endPoints;

	void Start ()
	{
		pA = renderTextureCamera.transform.position;
		// Smoothing starts from the camera position, so the end points glide in from there on
		// first use.
		pB = pA;
		Show (-1);
	}

	/// <summary>
	/// Sets the targets and draws the correct ruller
	/// </summary>
	/// <param name="A">The first target.</param>
	/// <param name="B">The second target.</param>
	public void setTargets (Transform A, Transform B, bool forceHorz = false, int rullerSet = 0)
	{
		transformA = A;
		transformB = B;
		forceHorizontal = forceHorz;
		Show (rullerSet);
	}

	/// <summary>
	/// Every set is hidden first. An index outside the array, such as -1, leaves all of them
	/// hidden.
	/// </summary>
	public void Show (int rullerset)
	{
		bool found = false;
		for (int i = 0; i < rullers.Length; i++) {
			rullers [i].setActive (false);
			if (i == rullerset) {
				found = true;
			}
		}
		if (found) {
			activeset = rullerset;
			rullers [rullerset].setActive (true);
		} else {
			activeset = -1;
		}
	}

	void Update ()
	{
		// does the work
		if (activeset < 0 || rullers.Length <= activeset || !renderTextureCamera || !transformA || !transformB) {
			return;
		}

		// The blend factor is transitionSpeed × deltaTime. For example, speed 5 at 0.02 s covers
		// 10% of the remaining gap per frame; 0 freezes the points, and a factor of 1 or more
		// snaps them.
		pA = Vector3.Lerp (pA, transformA.position, transitionSpeed * Time.deltaTime);

		Vector3 vec = transformB.position;
		// B takes A's target height before smoothing, so the line settles horizontal.
		if (forceHorizontal) {
			vec.y = transformA.position.y;
		}
		pB = Vector3.Lerp (pB, vec, transitionSpeed * Time.deltaTime);

		UILineTools.TwoDeePosition (rullers [activeset].pointA, renderTextureCamera, pA);
		UILineTools.TwoDeePosition (rullers [activeset].pointB, renderTextureCamera, pB);

		UILineTools.LineUI (rullers [activeset].pointA, rullers [activeset].pointB, rullers [activeset].line, rullers [activeset].OvershootLength);

		// The end points share the line's angle so their graphics align with it.
		rullers [activeset].pointA.rotation = rullers [activeset].line.rotation;
		rullers [activeset].pointB.rotation = rullers [activeset].line.rotation;

		if (tileTexture) {
			// The line must carry a RawImage for tiling to apply.
			UILineTools.TileRawTexture (rullers [activeset].line, rullers [activeset].line.GetComponent<RawImage> (), tileAspect);
		}
	}
}
