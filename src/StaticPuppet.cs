using UnityEngine;

//This puppet is here to communicate the concept of being able to localize the bone offset and fix height.
//Basically in cleaning up the Unity hierarchy menu, we discovered that we're just tracking 3D shapes and moving them precumptiously all over the place which wasn't necessary, so we are able form the tracking in such a way
//that hides the wierd necessary tracking we need so that we can just use local bones normally, say if you are tracking flight pilots and booth pilots etc. with different limb lengths in the same scene at once.
public class StaticPuppet : MonoPuppet
{

	Quaternion staticrot;
	Vector3 staticpos;
	public float force;
	public StaticPuppet()
	{
		staticpos = Vector3.one;
		staticrot = Quaternion.identity;
		force = 1;
	}

	public override void init()
	{
		// The hip pose captured at init is the one LateUpdate pulls back toward.
		staticpos = getLimp(Puppet.Limp.Hip).position;
		staticrot = getLimp(Puppet.Limp.Hip).rotation;
	}
	
	public override void Update()
	{
		if (useMaster && master != null)
		{

			for (var i = 0; i < _puppet.Bones.Length; i++)
			{
				if (_puppet.Bones[i] && master._puppet.Bones[i])
				{
					// Only local rotations are copied, so this puppet's own limb lengths are kept.
					_puppet.Bones[i].localRotation = master._puppet.Bones[i].localRotation;
                }
            }
            _puppet.SnapControl();
		}
		_puppet.Update();
	}
	void LateUpdate()
	{
			// With force 1 the hip is pinned fully; smaller values ease it back each frame.
			getLimp(Puppet.Limp.Hip).position = Vector3.Lerp(getLimp(Puppet.Limp.Hip).position, staticpos, force);
			getLimp(Puppet.Limp.Hip).rotation = Quaternion.Lerp(getLimp(Puppet.Limp.Hip).rotation, staticrot, force);
        
	}
}
