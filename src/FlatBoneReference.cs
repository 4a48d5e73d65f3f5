using UnityEngine;


/// <summary>
/// Wrapper around bone
/// </summary>
[System.Serializable]
public partial class FlatBoneReference
{
	public Transform transform;
	public float m_Turn;
	public Vector3 m_LengthAxis, m_RollAxis, m_pivot;


	/// <summary>
	/// Defaults: length along local forward, roll around local up, pivot at the bone origin.
	/// </summary>
	public FlatBoneReference()
	{
		m_LengthAxis = Vector3.forward;
		m_RollAxis = Vector3.up;
		m_pivot = Vector3.zero;
	}



	public Vector3 Position
	{
		get
		{
			if (transform)
			{
				// will include scale and rotation
				return transform.TransformPoint(m_pivot);
			}
			return Vector3.zero;
		}
	}

	/// <summary>
	/// Rotation relative to the bone's own rotation; with a transform set this is identity.
	/// </summary>
	public Quaternion offsetRotation
	{
		get
		{
			return Quaternion.Inverse(transform.rotation) * Rotation;
		}
	}

	public Quaternion inverseRotation
	{
		get
		{
			return Quaternion.Inverse(Rotation);
		}
	}



	public Quaternion Rotation
	{
		get
		{
			if (transform)
			{
				return transform.rotation;
			}
			// With no transform this logs and returns identity instead of throwing.
			Debug.LogError("missing transform");
			return Quaternion.identity;
		}
	}

	/// <summary>
	/// Returns the roll axis of the joint
	/// </summary>
	public Vector3 Roll
	{
		get
		{
			if (transform)
			{
				return transform.up;
			}
			// The fallback roll axis is up, as a present transform gives its up.
			return Vector3.up;
		}
	}
}
