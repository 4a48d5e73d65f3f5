/*
 * Blends a destination Animator's bones toward a pose retargeted from an original Animator, using
 * per-body-region weights and an extra yaw. It extends AnimatorCopyPose and reuses its _orig and
 * _dest bone sets. Each LateUpdate runs ApplyBlend when move is set and AssumeTpose otherwise.
 * ApplyBlend reads the region sliders once through blendFloat, which expands five weights into one
 * weight per bone index. It then retargets and lerps every bone that both sets resolve, and can
 * also lerp the hips position.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using Jalvorix;

public class AnimatorCopyBlendPose : AnimatorCopyPose
{


    /// <summary>
    /// Yaw in degrees around world up, applied to every retargeted rotation; 90 turns the whole
    /// copied pose a quarter turn.
    /// </summary>
    public float heading = 0;


    public void ApplyBlend()
    {
        int success = 0;
        int BonesCount = 55;

        Quaternion Heading = Quaternion.Euler(0, heading, 0);


        // The property builds a new 55-entry array on each read, so it is read once here rather
        // than once per bone.
        float[] blendFloat = this.blendFloat;

        for (int i = 0; i < BonesCount; i++)
        {
            Quaternion original;
            Quaternion destination;
            // Bones that either set cannot resolve are skipped and keep their current rotation.
            if (_orig.tryGet(i, out original) && _dest.tryGet(i, out destination))
            {
                // dif is the destination's stored rotation relative to the original's stored
                // rotation, the same stored values that AssumeTpose restores. When both are equal,
                // dif is identity and the original's rotation is copied directly.
                Quaternion dif = Quaternion.Inverse(original) * destination;
                // Heading multiplies on the left, so it turns the result about the world vertical
                // rather than about the bone's own axis.
                Quaternion target = Heading * _orig.getRotation(i) * dif;
                Transform T = _dest.getBone(i);
                // Quaternion.Lerp clamps the weight to 0..1. A weight of 0 leaves the bone where
                // the Animator put it, 1 snaps it to target, and 0.5 goes halfway.
                T.rotation = Quaternion.Lerp(T.rotation, target, blendFloat[i]);
                success++;
            }
        }

        // Unlike AnimatorCopyPose.Apply, the hips height is not rescaled here. The destination
        // hips move toward the original's world position by the hips-and-legs weight.
        if (hipMotion)
        {
            _dest.getBone(0).position = Vector3.Lerp(_dest.getBone(0).position,_orig.getBone(0).position,blendFloat[0]);
        }
    }


    /// <summary>
    /// LateUpdate runs after the Animator has written its pose for the frame, so the blend is
    /// layered on top of that pose.
    /// </summary>
    private void LateUpdate()
    {
        if (move)
            ApplyBlend();
        else
            AssumeTpose();
    }

    public bool hipMotion = true; 

    /// <summary>
    /// Region weights read by blendFloat; the Lerp calls use them in the 0..1 range.
    /// </summary>
    [Range(0,1),Header("Live Blending:")]
    public float liveHead = 1;
    [Range(0, 1)]
    public float liveTorso = 1;
    [Range(0, 1)]
    public float liveLeftarm = 1;
    [Range(0, 1)]
    public float liveRightArm = 1;
    [Range(0,1)]
    public float liveHipsnLegs = 1;

    /// <summary>
    /// Index order follows the HumanBodyBones values in the trailing comments, from 0 = Hips to 54
    /// = UpperChest. Joints between two regions take the average of both weights: liveTorso 1 with
    /// liveHead 0 gives Neck 0.5. Every finger bone gets weight 0, so ApplyBlend leaves fingers as
    /// the Animator posed them.
    /// </summary>
    float[] blendFloat
    {
        get
        {
            float zero = 0;
            float[] array = new float[] { 
                liveHipsnLegs,//HumanBodyBones.Hips,               
                liveHipsnLegs,//HumanBodyBones.LeftUpperLeg ,      
                liveHipsnLegs,//HumanBodyBones.RightUpperLeg ,     
                liveHipsnLegs,//HumanBodyBones.LeftLowerLeg ,      
                liveHipsnLegs,//HumanBodyBones.RightLowerLeg,      
                liveHipsnLegs,//HumanBodyBones.LeftFoot,           
                liveHipsnLegs,//HumanBodyBones.RightFoot ,         

                (liveHipsnLegs + liveTorso) / 2f,//HumanBodyBones.Spine ,             
                liveTorso,//HumanBodyBones.Chest,              
                (liveTorso + liveHead) / 2f,//HumanBodyBones.Neck ,               
                liveHead,//HumanBodyBones.Head,               
                (liveTorso + liveLeftarm) / 2f,//HumanBodyBones.LeftShoulder,       
                (liveTorso + liveRightArm) / 2f,//HumanBodyBones.RightShoulder,       
                liveLeftarm,//HumanBodyBones.LeftUpperArm ,       
                liveRightArm,//HumanBodyBones.RightUpperArm,       
                liveLeftarm,//HumanBodyBones.LeftLowerArm ,       
                liveRightArm,//HumanBodyBones.RightLowerArm,       
                liveLeftarm,//HumanBodyBones.LeftHand ,           
                liveRightArm,//HumanBodyBones.RightHand,           
                
                liveHipsnLegs,//HumanBodyBones.LeftToes ,           
                liveHipsnLegs,//HumanBodyBones.RightToes,           
                liveHead,//HumanBodyBones.LeftEye ,            
                liveHead,//HumanBodyBones.RightEye ,           
                liveHead,//HumanBodyBones.Jaw,                 
                zero,//HumanBodyBones.LeftThumbProximal ,         
                zero,//HumanBodyBones.LeftThumbIntermediate ,      
                zero,//HumanBodyBones.LeftThumbDistal,               
                zero,//HumanBodyBones.LeftIndexProximal ,            
                zero,//HumanBodyBones.LeftIndexIntermediate ,        
                zero,//HumanBodyBones.LeftIndexDistal  ,            
                zero,//HumanBodyBones.LeftMiddleProximal ,           
                zero,//HumanBodyBones.LeftMiddleIntermediate ,       
                zero,//HumanBodyBones.LeftMiddleDistal ,             
                zero,//HumanBodyBones.LeftRingProximal ,             
                zero,//HumanBodyBones.LeftRingIntermediate ,         
                zero,//HumanBodyBones.LeftRingDistal ,               
                zero,//HumanBodyBones.LeftLittleProximal ,           
                zero,//HumanBodyBones.LeftLittleIntermediate ,       
                zero,//HumanBodyBones.LeftLittleDistal ,             
                                                             
                zero,//HumanBodyBones.RightThumbProximal,            
                zero,//HumanBodyBones.RightThumbIntermediate,        
                zero,//HumanBodyBones.RightThumbDistal,              
                zero,//HumanBodyBones.RightIndexProximal,            
                zero,//HumanBodyBones.RightIndexIntermediate,        
                zero,//HumanBodyBones.RightIndexDistal,              
                zero,//HumanBodyBones.RightMiddleProximal,           
                zero,//HumanBodyBones.RightMiddleIntermediate,       
                zero,//HumanBodyBones.RightMiddleDistal,             
                zero,//HumanBodyBones.RightRingProximal,             
                zero,//HumanBodyBones.RightRingIntermediate,         
                zero,//HumanBodyBones.RightRingDistal,               
                zero,//HumanBodyBones.RightLittleProximal,           
                zero,//HumanBodyBones.RightLittleIntermediate,       
                zero,//HumanBodyBones.RightLittleDistal,             
                liveTorso,//HumanBodyBones.UpperChest
                
            };
            return array;
        }
    }
}
