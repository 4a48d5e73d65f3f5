using System;
using UnityEngine;

/*
 * This filter is used to attach the Vive hands to a motion.
 * VRControllers contains both right and left controller positions relative to the VR headset.
 * This shows how to use the equipment we're recording with.
 * 
 * Use the Vive to define the Up vector - 
 * Use the Vive to define the X/Z plane.
 */

namespace Jalvorix.Smartsuit.Studio.Filters {
	[Serializable]
	[FilterClass("OpenVR Position", true, 10, true, FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
	public partial class OpenVRFilter : Filter {
		[FilterParam(Title = "Frame Lag")]		// Refresh rate of VR with respect to the motion data
		public int frameLag;
		[FilterParam(Title = "SuitDelay", SupportsLive = true)]		// Delay in frames to align motion SUIT to VR frames
		public int timeLag = 50;
		[FilterParam(Title = "Recording Offset", SupportsLive = false)]     // Time in ms to align File to VR offset.
		public int recordingLag = -220;
		[FilterParam(Title = "Vertical Motion", SupportsLive = true)]		// Should the character close/distance themself from the VR proxy transforms
		public bool VerticalMotion = true;

		// Variables used to check previous frames
		bool setPose;
		Transform[] Bones;
		Transform hips;

		public Quaternion world;

		Quaternion[] leftVRQ;
		Quaternion[] rightVRQ;

		public OpenVRFilter () : base() {
			// The live controller ring buffer holds 100 samples, one stored per update while the
			// actor is live.
			vrBuffer = new Deviceframe[100];
		}


		public override Color GetCurveColor(int i) {
			return new Color(0.55f, 0.5f, 0.5f, 1);
		}


		public override int CurveCount {
			get { 
				return 3; 
			}
		}

		public override string GetCurveName(int i) {
			switch(i) {
			case 0: 
				return "L";
			case 1: 
				return "R";
			case 2: 
				return "H";
			default:
				return "e";
			}
		}

		public override bool IsPreprocessable {
			get { 
				return true;
			}
		}

		protected override void UpdateAlways()
		{
			if (FilteredActor.Actor.isLive)
			{
				StoreVRframe();
			}
		}

		void StoreVRframe() {
			// The write index moves forward before the write, so the newest sample is always at
			// latestBufferEntry.
			latestBufferEntry = (latestBufferEntry + 1) % vrBuffer.Length;
			vrBuffer[latestBufferEntry].time = UnityEngine.Time.time;
			vrBuffer[latestBufferEntry].left.position = VRControllers.leftControllerPosition;
			vrBuffer[latestBufferEntry].right.position = VRControllers.rightControllerPosition;
			vrBuffer[latestBufferEntry].left.rotation = VRControllers.leftControllerRotation;
			vrBuffer[latestBufferEntry].right.rotation = VRControllers.rightControllerRotation;
			vrbuffers++;
		}
		int vrbuffers = 0;
		int latestBufferEntry = 0;

		/// <summary>
		/// This returns the controller sample from about millisecondsoffset ms ago. For example, 50
		/// looks 0.05 s back. It walks the ring buffer from newest to oldest until it finds an
		/// older sample, then blends toward the next one.
		/// </summary>
		Deviceframe GetDeviceframe(int millisecondsoffset) {
			float now = UnityEngine.Time.time;
			float checkpoint = now - millisecondsoffset / 1000.0f;  
			// The search runs only after more than 100 samples have been stored. Before that it
			// returns the newest sample.
			if(vrbuffers > vrBuffer.Length) {
				for (int i = 0; i < vrBuffer.Length; i++) {
					int j = (vrBuffer.Length + latestBufferEntry - i) % vrBuffer.Length;
					
					if(vrBuffer[j].time < checkpoint) {
						if(i == 0) {
							return vrBuffer[j];
						}

						int k = (j + 1) % vrBuffer.Length;
						// k is the sample one step newer than j, so the blend runs between the two
						// samples on either side of the checkpoint.
						return Deviceframe.Lerp(vrBuffer[j], vrBuffer[k], checkpoint);
					}
				}
			}
			return vrBuffer[latestBufferEntry];
		}

		public override void OnLiveActorReset() {
			Debug.Log(FilteredActor.name + " : Resets OpenVR Filter");
			setPose = true;
		}

		public override void StartPreprocessing() 
		{
			base.StartPreprocessing();
			ReadyBuffer();
		}

		// Preload variables
		public void ReadyBuffer()
		{
			leftVR = new Vector3[TotalFrames];
			rightVR = new Vector3[TotalFrames];
			leftVRQ = new Quaternion[TotalFrames];
			rightVRQ = new Quaternion[TotalFrames];
		}

		private void AlignToWorld(int currentframe, float time) {

			float LeftWrist = Weight(NormalizedTime, 0);
			float RightWrist = Weight(NormalizedTime, 1);
		    float BothWrists = Weight(NormalizedTime, 2);
			float Wrists = LeftWrist + RightWrist;

			Vector3 left = leftwrist;
			Vector3 right = rightwrist;

			// The most up-to-date available pose from the VR proxy: use it!
			Vector3 leftR = VRControllers.leftControllerPosition;
			Vector3 rightR = VRControllers.rightControllerPosition;

			Quaternion leftQ = VRControllers.leftControllerRotation;
			Quaternion rightQ = VRControllers.rightControllerRotation;

			Debug.DrawLine(leftR, rightR, Color.red);

			if(FilteredActor.Actor.isLive==false) {
				// For recordings, the stored controller track is read with an offset in
				// milliseconds. The default of -220 reads 0.22 s later than the frame time.
				SSRInfo.VRTransform c = VRControllersAt(time-recordingLag/1000.0f);
				leftR = c.leftControllerPosition;
				rightR = c.rightControllerPosition;
				leftQ = c.leftControllerRotation;
				rightQ = c.rightControllerRotation;
			}

			else {
				Deviceframe c = GetDeviceframe(timeLag);
				leftR = c.left.position;
				rightR = c.right.position;
				leftQ = c.left.rotation;
				rightQ = c.right.rotation;

				// When live, both wrist weights are forced to 1, so the averaging below always has
				// a non-zero divisor.
				LeftWrist = 1;
				RightWrist = 1;
				Wrists = 2;
			}

			Vector3 leftpos =  new Vector3(-0.015f, -0.018f, -0.1f);
			Vector3 rightpos = new Vector3(0.015f, -0.018f, -0.1f);


			// These fixed controller-space offsets move each controller position to a wrist
			// position.
			leftwrist = leftR + leftQ*leftpos;
			rightwrist = rightR + rightQ*rightpos;

			Vector3 VRvector = rightwrist - leftwrist;

			Vector3 handleft = FilteredActor.Actor.Bone(HumanBodyBones.LeftHand).position;
			Vector3 handright = FilteredActor.Actor.Bone(HumanBodyBones.RightHand).position;
			Vector3 realhips = hips.position;


			Vector3 realwrists = handright - handleft;

			Quaternion q;

			// The turn only updates when a wrist weight is set and the controllers are more than
			// 0.5 m apart. Closer hands give an unreliable direction.
			if (Wrists > 0 && Vector3.Distance(leftwrist, rightwrist) > 0.5f) {



				// The turn is measured on the horizontal plane only, comparing the body's hand
				// line with the controllers' hand line.
				q = Quaternion.FromToRotation(new Vector3(realwrists.x, 0, realwrists.z), new Vector3(VRvector.x, 0, VRvector.z));

				// Each frame moves only 1% toward the target turn, so the body's heading changes
				// slowly and does not jitter.
				world = Quaternion.Lerp(world, q, 0.01f);

			}

			hips.rotation = world * hips.rotation;

			handleft = world * handleft;
			handright = world * handright;
			realhips = world * realhips;
			
			Vector3 headpos = leftwrist + realhips - handleft;
			Vector3 leftHandPos = rightwrist + realhips - handright;


			Debug.DrawLine(headpos, leftHandPos, Color.red);
			Debug.DrawLine(headpos, leftwrist, Color.yellow);
			Debug.DrawLine(leftHandPos, rightwrist, Color.yellow);

			Debug.DrawLine(headpos, leftwrist, Color.cyan);
			Debug.DrawLine(leftHandPos, rightwrist, Color.cyan);

			// The hips are placed where each hand lands on its controller, weighted by the wrist
			// curves. With both weights at 0 (a recording with no keys) this divides by zero, and
			// the Wrists check below leaves the hips where they are.
			averagehips = ((headpos * LeftWrist) + (leftHandPos * RightWrist)) / Wrists;

			if(!Preprocessing) {
				Debug.DrawRay(leftwrist, leftQ * Vector3.forward * 0.15f, Color.red * LeftWrist);
				Debug.DrawRay(rightwrist, rightQ * Vector3.forward * 0.15f, Color.green * RightWrist);

				Debug.DrawLine(left, leftwrist, Color.magenta * LeftWrist, 2);
				Debug.DrawLine(right, rightwrist, Color.green * RightWrist, 2);
			}

			Debug.DrawLine(Vector3.zero, averagehips, Color.cyan);


			// When VerticalMotion is off, only x and z follow the controllers and the body height
			// is kept.
			if (Wrists > 0) hips.position = VerticalMotion ? averagehips : new Vector3(averagehips.x, hips.position.y, averagehips.z);



			Vector3 realrealleft = FilteredActor.Actor.Bone(HumanBodyBones.LeftHand).position;
			Vector3 realrealright = FilteredActor.Actor.Bone(HumanBodyBones.RightHand).position;

			Debug.DrawLine(realleft, realrealleft, Color.magenta, 2);
			Debug.DrawLine(realright, realrealright, Color.cyan, 2);

			Debug.DrawLine(leftwrist, realrealleft, Color.yellow, 0.5f);
			Debug.DrawLine(rightwrist, realrealright, Color.yellow, 0.5f);
			realleft = realrealleft;
			realright = realrealright;

		}

		// While mimicking this filter
		protected override void AfterFrame(float time, int currentFrame, Frame frame) {
			AlignToWorld(currentFrame, time);
		}

		protected override void Start() {
			// The first 21 HumanBodyBones values are cached in enum order.
			Bones = new Transform[21];
			world = Quaternion.identity;
			hips = FilteredActor.Actor.Bone(HumanBodyBones.Hips);
			for (int i = 0; i < Bones.Length; i++) {
				Bones[i] = FilteredActor.Actor.Bone((HumanBodyBones)i);
			}
			ReadyBuffer();
		}
	}
}
