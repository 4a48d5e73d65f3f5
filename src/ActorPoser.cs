/*
 * Switches a humanoid Animator's two upper arms between their rest rotations and a pose rotated 90
 * degrees, and records the choice in pose (0 or 1). Start caches the bones and the arms' starting
 * local rotations, which both poses are rebuilt from. It also subscribes to the scale component so
 * that each rescale reapplies the current pose.
 */
using UnityEngine;

public partial class ActorPoser : MonoBehaviour
{
    public int pose;
	
	public Jalvorix.Smartsuit.ScaleAvatar scaleAvatar;

	private Animator anim;
	private Transform[] Bones;
	
	private Quaternion[] arms;
	private Jalvorix.Smartsuit.BodyPose tpose;

    private void Start()
    {
        this.anim = this.GetComponent<Animator>();
        if (this.anim != null &&
            this.anim.avatar != null &&
            this.anim.isHuman &&
            this.anim.avatar.isValid)
        {
            this.tpose = default(Jalvorix.Smartsuit.BodyPose);
            this.anim = this.GetComponent<Animator>();
            // Covers HumanBodyBones 0 to 20; indices 13 and 14 are LeftUpperArm and RightUpperArm,
            // the only bones used afterwards.
            this.Bones = new Transform[21];

            for (int i = 0; i < this.Bones.Length; i++)
            {
                this.Bones[i] = this.anim.GetBoneTransform((HumanBodyBones)i);
            }

            // Rest rotations are captured once here, and ResetArms restores them so that repeated
            // pose changes never accumulate rotation.
            this.arms = new Quaternion[2];
            this.arms[0] = this.Bones[13].localRotation;
            this.arms[1] = this.Bones[14].localRotation;
        }
        else
        {
            Debug.LogWarning("ActorPoser setup failed");
            this.enabled = false;
            return;
        }
		scaleAvatar.OnRescale+= ScaleAvatar_OnRescale;
    }

	void ScaleAvatar_OnRescale()
	{
		// Reapplies the current pose: pose 0 calls AssumeTpose and pose 1 calls
		// AssumeStraightPose.
		Toggle(this.pose == 0);
	}

    private void ResetArms()
    {
        this.Bones[13].localRotation = this.arms[0];
        this.Bones[14].localRotation = this.arms[1];
    }

    [ContextMenu("AssumeTpose")]
    public void AssumeTpose()
    {
        this.ResetArms();
        this.pose = 0;
    }

    [ContextMenu("AssumeStraightPose")]
    public void AssumeStraightPose()
    {
        this.ResetArms();
        // Each arm turns -90 degrees about its own local X axis, starting from the rest rotation
        // that ResetArms just restored.
        this.Bones[13].Rotate(Vector3.right, -90);
        this.Bones[14].Rotate(Vector3.right, -90);
        this.pose = 1;
    }

    private void Toggle(bool change)
    {
        if (change)
        {
            this.AssumeTpose();
        }
        else
        {
            this.AssumeStraightPose();
        }
    }

    private void Update()
    {
      
    }
}
