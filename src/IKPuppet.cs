using UnityEngine;

/// <summary>
/// Blends live and stored poses per body region, eases hand IK targets in and out, and pushes hands
/// off the spheres of nearby puppets.
/// </summary>
public class IKPuppet : MonoPuppet {
	
	/// <summary>
	/// target 
	/// </summary>
	public Transform LeftHandIK;
	public float LeftHandBlend;
    public Transform RightHandIK;
	public float RightHandBlend;
	public bool scaleTranslate;
	public bool dontRotate;
	private float leftblendtarget;
	private float leftblendspeed;
	private float rightblendtarget;
	private float rightblendspeed;
	

	private SphereCollider[] spheres;
	private SphereCollider hipSphere;
	private SphereCollider leftSphere;
	private SphereCollider rightSphere;


	private static IKPuppet[] allPuppets;
	public Vector3 TranslationScale;
	Vector3 blendPosOffset;

	public IKPuppet()
	{
		TranslationScale = Vector3.one;
		blendPosOffset = Vector3.zero;
	}

	public SphereCollider[] getSpheres()
	{
		return spheres;
	}

	public SphereCollider getHipSphere()
	{
		return hipSphere;
	}

	[Range(0,1)]
	public float LiveBlend = 1;
	[Range(0, 1)]
	public float LiveHead = 1;
	[Range(0,1)]
	public float LiveTorso = 1;
	[Range(0,1)]
	public float LiveLeftArm = 1;
	[Range(0,1)]
	public float LiveRightArm = 1;
	[Range(0,1)]
	public float LiveHipsnLegs = 1;

	/// <summary>
	/// One weight per bone in bone order; spine bones between regions take the average of the two
	/// neighbouring regions, e.g. hips 1 and torso 0 give 0.5.
	/// </summary>
	private float[] blendFloat
	{
		get
		{
			float[] blendy = { LiveHipsnLegs,
									(LiveHipsnLegs+LiveTorso)/2f,
									LiveTorso,
									(LiveTorso+LiveHead)/2f,
									LiveHead,
									//left arm
									LiveLeftArm,
									LiveLeftArm,
									LiveLeftArm,
									LiveLeftArm,
									//right arm
									LiveRightArm,
									LiveRightArm,
									LiveRightArm,
									LiveRightArm,
									//legs
									LiveHipsnLegs,
									LiveHipsnLegs,
									LiveHipsnLegs,
									LiveHipsnLegs,
									LiveHipsnLegs,
									LiveHipsnLegs,
									LiveHipsnLegs,
									LiveHipsnLegs
			};
			return blendy;
		}
	}

	/// <summary>
	/// The smallest of all live weights, so collision only runs when every region is fully live.
	/// </summary>
	public float avgBlend
	{
		get
		{
			return Mathf.Clamp01(Mathf.Min(new float[] { LiveBlend, LiveHipsnLegs, LiveLeftArm, LiveRightArm, LiveTorso, LiveHead}));
		}
	}

	//So this puppet can express it's transition, I made it store the offset of the hip when the blendness begins.
	public void StartBlend()
	{
		// Only the horizontal hip offset is kept, so blending never shifts the character's height.
		blendPosOffset = _puppet.Bones[0].localPosition;
		blendPosOffset.y = 0;

		//Consider at the last frame the hip was rotated like this:
		Quaternion lastFrame = _puppet.Bones[0].localRotation;

		//Now we need to know where the hip is facing at the beginning of the transition.
		Vector3 forwardFtl = lastFrame * Vector3.up; //We cheat here because the hip bone local forward, as way facing, is considered to the hip locals UP on the y axis, in the old tldr system
		forwardFtl.y = 0; //we need the it's facing flattened to the horizon

		blendRotOffset = Quaternion.FromToRotation(Vector3.back, forwardFtl.normalized);
		Debug.DrawRay(blendPosOffset, blendRotOffset * Vector3.up, Color.green, 1);
	}

