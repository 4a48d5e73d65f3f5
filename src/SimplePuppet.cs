/*
 * Copies a master puppet's pose each frame and shifts the hip so one anchor point stays where it
 * was planted. The anchor is either the lowest bone (classicMonkey) or the lowest of the
 * MonkeyPoints; when a different one becomes lowest it takes over as anchor. Pressing N recentres
 * the hip and re-anchors.
 */
using UnityEngine;

//Retargets a master puppet and keeps the lowest point planted on the floor
public class SimplePuppet : MonoPuppet
{
	private bool Monkey;
	private int monkeybone;
	private int monkeypoint;
	public bool findMonkeys;
	public bool classicMonkey;
	Vector3 monkeyPosition, com;
	public Transform[] MonkeyPoints;
	public SmoothingSpring comspring;

	public SimplePuppet()
	{
		// Monkey is set only here, so planting runs whenever a master exists; the indices stay -1
		// until Start fills them.
		Monkey = true;
		monkeybone = -1;
		monkeyPosition = Vector3.zero;
		monkeypoint = -1;
	}

	public Vector3 CenterOfMass
	{
		get
		{
			Vector3 sum = Vector3.zero;
			int count = 0;
			for (var i = 0; i < _puppet.Bones.Length; i++)
			{
				if (_puppet.Bones[i])
				{
					sum += _puppet.Bones[i].position;
					count++;
				}
			}
			return sum / count;
		}
		set
		{
			// Moves the hip by the gap between the wanted and current centre; a centre at (0,1,0)
			// set to (1,1,0) moves the hip by +1 on x.
			Vector3 offset = value - CenterOfMass;
			_puppet.Bone(Puppet.Limp.Hip).position += offset;
		}
	}

	void Start()
	{
		if (findMonkeys)
		{
			Debug.Log("no find monkeys yet");
		}
		monkeybone = LowsetBone();
		monkeypoint = LowestMonkey();
		com = CenterOfMass;
		comspring.Teleport(com, false);
	}

	int LowsetBone()
	{
		// Heights are in this object's local space; the 10000 start lets any real bone win, and
		// index 0 is returned if no bone is set.
		float lowest = 10000f;
		int index = 0;
		for (var i = 0; i < _puppet.Bones.Length; i++)
		{
			if (_puppet.Bones[i] != null)
			{
				Vector3 local = transform.InverseTransformPoint(_puppet.Bones[i].position);
				float height = local.y;
				if (height < lowest)
				{
					lowest = height;
					index = i;
				}
			}
		}
		return index;
	}

	int LowestMonkey()
	{
		float lowest = 10000f;
		int index = 0;
		for (var i = 0; i < MonkeyPoints.Length; i++)
		{
			if (MonkeyPoints[i] != null)
			{
				Vector3 local = transform.InverseTransformPoint(MonkeyPoints[i].position);
				float height = local.y;
				if (height < lowest)
				{
					lowest = height;
					index = i;
				}
			}
		}
		return index;
	}

	Transform hip
	{
		get
		{
			return _puppet.Bones[0];
		}
	}

	public override void Update()
	{
		if (useMaster && master != null)
		{
			Puppet.RetargetSimple(ref _puppet, ref master._puppet);
			if (classicMonkey)
			{
				if (Monkey)
				{
					// Pulls the anchor bone back to monkeyPosition; a bone at (0.2,0,0) with the
					// anchor at the origin moves the hip by -0.2 on x.
					Vector3 offset = monkeyPosition - _puppet.Bones[monkeybone].position;
					hip.position += offset;
					int lowest = LowsetBone();
					// The new lowest bone becomes the anchor at its current x and z, with y set to
					// 0, so later frames pull it down to the floor.
					if (monkeybone != lowest)
					{
						monkeybone = lowest;
						monkeyPosition = _puppet.Bones[monkeybone].position;
						offset = monkeyPosition - _puppet.Bones[monkeybone].position;
						monkeyPosition.y = 0;
						hip.position += offset;
					}
				}
			} else if (Monkey && MonkeyPoints.Length > 0)
			{
				// Same planting as above, using MonkeyPoints instead of bones.
				Vector3 offset = monkeyPosition - MonkeyPoints[monkeypoint].position;
				hip.position += offset;
				int lowest = LowestMonkey();
				if (monkeypoint != lowest)
				{
					monkeypoint = lowest;
					monkeyPosition = MonkeyPoints[monkeypoint].position;
					offset = monkeyPosition - MonkeyPoints[monkeypoint].position;
					monkeyPosition.y = 0;
					hip.position += offset;
				}
			}
			_puppet.SnapControl();
		}
		// Only when KeyState.KeyEdit is false: keeps the hip height, moves it to x and z zero,
		// re-anchors and snaps comspring to the new centre.
		if (!Jalvorix.KeyState.KeyEdit && Input.GetKeyUp(KeyCode.N))
		{
			Vector3 center = hip.position;
			center.x = 0;
			center.z = 0;
			hip.position = center;
			resetMonkey();
			com = CenterOfMass;
			comspring.Teleport(com, false);
		}
	}

	void resetMonkey()
	{
		if (classicMonkey)
		{
			monkeyPosition = _puppet.Bones[monkeybone].position;
		} else if (MonkeyPoints.Length > 0)
		{
			monkeyPosition = MonkeyPoints[monkeypoint].position;
		}
		// An anchor under the floor is placed at height 0.
		monkeyPosition.y = Mathf.Max(0, monkeyPosition.y);
	}
}
