/*
 * Drives a skeleton puppet from per-bone rotations and keeps it planted on its lowest limb. Awake
 * must run first: it builds the puppet, caches the bones and their rest rotations, and creates two
 * camera components under the actor. Each Update turns the received rotations to world space and
 * applies per-limb corrections, then smooths them onto the bones, or lets stale bones relax back
 * to rest. It then picks the lowest bone as the planted limb and anchors the hip to it, or to
 * ankle positions from the two cameras. The cameras can also nudge the heading held in
 * SpaceRoll.y.
 */
using UnityEngine;

public partial class ActorPuppet : MonoPuppet
{
    protected Vector3 SpaceRoll, rootPosition;
	public string SuitID = string.Empty;
    private float _imuPct = 0f;
	/// <summary>
	/// Floors the stored fraction to a whole percentage, so 0.456 gives 45; zero or negative values
	/// give 0.
	/// </summary>
	public float Pct
	{
		get
		{
            if (_imuPct > 00.0f)
			    return Mathf.FloorToInt(100.0f * _imuPct);
			else return 0.0f;
		}
	}

    public float Height = 1.8f;
    public bool _debug;
    public bool forcefloor = true;
	public string errorString = string.Empty;

	public bool flipcameras;
	public bool slipBack = true;

	protected Transform[] _bones;
	public string[] SensorMap;
	public string[] ColorMap;
	protected Quaternion[] _defaultRotations;
	protected Quaternion[] receivedRotationHistories;
	protected Quaternion[] receivedRotations;
	protected float[] rotationtimes;
	protected Quaternion[] _unrollRotations;
	protected bool _unroll = false;
	[Header("Grabstate - Callibrations Tpose")]
	public bool GrabState;
	[Header("(Legacy)")]
	public bool showAxis = false;
	public aruco_camera absCameraLeft;
	public aruco_camera absCameraRight;
	public bool UseCameras = true;

	/// <summary>
	/// Index of the bone currently treated as planted. Awake sets it to -1, so the first Update
	/// always sees a change of limb.
	/// </summary>
	protected int rootMonkey = 0;
    [Header("Monkey:: lowest limp is fixed!")]
    public float floorOffset = 0.1f;
    public bool Monkey = true;
    public float monkeyslide;
	public float cameravalidtime = 0.33f;
    void Awake()
    {
        BeginPuppet();
        UpdateStrings();
        // Awake indexes bones 0 to 19 directly, so the puppet must supply at least 20 bones.
        _defaultRotations = new Quaternion[20];

        for (int a = 0; a < 20; a++)
        {
            if (_bones[a] != null)
            {
                _defaultRotations[a] = _bones[a].localRotation;
            }
        }
		// WorldSpace turns this into the frame that is applied in front of every received
		// rotation.
		SpaceRoll.x = -90.0f;
		rootMonkey = -1;
		GameObject acl = new GameObject("Left_Camera");
		absCameraLeft = acl.AddComponent<aruco_camera>();
		acl.transform.parent = this.transform;
		// Only the left camera is marked flipped; the right keeps its default.
		absCameraLeft.flipped = true;
		GameObject acr = new GameObject("Right_Camera");
		absCameraRight = acr.AddComponent<aruco_camera>();
		acr.transform.parent = this.transform;
	}

    protected virtual void BeginPuppet()
    {
        _puppet = Mocap_ActorSticks.CreatePuppet(this.transform, Height);
        _puppet.Master = true;
        Debug.Log("New puppet created");
    }

    protected void UpdateStrings()
    {
        _bones = _puppet.Bones;
        _puppet.Master = true;
        // clearRotations sizes its array from _bones, so it must run after _bones is assigned.
        clearRotations();
    }
	private float cameraWeight = 1.0f;
	private float cameraVelocity;
	public void testCameras()
	{
		// Runs only when both cameras were updated within 0.3 s. It toggles flipcameras when the
		// left-to-right direction points along the left camera's up but against the right camera's
		// up. Each further call that meets the same test toggles it again.
		if (absCameraLeft.age < 0.3f && absCameraRight.age < 0.3f)
		{
			Vector3 relativeDirection = absCameraRight.transform.position - absCameraLeft.transform.position;
			Debug.DrawRay(absCameraLeft.transform.position, relativeDirection.normalized, Color.yellow);
			Vector3 LeftUp = absCameraLeft.transform.up;
			Vector3 RightUp = absCameraRight.transform.up;
			float l_r = Vector3.Dot(relativeDirection, LeftUp);
			float r_r = Vector3.Dot(relativeDirection, RightUp);
			if(l_r > 0.0f && r_r < 0)
			{
				Debug.Log("Cameras flipped on " + this.name);
				flipcameras = !flipcameras;
			}
		}
	}

