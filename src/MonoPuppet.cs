/*
 * Owns a Puppet built from this transform in Awake. Each Update first copies pose from a master
 * MonoPuppet's puppet when one is set, and then updates its own puppet.
 */
using UnityEngine;

public class MonoPuppet : MonoBehaviour 
{
	public MonoPuppet master;
	public bool useMaster = false;
	public Puppet _puppet;
	
	/// <summary>
	/// Passing null detaches this puppet and makes it a master again.
	/// </summary>
	public void setMaster(MonoPuppet puppet)
	{
		master = puppet;
		useMaster = (master != null);
		_puppet.Master = (master == null);
	}
	void Awake () 
	{
		_puppet = new Puppet(this.transform);
		init();
	}
	public virtual void init()
	{
		
	}

	public virtual void Update()
	{
		if (useMaster && master != null)
		{
			Puppet.Retarget(ref _puppet, ref master._puppet);
		}
		_puppet.Update();
	}

	public virtual void LateUpdate()
	{
	}
	
	public Transform getLimp(Puppet.Limp limp)
    {
        return _puppet.Bones[(int)limp];
    }

    public Transform getCtrl(Puppet.Handle handle)
    {
        return _puppet.Controllers[(int)handle];
    }

    void OnDrawGizmos()
    {
        // Draws a small sphere and a 0.2-unit forward line for each controller.
        for (int i = 0; i < _puppet.Controllers.Length; i++)
        {
            Vector3 pos = _puppet.Controllers[i].position;
            Vector3 fwd = _puppet.Controllers[i].forward;
            Gizmos.DrawSphere(pos, 0.02f);
            Gizmos.DrawLine(pos, pos + fwd * 0.2f);
        }

    }
}
