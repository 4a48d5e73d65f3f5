using UnityEngine;

//Used to attach a puppet to another puppet
public class TargetPuppet : MonoBehaviour {

	public MonoPuppet Master;
	private MonoPuppet _slave;

	// Use this for initialization
	void Start () {
		_slave = gameObject.GetComponent<MonoPuppet>();

		// Disables itself when either puppet is missing, so Update never runs with a null.
		if (_slave == null || Master == null)
		{
			Debug.LogWarning("Puppets are missing.");
			enabled = false;
			return;
		}
		_slave._puppet.Master = false;
	}
	
	void Update () {
		//we are loosely based on our master though
		Puppet.Retarget(ref _slave._puppet, ref Master._puppet);
	}
}
