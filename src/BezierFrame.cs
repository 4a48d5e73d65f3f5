/*
 * Holds a time and a value and converts to and from a Unity Keyframe; tangents are not kept.
 */
using UnityEngine;

public struct BezierFrame
{
	public float time;
	public float value;

	public static BezierFrame FromKeyFrame(Keyframe f)
	{
		return new BezierFrame(){ time = f.time, value = f.value };
	}

	public Keyframe ToKeyFrame()
	{
		return new Keyframe(this.time, this.value);
	}
}
