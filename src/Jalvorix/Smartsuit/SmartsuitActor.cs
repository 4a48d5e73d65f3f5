using Jalvorix.Smartsuit.Networking;
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    [AddComponentMenu("Smartsuit/SmartsuitActor")]
    public class SmartsuitActor : Smartsuit
    {
        public event ActorEvent OnActorStart;
        public bool ActorStarted => actorStarted;

        bool actorStarted = false;

        /// <summary>
        /// If this is true the actor will pick up an unused Smartsuits.
        /// If it is false, more actors may pick up the same Smartsuit.
        /// </summary>
        [Tooltip("If this is true the actor will pick up an unused Smartsuits. If it is false, more actors may pick up the same Smartsuit.")]
        public bool autoSelectUnique = true;

        /// <summary>
        /// If true it will use humanoid animator ignoring custom bone mapping.
        /// </summary>
        [Tooltip("If true it will use humanoid animator ignoring custom bone mapping.")]
        public bool useHumanoidBones = true;

        /// <summary>
        /// Bone mapping to use when humanoid bones is false
        /// </summary>
        [Tooltip("Bone mapping to use when humanoid bones is false")]
        [SerializeField]
        protected BoneMapping boneMapping;

        /// <summary>
        ///  <see cref="SmartsuitBoneSelectMenu"/> for index ordering
        /// </summary>
        [HideInInspector]
        internal Quaternion[] poseOffsets;

        internal BodyPose tpose;

        /// <summary>
        /// always update the next incoming timestamp
        /// </summary>
        float previousTimestamp = -1;

		/// <summary>
		/// Changing the hub forces initialization again on the next frame. Setting the same ID does
		/// nothing.
		/// </summary>
		public void SetHubId(string hubId)
        {
            if (HubID != hubId)
            {
                this.HubID = hubId;
                Initialize();
            }
        }

        public Transform Bone(HumanBodyBones bone)
        {
            // With no mapping, the actor's own transform is returned so callers still get a usable
            // object.
            if (boneMapping.Bones == null)
                return transform;

            return boneMapping.Bones[(int)bone];
        }
        internal void AssumeTPose()
        {
            tpose.applyPoseTo(boneMapping.Bones);
        }

        /// <summary>
        /// Checks all other actors in the scene, to see if any have assigned this hub ID (suit serial). if so, then fail
        /// </summary>
        /// <param name="suitname"></param>
        /// <returns></returns>
        internal override bool CanSelectSmartsuit(string suitname)
        {
            // When uniqueness is off, any suit can be shared by several actors.
            if (!autoSelectUnique)
                return true;

            var all = GameObject.FindObjectsOfType<SmartsuitActor>();

            foreach (var actor in all)
                if (actor.HubID == suitname && actor != this)
                    return false;

            return true;
        }

		private void Awake()
		{
            if (autoSelect)
                HubID = "unset";
        }

		/// <summary>
		/// Bones have to be resolved before the T-pose is stored, because InitializeTpose reads
		/// boneMapping.Bones.
		/// </summary>
		public new void Start()
        {
            base.Start();

            if (useHumanoidBones)
                InitializeAvatarBones(transform);

            InitializeTpose();

            if (OnActorStart!= null)
                OnActorStart();

            actorStarted = true;
        }

        new protected void OnDestroy()
        {
            base.OnDestroy();
        }

        internal void InitializeAvatarBones(Transform root)
        {
            var animator = root.GetComponent<Animator>();
            // Humanoid bones replace the serialized mapping only when the Animator has a valid
            // human avatar. Otherwise the mapping is left as it is.
            if (useHumanoidBones && animator != null && animator.avatar != null && animator.isHuman && animator.avatar.isValid)
            {
                for (int i = 0; i < boneMapping.Bones.Length; i++)
                    boneMapping.Bones[i] = animator.GetBoneTransform((HumanBodyBones)i);
            }
            

            for (int i = 0; i < boneMapping.Bones.Length; i++)
            {
                if (boneMapping.Bones[i] == null)
                {
                    Debug.Log(((HumanBodyBones)i).ToString() + " was not found for " + root.name);
                }
            }
        }

        private void InitializeTpose()
        {
            tpose = new BodyPose();

            tpose.store(boneMapping.Bones);

            tpose.forward = transform.forward;

            // Offsets from the stored rest pose to the suit's reference T-pose. Each one is
            // applied after a sensor rotation to get the bone rotation.
            poseOffsets = tpose.ExtractRotationOffsets(ReferenceSpace.SmartsuitTpose());
        }

        protected override void OnSmartsuitData(ref Frame hub)
        {
            // downstreams workaround to avoid problems caused by timestamps 
            if (!hub.state.isPlayback && previousTimestamp > hub.timestamp && Mathf.Abs(previousTimestamp - hub.timestamp) < 5.0f)
            {
                return;
            }
            previousTimestamp = hub.timestamp;

            Quaternion ActorRot = transform.rotation;
            // Bones with no sensor keep the default Quaternion value here.
            Quaternion[] rotations = new Quaternion[poseOffsets.Length];

            int spine1Count = 0;  // Average Hip & Chest
            int spine2Count = 0; // Hip/Chest -> *flip* Average -> Regular All sensors are *Flipped* in format 14

            for (int i = 0; i < CurrentState.sensors.Length; i++)
            {
                int addr = CurrentState.sensors[i].addr;
                int BoneIdx = Smartsuit.boneIndexforAddr(addr);

                Quaternion rot = ActorRot * CurrentState.sensors[i].UnityQuaternion;

                if (BoneIdx < rotations.Length)
                {
                    if (BoneIdx == 0)
                    {
                        spine1Count++;
                        if (spine1Count > 1)
                            rot = Quaternion.Lerp(rotations[BoneIdx], rot, 1f / spine1Count);
                    }

                    if (BoneIdx == 8)
                    {
                        spine2Count++;
                        if (spine2Count > 1)
                            rot = Quaternion.Lerp(rotations[BoneIdx], rot, 1f / spine2Count);
                    }

                    rotations[BoneIdx] = rot;

                }
            }

            if (spine1Count > 1)
            {
                // When two or more hip or chest sensors were averaged, the result is rotated 180°
                // about Z.
                rotations[0] *= Quaternion.Euler(0f, 0f, 180f);
            }

            // Bones 7 and 9 are interpolated halfway between their neighbours. This overwrites any
            // sensor value they were given.
            rotations[7] = Quaternion.Lerp(rotations[0], rotations[8], 0.5f);
            rotations[9] = Quaternion.Lerp(rotations[8], rotations[10], 0.5f);

            for (int i = 0; i < poseOffsets.Length; ++i)
            {
                if (boneMapping.Bones[i] != null)
                {
                    boneMapping.Bones[i].rotation = rotations[i] * poseOffsets[i];
                }
            }

            if (Bone(HumanBodyBones.Hips))
            {
                Vector3 Position = tpose.hip;

                // These are the firmware versions that support the no-bodymodel mode
				// mode is on, one of the sensors is working. ie they are on the body
				// internal support for body mode parsing is versions >= 5
				// this is a special case where we need to double check that profile. like the suit is running the body mode
				if (!SuitIds.WiFiAPI.SupportsNoBodymodel || (SuitIds.WiFiAPI.SupportsNoBodymodel && CurrentState.isRunningBodyModel))
                { 
                    if (CurrentState.sensors.Length > 0)
                    {
                        // pelvis is not returning correctly is 0,0,0,0,0,0,0 . thus we can artificially check for it
                        var pelvis = CurrentState.sensors[0].UnityPosition;
                        var pelvisposition = transform.TransformPoint(pelvis);
                        // A NaN position means the pelvis data is invalid, so the hips fall back
                        // to the stored T-pose hip.
                        if (float.IsNaN(pelvisposition.x) ||
                            float.IsNaN(pelvisposition.y) ||
                            float.IsNaN(pelvisposition.z) )
                        {
                            // fall back to the t-pose height
                            Position = tpose.hip;
                        }
                        else
                        {
                            // all systems go!
                            Position = pelvisposition;
                        }
                    }
                }

                Bone(HumanBodyBones.Hips).position = Position;
			}
        }

        internal Vector3 Forward()
        {
            if (CurrentState.sensors.Length > 0)
            {
                // Flattened onto the ground plane. Pointing straight up would give a zero vector.
                Vector3 forward = CurrentState.sensors[0].UnityQuaternion * Vector3.forward;
                forward.y = 0;
                return forward.normalized;
            }
            return Bone(HumanBodyBones.Hips).forward;
        }
    }
}
