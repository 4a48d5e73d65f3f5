/*
 * Binds a humanoid rig to 21 fixed bone slots and 11 control handles, then moves pose data between
 * them in either direction. Init fills Bones from a humanoid Animator avatar or, failing that,
 * from child transforms named after the Limp values. It then records rest positions in root space,
 * builds IKLimp chains on the hands and feet and creates the handle GameObjects under the root.
 * Each Update either snaps the handles onto the bones when Master is set, or drives the bones from
 * the handles through ApplyControls, which rotates the spine directly and solves the limbs with
 * IKLimp. The static Retarget methods copy a source puppet's handles or bone rotations onto
 * another puppet, scaling heights by the ratio of the two hips' rest heights. Init must run before
 * the other instance methods, and StorePose before RestorePose.
 */
using System.Linq;
using UnityEngine;

[System.Serializable]
public partial class Puppet
{

    /// <summary>
    /// Checked in Update: when true the handles follow the bones, otherwise the bones follow the
    /// handles.
    /// </summary>
    public bool Master;
    /// <summary>
    /// Eleven handle transforms indexed by Handle, created by CreateControlBones as children of the
    /// root.
    /// </summary>
    public Transform[] Controllers;
    /// <summary>
    /// Twenty-one bone slots indexed by Limp values 0 to 20; a slot stays null when the rig has no
    /// matching bone.
    /// </summary>
    public Transform[] Bones;
    /// <summary>
    /// Built by SetupLimps in ikLimp order: 0 right arm, 1 left arm, 2 right leg, 3 left leg.
    /// </summary>
    public IKLimp[] Limps;
    public JalvorixFace Face;
    /// <summary>
    /// Each bone's local rotation as captured by CollectPuppet, indexed by Limp.
    /// </summary>
    Quaternion[] _defualtRotations;
    /// <summary>
    /// Snapshot written by StorePose and read by RestorePose: per-bone local rotations, plus the
    /// hip's world position in FkHipPos.
    /// </summary>
    Quaternion[] FkLimpRot;
    /// <summary>
    /// _defaultPositions holds rest positions in the root's local space, indexed by Limp; the
    /// target and forward arrays hold 11 entries indexed by Handle and are filled by Retarget.
    /// </summary>
    Vector3[] _defaultPositions, _targetPositions, _forwardPositions;
    Vector3 FkHipPos;
    /// <summary>
    /// Init allocates two entries; Retarget makes the destination share the source's array.
    /// </summary>
    public Color[] Colors;
    /// <summary>
    /// Entry i is the Limp index of the bone that Handle i drives, so the order of this table must
    /// match the Handle enum.
    /// </summary>
    protected static int[] handlemap = new int[] { 0, //Hip
                                                   2, // chest
                                                   4, // head
                                                   10,// r - upperarm
                                                   12,// r - hand 
                                                   6, // l - uppperarm
                                                   8, // l - hand
                                                   17,// r -up-thigh
                                                   19,// r - foot
                                                   13,// l- thight
                                                   15 // l- foot
                                                 };



    /// <summary>
    /// Values double as Bones indexes and, in the naming-convention path of CollectPuppet, as the
    /// transform names searched for.
    /// </summary>
    public enum Limp
    {
        Hip,                //0
        Stomach,            //1
        Chest,              //2
        Neck,               //3
        Head,               //4
        LeftShoulder,       //5
        LeftUpperArm,       //6
        LeftLowerArm,       //7    
        LeftHand,           //8  
        RightShoulder,      //9
        RightUpperArm,      //10
        RightLowerArm,      //11
        RightHand,          //12   
        LeftThigh,          //13
        LeftShin,           //14
        LeftFoot,           //15
        LeftToe,            //16
        RightThigh,         //17
        RightShin,          //18
        RightFoot,          //19
        RightToe,           //20   
        /// <summary>
        /// Has no slot in Bones, which holds 21 entries; ParentOfBone returns it for Hip and for
        /// itself.
        /// </summary>
        Root,               //21
    }

    /// <summary>
    /// Order matches handlemap; the names also become the handle GameObject names and are matched
    /// against bone names in CreateControlBones.
    /// </summary>
    public enum Handle
    {
        Hip,//0
        Chest,//1
        Head, //2

        RightUpperArm, //3
        RightHand, //4

        LeftUpperArm, //5
        LeftHand, // 6

        RightThigh, // 7
        RightFoot, // 8


        LeftThigh, // 9
        LeftFoot // 10

    }


    /// <summary>
    /// One weight per handle, each clamped to 0–1; Init allocates it with handlemap's length.
    /// </summary>
    private float[] _weights;

    public enum HandState { skinpose, Closed }




    /// <summary>
    /// Gives the index order of the Limps array.
    /// </summary>
    enum ikLimp { RightArm, LeftArm, RightLeg, LeftLeg }

    /// <summary>
    /// Leaves Bones and Controllers null, so isReady stays false until Init runs.
    /// </summary>
    public Puppet()
    {

    }

    public Puppet(Transform root)
    {
        Init(root);
    }
    // New global weights stuff
    public void setWeight(Handle handle, float weight)
    {
        // Writes only when the array has one entry per handle; with a differently sized array the
        // call does nothing.
        if (_weights.Length == handlemap.Length) _weights[(int)handle] = Mathf.Clamp01(weight);
    }

    public float getWeight(Handle handle)
    {
        return _weights[(int)handle];
    }