	/// <summary>
	/// Stores one correction per bone such that c * correction equals uq * c, where uq swings the
	/// bone's reference axis onto world down. If the axis already points down, the angle is 0 and
	/// the correction is identity. Sets _unroll so that Update does not grab again while GrabState
	/// stays on.
	/// </summary>
	public void grabRotations() 
	{
		_unroll = true;
		_unrollRotations = new Quaternion[_bones.Length];
		Quaternion wrld = WorldSpace();
		Quaternion reset = Quaternion.identity;
		for (int i=0; i<_unrollRotations.Length; i++)
		{
			Vector3 fwd = Vector3.forward;
			if (i==(int)Puppet.Limp.LeftFoot || i==(int)Puppet.Limp.RightFoot)	
			{
				fwd = Vector3.down;
			}
			// Treats every index from Hip to Head as spine, so this relies on those limbs being
			// numbered in one run.
			if(i>=(int)Puppet.Limp.Hip && i<=(int)Puppet.Limp.Head)
			{
				fwd = Vector3.back;
			}
			
			Quaternion c = wrld * receivedRotations[i] * reset;

			Vector3 fwdr = c*fwd;
			Vector3 ax  = Vector3.down;
			Vector3 ax2 = Vector3.Cross(fwdr, ax);
			float ang = Vector3.Angle(fwdr,ax);
			Quaternion uq = Quaternion.AngleAxis(ang,ax2);
			Quaternion nc = uq*c;
			_unrollRotations[i] =  Quaternion.Inverse(c)*nc;
		}
		testCameras();
	}

	/// <summary>
	/// Identity entries turn the multiplications in Update into no-ops for every bone.
	/// </summary>
	public void clearRotations() 
	{
		_unroll = false;
		_unrollRotations = new Quaternion[_bones.Length];
		for (int i=0; i<_unrollRotations.Length; i++)
		{
			_unrollRotations[i] = Quaternion.identity;
		}
	}
    /// <summary>
    /// Packs three vectors per bone: position, forward and up. Null bones leave their three slots
    /// as zero.
    /// </summary>
    Vector3[] ActorToVectors()
    {
        Vector3[] Vectors = new Vector3[_bones.Length * 3];
        for (int i = 0; i < _bones.Length; i++)
        {
            if (_bones[i] != null)
            {
                Vectors[3 * i] = _bones[i].position;
                Vectors[3 * i + 1] = _bones[i].forward;
                Vectors[3 * i + 2] = _bones[i].up;
            }
        }
        return Vectors;
    }

    void ActorFromVectors(Vector3[] Vectors)
    {
        // The array must hold exactly three vectors per bone; otherwise nothing is changed.
        if (Vectors.Length != _bones.Length * 3)
        {
            Debug.Log("data missmatch");
            return;
        }

        for (int i = 0; i < _bones.Length; i++)
        {
            if (_bones[i] != null)
            {
                _bones[i].position = Vectors[3 * i];
                _bones[i].rotation = Quaternion.LookRotation(Vectors[3 * i + 1], Vectors[3 * i + 2]);
            }
        }
    }

    /// <summary>
    /// Compares str with each SensorMap entry after parsing that entry as an integer and formatting
    /// it again. An entry "07" therefore matches "7" but not "07". Entries that are not numbers are
    /// skipped, and -1 means no match.
    /// </summary>
    int rotationmap(string str)
    {
        for (int i = 0; i < SensorMap.Length; i++)
        {
            int id;
            if (int.TryParse(SensorMap[i], out id))
            {
                if (str == id.ToString())
                    return i;
            }
        }
        return -1;
    }
	public Quaternion WorldSpace()
	{
		return Quaternion.Euler(SpaceRoll);
	}

