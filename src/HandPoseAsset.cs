/*
 * ScriptableObject asset holding the same five-finger, three-joint rotation set, with a lookup
 * that picks a finger by index.
 */
using System;
using UnityEngine;

public class HandPoseAsset : ScriptableObject {
    [Serializable]
    public class Finger {
        public Quaternion Proximal;
        public Quaternion Medial;
        public Quaternion Distal;
    }

    public Finger Thumb;
    public Finger IndexFinger;
    public Finger MiddelFinger;
    public Finger RingFinger;
    public Finger Pinky;
    public string characterName = "default";

    
	/// <summary>
	/// Indices 1 to 4 give index finger through pinky; 0 and any other value, negative or too
	/// large, fall to the default branch and return Thumb.
	/// </summary>
	public Finger getFinger(int i){ switch(i){
		default: return Thumb;
		case 1: return IndexFinger;
		case 2: return MiddelFinger;
		case 3: return RingFinger;
		case 4: return Pinky; }}
}