    //---------------------------------
	//Pass IK target to the puppet
	public void setTarget(Puppet.Limp limp,Transform target,float speed = 10)
	{

		if (target != null)
		{
			Debug.Log("target set: " + target.name);
		} else
		{
			Debug.Log("target not set.");
		}

		// A null target eases the blend down to 0; the old target is kept until easing finishes,
		// so the hand does not snap.
		float targetblend = target != null ? 1f : 0f;
		switch (limp)
		{
			case Puppet.Limp.RightHand:
				rightblendtarget = targetblend;
				//if you are trying to flash in a target immediately then do so.
				if (targetblend == 1)
				{
					RightHandIK = target;
				}
				rightblendspeed = speed;

				break;
			case Puppet.Limp.LeftHand:

				leftblendtarget = targetblend;
				if (targetblend == 1)
				{
					LeftHandIK = target;
				}
				leftblendspeed = speed;

				break;
			default:
				Debug.Log("unhandled" + limp.ToString());
				break;
		}
	}
    //---------------------------------
    //boring static quaternion work
	public static Quaternion Redirect(Vector3 forward, Vector3 point)
	{
		// Rotation that turns the forward direction onto the point; parallel vectors give a zero
		// axis.
		Vector3 axis = Vector3.Cross(forward, point);
		float angle = Vector3.Angle(forward, point);
		return Quaternion.AngleAxis(angle, axis);
	}
    //---------------------------------
    //we might as well cache those colliders
	public override void init()
	{
		spheres = GetComponentsInChildren<SphereCollider>();
		if (hipSphere == null)
		{
			TryGetSphere(_puppet.Bones[0], out hipSphere);
		}
		if (leftSphere == null)
		{
			TryGetSphere(_puppet.Bones[8], out leftSphere);
		}
		if (rightSphere == null)
		{
			TryGetSphere(_puppet.Bones[12], out rightSphere);
		}

		// Shared by all instances and filled only on init, so puppets created later are not tested
		// against.
		allPuppets = FindObjectsOfType(typeof(IKPuppet)) as IKPuppet[];
	}
    //---------------------------------
    //Use this to target a puppet, most long-term actors will be retargeted puppets
	public void setMaster(MonoPuppet puppet)
	{
		master = puppet;
		useMaster = master != null;
		_puppet.Master = master == null;
	}
    //---------------------------------
	void BlendPosition(Transform controller, Transform target,float blend)
	{
		controller.position = Vector3.Lerp(controller.position, target.position, blend);
		controller.rotation = Quaternion.Lerp(controller.rotation, target.rotation, blend);
	}
	/// <summary>
	/// Moves number toward target at speed per second and clamps it to 0..1. It returns true only
	/// when a falling blend passes its target, which the caller uses to drop the IK target.
	/// </summary>
	bool easeTarget(ref float number, ref float target, ref float speed)
	{
		
		float tmp = number;
	
		if (speed > 0)
		{
			if (tmp < target)
			{
				tmp += Time.deltaTime * speed;
				if (tmp > target)
				{
					speed = 0;
				}
			} else if (tmp > target)
			{
				tmp -= Time.deltaTime * speed;
				if (tmp < target)
				{
					speed = 0;
					return true;
				}
			}
		}
		number = Mathf.Clamp01(tmp);
		return false;
	}
	//Find a point on another actor and see if their hand or sphere has intersected with your arm
	void TestCollisionWith(Transform arm,Transform handtrans,SphereCollider handsphere,SphereCollider[] colliders)
	{
		//We need to push the arm to not collide with it's raw intersecting with other spheres, we consider that as the arm useraw before then testing for collisions between collidersss abritrary.
		Vector3 before = handtrans.position;	
		for (int i = 0; i < colliders.Length; i++)
		{
			Transform trans = colliders[i].transform;
			// A hand is never pushed by its own sphere.
			if(trans != handsphere.transform) ColliderTools.pushCollider(handtrans, handsphere, trans, colliders[i]);
		}
		//If the hand position changed, calculate a rotation to fix it and avoid the dotted lines a-la target points.
		Vector3 after = handtrans.position;
		if(before != after)
		{
			// Turns the arm so it points at the pushed hand position instead of stretching toward
			// it.
			Quaternion armsreachingformore = Redirect(before - arm.position, after - arm.position);
			arm.rotation = armsreachingformore * arm.rotation;

			Debug.DrawLine(arm.position, before, Color.magenta);
			Debug.DrawLine(arm.position, after, Color.yellow);
			Debug.DrawLine(before, after, Color.green);
		}
	}
	//---------------------------------
	bool TryGetSphere(Transform trans,out SphereCollider sphere)
	{
		if(trans.GetComponent<Collider>() != null && trans.GetComponent<Collider>().GetType() == typeof(SphereCollider))
		{
			sphere = trans.GetComponent<Collider>() as SphereCollider;
			return true;
		} else
		{
			sphere = null;
			return false;
		}
	}

