/*
 * Saves named local rotations, plus the local position of a transform named anchor, as a project
 * asset, and writes them back onto transforms matched by name, fully or blended. Lookups scan
 * Bones in order, so the first entry with a given name wins. Static helpers mirror a pose from
 * left to right in place, and Copy makes an independent instance.
 */
using UnityEngine;

[CreateAssetMenu(order = 100, menuName = "Pose Asset",fileName = "new Pose")]
public partial class PoseAsset : ScriptableObject
{
    [System.Serializable]
    public struct rotatable
    {
        public string name;
        public Quaternion rotation;
    }

    [SerializeField]
    public rotatable[] Bones;
    public Vector3 position;

    private int findRotation ( string n)
    {
        for(int i  = 0 ; i < Bones.Length; i++)
        {
            if(Bones[i].name == n )
            {
                return i;
            }
        }
        return -1;
    }
    
    /// <param name="transformname">The name of the bone</param>
    /// <param name="rotation">Stores the bone rotation if found in this pose</param>
    /// <returns>Wether or not the named bone is present in this pose</returns>
    public bool tryGetRotation(string transformname, out Quaternion rotation )
    {
        int index = findRotation (transformname);
        if(index == -1)
        {
            rotation = Quaternion.identity;
            return false;
        }
        else
        {
            rotation = Bones[index].rotation;
            return true;
        }
    }

    public Quaternion getRotation(string transformname)
    {
        // The name must be present: a missing one gives index -1 and throws
        // IndexOutOfRangeException.
        return Bones [ findRotation(transformname) ].rotation;
    }


    public void StoreHiearchy(Transform root)
    {
        // Includes root itself and, by Unity's default, only active children.
        Transform[] Xforms = root.GetComponentsInChildren<Transform>();
        StoreSelection(Xforms);
    }

    public void StoreSelection(Transform[] children)
    {
        // Replaces all earlier bones. position keeps its old value unless an anchor is found, and
        // if there are several anchors the last one wins.
        Bones = new rotatable[children.Length];
        for(int i = 0 ; i < children.Length; i++)
        {
            Bones [ i ].name = children [ i ].name;
            Bones [ i ].rotation = children[i].localRotation;
            
            // The match ignores case because the name is lower-cased first.
            if(children[i].gameObject.name.ToLower() == "anchor" )
            {                
                position = children[i].localPosition;                
            }   
        }
        Debug.Log("poseasset stored");
    }

    public void setSelection(Transform[] transforms)
    {
        for (int i  = 0 ; i < transforms.Length; i++)
        {
            Quaternion rotation;
            if(tryGetRotation( transforms[i].name , out rotation))
            {
                // Transforms whose names are not stored keep their rotation.
                transforms [ i ].localRotation = rotation;
            }
        }
    }
    public void setSelection(Transform[] transforms, float blend)
    {
        for (int i  = 0 ; i < transforms.Length; i++)
        {
            Quaternion rotation;
            if(tryGetRotation( transforms[i].name , out rotation))
            {
                // Moves from the current rotation toward the stored one: blend 0 keeps it, 1 sets
                // it and 0.5 goes halfway; Lerp clamps values outside 0..1.
                transforms [ i ].localRotation =
                    Quaternion.Lerp(transforms[i].localRotation,rotation , blend);
            }
        }
    }
	


	
	
	public static Quaternion reflectQuat(Quaternion quat)
	{
		Vector3 fwd = quat * Vector3.forward;
		Vector3 up = quat * Vector3.up;
		// Reflects both axes through the YZ plane by negating their x, so forward (1,0,0) becomes
		// (-1,0,0).
		return Quaternion.LookRotation(Vector3.Reflect(fwd,Vector3.right),Vector3.Reflect(up, Vector3.right));
	}
    /// <summary>
    /// sets the L_ and R_ namings of the bones
    /// </summary>
    public static string nameFlip(string name)
    {
        // Only the first matching rule applies, and it replaces every occurrence: L_Arm becomes
        // R_Arm and LeftHand becomes RightHand.
        if (name.Contains("L_"))
            return name.Replace("L_", "R_");

        if (name.Contains("R_"))
            return name.Replace("R_", "L_");

        if (name.Contains("Left"))
            return name.Replace("Left", "Right");

        if (name.Contains("Right"))
            return name.Replace("Right", "Left");

        return name;
    }
	
	public static void flipOrientations(PoseAsset poseasset)
	{
		for(int i = 0 ; i < poseasset.Bones.Length; i++ )
		{
			poseasset.Bones [ i ].rotation = reflectQuat(poseasset.Bones [ i ].rotation);
            poseasset.Bones[i].name = nameFlip( poseasset.Bones[i].name );
        }
        // Mirrors the anchor to the other side to match the flipped rotations.
        poseasset.position.x *= -1;
	}
	
	public PoseAsset Copy(){
		var newpose = (PoseAsset)ScriptableObject.CreateInstance(typeof(PoseAsset));
		newpose.name = this.name;
        newpose.position = position;
		
		// A fresh array of struct copies, so editing the copy's bones leaves this pose unchanged.
		rotatable[] newbones = new rotatable[ Bones.Length  ];
        
		newpose.Bones = newbones;
		
		for(int i = 0; i < newbones.Length ; i++)
		{
			ref rotatable rotatable
			= ref newbones[i]; 			
			rotatable = Bones[i];
		}
		
		return newpose;
	}
}
