using UnityEngine;
using System;


public partial class visData : MonoBehaviour {

	//Data
	public TextAsset data;
	private string[] lines;

	//Skeleton
	public Transform[] Bones;

	//Flow control
	public int t = 1;

	struct sensor { public Quaternion quat; public Vector3 position, velocity; }
	struct frame { public int index; public sensor[] sensors; }
	frame currentFrame;

	void Start () {

		//Data
		lines = data.text.Split('\n');

		//Skeleton
		Animator animator = GetComponent<Animator>();
		Bones = new Transform[19];
		for(int i=0; i<19; i++) {
			// Casting 0 to 18 to HumanBodyBones takes that enum's first 19 values in order.
			Bones[i] = animator.GetBoneTransform((HumanBodyBones)i);
		}
	}

	private void poseSkeleton() {
		currentFrame = parse(lines[t]);
		// This loop needs the parsed line to hold at least 19 sensors.
		for(int i=0; i<19; i++) {
			Bones[i].rotation = currentFrame.sensors[i].quat;
		}
		Bones[0].position = currentFrame.sensors[0].position;
	}

	private float[] fromstring(string str) {
		string[] vals = str.Split(',');
		float[] floats = new float[vals.Length];
		for(int i=0; i<floats.Length; i++) {
			floats[i] = float.Parse(vals[i]);
		}
		return floats;
	}

	private frame parse(string line) {
		float[] vals = fromstring(line);
		frame frame = default(frame);
		frame.index = Mathf.RoundToInt(vals[0]);
		frame.sensors = new sensor[Mathf.RoundToInt(vals[1])];
		for(int i=0; i<frame.sensors.Length; i++) {
			// Values are grouped: all quaternions, then all positions, then all velocities; with
			// 19 sensors they fill indices 2–77, 78–134 and 135–191.
			int r = 2 + i*4;
			int p = 2 + frame.sensors.Length*4 + i*3;
			int v = 2 + frame.sensors.Length*7 + i*3;
			frame.sensors[i].quat = new Quaternion(vals[r+0], vals[r+1], vals[r+2], vals[r+3]);
			frame.sensors[i].position = new Vector3(vals[p+0], vals[p+1], vals[p+2]);
			frame.sensors[i].velocity = new Vector3(vals[v+0], vals[v+1], vals[v+2]);
		}
		return frame;
	}
	

	// Update is called once per frame
	void Update () {
		if(t >= lines.Length-1 || t < 1) {
			t = 1;
		}
		poseSkeleton();
		t++;
	}

	void OnDrawGizmos () {
		for(int i=0; i<currentFrame.sensors.Length; i++) {
			Gizmos.DrawCube(currentFrame.sensors[i].position, Vector3.one*0.1f);
		}
	}
	
}
