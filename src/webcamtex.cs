/*
 * Takes webcam frames, marks green-dominant pixels, and can bridge gaps and erode the mask. It
 * then flood-fills the mask into blobs. Each large enough blob is coloured and its centroid stored
 * in Points and points, then projected through FOV, aspect and Distortion into rays and DemoFig
 * positions. pixels, Mark and fills are all indexed by camWidth*Y+X, and index 0 doubles as the
 * result for every off-image lookup. The display mesh is rebuilt each frame from FOV and Scale.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class webcamtex : MonoBehaviour {
	WebCamTexture webbie;
	Texture2D filled;
	public bool See = true;
	public bool drawLines=true;

	public int maxfill = 1000;
	public int mindot = 10;
	public int leap = 3;
	public bool fillGray = true;

	public bool Despecle;
	public bool GapFill;


	/// <summary>
	/// The pixel buffers are sized from these, so the frame is expected to match them.
	/// </summary>
	public int camWidth = 640, camHeight = 480, camFPS = 30;

	public int fillGrid = 1;
	public float FOV = 75;

	public float Distortion;
	private bool usingsimplemesh = false;
	Vector3[] planeVertices;


	public float MINGREEN = 0;
	public float GreenOverRed = 1.01f;

	private bool togglecamera = false;

	public int camid = 0;

	public bool imagefill = false;


	public Color[] ColorCycle = { Color.yellow, Color.blue, Color.cyan, Color.yellow, Color.red };
	int cCycle = 0;

	/// <summary>
	/// x and y run from -0.5 to 0.5 around the image centre, and z holds the blob's pixel count.
	/// </summary>
	public Vector3[] Points = new Vector3[2];
	public Vector2[] points = new Vector2[2];
	/// <summary>
	/// Holds the number of blobs found in the last processed frame. The next frame sizes its result
	/// arrays from it.
	/// </summary>
	int tracknum;

	public Transform[] DemoFig;
	public Vector3[] Vectors = new Vector3[2];

	public float Scale = 10;
	public float aspect = 0.75f;
	public float number;

	Color32[] pixels;
	Color32[] fills;
	bool[] Mark;

	void Start() {
		for (int x = 0; x < WebCamTexture.devices.Length; x++) {
			print(x + ":" + WebCamTexture.devices[x].name);
		}


		// camid indexes the device list, so that many plus one devices must exist.
		webbie = new WebCamTexture(WebCamTexture.devices[camid].name, camWidth, camHeight, camFPS);
		filled = new Texture2D(camWidth, camHeight);

		pixels = new Color32[camWidth * camHeight];
		Mark = new bool[camWidth * camHeight];
		fills = new Color32[camWidth * camHeight];
		GetComponent<Renderer>().material.SetTexture("_MainTex", filled);
		GetComponent<Renderer>().material.mainTexture.anisoLevel = 1;

		webbie.Play();

		// Distortion shenanigans
		MeshFilter Filter = this.transform.GetComponent<MeshFilter>();
		Mesh mesh = new Mesh();
		// Gives the half-extent at depth 1. FOV 75 gives tan(37.5°) ≈ 0.767, and aspect 0.75 makes
		// Ysize ≈ 0.575.
		float size = Mathf.Tan(FOV / 2 * Mathf.Deg2Rad);
		float Ysize = size * aspect;
		float depth = 1f;


		// Builds a quad only when no mesh is assigned. Otherwise it keeps the assigned mesh's
		// vertices for DistortMesh.
		if (!Filter.sharedMesh) {
			mesh.name = "webcam";
			mesh.vertices = new[]
			{
				new Vector3(size, Ysize, depth),
				new Vector3(size, -Ysize, depth),
				new Vector3(-size, Ysize, depth),
				new Vector3(-size, -Ysize, depth),
			};
			mesh.triangles = new[]
			{
				0, 1, 2,
				1, 3, 2
			};
			mesh.uv = new[]
			{
				new Vector2(1, 1),
				new Vector2(1, 0),
				new Vector2(0, 1),
				new Vector2(0, 0)
			};
			mesh.RecalculateNormals();
			Filter.mesh = mesh;
			usingsimplemesh = true;
		} else {
			planeVertices = Filter.mesh.vertices;
			usingsimplemesh = false;
		}

		GetComponent<Renderer>().enabled = true;
	}

	/// <summary>
	/// Off-image coordinates return 0, so they read and write pixel 0.
	/// </summary>
	int coord(int Xx, int Yy) {
		if (Xx >= 0 && Xx < camWidth && Yy >= 0 && Yy < camHeight) {
			return camWidth * Yy + Xx;
		} else {
			return 0;
		}
	}
	int coord2(Vector2 vec) {
		int Xx = (int)vec.x;
		int Yy = (int)vec.y;
		if (Xx >= 0 && Xx < camWidth && Yy >= 0 && Yy < camHeight) {
			return camWidth * Yy + Xx;
		} else {
			return 0;
		}
	}
	/// <summary>
	/// Splits the index into X and Y, then offsets them. With camWidth 640, pixel 1285 is (5,2),
	/// and an offset of (1,0) gives 1286.
	/// </summary>
	int coordN(int pixel, int Xadd, int Yadd) {
		var Y = Mathf.FloorToInt(pixel / camWidth);
		var X = pixel - (camWidth * Y);
		Y = Y + Yadd;
		X = X + Xadd;
		if (X >= 0 && X < camWidth && Y >= 0 && Y < camHeight) {
			return camWidth * Y + X;
		} else {
			return 0;
		}
	}


	/// <summary>
	/// Scales p by 1+k·|p|. A k of 0 leaves it unchanged, and p (0.5,0) with k 0.2 becomes
	/// (0.55,0).
	/// </summary>
	Vector2 BarrelDistort(Vector2 p, float k)
	{
		return p * (1f + k * p.magnitude);
	}

	/// <summary>
	/// Maps each stored vertex's x and z from ±5 to ±1 with both axes negated. It scales them by
	/// the half-extents, distorts them and places them at depth 1 times Scale.
	/// </summary>
	void DistortMesh(MeshFilter filter)
	{
		float size = Mathf.Tan(FOV / 2 * Mathf.Deg2Rad);
		float Xsize = size * (1 / aspect);
		float depth = 1f;

		Mesh m = filter.mesh;

		Vector3[] V = m.vertices;

		// Distortion shenanigans
		for (int i = 0; i < planeVertices.Length; i++) {
			Vector2 v = new Vector2(planeVertices[i].x / 5 * -Xsize,
									planeVertices[i].z / 5 * -size);
			v = BarrelDistort(v, Distortion);
			Vector3 nv = new Vector3(v.x, v.y, depth) * Scale;
			V[i] = nv;
		}

		m.vertices = V;
		m.RecalculateBounds();
		Bounds bounds = m.bounds;
		bounds.Encapsulate(base.transform.position);
		m.bounds = bounds;


		m.RecalculateNormals();

	}

	/// <summary>
	/// Off-image indices return (1,1).
	/// </summary>
	Vector2 coordV(int pixel) {
		var Y = Mathf.FloorToInt(pixel / camWidth);
		var X = pixel - (camWidth * Y);
		if (X >= 0 && X < camWidth && Y >= 0 && Y < camHeight) {
			return new Vector2(X, Y);
		} else {
			return Vector2.one;
		}
	}


	void Update() {
		// A null or destroyed WebCamTexture converts to false, which disables this component.
		this.enabled = webbie; // Webbie is webcamtexture
		fillGrid = Mathf.Clamp(fillGrid, 1, 10);

		if (togglecamera) {
			webbie.Stop();
			if (camid == 0) {
				camid = 1;
			} else {
				camid = 0;
			}
			webbie = new WebCamTexture(WebCamTexture.devices[camid].name, camWidth, camHeight, camFPS);
			if (WebCamTexture.devices[camid].name == "Camera 0") {
				var eulers = transform.localEulerAngles;
				eulers.Set(180f, 90, -90);
				transform.localEulerAngles = eulers;
			} else {
				var eulers = transform.localEulerAngles;
				eulers.Set(0, 90, -90);
				transform.localEulerAngles = eulers;
			}
			webbie.Play();
			togglecamera = false;
		}


		if (webbie.didUpdateThisFrame) {

			webbie.GetPixels32(pixels);

			// Fresh arrays leave every unpainted fill pixel transparent black.
			fills = new Color32[camWidth * camHeight];
			Mark = new bool[camWidth * camHeight];

			for (int P = 0; P < camWidth * camHeight; P++) {
				Color C = pixels[P];
				// A pixel is marked when green exceeds MINGREEN/255 and also exceeds red and blue
				// times GreenOverRed. With GreenOverRed 1.01, g 0.5 and r 0.49 pass because 0.4949
				// < 0.5.
				Mark[P] = (C.g > MINGREEN / 255 && C.g > C.r * GreenOverRed && C.g > C.b * GreenOverRed);
			}

			if (imagefill) {
				// fills becomes the same array as pixels, so blob colours are painted over the
				// camera image.
				fills = pixels;
			}


			// make dots not line in dott
			if (GapFill) {
				// After a marked pixel, it looks up to leap pixels right, then down, for another
				// marked one and marks the pixels in between. Setting test beyond leap ends the
				// search. Stopping leap short of the end keeps P+test inside the array.
				for (int P = 0; P < camWidth * camHeight - leap; P++) {
					if (Mark[P] && !Mark[P + 1]) {
						int test = 0;
						while (test < leap) {
							test++;
							if (Mark[P + test]) {
								for (int g = 0; g < test; g++) {
									Mark[P + g] = true;
								}
								test = camWidth;
							}
						}
					}
					if (Mark[P] && !Mark[coordN(P, 0, +1)]) {
						int test = 0;
						while (test < leap) {
							test++;
							if (Mark[coordN(P, 0, test)]) {
								for (int g = 0; g < test; g++) {
									Mark[coordN(P, 0, g)] = true;
								}
								test = camHeight;
							}
						}
					}
				}
			}

			// Keeps a pixel only when all four of its neighbours are marked too. Neighbours off
			// the image read pixel 0.
			if (Despecle) {
				bool[] newMark = new bool[Mark.Length];
				for (int P = 0; P < camWidth * camHeight; P++) {
					if (Mark[P] && Mark[coordN(P, 1, 0)] && Mark[coordN(P, -1, 0)] && Mark[coordN(P, 0, 1)] &&
						Mark[coordN(P, 0, -1)]) {
						newMark[P] = true;
					}
				}
				Mark = newMark;
			}


			// The arrays take last frame's count. Blobs beyond that count are counted but not
			// stored, as guarded at 590.
			number = tracknum;
			Points = new Vector3[tracknum]; // stabilitystuff
			points = new Vector2[tracknum]; // stabilitystuff
			Vectors = new Vector3[tracknum];
			tracknum = 0;


			// Seeds a fill only where a 2x2 block is marked, checked every fillGrid pixels.
			for (int X = 0; X < camWidth; X += fillGrid) {
				for (int Y = 0; Y < camHeight; Y += fillGrid) {
					if (Mark[coord(X, Y)] &&
					   Mark[coord(X + 1, Y)] &&
					   Mark[coord(X, Y + 1)] &&
					   Mark[coord(X + 1, Y + 1)]) {
						// A breadth-first queue of at most maxfill indices, where Next is the
						// count queued and Filled the count processed. Clearing Mark on queueing
						// keeps any pixel from being queued twice.
						int[] Fill = new int[maxfill];
						int Filled = 0;
						int Next = 1;

						Fill[0] = coord(X, Y);

						while (Filled < Fill.Length && Next < maxfill) {
							Mark[Fill[Filled]] = false;
							// Once the queue is exhausted, Fill[Filled] is still the default 0,
							// which ends the loop. Reaching pixel 0 ends it too.
							if (Fill[Filled] == 0) {
								break; // JIC kludge if running off bitmap
							}

							if (Mark[coordN(Fill[Filled], 1, 0)] && Next < maxfill) {
								Fill[Next] = coordN(Fill[Filled], 1, 0);
								Mark[Fill[Next]] = false;
								Next++;
							}
							if (Mark[coordN(Fill[Filled], -1, 0)] && Next < maxfill) {
								Fill[Next] = coordN(Fill[Filled], -1, 0);
								Mark[Fill[Next]] = false;
								Next++;
							}
							if (Mark[coordN(Fill[Filled], 0, 1)] && Next < maxfill) {
								Fill[Next] = coordN(Fill[Filled], 0, 1);
								Mark[Fill[Next]] = false;
								Next++;
							}
							if (Mark[coordN(Fill[Filled], 0, -1)] && Next < maxfill) {
								Fill[Next] = coordN(Fill[Filled], 0, -1);
								Mark[Fill[Next]] = false;
								Next++;
							}
							Filled++;
						}


						// Only blobs of more than mindot pixels count, so a mindot of 10 needs 11
						// pixels.
						if (Next > mindot) {
							Vector2 avg = Vector2.zero;
							for (int F = 0; F < Next; F++) {
								avg += coordV(Fill[F]);
								fills[Fill[F]] = ColorCycle[cCycle];
							}
							// The colour advances per blob and resets at 607, so blobs get colours
							// in the same order each frame.
							cCycle++;
							if (cCycle > ColorCycle.Length - 1) {
								cCycle = 0;
							}
							avg /= Next;
							Color Xx = Color.white;
							// Draws a white plus at the centroid.
							fills[coord2(avg)] = Xx;
							fills[coordN(coord2(avg), 1, 0)] = Xx;
							fills[coordN(coord2(avg), -1, 0)] = Xx;
							fills[coordN(coord2(avg), 0, 1)] = Xx;
							fills[coordN(coord2(avg), 0, -1)] = Xx;
							if (tracknum < Points.Length) {
								// With width 640, a centroid at x 480 gives (480-320)/640 = 0.25.
								Points[tracknum] = new Vector3((avg.x - camWidth / 2f) / camWidth,
															   (avg.y - camHeight / 2f) / camHeight, Next);
								points[tracknum] = new Vector2(avg.x / camWidth, avg.y / camHeight);
							}
							tracknum++;
						} else {
							if (fillGray) {
								for (int F = 0; F < Next; F++) {
									fills[Fill[F]] = Color.gray;
								}
							}
						}
					}
				}
			}

			cCycle = 0;
		}

		if (See) {
			filled.SetPixels32(fills);
			filled.Apply();
			GetComponent<Renderer>().enabled = true;
		} else {
			GetComponent<Renderer>().enabled = false;
		}




		// Covers only the entries both stored this frame and within the array.
		for (int i = 0; i < Points.Length; i++)
		{
			if (i > tracknum - 1)
				break;


			float size = Mathf.Tan(FOV / 2 * Mathf.Deg2Rad);
			float Xsize = size * (1 / aspect);

			// Doubling maps ±0.5 to ±1, and that is then scaled by the half-extents. With Xsize
			// 1.02, an x of 0.25 gives 0.51.
			Vector3 p = new Vector3(Points[i].x * Xsize, Points[i].y * size, 0)*2;
			p = BarrelDistort(p, Distortion);
			// The result is a direction in camera-local space at depth 1.
			Vectors[i] = p + Vector3.forward;

			if (drawLines) {
				Debug.DrawLine(transform.position, transform.position + transform.forward + transform.rotation * p);
			}

			if (i < DemoFig.Length && DemoFig[i] != null) {
				var transformme = DemoFig[i];
				// Sets the position from the distorted normalized centroid, then scales it by
				// Scale, with y also by aspect, at a fixed z of -0.2.
				transformme.position = BarrelDistort(Points[i], Distortion);
				transformme.position = new Vector3(transformme.position.x * Scale, transformme.position.y * Scale * aspect, -0.2f);

			}

		}

		// Clamping FOV keeps the tan of half of it positive and finite.
		FOV = Mathf.Clamp(FOV, 10, 170);
		if (See) {
			// Here the quad uses size/aspect for x and size for y, unlike Start's size and
			// size·aspect.
			if (usingsimplemesh) {
				Mesh m = this.transform.GetComponent<MeshFilter>().mesh;
				float size = Mathf.Tan(FOV / 2 * Mathf.Deg2Rad);
				float Xsize = size * (1 / aspect);
				float depth = 1f;
				m.vertices = new[]
				{
					 new Vector3(Xsize, size, depth) * Scale,
					 new Vector3(Xsize, -size, depth) * Scale,
					 new Vector3(-Xsize, size, depth) * Scale,
					 new Vector3(-Xsize, -size, depth) * Scale
				};
			} else {
				DistortMesh(this.transform.GetComponent<MeshFilter>());
			}
		}


	}

	/// <summary>
	/// Draws four rays to the quad corners and then the rectangle joining them. The colour comes
	/// from camid.
	/// </summary>
	private void OnDrawGizmos() {
		Gizmos.color = ColorCycle[camid];
		float size = Mathf.Tan(FOV / 2 * Mathf.Deg2Rad);
		float Xsize = size * (1 / aspect);
		float depth = 1f;
		Vector3[] v = new[]
		{
				new Vector3(Xsize, size, depth) * Scale,
				new Vector3(Xsize, -size, depth) * Scale,
				new Vector3(-Xsize, size, depth) * Scale,
				new Vector3(-Xsize, -size, depth) * Scale
			};
		for (int i = 0; i < 4; i++) {
			Gizmos.DrawRay(transform.position, transform.rotation * v[i]);
		}
		Gizmos.DrawLine(transform.position+ transform.rotation * v[0], transform.position + transform.rotation * v[1]);
		Gizmos.DrawLine(transform.position + transform.rotation * v[1], transform.position + transform.rotation * v[3]);
		Gizmos.DrawLine(transform.position + transform.rotation * v[3], transform.position + transform.rotation * v[2]);
		Gizmos.DrawLine(transform.position + transform.rotation * v[2], transform.position + transform.rotation * v[0]);

	}

	/// <summary>
	/// camid must be smaller than ColorCycle's length.
	/// </summary>
	public Color color
	{
		get { return ColorCycle[camid]; }
	}

}
