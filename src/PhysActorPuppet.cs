/*
 * Drives a skeletal puppet each frame from per-sensor rotations read from a suit, with optional
 * corrections from camera pose estimates and anchoring to the lowest tracked point. Update builds
 * two camera units once. Then, whenever the suit holds rotations, InputUpdate does the posing. It
 * maps sensor rotations onto bones through getMappedRotations and the per-bone correction table
 * _offrotations. It eases in heading and position offsets learned from camera frames, places the
 * hip and smooths its position. Calibration (newgrabrotations, TposeCallib) rebuilds
 * _unrollRotations, which update_offrotation_map folds into _offrotations. storeTpose runs in
 * Start and fills _tpose, which TposeCallib reads.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Diagnostics;
using System;
using Debug = UnityEngine.Debug; 

public class PhysActorPuppet : ActorPuppet {

    /// <summary>
    /// Each preset selects one of the hard-coded sensor id arrays that Setsensormap writes into
    /// SensorMap.
    /// </summary>
    public enum sensorpreset { salto, udoo1, udoo2};
    /// <summary>
    /// Not serialized, so it is lost on reload and must be assigned through Suit; Update does
    /// nothing but warn while it is null.
    /// </summary>
    [System.NonSerialized] private JalvorixSuit suit;
    [Header("Presets for sensor mapping (Legacy)")]
    public sensorpreset sensormappreset = sensorpreset.salto;
    public Transform[] cameras;

    /// <summary>
    /// Negative time offset used when a camera frame arrives; InputUpdate clamps it to the range -1
    /// to -0.01 every frame before it is used.
    /// </summary>
    public float camera_rewind = -0.5f;
    public GameObject PrefabPuppet;


    /// <summary>
    /// Index into allMonkeyPoints of the point currently pinned in place; monkeyChangeAge holds off
    /// a new switch for 0.05 after each switch.
    /// </summary>
    private int monkeybone = 15;
    private float monkeyChangeAge = 0;
    private Transform[] allMonkeyPoints;

    /// <summary>
    /// Hip positions recorded once per InputUpdate (capacity 120, set in OnEnable). atTime reads
    /// them back for camera rewind, and Last reads them when Monkey anchoring is off.
    /// </summary>
    public JalvorixSuit.positionBuffer hipPosHistory;
    private SmoothingSpring hipSpring = new SmoothingSpring();
    public bool SpringSmoothing = true;
    /// <summary>
    /// Target yaw derived from camera frames; applied_Rotation_offset is eased toward it each frame
    /// and is what Heading reads and writes.
    /// </summary>
    private Quaternion offset_Rotation;
    private Quaternion applied_Rotation_offset = Quaternion.identity;


    public bool DampSmoothing = false;
    public bool showStepChange = false;
    private float stepcooldown = 0;
    private float camrcooldown = 0;

    private SkinnedMeshRenderer skin;
    public bool showCameraUpdates = false;

    private bool _showSkeleton = false;
    public float feetsnap = 0;
    public float feetangle = 0;

    /// <summary>
    /// Marks the bones that newgrabrotations levels; rebuilt on every update_offrotation_map call.
    /// </summary>
    private bool[] _unrollmask;
    /// <summary>
    /// Recent camera-derived position and rotation deltas (capacity 10 each); their samples become
    /// offset_Position and offset_Rotation.
    /// </summary>
    private JalvorixSuit.positionBuffer positionOffset;
    private JalvorixSuit.positionBuffer rotationOffset;
    public int SpineMode;
    public bool mixamorig;
    /// <summary>
    /// Values above 1 switch getMappedRotations to the TryGetRotation overload that takes a sample
    /// count instead of a time.
    /// </summary>
    public int UseRoationSamples = 1;

    private Vector3 monkeyPosition = Vector3.zero;
    /// <summary>
    /// Updated by SmoothDamp every frame even when DampSmoothing is off, so turning that option on
    /// starts from a current value rather than a stale one.
    /// </summary>
    private Vector3 dampedPosition = Vector3.up;
    private Vector3 dampedVelocity = Vector3.zero;
    /// <summary>
    /// World down expressed in the left foot's local space, captured in Start; newgrabrotations
    /// uses it as the foot axis for mixamorig rigs.
    /// </summary>
    private Vector3 footplanar = Vector3.back;

    /// <summary>
    /// cameraID keys the suit's camera data; frame is the last frame processed, to detect new data;
    /// boneCamera is aligned to the estimate; offsetBone is the bone whose shift is measured.
    /// </summary>
    public struct CameraUnit { public string cameraID; public int frame; public Transform boneCamera, offsetBone; public Color color; }
    private CameraUnit[] cameraUnits = new CameraUnit[0];
    private Vector3 offset_Position, applied_Position_offset;
    public Vector3 specialLocalRotation, specialRotationAfter, hipRotation, chestRotation, shoulderRotation;

    public JalvorixSuit Suit {
        get {
            return suit;
        }
        set{
            suit = value;
        }
    }
    /// <summary>
    /// Enables or disables the skinned mesh; InputUpdate also reads this flag to choose between a
    /// status color and a clear color.
    /// </summary>
    public bool showSkeletonMesh
    {
        get{return _showSkeleton;}
        set{
            if(skin){
                skin.enabled = value;
            }
            _showSkeleton = value;
        }
    }

    /// <summary>
    /// Uses an instance of PrefabPuppet parented here, named Root and scaled by Height, or else a
    /// renderer and MonkeyContainer already among the children. allMonkeyPoints lists all puppet
    /// bones first and then the non-null container points, so low indices match bone indices.
    /// </summary>
    protected override void BeginPuppet()
    {
        Transform[] allpuppetpoints = new Transform[0];
        if (PrefabPuppet)
        {
            GameObject PePu = Instantiate(PrefabPuppet, transform.position, transform.rotation);
            PePu.name = "Root";
            PePu.transform.parent = transform;
            PePu.transform.localScale = Vector3.one*Height;
            skin = PePu.GetComponent<SkinnedMeshRenderer>();
            allpuppetpoints = PePu.GetComponent<MonkeyContainer>().monkeys;
        }
        else{
            skin = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            MonkeyContainer monkeyContainer = gameObject.GetComponentInChildren<MonkeyContainer>();
            if(monkeyContainer){
                allpuppetpoints = monkeyContainer.monkeys;
            }
        }


        _puppet = new Puppet(transform);
        var listpoints = new List<Transform>(_puppet.Bones);
        if (allpuppetpoints != null)
        { 
            for (int i = 0; i < allpuppetpoints.Length; i++)
                if (allpuppetpoints[i] != null)
                    listpoints.Add(allpuppetpoints[i]);
        }

        allMonkeyPoints = listpoints.ToArray();
        UnityEngine.Debug.Log("Phys puppet created");
    }

    /// <summary>
    /// Overwrites SensorMap with a 21-entry array; an empty entry leaves that bone undriven,
    /// because PoseSkeleton and PoseSkeletonDefault skip it.
    /// </summary>
    [ContextMenu("Sensormap preset")]
    public void Setsensormap()
    {
        switch (sensormappreset) {
            case sensorpreset.salto:
                this.SensorMap = new string[21] { "60", string.Empty, "30", string.Empty, "31", "20", "21", "22", "23", "40", "41", "42", "43", "11", "12", "13", string.Empty, "51", "52", "53", string.Empty };
                break;
            case sensorpreset.udoo1:
                this.SensorMap = new string[21] { "45", string.Empty, "29", string.Empty, "47", string.Empty, "22", "28", "40", string.Empty, "21", "26", "30", "31", "20", "41", string.Empty, "24", "25", "42", string.Empty };
                break;
            case sensorpreset.udoo2:
                this.SensorMap = new string[21] { "12", string.Empty, "27", string.Empty, "07", string.Empty, "08", "43", "44", string.Empty, "02", "09", "48", "04", "06", "05", string.Empty, "01", "14", "03", string.Empty };
                break;           
        }
        return;
    }
    /// <summary>
    /// Refreshes every camera unit with the current camera_rewind, writing the results back into
    /// the array through ref.
    /// </summary>
    internal void updateCameraUnitOffset()
    {
        for (int i = 0; i < cameraUnits.Length; i++)
        {
            updateCameraUnitOffset(ref cameraUnits[i], camera_rewind);
        }

    }
    /// <summary>
    /// Runs only when the suit reports a new frame number for this camera. It re-poses the skeleton
    /// as it was at the rewind time, aligns boneCamera to the camera estimate by moving the hip,
    /// and measures how far offsetBone was moved. That rotation and position shift feed
    /// rotationOffset and positionOffset, whose samples become the heading and horizontal
    /// corrections InputUpdate eases in.
    /// </summary>
    internal void updateCameraUnitOffset(ref CameraUnit unit, float rewind)
    {
        JalvorixSuit.cameraBuffer current_cam = suit.getCamera(unit.cameraID); 
        if(current_cam.frame != unit.frame)
        {
            unit.frame = current_cam.frame;

            suit.cameras[unit.cameraID] = current_cam;

            Transform offsetTransform = _puppet.Bone(Puppet.Limp.Hip);

            // Posing before placing the hip makes the before-state captured below match the
            // skeleton at the time the camera frame was taken.
            PoseSkeleton(rewind);
            offsetTransform.position = hipPosHistory.atTime(rewind);

            Vector3 nowPosition = unit.offsetBone.position;
            Quaternion nowRotation = unit.offsetBone.rotation;


            Vector3 tempPos;
            Quaternion tempRot;
                            
            // Turns the frame's Rvec and Tvec into a position and rotation, using
            // scaleMagicNumber, for the alignment below.
            rodrigues.transform(out tempPos, out tempRot, current_cam.Rvec, current_cam.Tvec, scaleMagicNumber);

            AlignToBodyTo(offsetTransform, unit.boneCamera, tempPos, tempRot);


            Quaternion testiverot = unit.offsetBone.rotation;
            Quaternion deltarot = testiverot * Quaternion.Inverse(nowRotation);
            // Stores the rotation delta as a forward vector so the same Vector3 buffer can hold
            // it; heading later flattens it back into a yaw.
            rotationOffset.Add(deltarot * Vector3.forward);
            offset_Rotation = heading(rotationOffset.Sample(9));



            if (showCameraUpdates){
                DrawSkeletonDebug(unit.color, 0.2f);
                camrcooldown = 1f;
            }


            Vector3 currentOffsetPos = unit.offsetBone.position;

            Vector3 PosOffset = currentOffsetPos - nowPosition; // The difference from where we where, back when we got fed


            positionOffset.Add(PosOffset);
            offset_Position = positionOffset.Sample(3);

            // Dropping y keeps the camera correction horizontal, so height still comes from
            // anchoring and smoothing.
            offset_Position.y = 0;
        }

    }


    /// <summary>
    /// Yaw-only rotation. For example, a forward vector of (1,1,0) flattens to (1,0,0), which gives
    /// a rotation of 90 degrees about up.
    /// </summary>
    internal Quaternion heading(Quaternion rot)
    {
        Vector3 tempdir = rot * Vector3.forward;
        return heading(tempdir);
    }
    internal Quaternion heading(Vector3 dir)
    {
        dir.y = 0;
        return Quaternion.LookRotation(dir);
    }


    private bool cameraIsSetup = false;
    private bool camerasisflipped = false;
    private Quaternion[] _offrotations;
    private Quaternion[] _tpose;

    /// <summary>
    /// Takes the first two transforms, in GetComponentsInChildren order, whose name contains
    /// "Camera". Unit 0 becomes "left" in green and unit 1 "right" in magenta, both measured on
    /// Bones[0]. cameraIsSetup makes Update call this only once.
    /// </summary>
    private void SetupCameraUnits()
    {
        var allCams = GetComponentsInChildren<Transform>();

        cameras = new Transform[2];

        int cnt = 0;
        foreach(var trans in allCams)
        {
            if(cnt < 2 && trans.gameObject.name.Contains("Camera"))
            {
                cameras[cnt++] = trans.gameObject.transform;
            }
        }



        cameraUnits = new CameraUnit[2];
        for(int i = 0; i < cameraUnits.Length; i++)
        {
            cameraUnits[i].cameraID = i == 0 ? "left" : "right";
            cameraUnits[i].boneCamera = cameras[i];
            cameraUnits[i].offsetBone = _puppet.Bones[0];
            cameraUnits[i].color = i == 0 ? Color.green : Color.magenta ;

        }
        cameraIsSetup = true;
    }

    /// <summary>
    /// Buffers are recreated on every enable, so earlier offsets and hip history are discarded.
    /// </summary>
    private void OnEnable() {
        positionOffset = new JalvorixSuit.positionBuffer(10);
        rotationOffset = new JalvorixSuit.positionBuffer(10);
        hipPosHistory = new JalvorixSuit.positionBuffer(120);
    }



    /// <summary>
    /// Swaps only the IDs, so bone transforms and colors stay with their units. Update calls this
    /// once each time flipcameras changes.
    /// </summary>
    public void FlipCameraNames()
    {
        if(cameraUnits.Length == 2)
        {
            var first = cameraUnits[0].cameraID;
            var second = cameraUnits[1].cameraID;

            cameraUnits[0].cameraID = second;
            cameraUnits[1].cameraID = first;
            Debug.Log("Cameras Fliped!");
        }
        else
        {
            Debug.Log("Camera count differs from 2, don't know how to handle :(");
        }
    }

    /// <summary>
    /// With two color keys and two puppet colors, copies each suit color whose time is above zero.
    /// Otherwise it resizes ColorMap to two empty keys and resets the puppet colors, so the next
    /// call can take the copy branch.
    /// </summary>
    private void getColors()
    {
        if(_puppet.Colors.Length == 2 && ColorMap.Length == 2){
            for (int i = 0; i < 2; i++)
            {
                var tempcol = suit.getColor(ColorMap[i]);
                if(tempcol.time > 0)
                {
                     _puppet.Colors[i] = tempcol.color;
                }
            }
        }
        else{
            if(ColorMap.Length != 2)
            {
                ColorMap = new string[2];
            }
            _puppet.Colors = new Color[2];
        }
    }

    /// <summary>
    /// Runs the per-frame posing: camera corrections first, then the current pose, grab handling,
    /// heading, hip placement, history, offset, smoothing and mesh status color.
    /// </summary>
    private void InputUpdate()
    {

        Transform _reference = _puppet.Bone(Puppet.Limp.Hip);

        camera_rewind = Mathf.Clamp(camera_rewind, -1f, -0.01f);


        // Update utility stuff
        update_offrotation_map();


        // Runs before PoseSkeleton below, because camera updates pose the skeleton at the rewind
        // time and move the hip; the later call restores current-time rotations.
        updateCameraUnitOffset();

        

        // Lerping by deltaTime eases rather than snaps: at 60 fps t is about 0.017, so each frame
        // closes roughly 1.7% of the remaining gap.
        applied_Rotation_offset = Quaternion.Lerp(applied_Rotation_offset, offset_Rotation, Time.deltaTime);
        applied_Position_offset = Vector3.Lerp(applied_Position_offset, offset_Position, Time.deltaTime);


        PoseSkeleton();

        // Entering the grab state computes leveling rotations once; leaving it clears them.
        if (GrabState)
        {
            if (!_unroll) newgrabrotations();
        }else
        {
            if (_unroll) clearRotations();
        }

        // APPLY VISION ROTATION OFFSET
        _reference.rotation = applied_Rotation_offset * _reference.rotation;
          
        // Holds the anchor point still by shifting the hip by the anchor's drift. For example, a
        // stored point at (0,0,0) with the anchor now at (0.1,0.02,0) moves the hip by
        // (-0.1,-0.02,0).
        if (Monkey)
        {
            monkeyChangeAge = Mathf.Clamp01(monkeyChangeAge - Time.deltaTime);
            Vector3 mpoffset = monkeyPosition - allMonkeyPoints[monkeybone].position;
            _reference.position += mpoffset;

            int newmonkeybone = LowsetBone();
            if (monkeybone != newmonkeybone && monkeyChangeAge <= 0)
            {
                monkeybone = newmonkeybone;
                monkeyPosition = allMonkeyPoints[monkeybone].position;
                mpoffset = monkeyPosition - allMonkeyPoints[monkeybone].position;
                // Zeroing y pins the new anchor to ground height, so on the next frame a point at
                // y 0.03 pulls the hip down by 0.03.
                monkeyPosition.y = 0;
                _reference.position += mpoffset;
                if (showStepChange)
                {
                    DrawSkeletonDebug(Color.green * 0.8f, 1f);
                    stepcooldown = 1;
                }
                monkeyChangeAge = 0.05f;


            }
        }
        else
        {
            // Without anchoring, the hip stays at its last recorded position and only rotations
            // change.
            _reference.position = hipPosHistory.Last;
        }

        // History is recorded before the camera offset is added, so rewound positions exclude that
        // correction.
        hipPosHistory.Add(_reference.position);
        _reference.position += applied_Position_offset;
        // Smooth time 0.1 and a maximum speed of 1 limit how fast the damped position can follow.
        dampedPosition = Vector3.SmoothDamp(dampedPosition, _reference.position, ref dampedVelocity, 0.1f, 1f, Time.deltaTime);
        if (DampSmoothing)
        {
            _reference.position = dampedPosition;
        }else if (SpringSmoothing)
        {
            // The spring smooths only horizontal motion; the pre-spring height is kept.
            Vector3 newpos = _reference.position;
            float oldY = newpos.y;
            newpos = hipSpring.MoveTowards(_reference.position);
            newpos.y = oldY;
            _reference.position = newpos;

        }

        // The step flash decays four times faster than the camera flash, from 1 to 0 in 0.25
        // instead of 1.
        stepcooldown = Mathf.Clamp01(stepcooldown - Time.deltaTime * 4);
        camrcooldown = Mathf.Clamp01(camrcooldown - Time.deltaTime);

        if (skin)
        {
            if(showSkeletonMesh){
                // Fades from red toward yellow while camrcooldown is high (the factor 1.33 reaches
                // yellow at about 0.75), then toward green by stepcooldown.
                skin.material.color = Color.Lerp(
                    Color.Lerp(Color.red, Color.yellow, camrcooldown * 1.33f),
                    Color.green, 
                    stepcooldown
                );
            }else{
                skin.material.color = Color.clear;
            }
        }

        Debug.DrawLine(_reference.position, _reference.position + offset_Rotation * Vector3.forward, Color.white, 0.1f);
    }

  

    /// <summary>
    /// Order each frame: one-time camera setup, a null-suit guard, posing only when rotations
    /// exist, colors, then camera flipping and foot snapping.
    /// </summary>
    void Update()
    {
        if(!cameraIsSetup) SetupCameraUnits();
        if(suit == null){
            Debug.LogWarning("this sucks not to have a suit");
            return;
        }
        if(suit.rotations.Count > 0){
            InputUpdate();
        }
        getColors();

        if(flipcameras != camerasisflipped){
            FlipCameraNames();
            camerasisflipped = flipcameras;
        }


        _puppet.SnapControl_NofeedSlide(feetsnap, feetangle);
    }

    [ContextMenu("PoseAndFaceTarget")]
    public void PoseAndFaceTarget(Vector3 target, bool face = true)
    {
            Transform _reference = Bone(Puppet.Limp.Hip);
            PoseSkeleton();
            if(face) _reference.position = new Vector3(0, _reference.position.y, 0);
            Vector3 target_offset = target - _reference.position;
            target_offset.y = 0;
            Vector3 facing = defineForward();
            Vector3 forwardness = Quaternion.AngleAxis(-90, Vector3.up) * target_offset ;
            float angle = Vector3.Angle(target_offset, facing) * Mathf.Sign(Vector3.Dot(facing, forwardness));

            Debug.DrawRay(Vector3.zero, forwardness, Color.cyan, 2f);
            Heading = angle;
    }

    [ContextMenu("FaceZ")]
    public void faceZaxis()
    {
        Vector3 target = Bone(Puppet.Limp.Head).forward;
        target.y = 0;
        // The side of the turn, left or right of forward, signs the angle.
        float angle = Vector3.Angle(Vector3.forward, target) * Mathf.Sign(Vector3.Dot(Vector3.Cross(Vector3.forward, target), Vector3.up));
        Heading += angle;

    }

    /// <summary>
    /// Runs before the first Update, so _tpose records the rig's rotations before any sensor
    /// posing.
    /// </summary>
    void Start()
    {
        storeTpose();
        Transform _reference = _puppet.Bone(Puppet.Limp.LeftFoot);
        footplanar = _reference.InverseTransformVector(Vector3.down);
    }

    /// <summary>
    /// Difference of each vector's angle from straight down; for example, 30 and 50 degrees give
    /// 20.
    /// </summary>
    private float verticalDiff(Vector3 vec1, Vector3 vec2)
    {
        float vec_1 = Vector3.Angle(Vector3.down, vec1);
        float vec_2 = Vector3.Angle(Vector3.down, vec2);
        return Mathf.Abs(vec_1 - vec_2);
    }
    private void DrawAxisOnTransform(Transform trans, Color color,float duration)
    {
        Debug.DrawLine(trans.position, trans.position + trans.forward * 0.1f, color, duration);
        Debug.DrawLine(trans.position, trans.position + trans.up * 0.05f, color, duration);
    }
    private void DrawAxis(Vector3 pos, Quaternion rot, Color color, float duration)
    {
        Debug.DrawLine(pos, pos + rot * Vector3.forward* 0.2f, color, duration);
        Debug.DrawLine(pos, pos + rot * Vector3.up * 0.15f, color, duration);
        Debug.DrawLine(pos, pos + rot * Vector3.left * 0.1f, color, duration);
    }

    private void AlignToBodyTo(Transform Body, Transform Align, Transform Target)
    {
        AlignToBodyTo(Body, Align, Target.position, Target.rotation);
    }
    /// <summary>
    /// Rotates Body so that Align takes the target rotation, then translates Body by the remaining
    /// gap. Rotation comes first because it moves Align's position. Align must be a descendant of
    /// Body; otherwise only a log is written and nothing moves.
    /// </summary>
    private void AlignToBodyTo(Transform Body, Transform Align, Vector3 t_position, Quaternion t_rotation)
    {
        if (Align.IsChildOf(Body))
        {
            Quaternion turn = t_rotation * Quaternion.Inverse(Align.rotation);
            Body.rotation = turn * Body.rotation;
            Body.position += t_position - Align.position;
        }
        else
        {
            Debug.Log("align-tranform not a child of body.");
            Debug.Log(Body.name + " : " + Align.name);
        }
    }

    /// <summary>
    /// Returns the index of the non-null point with the smallest local y relative to this object.
    /// Ties keep the earlier index, and 0 is returned if every point is null.
    /// </summary>
    private int LowsetBone()
    {
        float lowest = 10000f;
        int lowestbone = 0;
        for (int i = 0; i < allMonkeyPoints.Length; i++)
        {
            if (allMonkeyPoints[i] != null)
            {
                Vector3 posit = transform.InverseTransformPoint(allMonkeyPoints[i].position);
                float height = posit.y;
                if (height < lowest)
                {
                    lowest = height;
                    lowestbone = i;
                }
            }
        }
        return lowestbone;
    }

    /// <summary>
    /// specialLocalRotation is applied before the sensor rotation and specialRotationAfter after
    /// it, so one acts in the outer frame and the other in the rotated frame.
    /// </summary>
    private Quaternion XboneToZbone(Quaternion rot)
    {
        return Quaternion.Euler(specialLocalRotation) * rot * Quaternion.Euler(specialRotationAfter) ;
    }


    /// <summary>
    /// Rebuilds each bone's correction as a base rotation times _unrollRotations[i]. With SpineMode
    /// 0 only the spine bones get a non-identity base, Euler(-90,90,0). _unrollRotations must
    /// already hold at least one entry per bone.
    /// </summary>
    private void update_offrotation_map()
    {
        _offrotations = new Quaternion[_puppet.Bones.Length];
        _unrollmask = new bool[_puppet.Bones.Length];

        _unrollmask[(int)Puppet.Limp.LeftFoot] = true;
        _unrollmask[(int)Puppet.Limp.RightFoot] = true;
        _unrollmask[(int)Puppet.Limp.Hip] = true;
        _unrollmask[(int)Puppet.Limp.Chest] = true;
        _unrollmask[(int)Puppet.Limp.Stomach] = true;
        _unrollmask[(int)Puppet.Limp.LeftHand] = true;
        _unrollmask[(int)Puppet.Limp.RightHand] = true;
        _unrollmask[(int)Puppet.Limp.LeftShoulder] = true;
        _unrollmask[(int)Puppet.Limp.RightShoulder] = true;

        for (int i = 0; i < _offrotations.Length; i++)
        {
            Quaternion tempor = Quaternion.identity;
            switch ((Puppet.Limp)i)
            {
                case (Puppet.Limp.Hip):
                case (Puppet.Limp.Stomach):
                case (Puppet.Limp.Chest):
                case (Puppet.Limp.Neck):
                case (Puppet.Limp.Head):
                    if (SpineMode == 0)
                    {
                        tempor = tempor * Quaternion.Euler(-90f, 90f, 0f);


                    }else if(SpineMode == 1)
                    {
                        tempor = tempor * Quaternion.Euler(0, 0, 0);


                    }
                    break;
                case (Puppet.Limp.LeftThigh):
                case (Puppet.Limp.LeftShin):
                    if (mixamorig)
                    {
                        tempor = tempor * Quaternion.Euler(0, 0, 0);

                    }
                    break;
                case (Puppet.Limp.LeftFoot):
                    break;
                case (Puppet.Limp.RightFoot):
                    break;
                case (Puppet.Limp.LeftToe):
                    break;
                case (Puppet.Limp.RightThigh):
                    break;
                case (Puppet.Limp.RightShin):
                    break;

            }

            _offrotations[i] = tempor * _unrollRotations[i];
        }

    }
    /// <summary>
    /// Resets unroll rotations to identity and poses. For each masked bone it finds the swing that
    /// turns a chosen local axis (picked by index and rig type) onto world down, stores that swing
    /// in local space and rebuilds the map. An axis already pointing down yields identity.
    /// </summary>
    public void newgrabrotations()
    {
        _unroll = true;
        _unrollRotations = new Quaternion[_puppet.Bones.Length];
        for (int i = 0; i < _unrollRotations.Length; i++)
        {
            _unrollRotations[i] = Quaternion.identity;
        }

        update_offrotation_map();
        PoseSkeleton();

        for (int i = 0; i < _unrollRotations.Length; i++)
        {
            if (_puppet.Bones[i] != null  && _unrollmask[i])
            {
                Vector3 axisvector = Vector3.forward;


                if (mixamorig)
                {
                    if (i == 15 || i == 19)
                        axisvector = footplanar;
                    else if (i >= 13 && i < 21)
                        axisvector = Vector3.up;
                    else if (i >= 0 && i <= 4)
                        axisvector = Vector3.down;
                }
                else
                {
                    if (i == 15 || i == 19)
                        axisvector = Vector3.down;
                    
                    if (i >= 0 && i <= 4)
                        axisvector = Vector3.back;
                }
                Quaternion tempquat = _puppet.Bones[i].rotation;
                Vector3 myvector = tempquat * axisvector;
                Vector3 targetvector = Vector3.down;

                Vector3 crossie = Vector3.Cross(myvector, targetvector);
                float angle = Vector3.Angle(myvector, targetvector);

                Quaternion rotationangle = Quaternion.AngleAxis(angle, crossie);
                Quaternion newrotie = rotationangle * tempquat;

                Vector3 control = _puppet.Bones[i].position;
                Debug.DrawLine(control, control + myvector, Color.cyan, 10);
                Debug.DrawLine(control, control + crossie, Color.red, 10);


                // Stored as a local-space factor because PoseSkeleton multiplies it on the right
                // of the mapped rotation, so the correction follows the sensor's motion.
                _unrollRotations[i] = Quaternion.Inverse(tempquat) * newrotie;




            }
        }
        update_offrotation_map();
    }

    /// <summary>
    /// Makes the old up the new forward and the old forward the new up.
    /// </summary>
    private Quaternion swapZY(Quaternion rot)
    {
        return Quaternion.LookRotation(rot * Vector3.up, rot * Vector3.forward );
    }
    private Quaternion SpineRotate(Quaternion rot)
    {
        return Quaternion.LookRotation(rot * Vector3.down, rot * Vector3.right);
    }


    private Quaternion Armtwist(Quaternion rot)
    {
        return Quaternion.LookRotation(rot * Vector3.down, rot * Vector3.forward);
    }

    /// <summary>
    /// For each bone, reads the sensor named in SensorMap (averaged samples or a time), then
    /// applies SpaceRoll and XboneToZbone. For mixamorig rigs it then remaps axes by index range
    /// (0-4, 5-12, rest) and adds per-bone Euler tweaks on indices 0, 2 and 5.
    /// </summary>
    private Quaternion[] getMappedRotations( float time = 0)
    {
        Quaternion[] newrot = new Quaternion[_puppet.Bones.Length];
        bool[] foundsensor = new bool[_puppet.Bones.Length];
        for (int i = 0; i < newrot.Length; i++)
        {
            if(UseRoationSamples > 1)
            {
                foundsensor[i] = suit.TryGetRotation(SensorMap[i], out newrot[i], UseRoationSamples);
            }
            else
            {
                foundsensor[i] = suit.TryGetRotation(SensorMap[i], time, out newrot[i]);
            }



            newrot[i] = Quaternion.Euler(SpaceRoll) * XboneToZbone(newrot[i]);


            if (mixamorig)
            {
                if (i >= 0 && i <= 4)
                {
                    newrot[i] = SpineRotate(newrot[i]);
                }
                else if (i >= 5 && i <= 12)
                {
                    newrot[i] = Armtwist(newrot[i]);
                }
                else
                {
                    newrot[i] = swapZY(newrot[i]);
                }


                if (i == 0)
                {
                    newrot[i] = newrot[i] * Quaternion.Euler(hipRotation);

                }else if(i == 2)
                {
                    newrot[i] = newrot[i] * Quaternion.Euler(chestRotation);
                }
                else if (i == 5)
                {
                    newrot[i] = newrot[i] * Quaternion.Euler(shoulderRotation);
                }                
            }

        }

        return newrot;
    }
    /// <summary>
    /// Reads the yaw of the applied offset; writing replaces the whole offset with a pure yaw,
    /// which InputUpdate then eases back toward the camera target over time.
    /// </summary>
    public float Heading
    {
        get
        {
            return applied_Rotation_offset.eulerAngles.y;
        }
        set
        {
            applied_Rotation_offset.eulerAngles = new Vector3(0, value, 0);
        }
    }
    /// <summary>
    /// Sums the feet's mean right vector, the negated mean forward of hip, chest and head, and the
    /// arm span rotated 90 degrees about up, then flattens and normalizes the sum. For example, a
    /// left arm along -X and a right arm along +X give an arm term of (0,0,1).
    /// </summary>
    public Vector3 defineForward()
    {
        Vector3 PosUp = (Bone(Puppet.Limp.LeftFoot).up + Bone(Puppet.Limp.RightFoot).up) / 2;
        Vector3 PosForward = (Bone(Puppet.Limp.Hip).forward + Bone(Puppet.Limp.Chest).forward + Bone(Puppet.Limp.Head).forward) / -3;
        Vector3 PosHands = (Bone(Puppet.Limp.LeftHand).up + Bone(Puppet.Limp.LeftLowerArm).up + Bone(Puppet.Limp.LeftUpperArm).up) / 3;
        Vector3 NegHands = (Bone(Puppet.Limp.RightHand).up + Bone(Puppet.Limp.RightLowerArm).up + Bone(Puppet.Limp.RightUpperArm).up) / 3;

        PosUp = (Bone(Puppet.Limp.LeftFoot).right + Bone(Puppet.Limp.RightFoot).right) / 2;
        Vector3 HandAxis = (Bone(Puppet.Limp.LeftHand).position - Bone(Puppet.Limp.LeftUpperArm).position);
        PosHands = HandAxis.normalized;
        HandAxis = (Bone(Puppet.Limp.RightHand).position - Bone(Puppet.Limp.RightUpperArm).position);
        NegHands = HandAxis.normalized;

        Vector3 Armsplain = Quaternion.AngleAxis(90, Vector3.up) * (PosHands + (NegHands * -1)) / 2;

        Debug.DrawLine(Vector3.zero, PosUp, Color.red);
        Debug.DrawLine(Vector3.zero, PosForward, Color.yellow);
        Debug.DrawLine(Vector3.zero, PosHands, Color.magenta);
        Debug.DrawLine(Vector3.zero, NegHands, Color.cyan);
        Debug.DrawLine(Vector3.zero, Armsplain, Color.white);


        Vector3 combinedRotations = PosUp + PosForward + Armsplain;
        combinedRotations.y = 0;
        return combinedRotations.normalized;
    }
    public Transform Bone(Puppet.Limp bone)
	{
		return _puppet.Bones [(int)bone];
	}
		
	/// <summary>
	/// Hip position projected onto the y = 0 plane.
	/// </summary>
	private Vector3 groundposition
	{
		get
		{
			Vector3 gp = Bone (Puppet.Limp.Hip).position;
			gp.y = 0;
			return gp;
		}
	}

    /// <summary>
    /// Zeroes heading and unroll rotations, resets suit velocity and poses, then yaws the hip so
    /// defineForward points along world forward. Each unroll entry is then chosen so that the
    /// current rotation times it equals the stored T-pose rotation. The hip's local position is
    /// restored at the end.
    /// </summary>
    public void TposeCallib()
    {
        Debug.Log("tposecallib");
        _unrollRotations = new Quaternion[_puppet.Bones.Length];
        for (int i = 0; i < _unrollRotations.Length; i++) _unrollRotations[i] = Quaternion.identity;
        update_offrotation_map();
        suit.resetAllVelocity();
        Heading = 0;


        Vector3 endChild = Bone(Puppet.Limp.Hip).localPosition;

        PoseSkeleton();
        Vector3 pos = defineForward();
        Debug.DrawLine(Vector3.zero, pos * 3, Color.magenta, 3);

        // Signed so the turn brings pos onto forward. For example, pos (1,0,0) gives 90 times the
        // sign of its dot with left, -1, so the hip turns -90, taking (1,0,0) to (0,0,1).
        float rot = Vector3.Angle(pos, Vector3.forward) * Mathf.Sign(Vector3.Dot(pos, Vector3.left));
        Bone(Puppet.Limp.Hip).Rotate(Vector3.up,rot,Space.World);
        Debug.DrawLine(groundposition, groundposition + pos, Color.red, 2);
        for (int i = 0; i < (_unrollRotations.Length - 1); i++)
        {
            _unrollRotations[i] = Quaternion.Inverse(Bone((Puppet.Limp)i).rotation) * _tpose[i];
        }
        update_offrotation_map();
        Bone(Puppet.Limp.Hip).localPosition = endChild;
    }


    
    
    /// <summary>
    /// Records world rotations for the first 20 bone indices; entries for null bones keep the
    /// default quaternion value.
    /// </summary>
    private void storeTpose()
    {
        _tpose = new Quaternion[20];

        for (int i = 0; i < 20; i++)
        {
            if (Bone((Puppet.Limp)i) != null)
            {
                _tpose[i] = Bone((Puppet.Limp)i).rotation;
            }
        }
    }

    /// <summary>
    /// Sets each bone with a sensor entry to mapped rotation times correction, stopping one short
    /// of the last bone. Stomach and neck are then set halfway between their neighbors; chest and
    /// head are saved and restored because rotating a parent moves its children in world space.
    /// </summary>
    private void PoseSkeleton(float time = 0f)
    {
        Quaternion[] mappedRotations = getMappedRotations(time);

        for (int i = 0; i < (_puppet.Bones.Length - 1); i++)
        {
            if (_puppet.Bones[i] != null &&  SensorMap[i] != string.Empty)
            {
                _puppet.Bones[i].rotation = mappedRotations[i] * _offrotations[i];
            }
        }

        if (Bone (Puppet.Limp.Stomach)) {
			Quaternion chestrot = Bone (Puppet.Limp.Chest).rotation;
			Bone (Puppet.Limp.Stomach).rotation = Quaternion.Lerp (Bone (Puppet.Limp.Hip).rotation, Bone (Puppet.Limp.Chest).rotation, 0.5f);
			Bone (Puppet.Limp.Chest).rotation = chestrot;
		}

		if (Bone (Puppet.Limp.Neck)) {
			Quaternion headrot = Bone (Puppet.Limp.Head).rotation;
			Bone (Puppet.Limp.Neck).rotation = Quaternion.Lerp (Bone (Puppet.Limp.Chest).rotation, Bone (Puppet.Limp.Head).rotation, 0.5f);
			Bone (Puppet.Limp.Head).rotation = headrot;
		}

    }

    /// <summary>
    /// Same bone filter as PoseSkeleton, but uses the inherited default rotations instead of sensor
    /// data.
    /// </summary>
    private void PoseSkeletonDefault()
    {
        for (int i = 0; i < (_puppet.Bones.Length - 1); i++)
        {
            if (_puppet.Bones[i] != null && SensorMap[i] != String.Empty)
            {
                _puppet.Bones[i].rotation = _defaultRotations[i];
            }
        }
    }
    /// <summary>
    /// Draws a line to every child of each bone, or a short forward stub for leaf bones, visible
    /// for the given duration.
    /// </summary>
    private void DrawSkeletonDebug(Color color,float duration)
    {
        foreach (Transform bone in _puppet.Bones)
        {
            if(bone != null){

                if(bone.childCount > 0){
                    
                    for (int j = 0; j < bone.childCount; j++)
                    {
                        var childpos = bone.GetChild(j).transform.position;
                        Debug.DrawLine(bone.position, childpos,color,duration);
                    }
                }
                else{
                    Debug.DrawLine(bone.position, bone.position + bone.forward * 0.1f,color,duration);
                }
            }
        }
    }

    /// <summary>
    /// Collects the puppet's bones first if none are known, so this can run in the editor; it draws
    /// the same lines as DrawSkeletonDebug, but as gizmos.
    /// </summary>
    private void DrawSkeletonGizmo()
	{

        if (_puppet.Bones == null || _puppet.Bones.Length == 0)
            _puppet.CollectPuppet(this.transform);

        foreach (Transform bone in _puppet.Bones)
        {
            if (bone != null)
            {
                Vector3 myFromPosition = bone.position;
                

                if (bone.childCount > 0 )
                {

                    myFromPosition = bone.GetChild(0).position * 0.1f + myFromPosition * 0.9f;
                    for (int j = 0; j < bone.childCount; j++)
                    {
                        var childpos = bone.GetChild(j).transform.position;
                        Gizmos.DrawLine(bone.position, childpos);
                    }
                }
                else
                {
                    Gizmos.DrawLine(bone.position, bone.position + bone.forward * 0.1f);
                }
            }
        }
	}
	/// <summary>
	/// Editor gizmo hook that draws the skeleton in yellow.
	/// </summary>
	private void OnDrawGizmos()
	{

        Gizmos.color = Color.yellow;


        DrawSkeletonGizmo();
	}
}
