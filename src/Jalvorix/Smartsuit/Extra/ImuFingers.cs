/*
 * Drives hand and finger bones from IMU sensor rotations in incoming frames. Start finds the
 * Animator on the linked actor, and PopulateHands maps two hands of five digits, three phalanges
 * each, through HumanBodyBones offsets. Each received frame calls UpdateHand twice: array index 0
 * reads branch 1 and index 1 reads branch 3, both at HandIndexOnBranch. UpdateHand finds the hand
 * sensor and up to five finger sensors by address in currentState and gives them to the hand's
 * Update with imuInfluence. UpdateDigit turns one sensor rotation into rotations for all three
 * phalanges of a digit.
 */
using UnityEngine;

/*
 * This is a brute force approach to using imu rotation to replicate the joint space of the hand bones.
 * Results are OK but not at all optimal. Better would be to take the y axis rotation at the proximal bone, 
 * then the z axis rotation of both Intermediate phalanges and Distal ones.
 * Copy rotation of Proximal bone to third bone (hand to index finger base for example) to imitate carpometacarpal rotation (right?)
 */

namespace Jalvorix.Smartsuit.Extra
{
    public partial class imuFinger : SmartsuitLinked<Smartsuit>
    {
        Animator animator;

        IMUHand[] hands;

        partial struct IMUHand
        {
            public Transform hand;
            public IMUDigit[] Digits;
        }

        struct IMUDigit
        {
            public Transform[] phalanx;
            public Vector3 rotationAxis;
            public Vector3 localUp;
            public bool thumb;
        }

        /// <summary>
        /// Position of the hand sensor on its branch; its address is branch * 32 + this value, and
        /// the next five addresses are the digits.
        /// </summary>
        public byte HandIndexOnBranch = 0x04;
        public float imuInfluence = .333f;
        
        static Vector3 rotationAxis = Vector3.left;

        void Start()
        {
            animator = actor.GetComponent<Animator>();

            PopulateHands();
        }

        [ContextMenu("PopulateHands")]
        void PopulateHands()
        {
            hands = new IMUHand[2];
            for(int hIdx = 0; hIdx < 2; hIdx++)
            {
                // RightHand directly follows LeftHand in HumanBodyBones, so index 0 maps to the
                // left hand and index 1 to the right.
                hands[hIdx].hand = animator.GetBoneTransform(HumanBodyBones.LeftHand + hIdx);
                hands[hIdx].Digits = new IMUDigit[5];

                for (int dId = 0; dId < 5; dId++)
                {
                    hands[hIdx].Digits[dId].phalanx = new Transform[] { null, null, null };
                    hands[hIdx].Digits[dId].rotationAxis = Vector3.left;

                    for (int bId = 0; bId < 3; bId++)
                    {
                        // Finger bones run thumb to little finger, three per finger, left hand
                        // before right. Hand 1, finger 2, bone 2 is 15 + 6 + 2 = 23 steps past
                        // LeftThumbProximal, which is RightMiddleDistal.
                        HumanBodyBones bone = HumanBodyBones.LeftThumbProximal + (hIdx * 15) + (dId * 3) + bId;
                        hands[hIdx].Digits[dId].phalanx[bId] = animator.GetBoneTransform(bone);
                    }

                    // Stores the proximal bone's -Z axis in hand space, so UpdateDigit can rebuild
                    // it as the hand moves.
                    hands[hIdx].Digits[dId].localUp = hands[hIdx].hand.InverseTransformVector(hands[hIdx].Digits[dId].phalanx[0].rotation * new Vector3(0,0,-1));
                    hands[hIdx].Digits[dId].thumb = (dId == 0 ? true : false);
                }
            }
        }

        static readonly Quaternion IMU2Unity = Quaternion.Euler(90f, 180f, 0f); //wont this get you if there's an upside down mocap device?
        static readonly Vector3 imuTurn = new Vector3(0,0,90f);