    /// <summary>
    /// Reverse lookup through handlemap: Limp.RightHand (12) is found at index 4 and returns
    /// Handle.RightHand.
    /// </summary>
    public static Handle controllerOfbone(Limp limp)
    {
        for (int i = 0; i < handlemap.Length; i++)
        {
            if (handlemap[i] == (int)limp)
            {
                // Entry i of handlemap is the bone of handle i. Bones with no handle fall through to
                // Hip.
                return (Handle)i;
            }
        }

        return Handle.Hip;
    }

    public static Limp boneOfcontroller(Handle handle)
    {
        // Example: Handle.LeftHand (6) reads handlemap[6] = 8, which is Limp.LeftHand.
        if (handlemap != null) return (Limp)handlemap[(int)handle];
        return Limp.Hip;
    }


    public Vector3 getDefaultPosition(Handle handle)
    {
        // Converts the handle to its bone first, so the result is that bone's rest position in
        // root space.
        return getDefaultPosition(boneOfcontroller(handle));
    }

    public Vector3 getDefaultPosition(Limp limp)
    {
        // Returns zero until CollectPuppet has allocated the array.
        if (_defaultPositions != null)
        {
            return _defaultPositions[(int)limp];
        }
        return Vector3.zero;
    }

    public Vector3 getTargetPosition(Handle handle)
    {
        if (_targetPositions != null)
        {
            return _targetPositions[(int)handle];
        }
        return Vector3.zero;
    }

    public void setTargetPosition(Handle handle, Vector3 pos)
    {
        // Allocated lazily with one slot per handle; an existing array of any other length is
        // replaced and its values are dropped.
        if (_targetPositions == null || _targetPositions.Length != 11)
        {
            _targetPositions = new Vector3[11];
        }
        _targetPositions[(int)handle] = pos;
    }

    public void setForwardPosition(Handle handle, Vector3 pos)
    {
        if (_forwardPositions == null || _forwardPositions.Length != 11)
        {
            _forwardPositions = new Vector3[11];
        }
        _forwardPositions[(int)handle] = pos;
    }

    public Vector3 getForwardPosition(Handle handle)
    {
        if (_forwardPositions != null)
        {
            return _forwardPositions[(int)handle];
        }
        return Vector3.zero;
    }

    public bool isReady
    {
        get
        {

            // Checks only that both arrays exist and are non-empty, not that every slot holds a
            // transform.
            if (this.Controllers == null || Controllers.Length == 0) return false;
            if (Bones == null || Bones.Length == 0) return false;
            return true;
        }
    }
    
    // Initiate from Root
    public void Init(Transform root)
    {   
        // Order matters: CollectPuppet must fill Bones before SetupLimps builds chains from them
        // and before CreateControlBones matches handle names against bone names.
        Colors = new Color[2];
        _weights = new float[handlemap.Length];
        CollectPuppet(root);
        SetupLimps();


        // These need to be pulled from the root controller
        this.Controllers = this.CreateControlBones(root);

        Face = default(JalvorixFace);

    }


    public void CollectPuppet(Transform root)
    {

        // Sized for Limp values 0 to 20; Limp.Root gets no slot.
        Bones = new Transform[21];
        _defaultPositions = new Vector3[21];
        _defualtRotations = new Quaternion[21];
        // GetComponentsInChildren includes root itself, so the root can also match a Limp name.
        Transform[] allChildren = root.GetComponentsInChildren<Transform>();

        Animator animator = root.GetComponent<Animator>();
        // The avatar path is taken only for a valid humanoid avatar; any other rig is mapped by
        // transform name.
        if (animator != null && animator.avatar != null && animator.isHuman && animator.avatar.isValid)
        {
            Debug.Log("Using Avatar to map puppet");
            // uses Avatar list to load
            Bones[0] = animator.GetBoneTransform(HumanBodyBones.Hips);

            Bones[1] = animator.GetBoneTransform(HumanBodyBones.Spine);
            Bones[2] = animator.GetBoneTransform(HumanBodyBones.Chest);
            Bones[3] = animator.GetBoneTransform(HumanBodyBones.Neck);
            Bones[4] = animator.GetBoneTransform(HumanBodyBones.Head);

            Bones[5] = animator.GetBoneTransform(HumanBodyBones.LeftShoulder);
            Bones[6] = animator.GetBoneTransform(HumanBodyBones.LeftUpperArm);
            Bones[7] = animator.GetBoneTransform(HumanBodyBones.LeftLowerArm);
            Bones[8] = animator.GetBoneTransform(HumanBodyBones.LeftHand);

            Bones[9] = animator.GetBoneTransform(HumanBodyBones.RightShoulder);
            Bones[10] = animator.GetBoneTransform(HumanBodyBones.RightUpperArm);
            Bones[11] = animator.GetBoneTransform(HumanBodyBones.RightLowerArm);
            Bones[12] = animator.GetBoneTransform(HumanBodyBones.RightHand);

            Bones[13] = animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg);
            Bones[14] = animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg);
            Bones[15] = animator.GetBoneTransform(HumanBodyBones.LeftFoot);
            Bones[16] = animator.GetBoneTransform(HumanBodyBones.LeftToes);

            Bones[17] = animator.GetBoneTransform(HumanBodyBones.RightUpperLeg);
            Bones[18] = animator.GetBoneTransform(HumanBodyBones.RightLowerLeg);
            Bones[19] = animator.GetBoneTransform(HumanBodyBones.RightFoot);
            Bones[20] = animator.GetBoneTransform(HumanBodyBones.RightToes);