    Quaternion XboneToZbone(Quaternion rot)
    {
        // The new forward is the rotated right axis and the new up is the rotated back axis.
        return Quaternion.LookRotation(rot * Vector3.right, rot * -Vector3.forward);
    }

    void FixedUpdate()
    {
    }

	public bool Labels = false;
    public bool useFixedUpdate = false;


    public float SmoothFactor = 30.0f;
	private float time = 0.0f;
	public float scaleMagicNumber = 1280f;
	void Update ()
	{

        if (!Application.isPlaying) return;

        if (Network.isClient) return;

        Debug.Log("This actor is broken, use physactor!");

    	Quaternion wrld = WorldSpace();

    	// Bones are not driven during the first second of play.
    	if (Time.time < 1.0f) return;


    	// The loop stops before the last bone index.
    	for (int i = 0; i < _bones.Length - 1; i++)
    	{

    		if (_bones[i] != null)
    		{

    			// A received rotation is used only while it is less than 0.8 s old; otherwise
    			// slipBack eases the local rotation back toward its Awake value.
    			if (Time.time - rotationtimes[i] < 0.8f)
    			{
    				Quaternion q = wrld * receivedRotations[i];
    				switch ((Puppet.Limp)(i))
    				{
    						case Puppet.Limp.LeftHand:
    							q *= Quaternion.AngleAxis(-90, Vector3.up);
    							break;
    						case Puppet.Limp.RightHand:
    							q *= Quaternion.AngleAxis(90, Vector3.up);
    								break;
    						case Puppet.Limp.LeftToe:
    						case Puppet.Limp.RightToe:
    								break;
    						case Puppet.Limp.Hip:
    						case Puppet.Limp.Stomach:
    						case Puppet.Limp.Chest:
    						case Puppet.Limp.Neck:
    						case Puppet.Limp.Head:
    								q *= _unrollRotations[i];
    								break;
    						case Puppet.Limp.LeftThigh:
    						case Puppet.Limp.LeftFoot:
    						case Puppet.Limp.RightThigh:
    						case Puppet.Limp.RightFoot:
    							q *= _unrollRotations[i];
    								break;
    				}
    				switch ((Puppet.Limp)(i))
    				{
    						case Puppet.Limp.LeftToe:
    						case Puppet.Limp.RightToe:
    								// Keeps the toe's own forward but takes its up from the bone
    								// just before it. The foot is assumed to directly precede the
    								// toe.
    								q = Quaternion.LookRotation(q*Vector3.forward,_bones[i-1].rotation*Vector3.up);
    								break;
    						case Puppet.Limp.LeftFoot:
    						case Puppet.Limp.RightFoot:
    								break;
    				}
    				// Yaw differences under 5 degrees are eased with the weight
    				// InverseLerp(1,5,d), so 1 degree or less holds the current yaw. For example,
    				// d = 3 gives 0.5, and the step becomes dt*0.5*30. At 5 degrees or more the
    				// target yaw is used directly. The whole rotation then moves by
    				// SmoothFactor*dt, which Quaternion.Lerp clamps to 1.
    				if (SmoothFactor > 0f && Time.time > 1.0f )
    				{
                        Vector3 e = q.eulerAngles;
                        Vector3 a = _bones[i].rotation.eulerAngles;
                        float ay = e.y;

                        float d = Mathf.Abs(e.y - a.y);

                        if (d<5f) {
                            float l = Mathf.InverseLerp(1f,5f,d);
                            ay = Mathf.LerpAngle(a.y,e.y,Time.deltaTime*l*SmoothFactor);
                        }
                        Quaternion lookAt = Quaternion.Euler(new Vector3(e.x,ay,e.z));

    							_bones[i].rotation = Quaternion.Lerp(_bones[i].rotation, lookAt, SmoothFactor * Time.deltaTime);

    				}
    				else
    				{
    					_bones[i].rotation = q;
    				}
    						
    			}
    			else if(slipBack)
    			{
    				_bones[i].localRotation = Quaternion.Lerp(_bones[i].localRotation, _defaultRotations[i], Time.deltaTime);
    			}
    		}

    	}

    	// Finds the lowest bone in actor space, starting from 100. A foot is scored by the lower
    	// of itself and the bone after it, but the foot's index is the one recorded.
    	float floor = 100f;

		int monkey = rootMonkey;
		for(int i=0; i< _bones.Length; i++)
		{
			if (_bones[i] != null)
			{
                Vector3 lp = this.transform.InverseTransformPoint(_bones[i].position);
				float y = lp.y;
				if((int)Puppet.Limp.LeftFoot == i || (int)Puppet.Limp.RightFoot == i)
				{
					lp = this.transform.InverseTransformPoint(_bones[i+1].position);
					if(lp.y < y){
						y = lp.y;
					}
				}
				if (y < floor) 
				{
					floor = y;
					monkey = i;	
				}
            }
		}
		bool switch_monkey = monkey != rootMonkey;
		absCameraLeft.DrawCone();
		absCameraRight.DrawCone();
		int camcount = 0;

		if (UseCameras)//camera grabbing
		{
			Transform hipsTransform = _bones[0];

            // LEFT CAMERA
			Vector3 foot = Vector3.zero;
			float kne = 0f;
			Vector3 leftpos = Vector3.zero;
			Vector3 rightpos = Vector3.zero;
			// A camera is used only if both its image and the matching thigh rotation are newer
			// than cameravalidtime. Adding the foot-to-hip offset to the ankle gives a hip
			// position for each side.
			if(absCameraLeft.age < cameravalidtime && Time.time - rotationtimes[(int)Puppet.Limp.LeftThigh] < cameravalidtime)
			{
				// first we put the hip based on the leg length
				Vector3 ll = hipsTransform.position-_bones[(int)Puppet.Limp.LeftFoot].position;
				Vector3 aa = absCameraLeft.getAnkle(new Vector3(0,0,0.35f),22.5f);
                if (forcefloor)
                    aa.y = floorOffset;
				Debug.DrawLine(aa, absCameraLeft.transform.position, Color.red, 0.02f);
				leftpos = aa + ll;
				foot += leftpos;

                // KNEE

                Quaternion when = wrld * receivedRotations[(int)Puppet.Limp.LeftThigh];
				float _kneaAngle = 0;
				Inertial.Kneamera(when,absCameraLeft.transform,22.5f, out _kneaAngle);
				kne += _kneaAngle;
				camcount+=1;

				if(!switch_monkey && monkey == (int)Puppet.Limp.LeftFoot)
				{
					// The anchor is eased toward the camera ankle only while the planted limb is
					// unchanged and is this foot.
					rootPosition = Vector3.Lerp(rootPosition, aa, Time.deltaTime*30f);
				}

			}
// RIGHT CAMERA

			if (absCameraRight.age < cameravalidtime && Time.time - rotationtimes[(int)Puppet.Limp.RightThigh] < cameravalidtime)
			{
				Vector3 ll = hipsTransform.position-_bones[(int)Puppet.Limp.RightFoot].position;
				Vector3 aa = absCameraRight.getAnkle(new Vector3(0,0,0.35f),22.5f);
                if (forcefloor)
                    aa.y = floorOffset;
				Debug.DrawLine(aa, absCameraRight.transform.position, Color.red, 0.02f);
				rightpos = aa + ll;
				foot += rightpos;

                Quaternion when = wrld * receivedRotations[(int)Puppet.Limp.RightThigh];
				float _kneaAngle = 0;
				Inertial.Kneamera(when,absCameraRight.transform,22.5f, out _kneaAngle);
				kne += _kneaAngle;
				camcount+=1;

				if(!switch_monkey && monkey == (int)Puppet.Limp.RightFoot)
				{
					rootPosition = Vector3.Lerp(rootPosition, aa, Time.deltaTime*30f);
				}
			}
			// With both cameras, the summed hip positions and knee angles are averaged; with one,
			// the single values are used as they are.
			if (camcount == 2)
			{
				cameraWeight = Mathf.SmoothDamp(cameraWeight,1f,ref cameraVelocity, Time.deltaTime);
				foot/=2;
				kne/=2;
			}
			else
			{
				cameraWeight = Mathf.SmoothDamp(cameraWeight,0f,ref cameraVelocity, Time.deltaTime);
			}

			if (camcount > 0)
			{
				Debug.DrawLine(_bones[0].position,foot, Color.blue);
                if (correctOrientation) {
                    // The clamp limits the heading correction to at most 1 degree per frame, in
                    // either direction.
                    SpaceRoll.y+=Mathf.Clamp(kne*Time.deltaTime*correctionSpeed, -1f, 1f);
                }
			}
		}
		if (Monkey || camcount == 0) 
		{
			// When the planted limb changes, the anchor restarts at that limb's current position,
			// so the hip does not jump.
			if (monkey != rootMonkey) 
			{
				rootPosition = this.transform.InverseTransformPoint(_bones[monkey].position);
			}
			floor = floorOffset;
			// The floor height drops to a tenth of floorOffset when the previously planted index
			// is the bone after a foot.
			if (rootMonkey == (int)Puppet.Limp.LeftFoot+1 || rootMonkey == (int)Puppet.Limp.RightFoot+1)
			{
				floor /= 10;
			}
			if(forcefloor)
			{
                // First lifts the anchor to the floor if it is below it, then eases it down to the
                // floor.
                rootPosition.y = Mathf.Max(floor, rootPosition.y);
                rootPosition.y = Mathf.Lerp(rootPosition.y, floor, Time.deltaTime);
			}
			if (!UseCameras && monkeyslide > 0)// allow the drift
			{
				// Pulls x and z back toward the origin; a larger monkeyslide makes the return
				// slower.
				rootPosition.z = Mathf.Lerp(rootPosition.z, 0f, Time.deltaTime/monkeyslide);
				rootPosition.x = Mathf.Lerp(rootPosition.x, 0f, Time.deltaTime/monkeyslide);
			}
			
			rootMonkey = monkey;

			Vector3 offset = this.transform.InverseTransformPoint(_bones[rootMonkey].position);
			// This is how far the planted limb has moved from its anchor. Moving the hip by the
			// opposite amount over about 0.1 s keeps the limb in place.
			Vector3 correct = offset-rootPosition;
            if(Monkey)
            {
                Vector3 target = _bones[0].localPosition - correct;
                _bones[0].localPosition = Vector3.SmoothDamp(_bones[0].localPosition, target, ref hipVelocity, 0.1f);
                Debug.DrawLine(target,_bones[0].position, Color.magenta);
            }

		} 
		else 
		{

			// In this actor's space, as where the planted limb is measured above.
			rootPosition = this.transform.InverseTransformPoint(_bones[monkey].position);
			rootPosition.y = Mathf.Max(0f,rootPosition.y);
			Debug.DrawRay(rootPosition, Vector3.up*0.5f, Color.cyan);
		}

		// Corrections are grabbed once when GrabState turns on and are cleared once when it turns
		// off.
		if (GrabState)
		{
			if (!_unroll)
			{
				grabRotations();
			}
		}
		else if (_unroll)
		 {
			clearRotations();
		}

        // The puppet is updated after all bone changes; SnapControl runs only for a master puppet.
        _puppet.Update();
        if (_debug) _puppet.lineUp(showAxis);
        if (_puppet.Master) _puppet.SnapControl();	
	}

	Vector3 lowPointOfBox(Transform bone)
	{
		return bone.position;
	}

    protected Vector3 hipVelocity;


	private void OnGUI()
	{
		if (Time.time < 1.0f) return;
		if (Labels || _debug)
		{
			// Labels tint from dim green to red as a sensor's last update ages from 0 to 1 s. A
			// bone with one child is labelled at the midpoint to that child.
			for (int i = 0; i < 20; i++)
			{
				if (_bones[i] != null)
				{
					Vector3 p = _bones[i].position;
					if (_bones[i].childCount == 1)
					{
						p = (p + _bones[i].GetChild(0).position)*0.5f;

					}
					if (Camera.main!=null) {
						Vector2 o = Camera.main.WorldToScreenPoint(p);
						float e = Mathf.Clamp01(Time.time - rotationtimes[i]);
						GUI.color = Color.Lerp(Color.green*0.4f, Color.red, e);

						// Screen-space y is flipped because GUI rectangles count from the top.
						GUI.Label(new Rect(o.x-10, Screen.height - o.y - 10, 100, 30), SensorMap[i]);
					}
				}
			}
		}
	}

    [Header("Correct orientation from Camera")]
    public bool correctOrientation;
    public float correctionSpeed = 1f;
}
