using UnityEngine;
using Jalvorix.Smartsuit.Kinematics;

public class IKActor : MonoBehaviour
{
	public IKbody ikbody;

	public bool getposes = false;

	[ContextMenu("Setup IK body from Animator")]
	void Setupbody()
	{
		ikbody.SetupFromHumanoid(GetComponent<Animator>());
	}

	// Start is called before the first frame update
	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}
	
	/// <summary>
	/// This runs in the editor each gizmo draw, so PoseIt moves the real bones without play.
	/// </summary>
	void OnDrawGizmos()
	{
		if(!enabled) return;    
		var childrenPos = transform.position;
		// getposes copies the current bones into the targets instead of posing toward them.
		if(getposes)
			ikbody.SetTargets();
		else
			ikbody.PoseIt();
		ikbody.DrawGizmo();
	
	
	}
}
