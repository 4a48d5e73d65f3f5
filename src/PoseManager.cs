using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PoseManager : MonoBehaviour
{
    public Transform root;

	public PoseBase[] Posers;

	Transform [ ] fingers;

	// Start is called before the first frame update
	void Start()
    {
        if(root == null) root = transform;

		// The root is removed so posing never rotates the manager's own root transform.
		List<Transform> allfingers = new List<Transform>();
		root.GetComponentsInChildren<Transform>(allfingers);
		allfingers.Remove(root);
		fingers = allfingers.ToArray();
    }

	public void setFingers(Transform [ ] transforms)
	{
		fingers = transforms;
	}

	static System.Func<PoseBase,int> my;

    /// <summary>
    /// LateUpdate runs after animation, so the poses layer over the animated rotations; later
    /// posers in the array blend over earlier ones.
    /// </summary>
    void LateUpdate()
    {
		for(int i = 0 ; i < Posers.Length; i++)
		{
			if(Posers[i]!= null && Posers[i].isActiveAndEnabled)
			{
            Posers[i].applyPose(ref fingers);
			}
		}
    }
	
	/// <summary>
	/// Rebuilds the array each call; an add of an entry already listed and a remove of an entry not
	/// listed leave it unchanged.
	/// </summary>
	public void inposelistadd(PoseBase pose, bool add)
	{
	    var posers = new List<PoseBase>(Posers);
	    if (posers.Contains(pose))
	    {
	        if (!add)
	        {
	            posers.Remove(pose);
	        }
	    }else
	        if(add)
	        {
	            posers.Add(pose);
	        }
	    // Sorted on every call, so a listed poser whose order changed moves too. OrderBy is
	    // stable, so posers with equal order keep their insertion order.
	    posers = posers.OrderBy(x => x.order).ToList();
	    Posers = posers.ToArray();        
	
	}
    
	public void addPoseToMe(PoseBase pose)
	{
	    inposelistadd(pose, true);
	}
	
	public void removeMe(PoseBase pose)
	{
	    inposelistadd(pose, false);              
	}
	    
}
