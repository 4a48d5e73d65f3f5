/*
 * Rescales a humanoid avatar's bones so each one matches a set of body dimensions. Once the
 * skeleton is available, through the SmartsuitActor or else the Animator, it measures each bone's
 * bind-pose length to a point in the bone's own space and stores those lengths as the starting
 * Body. Refresh copies a Body from the body model into the per-bone lengths and tints the
 * renderer. It then sets each bone's uniform scale to target over current length, repositions the
 * hips and upper legs, sizes the feet and helper geometry, and raises OnRescale. Bone
 * initialization must finish before Refresh, because Bones, feet and the property block are
 * created there.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.Rendering;


namespace Jalvorix.Smartsuit {
    public partial class ScaleAvatar : MonoBehaviour {



        [SerializeField] private SmartsuitActor actor;
        [SerializeField] private Animator animator;
        string bodyname = string.Empty;
        /// <summary>
        /// Pairs up to two helper transforms that are scaled together; either may be unassigned.
        /// Reading Scale gives First's local z scale, or 1 when First is missing, and writing sets
        /// a uniform scale on each one present.
        /// </summary>
        [System.Serializable] struct TransformPair {
            public Transform First;
            public Transform Second;
            public float Scale {
                get { return First ? First.localScale.z : 1; }
                set {
                    if (First) {
                        First.localScale = Vector3.one * value;
                    }
                    if (Second) {
                        Second.localScale = Vector3.one * value;
                    }
                }
            }
        }

        /// <summary>
        /// Reference proportions and helper transforms of the model: Height and Armspan bound the
        /// head and hand ends in GetLengths, the scalers and heels are found by name in Start, and
        /// Foot feeds the heel setup and the foot gizmos.
        /// </summary>
        [System.Serializable] struct scalableExtends {
            public float Height;
            public float Armspan;
            public TransformPair NeckScaler;
            public TransformPair ChestScaler;
            public TransformPair SpineScaler;
            public TransformPair HipScaler;
            public Transform LeftHeel;
            public Transform RightHeel;
            public scalableFoot Foot;
        }
        [System.Serializable] struct scalableFoot {
            public float Length;
            public float Width;
            public float HeelOffset;

        }

        scalableExtends ModelSetup = new scalableExtends();

        // One entry a HumanBodyBones index: the bone, its end in the bone's space, its bind length.
        struct scalableBone {
            public Transform bone;
            public Vector3 endpoint;
            public float length;
        }
        /// <summary>
        /// Indexed by HumanBodyBones value; Start sizes it to 21, covering Hips through RightToes.
        /// </summary>
        scalableBone[] Bones;
        /// <summary>
        /// One heel helper a foot, left first; it stays null when GetLengths returns early because
        /// an upper leg is missing.
        /// </summary>
        scalableHeel[] feet;

        Renderer _renderer;
        /// <summary>
        /// Found lazily as the first Renderer on this object or its children, inactive ones
        /// included, and looked up again while the cache is null or destroyed.
        /// </summary>
        Renderer Renderer {
            get {
                if (!_renderer) {
                    _renderer = GetComponentInChildren<Renderer>(true);
                }
                return _renderer;
            }
        }

        /// <summary>
        /// Hip and shoulder geometry captured in GetLengths: hipwidthaxis and hiporigin are kept in
        /// the hips bone's local space, shoulderwidthaxis in the chest bone's, so they follow those
        /// bones when they move or scale.
        /// </summary>
        Vector3 hipwidthaxis = Vector3.right;
        Vector3 hiporigin = Vector3.zero;
        Vector3 shoulderwidthaxis = Vector3.zero;

        /// <summary>
        /// Defaults until measured or loaded; footheight is the foot bone's height above the root
        /// in root-local units, while hipwidth is a world distance.
        /// </summary>
        float hipwidth = 0.2f,
              footheight = 0.1f,
              heeloffset = 0.08f,
              footwidth = 0.1f;

        bool lateInitialized = false;

        /// <summary>
        /// Clamped to 0..1 for the colour alpha in SetColor; 1 or more selects _Mode 0, anything
        /// less selects 3.
        /// </summary>
        public float opacity = 1.0f;
        MaterialPropertyBlock materialblock;
        Body bodydim;

        /// <summary>
        /// Holds the body that Refresh applies and the colour SetColor uses; InitializeBones seeds
        /// its body with the measured bind lengths.
        /// </summary>
        BodyModel UserInput = BodyModel.Default();

        public Body AvatarBody { get { return bodydim; } }

        public BodyModel AvatarBodyModel { get { return UserInput; } }
        /// <summary>
        /// Set once InitializeBones finishes; only read in the missing-feet log.
        /// </summary>
        bool _initializedbones = false;

        /// <summary>
        /// Editor reset hook: pre-fills both references from this GameObject.
        /// </summary>
        void Reset() {
            animator = GetComponent<Animator>();
            actor = GetComponent<SmartsuitActor>();
        }

        /// <summary>
        /// Prefers the actor's bone mapping, falls back to the Animator's humanoid mapping, and
        /// gives null when neither is assigned.
        /// </summary>
        Transform GetBone(int i) {
            if (actor) {
                return actor.Bone((HumanBodyBones)i);
            }
            if (animator) {
                return animator.GetBoneTransform((HumanBodyBones)i);
            }
            return null;
        }

        /// <summary>
        /// Loads default proportions, then scans each active transform in this hierarchy by name
        /// substring for heel markers and geometry scalers; the if-else chain lets one transform
        /// fill at most one slot, and a later match overwrites an earlier one.
        /// </summary>
        [ContextMenu("Start()")]
        void Start() {
            bodyname = "Default";
            ModelSetup.Height = 1.9f;
            ModelSetup.Armspan = 1.9f;
            ModelSetup.Foot.Length = 0.31f;
            ModelSetup.Foot.Width = 0.1f;
            ModelSetup.Foot.HeelOffset = 0.08f;

            foreach (var item in transform.GetComponentsInChildren<Transform>()) {

                if (item.name.Contains("LeftHeel")) {
                    ModelSetup.LeftHeel = item;
                }
                else if (item.name.Contains("RightHeel")) {
                    ModelSetup.RightHeel = item;
                }
                else if (item.name.Contains("GeoHipsBase")) {
                    ModelSetup.HipScaler.First = item;
                }
                else if (item.name.Contains("GeoSpineBase")) {
                    ModelSetup.HipScaler.Second = item;
                }
                else if (item.name.Contains("GeoSpineEnd")) {
                    ModelSetup.SpineScaler.First = item;
                }
                else if (item.name.Contains("GeoSpine2Base")) {
                    ModelSetup.SpineScaler.Second = item;
                }
                else if (item.name.Contains("GeoSpine2End")) {
                    ModelSetup.ChestScaler.First = item;
                }
                else if (item.name.Contains("GeoNeckBase")) {
                    ModelSetup.NeckScaler.First = item;
                }
                else if (item.name.Contains("GeoNeckEnd")) {
                    ModelSetup.NeckScaler.Second = item;
                }
            }

            // Both references are re-read here, overwriting the serialized ones, so each is used
            // only if it lives on this GameObject.
            actor = GetComponent<SmartsuitActor>();
            animator = GetComponent<Animator>();
            Bones = new scalableBone[21];
            // Bones are read only after the actor has started; otherwise initialization waits for
            // its OnActorStart event.
            if (actor) {
                if (actor.ActorStarted) {
                    InitializeBones();
                }
                else {
                    actor.OnActorStart += InitializeBones;
                }
            }
            else {
                InitializeBones();
            }

        }



        /// <summary>
        /// Collects the bones, reads the renderer's current property block, measures the bind pose
        /// and turns it into bodydim, which becomes the body model's starting body. Subscribing to
        /// OnSetBodyModel last means later body changes from the actor each trigger a full Refresh.
        /// </summary>
        void InitializeBones() {
            for (int i = 0; i < Bones.Length; ++i) {
                Bones[i].bone = GetBone(i);
            }

            if (materialblock == null) {
                materialblock = new MaterialPropertyBlock();

            }
            Renderer.GetPropertyBlock(materialblock);
            // The left foot bone's height above the root in root units; this needs LeftFoot to be
            // mapped.
            footheight = transform.InverseTransformPoint(Bones[5].bone.position).y;
            GetLengths();
            LengthToBody();

            UserInput.body = bodydim;

            if (actor) {
                actor.OnSetBodyModel += OnSetBodyModel;
            }
            _initializedbones = true;
        }

        /// <summary>
        /// Adopts the actor's current dimensions as the body to apply and rescales the avatar.
        /// </summary>
        void OnSetBodyModel() {
            UserInput.body = actor.dimensions;

            Refresh();
        }

        // use this to get the starting lengths - assumes model is bind pose when called
        void GetLengths() {
            // For each mapped bone, stores its end as a point in the bone's own space and its
            // length as the world distance to that point; the end is normally the child bone's
            // position, with special cases for hips, chest, shoulders and bones with no child.
            for (int i = 0; i < Bones.Length; ++i) {
                if (Bones[i].bone != null) {
                    if (i == 0) {  // hips
                        // Bones[2] and Bones[1] are the two upper legs; their midpoint becomes
                        // hiporigin and half their separation the hip axis, both in hips space.
                        // Without both, the method stops here and feet is never built.
                        var left = Bones[2].bone;
                        var right = Bones[1].bone;
                        if (left != null && right != null) {
                            var child = (int)childofBone((HumanBodyBones)i);

                            // local space position but with original scale
                            Vector3 r = transform.InverseTransformPoint(right.position);
                            Vector3 l = transform.InverseTransformPoint(left.position);

                            // half way between left and right
                            Vector3 middle = (r - l) / 2;
                            // set local space direction from left to right
                            Vector3 toright = transform.TransformVector(middle);  // direction from left hip to right 
                            // Doubling the half vector gives the full world distance between the
                            // upper legs; legs 0.1 either side of centre give hipwidth 0.2.
                            hipwidth = toright.magnitude * 2;
                            hipwidthaxis = Bones[0].bone.transform.InverseTransformVector(toright);
                            // middle of hips in local space
                            Vector3 centre = (r + l) / 2;
                            hiporigin = Bones[0].bone.transform.InverseTransformPoint(transform.TransformPoint(centre));
                            var toCentre = transform.TransformPoint(centre);
                            // The end adds the spine's and the leg midpoint's hips-space offsets
                            // together.
                            Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position) + Bones[i].bone.InverseTransformPoint(toCentre);
                        }
                        else {
                            Debug.LogWarning("Hip setup incomplete on " + name);
                            return;
                        }
                    }
                    else if (i == 8) {
                        // middle_back -> shoulder
                        var child = (int)childofBone((HumanBodyBones)i);

                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position);

                        // Vector from the right shoulder to the left, kept in chest space so
                        // SetLengths can measure it again after the chest is scaled.
                        var shoulders = Bones[11].bone.position - Bones[12].bone.position;
                        shoulderwidthaxis = Bones[i].bone.InverseTransformVector(shoulders);
                    }
                    else if (i == 11 || i == 12) {
                        var child = (int)childofBone((HumanBodyBones)i);

                        // The upper arm position is pushed along the root's x axis by the
                        // shoulder's own x offset from the root, so a shoulder at x 0.04 has its
                        // end moved 0.04 root units further out.
                        Vector3 b = transform.InverseTransformPoint(Bones[i].bone.position);
                        Vector3 axis = transform.TransformVector(new Vector3(b.x, 0, 0));
                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position + axis);
                    }
                    else if (childofBone((HumanBodyBones)i) != HumanBodyBones.Hips) {
                        // normal bones 
                        var child = (int)childofBone((HumanBodyBones)i);


                        Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(Bones[child].bone.position);
                    }
                    else {

                        // only possible to modify endpoint where bone has no child
                        switch ((HumanBodyBones)i) {
                            case HumanBodyBones.LeftHand:
                            case HumanBodyBones.RightHand: {

                                    // A hand's end sits at half the reference armspan on the
                                    // hand's side, keeping its height and depth; with Armspan 1.9
                                    // that is x ±0.95 in root space.
                                    Vector3 endpoint = transform.InverseTransformPoint(Bones[i].bone.position);
                                    float sign = Mathf.Sign(endpoint.x);
                                    var armspan = transform.TransformPoint(new Vector3((ModelSetup.Armspan / 2) * sign, endpoint.y, endpoint.z));
                                    Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(armspan);
                                }
                                break;

                            case HumanBodyBones.Head: {
                                    // The head's end is straight above it at the reference Height;
                                    // a head at y 1.6 with Height 1.9 gets a length of 0.3 root
                                    // units.
                                    Vector3 endpoint = transform.InverseTransformPoint(Bones[i].bone.position);
                                    var abovehead = transform.TransformPoint(new Vector3(endpoint.x, ModelSetup.Height, endpoint.z));
                                    Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(abovehead);
                                }
                                break;
                            case HumanBodyBones.RightFoot:
                            case HumanBodyBones.LeftFoot: {
                                    // The foot's end is Foot.Length forward of the foot bone along
                                    // the root's z axis.
                                    Vector3 endpoint = transform.InverseTransformPoint(Bones[i].bone.position);
                                    endpoint.z += ModelSetup.Foot.Length;
                                    var heel = transform.TransformPoint(endpoint);
                                    Bones[i].endpoint = Bones[i].bone.InverseTransformPoint(heel);
                                }
                                break;
                        }
                    }
                    // Bones with no computed end, such as the toes, keep a zero endpoint and so a
                    // zero length, which SetLengths skips.
                    Bones[i].length = Vector3.Distance(Bones[i].bone.position, Bones[i].bone.TransformPoint(Bones[i].endpoint));
                }
            }

            // Each heel helper gets the root, the foot bone, its heel marker, the toes bone and
            // the reference foot length.
            feet = new scalableHeel[] {

			new scalableHeel(this.transform, Bones[5].bone, ModelSetup.LeftHeel, Bones[19].bone, ModelSetup.Foot.Length),
			new scalableHeel(this.transform, Bones[6].bone, ModelSetup.RightHeel, Bones[20].bone, ModelSetup.Foot.Length)
		};
            heeloffset = ModelSetup.Foot.HeelOffset;
        }

        /// <summary>
        /// Applies the per-bone lengths: each bone's scale is reset to one, its current end
        /// distance measured, and a uniform scale of target over measured set. In index order the
        /// measured distance already carries scale inherited from ancestors handled earlier, so a
        /// target of 0.4 against a measured 0.5 gives scale 0.8.
        /// </summary>
        [ContextMenu("setLengths")]
        void SetLengths() {

            float chestwidth = 0;
            float chestdepth = 0;
            Vector3 chesttowidth;
            for (int i = 0; i < Bones.Length; ++i) {
                if (Bones[i].bone != null && Bones[i].length > 0) {
                    Bones[i].bone.localScale = Vector3.one;
                    float boneinitialdistance = Vector3.Distance(Bones[i].bone.position, Bones[i].bone.TransformPoint(Bones[i].endpoint));
                    // The range check skips zero and absurd distances, which also avoids division
                    // by zero.
                    if (boneinitialdistance > 0 && boneinitialdistance < 10000) {
                        // Shoulders subtract half the shoulder separation from the measured
                        // distance and half the stored shoulder axis from the target length.
                        if (i == 11 || i == 12) {
                            Bones[i].bone.localScale = Vector3.one / (boneinitialdistance - chestwidth) * (Bones[i].length - chestdepth);
                        }
                        else {
                            Bones[i].bone.localScale = Vector3.one / boneinitialdistance * Bones[i].length;

                        }
                    }
                    // Measured right after the chest is rescaled, so shoulders 11 and 12, visited
                    // later, use post-scale values.
                    if (i == 8) { // fix chest geometry
                        chestwidth = Vector3.Distance(Bones[11].bone.position, Bones[12].bone.position) * 0.5f;
                        chesttowidth = Bones[i].bone.TransformVector(shoulderwidthaxis);
                        chestdepth = chesttowidth.magnitude * 0.5f;
                    }

                }
            }
            var left = Bones[2].bone;
            var right = Bones[1].bone;

            float hipScaleZ = 1;
            if (Bones[0].bone != null) {
                if (left != null && right != null) {

                    // The stored hip axis is taken to world, set to half the target hip width and
                    // brought back to hips space, so the upper legs sit symmetrically about
                    // hiporigin; hipwidth 0.24 puts each leg 0.12 world units from the centre.
                    Vector3 toright = Bones[0].bone.TransformVector(hipwidthaxis);
                    Vector3 halflength = toright.normalized * hipwidth * 0.5f;
                    var hipaxis = Bones[0].bone.InverseTransformVector(halflength);
                    right.localPosition = hiporigin + hipaxis;
                    left.localPosition = hiporigin - hipaxis;
                    // Ratio of the new half-width to the bind half-width in hips units, later used
                    // for the torso geometry.
                    hipScaleZ = hipaxis.magnitude / hipwidthaxis.magnitude;
                    // Places the hips _legLength above the root along its up axis.
                    Bones[0].bone.position = transform.position + transform.up * _legLength;
                }
            }
            if (feet != null) {
                for (int i = 0; i < 2; ++i) {
                    // Both feet take the same height, length and heel offset from bodydim.
                    feet[i].setSize(bodydim._foot_height, bodydim._foot_length, bodydim._foot_heel_offset, transform);
                }
            }
            else {
                Debug.Log("<color=red> FEET </color> " + _initializedbones);
            }
            // The neck geometry copies the Head bone's z scale; the torso scalers take the mean of
            // the hip width ratio and the left upper leg's z scale, so 1.2 and 1.0 give 1.1.
            ModelSetup.NeckScaler.Scale = Bones[10].bone.localScale.z;
            float hipDepthScale = Mathf.Lerp(hipScaleZ, Bones[1].bone.localScale.z, 0.5f);
            ModelSetup.HipScaler.Scale = hipDepthScale;
            ModelSetup.ChestScaler.Scale = hipDepthScale;
            ModelSetup.SpineScaler.Scale = hipDepthScale;
        }


        /// <summary>
        /// Left thigh plus left shin length plus the foot height converted by the root's lossy y
        /// scale; only the left leg counts.
        /// </summary>
        float _legLength {
            get {
                return lengthof(HumanBodyBones.LeftUpperLeg) + lengthof(HumanBodyBones.LeftLowerLeg) + footheight * transform.lossyScale.y;
            }
        }

        // the distance between hips/origin and floor
        internal Vector3 getLocalHipTposePosition() {
            // The same leg length that SetLengths uses to place the hips, as an offset straight
            // up.
            return Vector3.up * _legLength;
        }

        // raw lengths determine by humanoid rig
        void ShowLengths() {
            // Green lines run from each bone to its end, yellow and red show the two hip axis
            // halves; Debug.DrawLine output lasts one frame and shows in the Scene view or with
            // Game view gizmos.
            for (int i = 0; i < Bones.Length; ++i) {
                if (Bones[i].bone != null) { Debug.DrawLine(Bones[i].bone.position, Bones[i].bone.TransformPoint(Bones[i].endpoint), Color.green); }
            }

            Vector3 center = Bones[0].bone.TransformPoint(hiporigin);
            Debug.DrawLine(center, center + Bones[0].bone.TransformVector(hipwidthaxis), Color.yellow);
            Debug.DrawLine(center, center + Bones[0].bone.TransformVector(-hipwidthaxis), Color.red);
        }


        void HipPosition(Transform hip, bool left) {
        }

        // set bone lengths from given dimensions
        void BodyToLength() {
            // Left and right bones receive the same value, keeping the avatar symmetric; the
            // scales change only when SetLengths runs afterwards.
            setBoneLength(HumanBodyBones.Hips, bodydim._hip);

            setBoneLength(HumanBodyBones.Spine, bodydim._low_back);
            setBoneLength(HumanBodyBones.Chest, bodydim._middle_back);
            setBoneLength(HumanBodyBones.Neck, bodydim._neck);
            setBoneLength(HumanBodyBones.Head, bodydim._head);

            setBoneLength(HumanBodyBones.LeftShoulder, bodydim._shoulder_blade);
            setBoneLength(HumanBodyBones.LeftUpperArm, bodydim._upper_arm);
            setBoneLength(HumanBodyBones.LeftLowerArm, bodydim._forearm);
            setBoneLength(HumanBodyBones.LeftHand, bodydim._hand);
            setBoneLength(HumanBodyBones.RightShoulder, bodydim._shoulder_blade);
            setBoneLength(HumanBodyBones.RightUpperArm, bodydim._upper_arm);
            setBoneLength(HumanBodyBones.RightLowerArm, bodydim._forearm);
            setBoneLength(HumanBodyBones.RightHand, bodydim._hand);

            setBoneLength(HumanBodyBones.LeftUpperLeg, bodydim._thigh);
            setBoneLength(HumanBodyBones.LeftLowerLeg, bodydim._leg);
            setBoneLength(HumanBodyBones.RightUpperLeg, bodydim._thigh);
            setBoneLength(HumanBodyBones.RightLowerLeg, bodydim._leg);

            setBoneLength(HumanBodyBones.LeftFoot, bodydim._foot_length);
            setBoneLength(HumanBodyBones.RightFoot, bodydim._foot_length);

            hipwidth = bodydim._hip_width;
            footheight = bodydim._foot_height;
            heeloffset = bodydim._foot_heel_offset;
            footwidth = bodydim._foot_width;
            // Name bytes are decoded as ASCII, matching LengthToBody's encoding.
            bodyname = Encoding.ASCII.GetString(bodydim.name);
        }

        /// <summary>
        /// Inverse of BodyToLength, reading only the left-side bones, so right-side bind lengths
        /// are not carried into the Body.
        /// </summary>
        void LengthToBody() {
            bodydim = new Body();
            bodydim._head = lengthof(HumanBodyBones.Head);

            bodydim._neck = lengthof(HumanBodyBones.Neck);

            bodydim._middle_back = lengthof(HumanBodyBones.Chest);

            bodydim._low_back = lengthof(HumanBodyBones.Spine);

            bodydim._hip = lengthof(HumanBodyBones.Hips);

            bodydim._shoulder_blade = lengthof(HumanBodyBones.LeftShoulder);

            bodydim._upper_arm = lengthof(HumanBodyBones.LeftUpperArm);

            bodydim._forearm = lengthof(HumanBodyBones.LeftLowerArm);

            bodydim._hand = lengthof(HumanBodyBones.LeftHand);

            bodydim._thigh = lengthof(HumanBodyBones.LeftUpperLeg);

            bodydim._leg = lengthof(HumanBodyBones.LeftLowerLeg);

            bodydim._foot_length = lengthof(HumanBodyBones.LeftFoot);

            bodydim._foot_height = footheight;
            bodydim._foot_heel_offset = heeloffset;
            bodydim._hip_width = hipwidth;
            bodydim._foot_width = footwidth;
            // Non-ASCII characters in the name become '?' under Encoding.ASCII.
            bodydim.name = Encoding.ASCII.GetBytes(bodyname);
        }

        float lengthof(HumanBodyBones hum) {
            return Bones[(int)hum].length;
        }

        void setBoneLength(HumanBodyBones bone, float length) {
            Bones[(int)bone].length = length;
        }

        float getBoneLength(HumanBodyBones bone) {
            return Bones[(int)bone].length;
        }
        /// <summary>
        /// Maps each bone whose length runs to a child to that child; hands, feet, head, toes and
        /// all others fall through to Hips, which GetLengths reads as no child.
        /// </summary>
        HumanBodyBones childofBone(HumanBodyBones bone) {
            switch (bone) {
                case HumanBodyBones.Hips:
                    return HumanBodyBones.Spine;
                case HumanBodyBones.LeftUpperLeg:
                    return HumanBodyBones.LeftLowerLeg;
                case HumanBodyBones.RightUpperLeg:
                    return HumanBodyBones.RightLowerLeg;
                case HumanBodyBones.LeftLowerLeg:
                    return HumanBodyBones.LeftFoot;
                case HumanBodyBones.RightLowerLeg:
                    return HumanBodyBones.RightFoot;
                case HumanBodyBones.Spine:
                    return HumanBodyBones.Chest;
                case HumanBodyBones.Chest:
                    return HumanBodyBones.Neck;
                case HumanBodyBones.Neck:
                    return HumanBodyBones.Head;
                case HumanBodyBones.LeftShoulder:
                    return HumanBodyBones.LeftUpperArm;
                case HumanBodyBones.RightShoulder:
                    return HumanBodyBones.RightUpperArm;
                case HumanBodyBones.LeftUpperArm:
                    return HumanBodyBones.LeftLowerArm;
                case HumanBodyBones.RightUpperArm:
                    return HumanBodyBones.RightLowerArm;
                case HumanBodyBones.LeftLowerArm:
                    return HumanBodyBones.LeftHand;
                case HumanBodyBones.RightLowerArm:
                    return HumanBodyBones.RightHand;
            }
            return HumanBodyBones.Hips;
        }
        public delegate void Event();
        /// <summary>
        /// Raised at the end of Refresh, after all scales are applied.
        /// </summary>
        public event Event OnRescale;

        /// <summary>
        /// Applies UserInput.body with lengths loaded first, then colour, then scales, so
        /// SetLengths sees the new lengths; it needs InitializeBones to have run, since Bones and
        /// the property block are created there.
        /// </summary>
        [ContextMenu("Refresh")]
        public void Refresh() {

            bodydim = UserInput.body;

            BodyToLength();
            SetColor();
            SetLengths();
            ShowLengths();
            if (OnRescale != null) {
                OnRescale();
            }

        }

        /// <summary>
        /// Without profile colours the body model's colour is replaced by a fixed grey. The
        /// renderer's existing block is read first so other properties already set on it are kept.
        /// </summary>
        void SetColor() {
            if (actor && !actor.UseProfileColor()) {
                UserInput._Color = new Color32(188, 188, 188, 255);
            }
            Color color = UserInput._Color;
            color.a = Mathf.Clamp01(opacity);


            if (Renderer) {
                Renderer.GetPropertyBlock(materialblock);
            }
            materialblock.SetColor("_Color", color);

            materialblock.SetFloat("_Mode", opacity >= 1 ? 0 : 3);

            Renderer.SetPropertyBlock(materialblock);
        }

        /// <summary>
        /// Draws an outline on the floor under the foot in root space, using the Gizmos matrix set
        /// by OnDrawGizmos: back is HeelOffset behind the foot bone and front Foot.Length minus
        /// HeelOffset ahead, so 0.08 behind and 0.23 ahead with the defaults, Width wide and
        /// footheight tall.
        /// </summary>
        void DrawGizmoFoot(Transform foot) {
            if (foot == null) {
                return;
            }
            Vector3 middle = transform.InverseTransformPoint(foot.position);
            Vector3 front = new Vector3(middle.x, 0, middle.z + ModelSetup.Foot.Length - ModelSetup.Foot.HeelOffset);
            Vector3 back = new Vector3(middle.x, 0, middle.z - ModelSetup.Foot.HeelOffset);
            Vector3 highwidth = Vector3.left * ModelSetup.Foot.Width * 0.5f;
            Gizmos.DrawLine(back, front);
            Gizmos.DrawLine(front, front + Vector3.up * footheight);
            Gizmos.DrawLine(back, back + Vector3.up * footheight);
            Gizmos.DrawLine(back + highwidth, front + highwidth);
            Gizmos.DrawLine(front + highwidth, front - highwidth);
            Gizmos.DrawLine(back - highwidth, front - highwidth);
            Gizmos.DrawLine(back + highwidth, back - highwidth);
        }

        /// <summary>
        /// Edit mode only: draws the reference height-by-armspan frame and a forward arrow in root
        /// space, then the foot outlines once Bones exists.
        /// </summary>
        void OnDrawGizmos() {
            if (!Application.isPlaying) {
                Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
                Gizmos.DrawWireCube(transform.up * ModelSetup.Height * 0.5f, new Vector3(ModelSetup.Armspan, ModelSetup.Height, 0));
                Gizmos.DrawLine(Vector3.zero, Vector3.forward);
                Gizmos.DrawLine(new Vector3(0.1f, 0, 0.9f), Vector3.forward);
                Gizmos.DrawLine(new Vector3(-0.1f, 0, 0.9f), Vector3.forward);
                if (Bones == null || Bones.Length == 0) {
                    return;
                }
                DrawGizmoFoot(Bones[5].bone);
                DrawGizmoFoot(Bones[6].bone);
            }
        }

        /// <summary>
        /// Resets local scale to one on every bone index below LeftToes, that is Hips through
        /// RightHand.
        /// </summary>
        [ContextMenu("reset scale on all limps")]
        void ZeroScale() {
            if (!animator) {
                animator = GetComponent<Animator>();
            }
            for (int i = 0; i < (int)HumanBodyBones.LeftToes; ++i) {
                Transform tr = GetBone(i);
                tr.localScale = Vector3.one;
            }
        }
    }
}
