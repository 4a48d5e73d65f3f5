/*
 * Keeps a short history of timestamped position and rotation snapshots for each transform and
 * replays them at a chosen past time. Serialize exchanges each transform's pose over a BitStream
 * and appends it, stamped with the message time, to the matching buffer. setBufferedState then
 * places a transform at the pose interpolated for a requested time. Buffers and transforms are
 * matched by index, so both arrays need the same length.
 */
using UnityEngine;

public partial class StateBuffer
{
	struct State { public double timestamp; public Vector3 pos; public Quaternion rot; }
	State[] m_BufferedState;

	public StateBuffer()
	{
		// Holds 20 snapshots, with the newest at index 0.
		m_BufferedState = new State[20];
		m_TimestampCount = 0;
	}

	public static StateBuffer[] Count(int n)
	{
		StateBuffer[] buffers = new StateBuffer[Mathf.Max(0, n)];
		for (int i = 0; i < buffers.Length; i++)
		{
			buffers[i] = new StateBuffer();
		}
		return buffers;
	}

	public void addState(double timestamp, Vector3 pos, Quaternion rot)
	{

		// Moves every snapshot one slot older, dropping the oldest, before the new one is written
		// at index 0.
		for (int i = m_BufferedState.Length - 1; i >= 1; --i)
		{
			m_BufferedState[i] = m_BufferedState[i - 1];
		}

		State state;
		state.timestamp = timestamp;
		state.pos = pos;
		state.rot = rot;
		m_BufferedState[0] = state;

		// Counts the filled slots, capped at 20, so the later scans ignore unwritten entries.
		m_TimestampCount = Mathf.Min(m_TimestampCount + 1, m_BufferedState.Length);


		// Logs when a newer slot holds an earlier timestamp than the slot after it; the state is
		// kept anyway.
		for (int i = 0; i < m_TimestampCount - 1; i++)
		{
			if (m_BufferedState[i].timestamp < m_BufferedState[i + 1].timestamp)
				Debug.Log("State inconsistent");
		}
	}

	public void setBufferedState(double interpolationTime, Transform tr, bool local=false)
	{
		// A requested time before the newest snapshot is interpolated between the first snapshot
		// at or before it and the next newer one. Otherwise the newest pose is used as it is.
		if (m_BufferedState[0].timestamp > interpolationTime)
		{
			for (int i = 0; i < m_TimestampCount; i++)
			{
				// The i == count - 1 test stops at the oldest filled snapshot when none is old
				// enough.
				if (m_BufferedState[i].timestamp <= interpolationTime || i == m_TimestampCount - 1)
				{
					State rhs = m_BufferedState[Mathf.Max(i - 1, 0)];
					State lhs = m_BufferedState[i];

					double length = rhs.timestamp - lhs.timestamp;
					float t = 0.0f;
					if (length > 0.0001)
					{
						// Example: lhs at 1.0, rhs at 1.2 and a requested 1.05 give t = 0.25. Lerp
						// and Slerp clamp t, and when i is 0 both ends are the same snapshot, so t
						// stays 0.
						t = (float)((interpolationTime - lhs.timestamp) / length);
					}
					if (local)
					{
						tr.localPosition = Vector3.Lerp(lhs.pos, rhs.pos, t);
						tr.localRotation = Quaternion.Slerp(lhs.rot, rhs.rot, t);
					}
					else
					{
						tr.position = Vector3.Lerp(lhs.pos, rhs.pos, t);
						tr.rotation = Quaternion.Slerp(lhs.rot, rhs.rot, t);
					}
					return;
				}
			}
		}
		else
		{
			State rhs = m_BufferedState[0];
				if(local)
				{
					tr.localPosition = rhs.pos;
					tr.localRotation = rhs.rot;
				}
				else
				{
					tr.position = rhs.pos;
					tr.rotation = rhs.rot;
				}
		}
	}

	/// <summary>
	/// A length mismatch replaces the array with fresh buffers instead of applying any state; ref
	/// lets the caller see the new array.
	/// </summary>
	public static void setBufferedStates(double interpolationTime, Transform[] trs, ref StateBuffer[] buffers, bool local=false)
	{
		if (trs.Length == buffers.Length)
		{
			for (int i = 0; i < trs.Length; i++)
			{
				if (trs[i] != null) buffers[i].setBufferedState(interpolationTime, trs[i], local);
			}
		}
		else buffers = Count(trs.Length);
	}

	public static void Serialize(ref BitStream stream, ref Transform[] transforms, ref StateBuffer[] buffers, NetworkMessageInfo info, bool local=false)
	{
		//Receive latest state information
		if (buffers == null) { buffers = Count(transforms.Length); return; }

		if (buffers.Length == transforms.Length)
		{
			for(int i = 0; i < transforms.Length; i++)
			{
				Vector3 pos = Vector3.zero;
				Quaternion rot = Quaternion.identity;

				if(transforms[i] != null)
				{
					if(local)
					{
						pos = transforms[i].localPosition;
						rot = transforms[i].localRotation;
					}
					else
					{
						pos = transforms[i].position;
						rot = transforms[i].rotation;
					}
				}
				
				// BitStream.Serialize writes when the stream is writing and overwrites the
				// variable when reading, so the same code sends local poses and records received
				// ones.
				stream.Serialize(ref pos);
				stream.Serialize(ref rot);
				
				buffers[i].addState(info.timestamp, pos, rot);
			}
		}
		else{	Debug.LogWarning("buffers not initialized"); return;}
	}

	int m_TimestampCount;
}
