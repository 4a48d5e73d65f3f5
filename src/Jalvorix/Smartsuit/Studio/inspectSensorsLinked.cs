/*
 * Shows a debug view of a suit's raw sensors. Each Update reads currentState.sensors, applies a
 * world rotation and per-sensor zero offsets, and compares each sensor to a reference rotation:
 * either the sensor average or one chosen sensor. Each sensor drives one spawned prefab box with
 * its rotation, a stats text and a deviation flag. MakeBoxes rebuilds the boxes and every parallel
 * array when the sensor count or the first ID changes, keeping objID, Objects, stats, flags,
 * graphs and accels index-aligned. OnGUI draws labels, graphs and buttons whose flags the next
 * Update reads, and the camera is repositioned and resized to frame the boxes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	public partial class inspectSensorsLinked : SmartsuitLinked<SmartsuitStudioActor>
	{
		public Camera myCamera;
		/// <summary>
		/// worldeuler rotates every sensor reading before anything else; localOffset only rotates
		/// the displayed box.
		/// </summary>
		public Vector3 worldeuler, localOffset;
		/// <summary>
		/// Sums of every corrected sensor's forward and up vectors, rebuilt each Update to form the
		/// average reference.
		/// </summary>
		Vector3 avgFw, avgUp;

		/// <summary>
		/// Total deviation in degrees at which a stats label starts turning red; at
		/// AngleDeviationThresholdMax it is fully red.
		/// </summary>
		public static float AngleDeviationThresholdMin = 4f;

		public static float AngleDeviationThresholdMax = 8f;

		/// <summary>
		/// Indexed by HumanBodyBones value, holding sensor IDs; bonenamefromid searches it to name
		/// boxes.
		/// </summary>
		public string[] SensorMap;

		public bool _doGraph;

		/// <summary>
		/// Per-sensor correction multiplied after the world-rotated reading; one entry per sensor,
		/// reset to identity when the count changes.
		/// </summary>
		private Quaternion[] rotationoffsets;

		/// <summary>
		/// One-frame request set by the Zero button and cleared at the end of Update, after the
		/// offsets are captured.
		/// </summary>
		public bool capturestate;

		/// <summary>
		/// Not reset by Update, so while it holds every offset is set back to identity each frame
		/// until Zero clears it.
		/// </summary>
		public bool clearstate;

		/// <summary>
		/// Sensor HEX IDs in the order the boxes were built; index i matches Objects, stats, flags,
		/// graphs and accels.
		/// </summary>
		public string[] objID;

		public Transform[] Objects;

		private string[] stats;

		/// <summary>
		/// Per-box deviation from 0 to 1, used to tint the stats label from white to red.
		/// </summary>
		private float[] flags;

		private graphTexture[] graphs;

		private graphTexture[] accels;

		public GameObject prefab;

		private graphTexture netspeed;

		public Transform worldGizmo;

		public float vectorsScale = 1f;

		public bool makebox;

		public float cameraheight = 1f;

		/// <summary>
		/// Reference every sensor is compared against; it keeps its last value while
		/// updateCompareSensor is false.
		/// </summary>
		private Quaternion AvgRot = Quaternion.identity;

		public bool useAverageSensor = true;

		/// <summary>
		/// Sensor index used as the reference when useAverageSensor is false.
		/// </summary>
		public int useSelectedSensor;

		public bool updateCompareSensor = true;

		public bool drawVectors;

		public bool mauricoPose = true;

		private float nextfpstime;

		public float camMinSize = 3f;

		public float camBuffer = 1f;

		/// <summary>
		/// Destroys the GameObject of every non-null entry; the array keeps the destroyed
		/// references until it is replaced.
		/// </summary>
		private void destroyList(Transform[] objs)
		{
			for (int i = 0; i < objs.Length; i++)
			{
				if (objs[i] != null)
				{
					UnityEngine.Object.Destroy(objs[i].gameObject);
				}
			}
		}

		/// <summary>
		/// Sums the non-null positions but divides by the full length: boxes at x = 0 and −1 give x
		/// = −0.5.
		/// </summary>
		private Vector3 avgPos()
		{
			Vector3 zero = Vector3.zero;
			for (int i = 0; i < Objects.Length; i++)
			{
				if (Objects[i] != null)
				{
					zero += Objects[i].position;
				}
			}
			return zero / (float)Objects.Length;
		}

		/// <summary>
		/// Finds the ID, bare or with an "MCU" prefix, in SensorMap and returns the HumanBodyBones
		/// name for its index, taking the first match. Four IDs absent from the map get fixed
		/// names, and any other ID gives "...".
		/// </summary>
		private string bonenamefromid(string id)
		{
			for (int i = 0; i < SensorMap.Length; i++)
			{
				if (SensorMap[i] == id)
				{
					return ((HumanBodyBones)i).ToString();
				}
				if (SensorMap[i] == "MCU" + id)
				{
					return ((HumanBodyBones)i).ToString();
				}
			}
			if (id == "60")
			{
				return "RightChest";
			}
			if (id == "20")
			{
				return "LeftChest";
			}
			if (id == "00")
			{
				return "LeftHip";
			}
			if (id == "80")
			{
				return "RightHip";
			}
			return "...";
		}

		/// <summary>
		/// Rebuilds all per-sensor state from currentState.sensors. Old boxes are destroyed and old
		/// graphs killed, then each parallel array is reallocated at the sensor count. One prefab
		/// is spawned per sensor, spaced a unit apart along negative X, so sensor k sits at local x
		/// = −k.
		/// </summary>
		private void MakeBoxes()
		{
			destroyList(Objects);
			List<string> list = new List<string>();
			MCU[] sensors = currentState.sensors;
			foreach (MCU mCU in sensors)
			{
				string hEX = mCU.HEX;
				list.Add(hEX);
			}
			if (graphs != null && graphs.Length > 0)
			{
				graphTexture[] array = graphs;
				foreach (graphTexture graphTexture in array)
				{
					if (graphTexture != null)
					{
						graphTexture.Kill();
					}
				}
				graphs = null;
			}
			if (accels != null && accels.Length > 0)
			{
				graphTexture[] array2 = accels;
				foreach (graphTexture graphTexture2 in array2)
				{
					if (graphTexture2 != null)
					{
						graphTexture2.Kill();
					}
				}
				accels = null;
			}
			objID = list.ToArray();
			Objects = new Transform[objID.Length];
			flags = new float[objID.Length];
			stats = new string[objID.Length];
			graphs = new graphTexture[objID.Length];
			accels = new graphTexture[objID.Length];
			for (int j = 0; j < graphs.Length; j++)
			{
				graphs[j] = new graphTexture(64, 32, -1f, 1f, Color.clear);
				accels[j] = new graphTexture(64, 32, -1f, 1f, Color.clear);
			}
			for (int k = 0; k < Objects.Length; k++)
			{
				Vector3 vector = Vector3.zero;
				GameObject gameObject = UnityEngine.Object.Instantiate(prefab, vector, Quaternion.identity);
				Objects[k] = gameObject.transform;
				// Parented to the camera's parent so the local row shares the camera rig's frame.
				Objects[k].parent = myCamera.transform.parent;
				Objects[k].localPosition = vector + Vector3.left * k;
			}
			Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// rotationoffsets starts empty, so the first Update sizes it to the sensor count.
		/// </summary>
		private void Start()
		{
			AvgRot = Quaternion.identity;
			rotationoffsets = new Quaternion[0];
			netspeed = new graphTexture(128, 128, 50f, 200f, Color.clear);
		}

		private void RemoveSuit()
		{
		}

		/// <summary>
		/// The inspection camera is active only while the link is enabled.
		/// </summary>
		public override void LinkEnabled()
		{
			base.LinkEnabled();
			myCamera.gameObject.SetActive(true);
		}

		public override void LinkDisabled()
		{
			base.LinkDisabled();
			myCamera.gameObject.SetActive(false);
		}

		/// <summary>
		/// Applies the rotation, stats text and flag to each box whose ID equals id. sensorposition
		/// returns the last matched box's position, or zero when there is no match or the box is
		/// missing.
		/// </summary>
		private void setTransform(string id, Quaternion rotation, Vector3 acceleration, string info, float flag, out Vector3 sensorposition)
		{
			sensorposition = Vector3.zero;
			for (int i = 0; i < objID.Length; i++)
			{
				if (objID[i] != id)
				{
					continue;
				}
				if (Objects != null && Objects.Length > i && Objects[i] != null)
				{
					Objects[i].rotation = rotation;
					stats[i] = info;
					flags[i] = flag;
					sensorposition = Objects[i].position;
					// The rotation is split into a heading (the signed angle of up's horizontal
					// projection from forward), a tilt of up from world up, and a twist of forward
					// about up. Heading is plotted divided by 360, tilt divided by 3 and twist
					// unscaled, and the acceleration axes go to the second graph.
					if (_doGraph)
					{
						Vector3 vector = rotation * Vector3.up;
						Vector3 vector2 = rotation * Vector3.forward;
						Vector3 vector3 = new Vector3(vector.x, 0f, vector.z).normalized;
						float num = Vector3.Angle(Vector3.forward, vector3) * Mathf.Sign(Vector3.Dot(vector3, Vector3.right));
						float num2 = Vector3.Angle(Vector3.up, vector);
						Vector3 vector4 = Vector3.Cross(vector, vector3);
						Vector3 vector5 = Vector3.Cross(vector4, vector);
						float num3 = Vector3.Angle(vector5, vector2) * Mathf.Sign(Vector3.Dot(vector2, vector4));
						graphs[i].plot(num / 360f, Color.blue);
						graphs[i].plot(num2 / 3f, Color.red);
						graphs[i].plot(num3, Color.green);
						graphs[i].advance();
						accels[i].plot(acceleration.x, Color.magenta);
						accels[i].plot(acceleration.y, Color.yellow);
						accels[i].plot(acceleration.z, Color.cyan);
						accels[i].advance();
					}
				}
			}
		}

		/// <summary>
		/// Disabling here does not stop the Update already running. A null sensor array becomes an
		/// empty one, so later loops see zero sensors.
		/// </summary>
		private void testSuitConnection()
		{
			if (!actor.actorVisible)
			{
				base.enabled = false;
			}
			if (currentState.sensors == null)
			{
				currentState.sensors = new MCU[0];
			}
		}

		/// <summary>
		/// Samples actor FPS into the netspeed graph at most every 0.25 s of game time, beside a
		/// gray line at 100. Samples are green at 110 or more, yellow above 90, and red otherwise.
		/// </summary>
		private void FixedUpdate()
		{
			if (Time.time > nextfpstime)
			{
				Color color = ((actor.FPS >= 110f) ? Color.green : ((actor.FPS > 90f) ? Color.yellow : Color.red));
				netspeed.plot(100f, Color.gray);
				netspeed.plot(actor.FPS, color);
				netspeed.advance();
				nextfpstime = Time.time + 0.25f;
			}
		}

		private void Update()
		{
			testSuitConnection();
			// Field arrows are drawn only when the suit sends neither fused data nor body-model
			// output.
			bool flag = !currentState.isUsingFuseData && !currentState.isRunningBodyModel;
			Quaternion quaternion = Quaternion.Euler(worldeuler);
			// Resizing fills the array with identities, which drops any captured zero whenever the
			// sensor count changes.
			int num = currentState.sensors.Length;
			if (rotationoffsets.Length != num)
			{
				rotationoffsets = new Quaternion[num];
				for (int i = 0; i < rotationoffsets.Length; i++)
				{
					rotationoffsets[i] = Quaternion.identity;
				}
			}
			avgFw = Vector3.zero;
			avgUp = Vector3.zero;
			int num2 = 0;
			MCU[] sensors = currentState.sensors;
			// First pass builds the reference: it sums each corrected sensor's forward and up, or
			// in single-sensor mode takes the selected sensor's rotation.
			foreach (MCU mCU in sensors)
			{
				Quaternion quaternion2 = quaternion * mCU.UnityQuaternion;
				Vector3 unityPosition = mCU.UnityPosition;
				quaternion2 *= rotationoffsets[num2];
				if (!useAverageSensor && useSelectedSensor == num2 && updateCompareSensor)
				{
					AvgRot = quaternion2;
				}
				avgFw += quaternion2 * Vector3.forward;
				avgUp += quaternion2 * Vector3.up;
				num2++;
			}
			// LookRotation of the summed axes gives an average orientation; it is skipped with no
			// sensors or while the reference is held.
			if (num2 > 0 && updateCompareSensor && useAverageSensor)
			{
				AvgRot = Quaternion.LookRotation(avgFw.normalized, avgUp.normalized);
			}
			num2 = 0;
			MCU[] sensors2 = currentState.sensors;
			foreach (MCU mCU2 in sensors2)
			{
				Vector3 vector = Vector3.zero + Vector3.left * num2;
				Quaternion quaternion3 = quaternion * mCU2.UnityQuaternion;
				Vector3 unityPosition2 = mCU2.UnityPosition;
				if (capturestate)
				{
					// Stores the inverse of the current reading followed by a 180° yaw, so that
					// sensor then reads exactly a 180° turn about Y. The first pass already used
					// the old offsets, so the reference reflects the new zero only from the next
					// frame.
					rotationoffsets[num2] = Quaternion.Inverse(quaternion3) * Quaternion.Euler(0f, 180f, 0f);
				}
				if (clearstate)
				{
					rotationoffsets[num2] = Quaternion.identity;
				}
				quaternion3 *= rotationoffsets[num2];
				Vector3 position = base.transform.position;
				vector += position;
				// Deviations from the reference in degrees: the total rotation angle, then the
				// forward, up and right axis angles. The text lists right, up, forward, then
				// total.
				float num3 = Quaternion.Angle(quaternion3, AvgRot);
				float num4 = Vector3.Angle(quaternion3 * Vector3.forward, AvgRot * Vector3.forward);
				float num5 = Vector3.Angle(quaternion3 * Vector3.up, AvgRot * Vector3.up);
				float num6 = Vector3.Angle(quaternion3 * Vector3.right, AvgRot * Vector3.right);
				string text = "\n" + Mathf.FloorToInt(num6) + "\n" + Mathf.FloorToInt(num5) + "\n" + Mathf.FloorToInt(num4) + "\n\n" + Mathf.FloorToInt(num3) + "\n\n";
				text = text + "Position:\n" + unityPosition2.x.ToString("##.##") + "\n" + unityPosition2.y.ToString("##.##") + "\n" + unityPosition2.z.ToString("##.##") + "\n";
				text = text + mCU2.magnetometer.magnitude.ToString("#.##") + "\n";
				// Angle between the magnetometer and the negated acceleration, minus 90, so a
				// field perpendicular to it reads 0.
				float num7 = Vector3.Angle(mCU2.magnetometer, -mCU2.acceleration) - 90f;
				text = text + num7 + "\n";
				// The flag maps total deviation between the two thresholds onto 0 to 1: with 4 and
				// 8, 6° gives 0.5, 3° gives 0 and 10° gives 1.
				setTransform(id: mCU2.HEX, rotation: quaternion3 * Quaternion.Euler(localOffset), acceleration: mCU2.UnityAcceleration, info: text, flag: Mathf.InverseLerp(AngleDeviationThresholdMin, AngleDeviationThresholdMax, num3), sensorposition: out var sensorposition);
				// Builds a frame from raw data. Up comes from −acceleration, and the field is made
				// perpendicular to it by a double cross product. The frame rotates the field onto
				// right and then gravity-up onto up, which keeps right fixed because the two are
				// perpendicular, and finally applies the world rotation.
				Vector3 normalized = (-mCU2.acceleration).normalized;
				Vector3 vector2 = mCU2.magnetometer / 0.455f;
				Vector3 normalized2 = vector2.normalized;
				normalized2 = Vector3.Cross(Vector3.Cross(normalized, normalized2), normalized);
				Quaternion quaternion4 = Quaternion.FromToRotation(normalized2, Vector3.right);
				quaternion4 = quaternion * Quaternion.FromToRotation(quaternion4 * normalized, Vector3.up) * quaternion4;
				// Arrows appear only in raw mode and while the scaled field magnitude is under 10.
				if (flag && vector2.magnitude < 10f)
				{
					Arrow.Draw(sensorposition, quaternion4 * Vector3.back, Color.blue);
					Arrow.Draw(sensorposition, quaternion4 * Vector3.down, Color.green);
					Arrow.Draw(sensorposition, quaternion4 * vector2, Color.yellow);
				}
				num2++;
			}
			// Boxes are rebuilt when the sensor count differs from the box count or the first
			// sensor's ID changed; only index 0 is compared. The camera is then recentered on X
			// over the new boxes.
			if (num2 != objID.Length || (num2 > 0 && currentState.sensors[0].HEX != objID[0]))
			{
				MakeBoxes();
				Vector3 vector3 = avgPos();
				Vector3 position2 = myCamera.transform.position;
				myCamera.transform.position = new Vector3(vector3.x, position2.y, position2.z);
				UnityEngine.Debug.Log("updates boxes");
			}
			Debug.DrawRay(base.transform.position, AvgRot * Vector3.forward * 2f, Color.blue);
			Debug.DrawRay(base.transform.position, AvgRot * Vector3.up * 2f, Color.green);
			Debug.DrawRay(base.transform.position, AvgRot * Vector3.right * 2f, Color.red);
			// makebox is a one-shot inspector trigger, cleared right after the rebuild.
			if (makebox)
			{
				MakeBoxes();
				makebox = false;
			}
			UpdateCamera();
			if ((bool)worldGizmo)
			{
				worldGizmo.rotation = Quaternion.Euler(90f, 0f, 0f) * Quaternion.Euler(worldeuler);
			}
			// Only the capture request is one-frame; clearstate persists.
			capturestate = false;
		}

		/// <summary>
		/// Starts from a zero-size box at the first position and grows it around the rest; an empty
		/// array gives default bounds at the origin.
		/// </summary>
		private Bounds objBounds(Transform[] transforms)
		{
			if (transforms.Length > 0)
			{
				Bounds result = new Bounds(transforms[0].position, Vector3.zero);
				for (int i = 1; i < transforms.Length; i++)
				{
					result.Encapsulate(transforms[i].position);
				}
				return result;
			}
			return default(Bounds);
		}

		/// <summary>
		/// Places the camera 5 units plus the z extent behind the box center, raised by
		/// cameraheight. The orthographic size fits (extents.x + camBuffer) / aspect and extents.y
		/// + camBuffer, but never less than camMinSize. For example, 19 boxes spanning x 0 to −18
		/// have extents.x 9; at 16:9 with buffer 1 this gives 10 / 1.78 ≈ 5.6.
		/// </summary>
		private void UpdateCamera()
		{
			if (Objects.Length != 0)
			{
				Bounds bounds = objBounds(Objects);
				myCamera.transform.position = bounds.center - Vector3.forward * (5f + bounds.extents.z) + Vector3.up * cameraheight;
				float num = 1f * (float)Screen.width / (float)Screen.height;
				float a = (bounds.extents.x + camBuffer) / num;
				float b = bounds.extents.y + camBuffer;
				myCamera.orthographicSize = Mathf.Max(Mathf.Max(a, b), camMinSize);
			}
		}

		private float roundto(float v, float step)
		{
			return Mathf.Round(v / step) * step;
		}

		private void OnGUI()
		{
			if (!actor.actorVisible)
			{
				return;
			}
			for (int i = 0; i < Objects.Length; i++)
			{
				if (Objects[i] != null)
				{
					GUI.color = Color.white;
					Vector3 position = Objects[i].position;
					Vector2 vector = myCamera.WorldToScreenPoint(position);
					// GUI y runs top-down while screen points run bottom-up, hence Screen.height −
					// y. Even indices get a leading newline so neighboring bone names sit on
					// different lines.
					GUI.Label(new Rect(vector.x - 35f, (float)Screen.height - vector.y - 40f, 100f, 60f), ((i % 2 != 0) ? string.Empty : "\n") + bonenamefromid(objID[i]));
					if (_doGraph)
					{
						Rect position2 = new Rect(vector.x - 32f, (float)Screen.height - vector.y - 100f, 64f, 32f);
						graphs[i].drawGUI(position2);
						Rect position3 = new Rect(vector.x - 32f, (float)Screen.height - vector.y - 140f, 64f, 32f);
						accels[i].drawGUI(position3);
					}
					// Tints from white at flag 0 to red at flag 1.
					GUI.color = Color.Lerp(Color.white, Color.red, flags[i]);
					GUI.Label(new Rect(vector.x - 20f, (float)Screen.height - vector.y + 50f, 60f, 250f), objID[i] + "\n" + stats[i]);
				}
			}
			GUI.color = Color.white;
			GUILayout.BeginArea(new Rect(Screen.width - 100, Screen.height - 128, 100f, 128f));
			if (GUILayout.Button("TestMode"))
			{
				hubTestMode();
			}
			if (GUILayout.Button("Zero"))
			{
				capturestate = true;
				clearstate = false;
			}
			if (GUILayout.Button("Clear"))
			{
				clearstate = true;
				capturestate = false;
			}
			if (GUILayout.Button(useAverageSensor ? "usingAverage" : ("using #" + useSelectedSensor)))
			{
				useAverageSensor = !useAverageSensor;
			}
			if (GUILayout.Button((!updateCompareSensor) ? "Keeping Ref" : "Hold Ref"))
			{
				updateCompareSensor = !updateCompareSensor;
			}
			GUILayout.EndArea();
			netspeed.drawGUI(new Rect(Screen.width - 128 - 130, Screen.height - 128, 128f, 128f));
			// Slider sets the world X tilt, with 0 at the top and −90 at the bottom.
			worldeuler.x = GUI.VerticalSlider(new Rect(Screen.width - 130, Screen.height - 100, 30f, 80f), worldeuler.x, 0f, -90f);
			// The sensor picker appears only when one sensor is the reference and the reference is
			// updating.
			if (useAverageSensor || !updateCompareSensor)
			{
				return;
			}
			// Invisible buttons over each box are sized Screen.width / (count + 1) with integer
			// division: 1920 wide with 19 boxes gives 96-pixel squares.
			GUI.color = Color.clear;
			int num = Screen.width / (Objects.Length + 1);
			for (int j = 0; j < Objects.Length; j++)
			{
				if (!(Objects[j] != null))
				{
					continue;
				}
				Vector2 vector2 = myCamera.WorldToScreenPoint(Objects[j].position);
				vector2.y = (float)Screen.height - vector2.y;
				Rect position4 = new Rect(vector2.x - (float)(num / 2), vector2.y - (float)(num / 2), num, num);
				// Stops at the first hit so overlapping buttons select only one sensor.
				if (GUI.Button(position4, j.ToString()))
				{
					useSelectedSensor = j;
					break;
				}
			}
		}

		/// <summary>
		/// Requests no-body data now and raw data one second later. Invoke calls Nobody and Setraw
		/// by name, so renaming those methods stops the calls.
		/// </summary>
		private void hubTestMode()
		{
			UnityEngine.Debug.Log("test mode");
			Invoke("Nobody", 0f);
			Invoke("Setraw", 1f);
		}

		private void Nobody()
		{
			actor.RequestNoBodyData();
		}

		private void Setraw()
		{
			actor.RequestRawData();
		}

		/// <summary>
		/// Fills the map from the inspector context menu; indices 19 and 20 stay null and never
		/// match an ID.
		/// </summary>
		[ContextMenu("Pupulate Sensormap")]
		private void setSensorMapDefault()
		{
			SensorMap = new string[21];
			string text = string.Empty;
			string text2 = "0";
			string text3 = "2";
			string text4 = "4";
			string text5 = "6";
			string text6 = "8";
			string text7 = "A";
			SensorMap[0] = text + text7 + "0";
			SensorMap[7] = text + text7 + "1";
			SensorMap[8] = text + text7 + "2";
			SensorMap[9] = text + text7 + "3";
			SensorMap[10] = text + text4 + "0";
			SensorMap[1] = text + text2 + "1";
			SensorMap[3] = text + text2 + "2";
			SensorMap[5] = text + text2 + "3";
			SensorMap[2] = text + text6 + "1";
			SensorMap[4] = text + text6 + "2";
			SensorMap[6] = text + text6 + "3";
			SensorMap[11] = text + text3 + "1";
			SensorMap[13] = text + text3 + "2";
			SensorMap[15] = text + text3 + "3";
			SensorMap[17] = text + text3 + "4";
			SensorMap[12] = text + text5 + "1";
			SensorMap[14] = text + text5 + "2";
			SensorMap[16] = text + text5 + "3";
			SensorMap[18] = text + text5 + "4";
		}
	}
}