        /// <summary>
        /// The digit struct is a copy, but phalanx is an array reference, so the rotations set here
        /// still reach the bones.
        /// </summary>
        static void UpdateDigit(Transform hand, IMUDigit digit, Quaternion quat, float moveInfluence = 1.0f)
        {
            Vector3 direction = (digit.phalanx[0].position - hand.position).normalized;
            Vector3 upAxis = hand.rotation * digit.localUp;

            Vector3 orthoHandNormal = Vector3.Cross(direction, upAxis);
            Vector3 orthoRotAxis =  quat * new Vector3(0, -1, 0);

            // Puts the sensor's -Y axis into the plane of the finger direction and up axis; its
            // angle from up measures the bend.
            Vector3 projected = Vector3.ProjectOnPlane(orthoRotAxis, orthoHandNormal);
            Vector3 axis = digit.rotationAxis;
            float rotation = Vector3.Angle(upAxis, projected);

            // Turns the 0 to 180 angle into a bend around the axis. Projected along the finger
            // gives 0, projected along up gives -90, and projected straight back gives 270 - 90 =
            // 180.
            if (Vector3.Dot(direction, projected) < 0) rotation = (270.0f) - rotation;
            else rotation -= 90.0f;

            Quaternion forwardRot = Quaternion.LookRotation(direction, upAxis) * IMU2Unity; //Like Normal Unity quat (forward pointing the right way)
            Quaternion bone1Rot = forwardRot * Quaternion.AngleAxis(rotation, axis);

            // Rotation left over between the sensor and the bend-only pose; the medial bone takes
            // it in full.
            Quaternion hschange = (quat * Quaternion.Inverse(bone1Rot));

            // Only values below 1 blend toward identity; values of 1 or more keep the full change.
            if (moveInfluence < 1) hschange = Quaternion.Lerp(Quaternion.identity, hschange, moveInfluence);

            forwardRot = hschange * forwardRot;

            // The proximal bone gets a fraction of the bend and the distal bone a multiple of it,
            // with a separate pair of factors for the thumb.
            float median = (digit.thumb) ? 0.1f : 0.5f;
            float distalian = (digit.thumb) ? 2f : 1.33f;

            digit.phalanx[0].rotation = forwardRot * Quaternion.AngleAxis(rotation * median, axis);
            digit.phalanx[1].rotation = hschange* bone1Rot;
            digit.phalanx[2].rotation = forwardRot * Quaternion.AngleAxis(rotation * distalian, axis);
        }

        public override void FrameReceived(ref Frame hub)
        {
            base.FrameReceived(ref hub);
            UpdateHand(0, 1, HandIndexOnBranch);
            UpdateHand(1, 3, HandIndexOnBranch);
        }

        public float handRotation;

        void UpdateHand(int righthand, byte branch, byte position)
        {
            // Branch 1 with position 4 gives hand address 36, and digits at 37 to 41 because max
            // is exclusive.
            int add = branch * 32 + position;
            int max = add + 6;

            Quaternion imu = Quaternion.identity;
            // Slots with no matching sensor keep the default Quaternion value, not identity.
            Quaternion[] extra = new Quaternion[5];
            bool havehand = false; int counted = 0;


            Quaternion correction = Quaternion.Euler(imuTurn);

            // Hand 0, read from branch 1, gets an extra 180 degree roll about Z on its finger
            // sensors.
            if (righthand == 0) correction *= Quaternion.Euler(0, 0, 180f);

            for (int i = 0; i < currentState.sensors.Length; i++)
            {
                byte sensorAddress = currentState.sensors[i].addr;
                if (sensorAddress == add)
                {
                    // handRotation adds a roll in degrees about Z to the hand sensor only; if two
                    // sensors share the address, the later one wins.
                    imu = currentState.sensors[i].UnityQuaternion * Quaternion.Euler(0, 0, handRotation);
                    havehand = true;
                }
                else if (sensorAddress > add && sensorAddress < max)
                {
                    // Address 37 gives 5 - 4 - 1 = 0, the first digit slot.
                    int idx = (sensorAddress % 32) - position - 1;
                    if (idx >= 0 && idx < 5)
                    {
                        extra[idx] = (currentState.sensors[i].UnityQuaternion * correction);
                        counted++;
                    }
                }
            }


            // Finger sensors are dropped for this frame unless the hand's own sensor was found.
            if (havehand)
            {
                hands[righthand].Update(imu, extra, imuInfluence);
            }
        }
    }
}
