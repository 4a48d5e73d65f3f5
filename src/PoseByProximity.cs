/*
 * Weights a pose by the distance between offset points on two transforms; origin defaults to this
 * object.
 */
using UnityEngine;

public partial class PoseByProximity : PoseBase
{
	public Vector3 originOffset, targetOffset;
	public Transform origin;
	public Transform target;
	[Range(0,2)]
	public float min = 0.1f;
	[Range(0,2)]
	public float max = 0.25f;

    private void Awake() {
        if(origin==null) origin = transform;
    }
    
	protected override void UpdateBlend()
	{
		if(target != null && origin != null)
		{
			var originpoint = origin.position + origin.rotation * originOffset;
			var targetpoint = target.position + target.rotation * targetOffset;
			// This is 1 at min or closer and 0 at max or beyond: with 0.1 and 0.25, a distance of
			// 0.175 gives 0.5.
			blend = Mathf.InverseLerp( max , min, Vector3.Distance( originpoint ,  targetpoint ));
		}
	}
	
	private void OnDrawGizmos()
	{
		if(target != null && origin != null)
		{
			var originpoint = origin.position + origin.rotation * originOffset;
			var targetpoint = target.position + target.rotation * targetOffset;
			Gizmos.color = Color.gray;
			// The spheres are centred on the target point, so the blend rises as the origin point
			// moves inside them.
			Gizmos.DrawWireSphere(targetpoint,min);
			Gizmos.DrawWireSphere(targetpoint,max);
			Gizmos.color = Color.white;
			Gizmos.DrawLine(originpoint , targetpoint);
		}
	}
}
