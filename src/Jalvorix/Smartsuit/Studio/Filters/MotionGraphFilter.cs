/*
 * Builds a graph of 23 curves from raw sensor data during preprocessing. AfterFrame fills the
 * values and colors tables, with one row per curve and one column per frame. The graph getters
 * read these tables back once EndProprocessing has set processed. StartPreprocessing sizes the
 * tables to CurveCount by TotalFrames, replacing the one-column tables made in Awake. Until
 * processing ends, every height reads as zero and every color stays at its base.
 */
using System;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
	[Serializable]
	[FilterClass("Motion Graph", false, 10000, false, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.RAW_DATA)]
	public class MotionGraphFilter : Filter {
		float[,] values;
		float[,] colors;

		bool processed;
		Frame oldframe;

		[FilterParam(Title = "Multiplier")]	// Multiplier for colour
		public float multiplier = 1.0f;

		public MotionGraphFilter() : base() {}

		public override void Awake() {
			values = new float[CurveCount, 1];
			colors = new float[CurveCount, 1];
		}

		public override int CurveCount
		{
			get{ return 23;}
		}

		public override void StartPreprocessing() {
			base.StartPreprocessing();
			values = new float[CurveCount, TotalFrames];
			colors = new float[CurveCount, TotalFrames];
		}

		public override void EndProprocessing() {
			base.EndProprocessing();
			processed = true;
		}

		/*
		 * 00 Left Shoulder
		 * 01 Left Uppter arm
		 * 02 Left lower arm
		 * 03 Left hand
		 * 
		 * 20 lefft foot
		 * 21 right foot
		 * 22 all z
		 * 
		 * 40 Hip
		 * 
		 * 80 Right Shoulder
		 * 81 Right Uppter arm
		 * 82 Right lower arm
		 * 83 Right hand
		 * 
		 * 60 left upper leg
		 * 61 left lower leg
		 * 62 left foot
		 * 63 left toes
		 * 64 left heel
		 * 
		 */
		public override string GetCurveName(int i) {
			// Listed in curve-index order, with 23 entries to match CurveCount: index 4 is "40",
			// indices 9–13 are "20"–"24", and indices 19–22 are the combined rows.
			string[] names = {
				"00", "01", "02", "03",
				"40",
				"80", "81", "82", "83",

				"20", "21", "22", "23", "24",

				"60", "61", "62", "63", "64",

				"Torso",
				"LeftLeg",
				"RightLeg",
				"AllZ"
			};

			return names[i];
		}


		public override bool UseFilling() {
			return true;
		}

		public override float GetColumnHeight(uint index, float relativeColumn) {
			if(processed) {
				return values[index, GetFrameByRelativeTime(relativeColumn)];
			} else
				return 0.0f;
		}

		public override Color32 GetColumnColor(uint index, float relativeColumn) {
			Color c = new Color(1, 1, 1, 0.5f);

			switch (index ) {
			case 0u:
			case 1u:
			case 2u:
			case 3u:
				c = Colors.Filter.Walk_LeftFootTrack;
				break;

			case 4u:
				c = Color.black;
				break;

			case 5u:
			case 6u:
			case 7u:
			case 8u:
				c = Colors.Filter.Walk_RightFootTrack;
				break;

			case 20u:
				c = Colors.Filter.Walk_LeftFootTrack;
				break;

			case 21u:
				c = Colors.Filter.Walk_RightFootTrack;
				break;
			}

			if(processed) {
				// Color.Lerp clamps its t, so a colors value of gyro magnitude times multiplier at
				// or above 1 gives pure red.
				c = Color.Lerp(c, Color.red, colors[index, GetFrameByRelativeTime(relativeColumn)]);
			}

			return c;
		}

		public override bool IsPreprocessable {
			get { 
				return true;
			}
		}

		protected override void AfterFrame(float time, int currentFrame, Frame frame) {
			base.AfterFrame(time, currentFrame, frame);

			if(Preprocessing) {

				float zAll = 1.0f;
				float zTorso = 1.0f;
				float[] sensors = new float[19];

				// Only the first 19 sensors fill rows 0–18; if the frame has fewer, the missing
				// rows and their sensors entries stay zero.
				for(int i = 0; i < Mathf.Min(19, frame.Size); i ++) {
					Vector3 delta = frame.sensors[i].magnetometer;
					float horizontal = delta.y * delta.x;

					float gyro = frame.sensors[i].gyro.magnitude;

					// Mathf.Lerp clamps its t, so a magnetometer y·x of 0.5 gives a height of
					// 1.75, and any product at or below 0 gives 2.5.
					values[i, currentFrame] = Mathf.Lerp(2.5f, 1, horizontal);
					colors[i, currentFrame] = gyro * multiplier;

					if(i < 11 || i == 14 || i == 15)
						zAll *= delta.z;

					sensors[i] = horizontal;

					// Cases 0, 5 and 9 fall through to case 10, so all four sensors multiply their
					// z into zTorso.
					switch(i) {
						case 0: // leg low

						case 5: // leg high

						case 9: // torso

						case 10:
							zTorso *= delta.z;
							break;
					}
				}


				values[19, currentFrame] = zTorso;
				colors[19, currentFrame] = 0;

				// Left-leg row: 1 when sensors 1, 2 and 3 rise in turn with 2 and 3 above 0.5; 0.5
				// when only sensor 3 is above both sensor 2 and 0.5; otherwise 0. For example,
				// 0.2, 0.6, 0.8 gives 1.
				values[20, currentFrame] = sensors[3] > sensors[2] && sensors[3] > 0.5f ? (sensors[2] > sensors[1] && sensors[2] > 0.5f ? 1.0f : 0.5f) : 0.0f;
				colors[20, currentFrame] = 0;

				values[21, currentFrame] = sensors[8] > sensors[7] && sensors[8] > 0.5f ? (sensors[7] > sensors[6] && sensors[7] > 0.5f ? 1.0f : 0.5f) : 0.0f;
				colors[21, currentFrame] = 0;


				values[22, currentFrame] = zAll;
				colors[22, currentFrame] = 0.25f;
			}

			oldframe = frame;
		
		}
	}
}