            // Every bone, RightToes (20) included, gets its rest position and rotation.
            for (int i = 0; i < Bones.Length; i++)
            {
                // Skips empty slots, since GetBoneTransform returns null for optional bones the
                // avatar does not map, such as Neck, the shoulders or the toes.
                if (Bones[i] == null) continue;
                _defaultPositions[i] = root.InverseTransformPoint(Bones[i].position);
                _defualtRotations[i] = Bones[i].localRotation;// relative to parent
            }



        }
        else
        {
            Debug.Log("Using naming convention to map puppet");
            for (int i = 0; i < Bones.Length; i++)
            {
                // Looks for a transform named exactly like the Limp value, e.g. "LeftUpperArm" for
                // slot 6.
                string name = ((Limp)i).ToString();


                // The loop does not stop at a match, so when several transforms share the name the
                // last one in GetComponentsInChildren order wins.
                foreach (Transform child in allChildren)
                {
                    if (child.name == name)
                    {
                        Bones[i] = child;
                        _defaultPositions[i] = root.InverseTransformPoint(child.position);
                        _defualtRotations[i] = child.localRotation;// relative to parent
                    }
                }


            }
        }


        // Missing bones are only logged, leaving their slots null.
        for (int i = 0; i < Bones.Length; i++)
        {
            if (Bones[i] == null)
            {
                Debug.Log(((Limp)i).ToString() + " was not found for " + root.name);
            }

        }
    }

    public void StorePose()
    {

        if (Bones != null && Bones.Length > 0)
        {
            // Reallocated on each call, so the snapshot length equals Bones.Length, which
            // RestorePose checks before using it.
            FkLimpRot = new Quaternion[Bones.Length];

            for (int i = 0; i < Bones.Length; i++)
            {
                if (Bones[i] != null)
                {
                    FkLimpRot[i] = Bones[i].localRotation;
                }
            }

            // Only the hip's position is stored; every other bone is restored by rotation alone.
            if (Bones[0] != null) FkHipPos = Bones[0].position;
        }
        else
        {
            Debug.LogWarning("Bones empty, did not Store pose.");
        }
    }


    public void RestorePose(float weight)
    {
        // A mask of 1 for every bone, so each bone moves toward the snapshot by the same weight.
        float[] fullMask = new float[Bones.Length];
        for (int i = 0; i < fullMask.Length; i++) fullMask[i] = 1f;
        RestorePose(weight, fullMask);
    }



    public void RestorePose(float weight, float[] mask)
    {
        weight = Mathf.Clamp01(weight);
        // Needs a StorePose snapshot of the same length as Bones.
        if (Bones != null && Bones.Length > 0 && FkLimpRot.Length == Bones.Length)
        {
            // A short mask is padded with zeros, so bones past its end stay where they are.
            if (mask.Length < Bones.Length)
            {
                float[] temp = new float[Bones.Length];
                for (int i = 0; i < mask.Length; i++)
                {
                    temp[i] = mask[i];
                }
                mask = temp;
            }

            for (int i = 0; i < Bones.Length; i++)
            {
                if (Bones[i] != null)
                {
                    // The blend factor is weight times the bone's mask: weight 0.5 with mask 0.5
                    // moves a bone a quarter of the way back to its stored rotation.
                    Bones[i].localRotation = Quaternion.Lerp(Bones[i].localRotation, FkLimpRot[i], weight * mask[i]);
                }
            }

            if (Bones[0] != null)
            {
                // The hip position uses mask[0], the same entry that weights the hip rotation.
                Bones[0].position = Vector3.Lerp(Bones[0].position, FkHipPos, weight * mask[0]);
            }
        }
        else
        {
            Debug.LogWarning("Bones empty, can not Restore pose.");
        }

    }

    public Vector3 getIKcenter()
    {
        // Averages the end bone of every chain in Limps, which SetupLimps sets to the hands and
        // feet.
        Vector3 average = Vector3.zero;
        int count = 0;
        foreach (IKLimp limp in Limps)
        {
            average += limp.BoneEnd.position; count++;
        }

        return average / count;
    }





    public void SetupLimps()
    {
        // Chains are built only for a full 21-slot array; otherwise Limps keeps whatever it held
        // before.
        if (Bones.Length == 21)
        {
            Limps = new IKLimp[4];
            // Each IKLimp is given the end bone of its chain; the slot numbers follow ikLimp, not
            // the order of these lines.
            Limps[1] = new IKLimp("LeftArm", Bones[(int)Limp.LeftHand]);
            Limps[0] = new IKLimp("RightArm", Bones[(int)Limp.RightHand]);
            Limps[3] = new IKLimp("LeftLeg", Bones[(int)Limp.LeftFoot]);
            Limps[2] = new IKLimp("RightLeg", Bones[(int)Limp.RightFoot]);
        }


        Debug.Log("bones initiated");
    }

    public Transform[] CreateControlBones(Transform root)
    {

        // One handle per Handle value, named after it with a ":Control" suffix.
        Transform[] handles = new Transform[11]; // the master control bones for animating the puppet

        for (int i = 0; i < handles.Length; i++)
        {
            string name = ((Handle)i).ToString();
            Transform bone = root;

            int index = -1;
            // Matching compares transform names, so on an avatar-mapped rig with differently named
            // bones a handle may find no bone.
            if (Bones != null && Bones.Length == 21)
            {
                for (int j = 0; j < Bones.Length; j++)
                {
                    // The index check stops the search at the first bone whose name equals the
                    // Handle name.
                    if (index == -1 && Bones[j] != null && Bones[j].name == name)
                    {
                        bone = Bones[j];
                        index = j;
                    }
                }
            }

            GameObject handle = new GameObject(name + ":Control");
            // Setting parent keeps the new object's world position, so a handle with no matching
            // bone stays at the world origin with identity rotation until SnapControl or Retarget
            // moves it.
            handle.transform.parent = root;
            if (bone != root)
            {
                handle.transform.position = bone.position;
                handle.transform.rotation = bone.rotation;
            }
            handles[i] = handle.transform;
        }

        return handles;
    }


    void copyTransform(Transform from, Transform to)
    {
        // Copies world position and rotation, and does nothing when either side is null.
        if (to == null || from == null) return;

        to.position = from.position;
        to.rotation = from.rotation;
    }

    void copyTransform(Handle from, Limp to)
    {
        if (this.isReady) copyTransform(Controllers[(int)from], Bones[(int)to]);
    }


    void copyTransform(Limp from, Handle to)
    {
        copyTransform(Bones[(int)from], Controllers[(int)to]);
    }


    void copyRotation(Handle from, Limp to)
    {
        // Copies world rotation only, leaving the bone's position to its parent chain.
        if (!this.isReady) return;
        if (Controllers[(int)from] == null || Bones[(int)to] == null) return;
        Bones[(int)to].rotation = Controllers[(int)from].rotation;
    }

    Vector3 getPosition(Limp bone)
    {
        // Returns zero for an empty slot.
        if (Bones[(int)bone] != null) return Bones[(int)bone].position;
        return Vector3.zero;
    }
    Vector3 getLocalPosition(Limp bone)
    {
        if (Bones[(int)bone] != null) return Bones[(int)bone].localPosition;
        return Vector3.zero;
    }

    Vector3 getPosition(Handle control)
    {
        if (Controllers[(int)control] != null) return Controllers[(int)control].position;
        return Vector3.zero;
    }

    Quaternion getRotation(Handle control)
    {
        if (Controllers[(int)control] != null) return Controllers[(int)control].rotation;
        return Quaternion.identity;
    }

    public Transform Bone(Limp bone)
    {
        // Returns null for a bone the rig lacks.
        return Bones[(int)bone];
    }

    /// <summary>
    /// This is a less snappy version for sliding feet
    /// </summary>
    /// <param name="threshold_dist"></param>
    /// <param name="thresold_angle"></param>
    public void SnapControl_NofeedSlide(float threshold_dist, float thresold_angle)
    {

        // Like SnapControl, except that the foot handle lower in local y stays put while it is
        // within both thresholds of its bone, so a planted foot ignores small bone motion.
        for (int i = 0; i < Controllers.Length; i++)
        {
            if (Controllers[i] != null && handlemap[i] >= 0 && Bones[handlemap[i]] != null)
            {
                if (i == (int)Handle.LeftFoot || i == (int)Handle.RightFoot)
                {
                    // getLowestFoot returns a Handle compared here against the loop index; the
                    // other foot falls through to the ordinary snap below.
                    if ((int)getLowestFoot() == i)
                    {
                        // Get the distance of the two
                        Vector3 diff = Controllers[i].position - Bones[handlemap[i]].position;
                        float distance = diff.magnitude;
                        float angle = Quaternion.Angle(Controllers[i].rotation, Bones[handlemap[i]].rotation);


                        // Example: thresholds 0.05 and 10 with the bone 0.02 away and turned 4
                        // degrees leave the handle in place; a bone 0.06 away makes it snap in
                        // both position and rotation.
                        if (distance < threshold_dist && angle < thresold_angle)
                        {
                            // Do nothing as the distance and rotational movement at the pivot is below the threshold
                            continue;
                        }
                        else
                        {
                            Controllers[i].position = Bones[handlemap[i]].position;
                            Controllers[i].rotation = Bones[handlemap[i]].rotation;
                        }

                        continue;

                    }
                }

                // Every handle other than the lowest foot is snapped fully.
                Controllers[i].position = Bones[handlemap[i]].position;
                Controllers[i].rotation = Bones[handlemap[i]].rotation;
            }
        }
    }

    public void SnapControl()
    {

        // Puts every handle on its mapped bone in world space; a handle whose bone slot is null is
        // left where it is.
        for (int i = 0; i < Controllers.Length; i++)
        {
            if (Controllers[i] != null && handlemap[i] >= 0 && Bones[handlemap[i]] != null)
            {
                Controllers[i].position = Bones[handlemap[i]].position;
                Controllers[i].rotation = Bones[handlemap[i]].rotation;
            }
        }
    }

    public void SnapControl(Handle handle, bool andRotation = true)
    {
        // Position is always copied; rotation only when andRotation is true.
        int i = (int)handle;
        if (Controllers[i] != null && handlemap != null && handlemap[i] >= 0 && Bones[handlemap[i]] != null)
        {
            Controllers[i].position = Bones[handlemap[i]].position;
            if (andRotation) Controllers[i].rotation = Bones[handlemap[i]].rotation;
        }
    }




    public void ApplyControls()
    {
        // Parents are set before their children because these rotations are written in world
        // space, and changing a parent afterwards would turn the child again.
        copyTransform(Handle.Hip, Limp.Hip);


        // The stomach gets the rotation halfway between the hip and chest handles, spreading the
        // bend over two bones.
        if (Bones[1] != null)
            Bones[1].rotation = Quaternion.Lerp(getRotation(Handle.Hip), getRotation(Handle.Chest), 0.5f);
        copyRotation(Handle.Chest, Limp.Chest);

        // The neck is likewise set halfway between the chest and head handles; the test uses
        // Unity's object truthiness, false for null or destroyed objects.
        if (Bones[3])
            Bones[3].rotation = Quaternion.Lerp(getRotation(Handle.Chest), getRotation(Handle.Head), 0.5f);
        copyRotation(Handle.Head, Limp.Head);


        // Limb chains are solved last, after the hip and chest that carry them have been placed.
        applyCtrlLeftArm();
        applyCtrlRightArm();
        applyCtrlLeftLeg();
        applyCtrlRightLeg();
    }

    void applyCtrlLeftArm()
    {
        // Skipped while the chain's IKLimp reports it is not initiated.
        if (Limps[1].isInitiated)
        {
            // Hint point for the solve: 0.4 along the upper-arm handle's forward from the current
            // upper-arm bone, plus 0.1 along the hand handle's local -x; the right arm mirrors
            // both x offsets.
            Vector3 predictB = getPosition(Limp.LeftUpperArm) +
                getRotation(Handle.LeftUpperArm) * new Vector3(-0.001f, 0.0f, 0.4f) +
                getRotation(Handle.LeftHand) * new Vector3(-0.1f, 0.0f, 0.0f);

            // Solves toward the hand handle's world position; the hand's rotation is copied
            // afterwards so it ends with the handle's world rotation whatever the solve did to the
            // bones above it.
            Limps[1].Solve(getPosition(Handle.LeftHand), predictB, true, 0f);

            copyRotation(Handle.LeftHand, Limp.LeftHand);
        }
    }

    void applyCtrlRightArm()
    {
        if (Limps[0].isInitiated)
        {
            Vector3 predictA = getPosition(Limp.RightUpperArm) +
                getRotation(Handle.RightUpperArm) * new Vector3(0.001f, 0.0f, 0.4f) +
                getRotation(Handle.RightHand) * new Vector3(0.1f, 0.0f, 0.0f);

            Limps[0].Solve(getPosition(Handle.RightHand), predictA, true, 0f);
            copyRotation(Handle.RightHand, Limp.RightHand);
        }
    }



    void applyCtrlLeftLeg()
    {
        // Works on Limps[2], the chain SetupLimps builds on the right foot, with the right thigh
        // and right foot handles.
        if (Limps[2].isInitiated)
        {
            // Unlike the arms, the sideways part of the hint comes from the foot bone's current
            // forward, not from a handle's rotation.
            Vector3 predictB = getPosition(Limp.RightThigh) +
                getRotation(Handle.RightThigh) * new Vector3(-0.001f, 0.0f, 0.4f) +
                Bones[(int)Limp.RightFoot].forward * 0.1f;

            Limps[2].Solve(getPosition(Handle.RightFoot), predictB, true, 0f);

            copyRotation(Handle.RightFoot, Limp.RightFoot);
        }
    }

    void applyCtrlRightLeg()
    {
        // Works on Limps[3], the chain built on the left foot, with the left thigh and left foot
        // handles.
        if (Limps[3].isInitiated)
        {
            Vector3 predictA = getPosition(Limp.LeftThigh) +
                getRotation(Handle.LeftThigh) * new Vector3(0.001f, 0.0f, 0.4f) +
                Bones[(int)Limp.LeftFoot].forward * 0.1f;

            Limps[3].Solve(getPosition(Handle.LeftFoot), predictA, true, 0f);
            copyRotation(Handle.LeftFoot, Limp.LeftFoot);
        }
    }






    public void Destroy()
    {
        // Destroys only the handle GameObjects; the bones and the Controllers array itself are
        // left in place.
        foreach (Transform t in Controllers)
        {
            if (t != null) Object.Destroy(t.gameObject);
        }
        Debug.Log("Puppet Destroied");
    }


    public static Handle rootOfHandle(Handle handle)
    {
        // Parent of each handle in the control hierarchy: torso handles chain back to Hip, upper
        // arms hang from Chest, hands from their upper arm, and thighs and feet directly from Hip.
        // No root has a higher index than its handle, which Retarget relies on.
        switch (handle)
        {
            case Handle.Hip: return Handle.Hip;
            case Handle.Chest: return Handle.Hip;
            case Handle.Head: return Puppet.Handle.Chest;
            case Puppet.Handle.LeftUpperArm: return Puppet.Handle.Chest;
            case Puppet.Handle.RightUpperArm: return Puppet.Handle.Chest;
            case Puppet.Handle.RightHand: return Puppet.Handle.RightUpperArm;
            case Puppet.Handle.LeftHand: return Puppet.Handle.LeftUpperArm;
            case Handle.RightThigh: return Handle.Hip;
            case Handle.RightFoot: return Handle.Hip;
            case Handle.LeftThigh: return Handle.Hip;
            case Handle.LeftFoot: return Handle.Hip;
        }
        return Handle.Hip;
    }


    public static Limp ParentOfBone(Limp limp)
    {
        // The listed cases override the default; without them LeftShoulder (5) would give Head (4)
        // and LeftThigh (13) would give RightHand (12).
        switch (limp)
        {

            case Limp.Root: return Limp.Root;
            case Limp.Hip: return Limp.Root;
            case Limp.LeftShoulder: return Limp.Chest;
            case Limp.RightShoulder: return Limp.Chest;
            case Limp.LeftThigh: return Limp.Hip;
            case Limp.RightThigh: return Limp.Hip;
            // The previous enum value: LeftHand (8) gives LeftLowerArm (7), RightToe (20) gives
            // RightFoot (19).
            default: return (Limp)(int)(limp - 1);
        }
    }




    public float controlScale(Handle handle)
    {
        // Rest distance from the handle's bone to its root handle's bone, in root space: with the
        // chest at (0, 1.3, 0) and the hip at (0, 1, 0), Chest gives 0.3.
        Vector3 defA = getDefaultPosition(handle);
        Vector3 defB = getDefaultPosition(Puppet.rootOfHandle(handle));
        // Hip is its own root, so it is measured from the root origin instead: a hip resting at
        // (0, 1, 0) gives 1.
        if (handle == Handle.Hip) defB = Vector3.zero;
        Vector3 dif = defA - defB;
        return dif.magnitude;
    }


    public static Quaternion Redirect(Quaternion rotation, Vector3 forward, Vector3 point)
    {
        // The rotation that turns forward onto point, about the axis of their cross product by the
        // angle in degrees between them.
        Vector3 axis = Vector3.Cross(forward, point);
        float angle = Vector3.Angle(forward, point);

        return Quaternion.AngleAxis(angle, axis);
    }

    /// <summary>
    /// Gets the lowest foot of the puppet.
    /// </summary>
    /// <returns>The lowest foot.</returns>
    public Puppet.Handle getLowestFoot()
    {
        // Compares the local y of the two foot handles; on a tie RightFoot is returned.
        Vector3 left = Controllers[(int)Puppet.Handle.LeftFoot].localPosition;
        if (left.y < Controllers[(int)Puppet.Handle.RightFoot].localPosition.y)
        {
            return Puppet.Handle.LeftFoot;
        }
        return Puppet.Handle.RightFoot;
    }



    /// <summary>
    /// Retarget the specified a captured Master puppet onto a Dest puppet.
    /// </summary>
    /// <param name="dest">Dest.</param>
    /// <param name="orig">Orig.</param>
    public static void Retarget(ref Puppet dest, ref Puppet orig)
    {
        // Writes only dest's handles; a non-Master dest then moves its bones onto them through
        // ApplyControls in Update.
        if (dest.isReady && orig.isReady)
        {
            // The objective here is to copy each and every 'handle' from the original to the destination, but with an adjustmen


            // 0: hip, 1: chest, 2: head,  3:r.arm, 4:r.hand, 5:l.arm, 6:l.hand,  7:r.f.thigh, 8:r.foot, 9:l.f.thigh, 10:l.food

            float[] footLock = new float[11] { 1f, 1f, 1f, 1f, 0f, 1f, 0f, 0f, 0f, 0f, 0f };


            // footLock above is the per-handle blend between copying the source's local position
            // (0) and rebuilding it from dest's proportions (1); feet are recomputed in the loop,
            // and the thighs stay at 0.
            Transform[] bd = dest.Controllers;     // bones on dest
            Transform[] bo = orig.Controllers;     // bones on orig

            Transform WorldRootD = dest.Controllers[0].parent;
            Transform WorldRootO = orig.Controllers[0].parent;


            // Get the scalar diference inbetween the two.
            Vector3 defaultScalarD = dest.getDefaultPosition(Limp.Hip);
            Vector3 defaultScalarO = orig.getDefaultPosition(Limp.Hip);


            // Ratio of the two hips' rest heights: 0.9 for dest and 1.0 for orig gives 0.9.
            float scalarDifference = (defaultScalarD.y / defaultScalarO.y);


            Vector3 offset = Vector3.zero;

            // bone[1] --- target --- target + forward


            for (int i = 0; i < bo.Length; i++)
            {
                // Handles are processed in index order and each non-hip root has a lower index, so
                // bd[r] below already holds its retargeted position.
                Handle handle = (Handle)i;
                // this is the distance between bone[i] and it's parent :: same in both Orig and Dest, just needed for IK retarget
                float distD = dest.controlScale(handle);

                // this is the distance between bone[i] and it's parent Orig and Dest, same in both Orig and Dest, needed for ScaleFix
                float distO = orig.controlScale(handle);

                // this is scale different inbetween the two controlScale
                float scaleFix = distD / distO;
                // these are IK components :: recalculated every time a cc bone is checked

                int parent = (int)rootOfHandle(handle);

                // Offset of the source handle from its root handle in local space, then rescaled
                // by the ratio of the two rigs' rest lengths for this handle.
                Vector3 T = (bo[i].localPosition - bo[parent].localPosition);
                Vector3 Tnormal = T;
                Vector3 Tscaled = Tnormal * scaleFix;  // scaled by Scalefix to the Options control scale.

                // Stored so the IK branch below can read it back through getForwardPosition.
                dest.setForwardPosition(handle, Tscaled); // returns local position for 'forward'


                dest.setTargetPosition(handle, bo[i].localPosition); // as a backup



                // compose is the unscaled source position, used where footLock is 0.
                Vector3 compose = bo[i].localPosition;
                Vector3 Target = compose;



                // The hip keeps x and z and scales only y: a source hip at (0.2, 1.1, 0) with
                // ratio 0.9 lands at (0.2, 0.99, 0).
                if (i == 0) // Snap hip
                {

                    Transform bone = bd[0];
                    Vector3 BonesPosition = bo[i].localPosition;
                    BonesPosition.y = BonesPosition.y * scalarDifference;

                    Vector3 T_hip = bone.localPosition - BonesPosition;

                    offset = T_hip;

                    Target = BonesPosition;
                    footLock[i] = 1f;



                }
                else // IK
                {



                    // Target is rebuilt from dest's already placed root handle plus the rescaled
                    // offset.
                    int r = (int)rootOfHandle(handle);
                    if (r > 0) Debug.DrawLine(dest.Controllers[r].position, orig.Controllers[r].position, Color.white);

                    // Get the rotation offset of the root for this bone chain.


                    Vector3 rootTransformPositionWV_D;
                    rootTransformPositionWV_D = bd[r].localPosition;

                    Vector3 forward = (rootTransformPositionWV_D + dest.getForwardPosition(handle) * 1f);


                    Target = forward;

                    if (handle == Puppet.Handle.LeftHand)
                    {
                        Debug.DrawLine(bd[r].localPosition, forward, Color.blue);
                        Debug.DrawLine(forward, compose, Color.green);
                    }




                    // Feet blend by source foot height: 0 at or below the source's rest foot
                    // height, 1 at dest's rest hip height. With rest foot 0.1, hip 0.9 and the
                    // foot at 0.5, footLock is 0.5.
                    if (handle == Puppet.Handle.LeftFoot || handle == Puppet.Handle.RightFoot)
                    {
                        float minHeight = orig.getDefaultPosition(handle).y;
                        float maxHeight = dest.getDefaultPosition(Puppet.Limp.Hip).y;

                        footLock[i] = Mathf.InverseLerp(minHeight, maxHeight, compose.y);
                    }

                    // Hands always take the rebuilt target.
                    if (handle == Puppet.Handle.LeftHand || handle == Puppet.Handle.RightHand)
                    {
                        footLock[i] = 1f;
                        // Draw
                        Debug.DrawRay(compose, Vector3.down, Color.red);
                        Debug.DrawRay(forward, Vector3.down, Color.yellow);
                        Debug.DrawLine(compose, forward * scaleFix, Color.magenta);
                    }


                }

                Debug.DrawLine(WorldRootD.InverseTransformPoint(Target), WorldRootD.InverseTransformPoint(compose), Color.green * 0.33f);
                // Blends the copied and rebuilt positions by footLock; rotation is copied
                // unchanged from the source handle.
                Vector3 final_ = Vector3.Lerp(compose, Target, footLock[i]);


                if (bd[i] != null)
                {
                    bd[i].localPosition = final_;
                    bd[i].localRotation = orig.Controllers[i].localRotation;
                }

            }
            // Assigns the same array object, so later changes to either puppet's colors show in
            // both.
            dest.Colors = orig.Colors;
        }
        else
        {
            Debug.Log("Puppets not ready");
        }
    }


    /// <summary>
    /// Retarget the specified dest and orig over an additive rotation.
    /// </summary>
    /// <param name="dest">Destination.</param>
    /// <param name="orig">Original.</param>
    public static void Retarget(ref Puppet dest, ref Puppet orig, bool simplere)
    {

        // We want to use Local Space here to make things much easier!!
        //Use the positions and forwards already calculated to determine where the next step should be
        if (dest.isReady && orig.isReady)
        {

            // Places only the hip with the hip-height ratio, then copies bone rotations rather
            // than handle positions.
            Transform bd_hip = dest.Controllers[(int)Handle.Hip];
            Vector3 bp_hip = orig.Controllers[(int)Handle.Hip].localPosition;

            Vector3 destHipPos = dest.getDefaultPosition(Limp.Hip);
            Vector3 origHipPos = orig.getDefaultPosition(Limp.Hip);
            float scaleFix = (destHipPos.y / origHipPos.y);



            // Factor for Height difference
            bp_hip.y *= scaleFix;

            // The hip handle is placed first and the hip bone moved onto it in world space, so
            // SnapControl below sees the new hip.
            bd_hip.localPosition = bp_hip;

            dest.Bone(Limp.Hip).position = bd_hip.position;

            // Redirect all Controllers
            for (int i = 0; i < orig.Bones.Length; i++)
            {
                // Local rotations are copied unchanged for every slot both rigs have, so the pose
                // matches only as far as the two rigs' rest orientations match.
                if (orig.Bones[i] != null && dest.Bones[i] != null)
                {
                    Quaternion redirect = orig.Bones[i].localRotation;
                    dest.Bones[i].localRotation = redirect;
                }
            }


            // The handles are snapped to the copied pose. The head handle then takes the source's
            // local rotation, and the neck, if the rig has one, is set to the midpoint.
            dest.SnapControl();
            // Overrides the snapped head handle with the source head handle's local rotation.
            dest.Controllers[(int)Handle.Head].localRotation = orig.Controllers[(int)Handle.Head].localRotation;


            if (dest.Bones[3])
                dest.Bones[3].rotation = Quaternion.Lerp(dest.getRotation(Handle.Chest), dest.getRotation(Handle.Head), 0.5f);
            dest.Bone(Limp.Head).rotation = dest.Controllers[(int)Handle.Head].rotation;


            Handle[] foots = { Puppet.Handle.LeftFoot, Puppet.Handle.RightFoot };

            for (int i = 0; i < 2; i++)
            {
                int ft = (int)foots[i];

                float minHeight = orig.getDefaultPosition((Handle)ft).y;
                float maxHeight = dest.getDefaultPosition(Puppet.Limp.Hip).y;

                Vector3 origFootPos = orig.Controllers[ft].localPosition;
                // 0 at or below the source's rest foot height, rising to 1 at dest's rest hip
                // height.
                float footLock = Mathf.InverseLerp(minHeight, maxHeight, origFootPos.y);

                Vector3 destFootPos = dest.Controllers[ft].localPosition;

                // Near the ground the foot handle takes the source's local position; higher up it
                // keeps dest's snapped position. This must follow SnapControl, which would
                // otherwise overwrite it.
                dest.Controllers[ft].localPosition = Vector3.Lerp(origFootPos, destFootPos, footLock);
            }

            // Only the legs are re-solved toward the adjusted foot handles; the arms keep the
            // copied rotations.
            dest.applyCtrlLeftLeg();
            dest.applyCtrlRightLeg();
        }
        else
        {
            Debug.Log("Puppets not ready");
        }
    }




    /// <summary>
    /// Retarget the specified dest and orig over an additive rotation.
    /// </summary>
    /// <param name="dest">Destination.</param>
    /// <param name="orig">Original.</param>
    public static void RetargetSimple(ref Puppet dest, ref Puppet orig)
    {

        // We want to use Local Space here to make things much easier!!
        if (dest.isReady && orig.isReady)
        {

            // Copies bone local rotations only, with no hip placement, scaling or handle update.
            Transform WorldRootD = dest.Controllers[0].parent;
            Transform WorldRootO = orig.Controllers[0].parent;





            Vector3 offset = Vector3.zero;

            // Redirect all Controllers
            for (int i = 0; i < orig.Bones.Length; i++)
            {
                if (orig.Bones[i] != null && dest.Bones[i] != null)
                {
                    Quaternion redirect = orig.Bones[i].localRotation;
                    dest.Bones[i].localRotation = redirect;

                }

            }
        }
        else
        {
            Debug.Log("Puppets not ready");
        }
    }


    // changes the puppet poses
    public void swapXY(bool rotationsAlso)
    {
        // Remaps every local position from (x, y, z) to (-x, z, y): (1, 2, 3) becomes (-1, 3, 2).
        // Bones keep their rotations.
        Vector3 fwd = Vector3.up;
        Vector3 up = Vector3.forward;

        foreach (Transform t in Bones)
        {
            if (t == null) continue;
            Vector3 p = t.localPosition;
            Quaternion r = t.localRotation;
            t.localPosition = new Vector3(-p.x, p.z, p.y);
        }



        for (int i = 0; i < Controllers.Length; i++)
        {

            Vector3 p = Controllers[i].localPosition;
            Quaternion r = Controllers[i].localRotation;

            Controllers[i].localPosition = new Vector3(-p.x, p.z, p.y);

            if (rotationsAlso)
            {
                // LookRotation(r·forward, r·up) rebuilds r itself, so each handle gets its old
                // local rotation as a world rotation, rolled about its own z axis by 180° for Hip,
                // Chest and Head and by -90° for the rest.
                if (i <= (int)Handle.Head)
                {
                    Controllers[i].rotation = Quaternion.LookRotation(r * up, r * fwd) * Quaternion.AngleAxis(180f, Vector3.forward);
                }
                else
                {
                    Controllers[i].rotation = Quaternion.LookRotation(r * up, r * fwd) * Quaternion.AngleAxis(-90f, Vector3.forward);

                }
            }
        }


        // Rest positions get the same remap, so controlScale and the retarget heights stay
        // consistent with the moved transforms.
        for (int i = 0; i < _defaultPositions.Length; i++)
        {
            Vector3 p = _defaultPositions[i];
            _defaultPositions[i] = new Vector3(-p.x, p.z, p.y);
        }


    }

    public void lineUp(bool drawaxis = false)
    {
        Color col = Color.yellow;

        foreach (Transform t in Bones)
        {
            if (t != null)
            {
                Vector3 mid = t.position;
                // Draw a line...
                if (t.childCount > 0)
                {
                    // Axis rays start 10% of the way toward the first child; a bone with no
                    // children draws a one-unit line along its forward instead.
                    mid = (t.GetChild(0).position * 0.1f + mid * 0.9f);
                    for (int i = 0; i < t.childCount; i++)
                    {
                        Vector3 child = t.GetChild(i).transform.position;
                        Debug.DrawLine(t.position, child, col);
                    }

                }
                else
                {
                    Debug.DrawLine(t.position, t.position + t.forward, col);
                }

                if (drawaxis)
                {
                    Debug.DrawRay(mid, t.forward * 0.1f, Color.cyan);
                    Debug.DrawRay(mid, t.up * 0.1f, Color.green);
                    Debug.DrawRay(mid, -t.right * 0.1f, Color.magenta);
                }
            }
        }
    }

    public void Update()
    {
        // Only logs; the update still runs when the puppet is not ready.
        if (!isReady) Debug.Log("not ready");
        // A Master puppet pulls its handles onto its animated bones, where Retarget reads them;
        // any other puppet pushes its handles onto its bones.
        if (Master)
        {
            SnapControl();
        }
        else
        {
            ApplyControls();
        }
    }
}
