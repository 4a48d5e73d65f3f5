/*
 * Weights a pose by how closely a target's rotation, corrected by eulerOffset, matches a reference
 * space, and draws the tolerance arcs as gizmos. UpdateBlend multiplies an aim factor, taken from
 * the forward axes, by a roll factor, taken from the left axes.
 */
using UnityEngine;

public partial class PoseByOrientation : PoseBase
{
	public Vector3 eulerOffset;
	public Transform originSpace;
	public Transform target;

	[Range(0,180)]
	public float AimMin=30;
	[Range(0,180)]
	public float AimMax=90;

	[Range(0,180)]
	public float RollMin=30;
	[Range(0,180)]
	public float RollMax=90;
	
	public float GizmoSize = 1;
	
	internal float aimblend;
	internal float rollBlend;
	
	Quaternion offset{ get { return Quaternion.Euler(eulerOffset); } }

	protected override void UpdateBlend()
	{
		// If either transform is missing, blend keeps its last value.
		if(originSpace == null || target == null)
			return;
		
		var oq = originSpace.rotation;
		var tq = target.rotation * offset;
		
		var ofwd = oq * Vector3.forward;
		var tfwd = tq * Vector3.forward;

		var oside = oq * Vector3.left;
		var tside = tq * Vector3.left;
		
		// This is 1 within AimMin degrees and 0 beyond AimMax: with 30 and 90, an angle of 60
		// gives 0.5.
		aimblend = Mathf.InverseLerp(AimMax,AimMin,Vector3.Angle(ofwd,tfwd));
		rollBlend = Mathf.InverseLerp(RollMax,RollMin,Vector3.Angle(oside,tside));
		
		// Both factors must agree: aim 1 with roll 0.5 gives 0.5.
		blend = aimblend*rollBlend;
	}

	void DrawGizmoAngle(Vector3 pos,Quaternion orient,float angle,float size)
	{
		int steps = 12;
		Vector3 last = pos;
		for(int i = 0 ; i < (steps+1) ; i ++)
		{
			// Sweeps from −angle to +angle in 12 steps about the local up axis; the first and last
			// lines join the fan to its centre.
			float ang = Mathf.Lerp(-angle,angle,1.0f/steps*i);
			Vector3 newpoint = pos + orient * Quaternion.AngleAxis( ang, Vector3.up) * Vector3.forward * size;
			Gizmos.DrawLine( last , newpoint);
			last = newpoint;
		}
		Gizmos.DrawLine(last,pos);	
	}

	void OnDrawGizmos()
	{
		if(originSpace == null || target == null)
			return;
        
		// Refreshes the factors so the spheres show the current blend in the editor.
		UpdateBlend();
		
		//  Point AIM
		
		Quaternion oq = originSpace.rotation;
		Quaternion tq = target.rotation*offset;

		var ofwd = oq * Vector3.forward;
		var origintilt = oq * Vector3.up;
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(target.position, target.position + (ofwd * GizmoSize*1.5f));

		DrawGizmoAngle( target.position , tq , AimMin , GizmoSize*0.9f);
		
		Gizmos.color = Color.blue*0.5f;
		DrawGizmoAngle( target.position , tq , AimMax , GizmoSize);
		
		
		Gizmos.DrawWireSphere(target.position,GizmoSize*aimblend);
		
		// POINT TILT
		
		
		Quaternion tq2 = tq * Quaternion.Euler(-90,0,0); 
		Gizmos.color = Color.green;
		Gizmos.DrawLine(target.position, target.position + (origintilt * GizmoSize*1.5f));
		
		DrawGizmoAngle( target.position , tq2 , RollMin , GizmoSize*0.9f);
		
		Gizmos.color = Color.green*0.5f;
		DrawGizmoAngle( target.position , tq2 , RollMax , GizmoSize);
		
		Gizmos.DrawWireSphere(target.position,GizmoSize*rollBlend);
		
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere(target.position,GizmoSize*blend);
		
	}
}
