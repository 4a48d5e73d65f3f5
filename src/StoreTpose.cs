using UnityEngine;
using Jalvorix.Smartsuit;

[RequireComponent(typeof(Animator))]
public partial class StoreTpose : MonoBehaviour
{
    public Animator animator;

    [HideInInspector]
    public Transform[] bones;

    [HideInInspector]
    public Quaternion[] tpose;
    public Vector3 position;

    // Use this for initialization
    void Start()
    {
        // For a non-human animator, bones must be set beforehand or the length lookup below
        // throws.
        if (animator.isHuman)
        {
            bones = new Transform[55]; // how many vector landmarks our skeleton needs
            for (int i = 0; i < bones.Length; i++) // iterate through our vector set
            {
                // Indices map straight onto HumanBodyBones values; bones the rig lacks come back
                // null.
                bones[i] = animator.GetBoneTransform((HumanBodyBones)i); // map out skeleton structure
            }
        }

        tpose = new Quaternion[bones.Length]; // determine how many bones we have

        for (int i = 0; i < bones.Length; i++) // iterate through each bone
        {
            if (bones[i] != null) // if the bone exists
            {
                tpose[i] = bones[i].rotation; // register the rotation of bone 
            }
        }
        // Bone 0 must exist, or this throws.
        position = bones[0].position; // register the position of our armature root
    }

    // Update is called once per frame
    void Update()
    {

    }
}
