/*
 * Sends a puppet's controller poses over a NetworkView and replays them with a delay.
 * OnSerializeNetworkView writes or reads each controller's local position and rotation and stores
 * it with the message timestamp in a per-controller StateBuffer; on clients, Update samples each
 * buffer interpolationBackTime seconds in the past.
 */
using UnityEngine;

[RequireComponent(typeof(NetworkView))]
public class NetPuppet : MonoPuppet
{
	private StateBuffer[] m_buffers;
	public double interpolationBackTime = 0.1;

	private void Awake()
	{
		_puppet = new Puppet(transform);
		m_buffers = StateBuffer.Count(_puppet.Controllers.Length);
		_puppet.Master = false;
		GetComponent<NetworkView>().observed = this;
		GetComponent<NetworkView>().stateSynchronization = NetworkStateSynchronization.Unreliable;
	}

	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		
		// A buffer count that no longer matches the controllers is rebuilt only in the editor;
		// this packet is skipped either way.
		if (!_puppet.isReady || m_buffers == null || (m_buffers.Length != _puppet.Controllers.Length))
		{
			Debug.LogError("not ready");
			if (Application.isEditor)
			{
				Debug.Log("You just recompiled scripts 'rite?");
				m_buffers = StateBuffer.Count(_puppet.Controllers.Length);
			}
			return;
		}


		for (var i = 0; i < _puppet.Controllers.Length; i++)
		{
			// A missing controller still sends identity values, so the stream keeps one entry per
			// controller in order.
			var position = Vector3.zero;
			var rotation = Quaternion.identity;

			if (_puppet.Controllers[i] != null)
			{
				position = _puppet.Controllers[i].localPosition;
				rotation = _puppet.Controllers[i].localRotation;
			}
			stream.Serialize(ref position);
			stream.Serialize(ref rotation);

			m_buffers[i].addState(info.timestamp, position, rotation);
		}
	}



	private void Update()
	{

		if (Network.isClient)
		{
			double currentTime = Network.time;
			double interpolationTime = currentTime - interpolationBackTime;

			for (var i = 0; i < _puppet.Controllers.Length; i++)
			{
				if (_puppet.Controllers[i] != null)
				{
					m_buffers[i].setBufferedState(interpolationTime, _puppet.Controllers[i], false);
				}
				
			}
		} 
		_puppet.Update();
	}
}