	// IK stuff

	//compares to all other active, existing Puppets within range and pushes away if within collider range
	void CollisionTest()
	{
		if (avgBlend < 1f)
		{
			return;
		}
		if (allPuppets == null)
		{
			return;
		}
		Transform controller = _puppet.Controllers[0];
		foreach (IKPuppet ik in allPuppets)
		{
			if(ik == null)
			{
				continue;
			}
			if(ik.avgBlend < 1f)
			{
				continue;
			}

			Transform controlet = ik._puppet.Controllers[0];
			float positionDifference = (controller.position - controlet.position).magnitude;

			// Puppets two metres apart or more are skipped.
			if(positionDifference >= 2f)
			{
				continue;
			}

			SphereCollider[] colliders = ik.getSpheres();
			// Hands that are already following an IK target (blend 0.1 or more) are left alone.
			if (leftSphere != null && LeftHandBlend < 0.1f) TestCollisionWith(_puppet.Controllers[5], _puppet.Controllers[6], leftSphere, colliders);
			if(rightSphere != null && RightHandBlend < 0.1f) TestCollisionWith(_puppet.Controllers[3], _puppet.Controllers[4], rightSphere, colliders);
		}
	}
	//--------------------------------
	void doIK()
	{
		if (LeftHandIK != null)
		{
			LeftHandBlend = Mathf.Clamp01(LeftHandBlend);
			BlendPosition(_puppet.Controllers[6], LeftHandIK, LeftHandBlend);
		}
		if (RightHandIK != null)
		{
			RightHandBlend = Mathf.Clamp01(RightHandBlend);
			BlendPosition(_puppet.Controllers[4], RightHandIK, RightHandBlend);
		}
	}
	public override void Update()
	{
		// The IK target is dropped only after the blend has eased fully out.
		if(easeTarget(ref LeftHandBlend,ref leftblendtarget, ref leftblendspeed))
		{
			LeftHandIK = null;
		}
        if (easeTarget(ref RightHandBlend, ref rightblendtarget, ref rightblendspeed))
        {
            RightHandIK = null;
        }
        if (useMaster && master != null)
		{
			Puppet.Retarget(ref _puppet, ref master._puppet);
			_puppet.Master = false;
		}
        CollisionTest();

		doIK();
		
		_puppet.Update();

		// After scaling the hip translation the controls are re-snapped, so collision and IK run
		// again on the scaled pose.
		if(scaleTranslate)
		{
			Transform sTranslate = _puppet.Bone(Puppet.Limp.Hip);
			sTranslate.localPosition = Vector3.Scale(sTranslate.localPosition, TranslationScale);
			_puppet.SnapControl();
			CollisionTest();
			doIK();
			_puppet.ApplyControls();
		}

		_puppet.StorePose();
		
	}
	public override void LateUpdate()
	{
		
		if (LiveBlend < 1 && !scaleTranslate)
		{
			// While blending out of live, the hip is moved into the offset captured by StartBlend.
			_puppet.Bones[0].localPosition = blendRotOffset * _puppet.Bones[0].localPosition + blendPosOffset;
			_puppet.Bones[0].localRotation = blendRotOffset * _puppet.Bones[0].localRotation;
		}
		_puppet.RestorePose(LiveBlend, blendFloat);
		

		if (IKOverrideAnimation)
		{
			_puppet.SnapControl();
			doIK();
			_puppet.ApplyControls();
		}
 
	}
	//used for turning towards blending
	Quaternion blendRotOffset = Quaternion.identity;
    public bool IKOverrideAnimation;
}
