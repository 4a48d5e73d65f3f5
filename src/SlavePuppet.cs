/*
 * Each frame copies the Origin NetPuppet's pose onto this object's NetPuppet, which Start marks as
 * not master.
 */
using UnityEngine;

public class SlavePuppet : MonoBehaviour
{
	public NetPuppet Origin;
	private NetPuppet Destination;

	private void Start()
	{
		Destination = GetComponent<NetPuppet>();
		Destination._puppet.Master = false;
	}

	private void Update()
	{
		Puppet.Retarget(ref Destination._puppet, ref Origin._puppet);
	}
}
