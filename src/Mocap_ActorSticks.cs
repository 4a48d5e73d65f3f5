/*
 * Builds a stick-figure skeleton for an actor of a given height. It starts as a table of
 * BoneSticks with one entry per Puppet.Limp value, each holding a length, an offset from its
 * parent bone, and a facing and roll direction. MakeGameObjects turns that table into a parented
 * Transform hierarchy. CreatePuppet then bends the shins and lower arms and wraps the root in a
 * Puppet. DrawSticks traces a run of sticks as debug lines.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public partial class Mocap_ActorSticks : MonoBehaviour
{
    public partial struct BoneStick
    {
        public float Length;
        /// <summary>
        /// Position is used as an offset from the parent bone's position; Direction and
        /// RollDirection become the forward and up axes of the bone's rotation.
        /// </summary>
        public Vector3 Position, Direction, RollDirection;
    }
    BoneStick[] _sticks;

    /// <summary>
    /// The two directions must not be parallel, or the up axis is undefined; every stick built in
    /// init_sticklimps uses a perpendicular pair.
    /// </summary>
    static Quaternion rotationOfStick(BoneStick stick)
    {
        return Quaternion.LookRotation(stick.Direction, stick.RollDirection);
    }


    // Start is called before the first frame update
    void Start()
    {   
        // Builds the default 1.8-unit skeleton under this object's own transform.
        _sticks = init_sticklimps();
        MakeGameObjects(_sticks, transform);
    }

    //this function returns a Transform[] of gameobjects (not instantiated, just made) with their position and orientations set according to sticks[]
    static Transform[] MakeGameObjects(BoneStick[] sticks, Transform root)
    {
        Transform[] ObjectsOut = new Transform[sticks.Length];

        for (int i = 0; i < ObjectsOut.Length; i++)
        {
            // Each object is named after the Limp value whose number equals its index, so the
            // array and the enum must line up.
            string name = ((Puppet.Limp) i).ToString();
            var boneObj = new GameObject(name);
            ObjectsOut[i] = boneObj.transform;            
        }

       
        // Stops before the final index, so that bone gets no ParentOfBone lookup; index 21 is
        // attached to root below instead.
        for (int i = 0; i < ObjectsOut.Length - 1; i++)
        {
            ObjectsOut[i].parent = ObjectsOut[(int)Puppet.ParentOfBone((Puppet.Limp) i)];
            // The offset is added to the parent's current world position. A parent moved or
            // rotated later carries its already attached children with it, so each child keeps its
            // offset from the parent.
            ObjectsOut[i].position =  ObjectsOut[i].parent.position + sticks[i].Position;
            ObjectsOut[i].rotation =  rotationOfStick(sticks[i]);
        }

        // Placing this bone at root's origin moves every bone already attached beneath it along
        // with it.
        ObjectsOut[21].parent = root;
        ObjectsOut[21].localPosition = Vector3.zero;

        return ObjectsOut;  
    }


    static BoneStick[] init_sticklimps(float ActorHeight = 1.8f)
    {
        // GetValues returns the values sorted, so the array size is the highest Limp value plus
        // one; this requires the values to run from zero without gaps.
        int _sticksLength = (int)System.Enum.GetValues(typeof(Puppet.Limp)).Cast<Puppet.Limp>().Last() + 1;
        BoneStick[] _sticks = new BoneStick[_sticksLength];

        float footSize = 0.12f;
        float toeSize = ActorHeight / 7.5f; 
        
        float hipsWidth = 0.25f;
        float chestWidth = 0.4f;
        
        float headSize = ActorHeight * 0.1f;
        float ankleHeight = ActorHeight * 0.02f;
        float footHeight = ActorHeight * 0.05f;

        // spine: 3 full-sized sticks ending with 2 small ones at a point determined by the shoulders I created for IK
        float hipsHeight = ActorHeight * 0.5f - footHeight;

        // With the default height of 1.8, footHeight is 0.09, so hipsHeight is 0.81, and toeSize
        // is 0.24. The spine then gets 1.8 - 0.81 - 0.12 - 0.24 = 0.63, split into 0.189, 0.252
        // and 0.189.
        float height_spine = ActorHeight - hipsHeight - footSize - toeSize;
        float height_spine0 = height_spine * 0.3f;
        float height_spine1 = height_spine * 0.4f;
        float height_spine2 = height_spine - height_spine0 - height_spine1;

        float shouldersWidth = ActorHeight * 0.1f;
        // With height 1.8 this is (1.8 - 0.4) / 2 - 0.18 = 0.52, halved for each upper and lower
        // arm stick.
        float height_spine_s = (ActorHeight - chestWidth) / 2.0f - shouldersWidth;

        // halflength of main leg section
        float halflength_leg = hipsHeight / 2f;

        // sticks up and down the limp axis decending from the head of the main spine stick[3]
        float spine3StartHeight = hipsHeight + footHeight;

        // hips
        _sticks[(int)Puppet.Limp.Hip] = new BoneStick(height_spine0, Vector3.up * spine3StartHeight, Vector3.up, Vector3.back);
        // The hip starts 0.9 up for height 1.8. Each later spine stick is offset straight up by
        // the length of the stick before it, so it starts at that stick's tip.
        _sticks[(int)Puppet.Limp.Stomach] = new BoneStick(height_spine2, Vector3.up * height_spine0, Vector3.up, Vector3.back);
        _sticks[(int)Puppet.Limp.Chest] = new BoneStick(height_spine1, Vector3.up * height_spine2, Vector3.up, Vector3.back);

        _sticks[(int)Puppet.Limp.Neck] = new BoneStick(footSize, Vector3.up * height_spine1, Vector3.up, Vector3.back);
        _sticks[(int)Puppet.Limp.Head] = new BoneStick(toeSize, Vector3.up * footSize, Vector3.up, Vector3.back);

        // right leg index 13, 14, 15, 16
        // leg1
        _sticks[(int)Puppet.Limp.LeftThigh] = new BoneStick(halflength_leg, Vector3.left * hipsWidth / 2f, Vector3.down, Vector3.left);//13
        // The shin is offset by the thigh's length, so it starts at the thigh's tip; with height
        // 1.8 each leg section is 0.405.
        _sticks[(int)Puppet.Limp.LeftShin] = new BoneStick(halflength_leg, Vector3.down * halflength_leg, Vector3.down, Vector3.left);//14
        _sticks[(int)Puppet.Limp.LeftFoot] = new BoneStick(headSize, Vector3.down * halflength_leg, Vector3.forward, Vector3.up);//15
        // leg 2
        _sticks[(int)Puppet.Limp.LeftToe] = new BoneStick(ankleHeight, Vector3.down * footHeight + Vector3.forward * headSize, Vector3.forward, Vector3.up);//16

        // left leg index 17, 18, 19, 20
        // leg1
        _sticks[(int)Puppet.Limp.RightThigh] = new BoneStick(halflength_leg, Vector3.right * hipsWidth / 2f, Vector3.down, Vector3.right);//17
        _sticks[(int)Puppet.Limp.RightShin] = new BoneStick(halflength_leg, Vector3.down * halflength_leg, Vector3.down, Vector3.right);//18
        _sticks[(int)Puppet.Limp.RightFoot] = new BoneStick(headSize, Vector3.down * halflength_leg, Vector3.forward, Vector3.up);//19
        // leg 2
        _sticks[(int)Puppet.Limp.RightToe] = new BoneStick(ankleHeight, Vector3.down * footHeight + Vector3.forward * headSize, Vector3.forward, Vector3.up);//20

        //right arm first size sticks
        _sticks[(int)Puppet.Limp.LeftShoulder] = new BoneStick(chestWidth / 2f, Vector3.up * height_spine1, Vector3.left, Vector3.up);
        // The upper arm is offset by the shoulder's length, chestWidth / 2, so it starts at the
        // shoulder's tip.
        _sticks[(int)Puppet.Limp.LeftUpperArm] = new BoneStick(height_spine_s / 2f, Vector3.left * chestWidth / 2f, Vector3.left, Vector3.up); 
        _sticks[(int)Puppet.Limp.LeftLowerArm] = new BoneStick(height_spine_s / 2f, Vector3.left * height_spine_s / 2f, Vector3.left, Vector3.up);//7
        _sticks[(int)Puppet.Limp.LeftHand] = new BoneStick(headSize / 2f, Vector3.left * height_spine_s / 2f, Vector3.left, Vector3.up);//8

        //left arm first size sticks
        _sticks[(int)Puppet.Limp.RightShoulder] = new BoneStick(chestWidth / 2f, Vector3.up * height_spine1, Vector3.right, Vector3.up);
        _sticks[(int)Puppet.Limp.RightUpperArm] = new BoneStick(height_spine_s / 2f, Vector3.right * chestWidth / 2f, Vector3.right, Vector3.up);
        _sticks[(int)Puppet.Limp.RightLowerArm] = new BoneStick(height_spine_s / 2f, Vector3.right * height_spine_s / 2f, Vector3.right, Vector3.up);
        _sticks[(int)Puppet.Limp.RightHand] = new BoneStick(headSize / 2f, Vector3.right * height_spine_s / 2f, Vector3.right, Vector3.up);

        return _sticks;
    }


    public static Puppet CreatePuppet(Transform root, float height)
    {
        var limpsticks = init_sticklimps(height);
        var boneTransforms = MakeGameObjects(limpsticks, root);

        // These local rotations replace the rotations MakeGameObjects gave these bones with a 10
        // degree turn about the local Y axis, in opposite senses on each side; child bones turn
        // with them.
        boneTransforms[(int)Puppet.Limp.LeftShin].localRotation = Quaternion.Euler(0, -10, 0);
        boneTransforms[(int)Puppet.Limp.RightShin].localRotation = Quaternion.Euler(0, 10, 0);
        boneTransforms[(int)Puppet.Limp.RightLowerArm].localRotation = Quaternion.Euler(0, -10, 0);
        boneTransforms[(int)Puppet.Limp.LeftLowerArm].localRotation = Quaternion.Euler(0, 10, 0);

        return new Puppet(root);
    }
    
    /// <summary>
    /// Walks sticks starti to endi inclusive. Each start is the previous stick's start plus its
    /// Position, which matches the hierarchy only where each stick's parent is the one before it.
    /// Returns the start of stick returni; a negative returni means endi, and one outside the range
    /// leaves startp.
    /// </summary>
    Vector3 DrawSticks(Vector3 startp, int starti, int endi, int returni)
    {
        Vector3 prev = startp;
        Vector3 ret = startp;

        if (returni < 0)
        {
            returni = endi;
        }

        for (int i = starti; i < endi + 1; i++)
        {
            Vector3 p1 = prev + _sticks[i].Position;
            Vector3 p2 = p1 + _sticks[i].Direction.normalized * _sticks[i].Length;

            // Red marks each stick's start, yellow runs along Direction for Length, and blue shows
            // a 0.1-long roll axis.
            Debug.DrawRay(p1, Vector3.one, Color.red);
            prev = p1;
            Debug.DrawLine(p1, p2, Color.yellow);
            Debug.DrawRay(p1, (_sticks[i].RollDirection) * 0.1f, Color.blue);
            if (i == returni)
            {
                ret = prev;
            }
        }
        return ret;
    }
    void DrawSticks()
    {
    }
    // Update is called once per frame
    void Update()
    {

    }
}
