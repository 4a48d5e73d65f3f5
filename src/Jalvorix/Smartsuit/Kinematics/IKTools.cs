/*
 * Solves two-bone limbs by the law of cosines and poses a humanoid with them. RePose measures the
 * limb's segments and current bend, picks a bend plane, places the middle joint where the triangle
 * of segment lengths and target distance puts it, then aims the two upper bones; the Pose and Push
 * extensions wrap it. IKbody gathers bones from a humanoid Animator, then either moves the pelvis
 * and poses every limb toward its target transform (PoseIt) or copies the current pose back onto
 * the targets (SetTargets).
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Kinematics
{  
        public static class IKTools
        {
            static float Angleof(float A, float B,float C)
            {
                // Gives the angle opposite side A in degrees: sides 5, 3, 4 give
                // acos((9+16-25)/24) = 90.
                return Mathf.Rad2Deg*Mathf.Acos((B*B+C*C-A*A) / (2 * B * C));
            }

            /// <summary>
            /// dA is the target distance and dB and dC are the segments; x is the angle at the
            /// middle joint, y the angle at the target, and z the angle at the root. A target out
            /// of reach gives (180,0,0), a straight limb.
            /// </summary>
            public static Vector3 TrianglesFromLengths(float dA , float dB , float dC)
            {
                // check if triangle is valid
                if(dB+dC < dA)
                    return new Vector3(180,0,0); 
                
                // The target is closer than the difference of the segments, so the shorter one
                // folds back fully: the angle opposite the longer segment is 180 and the others
                // are 0.
                if( Mathf.Abs(dC-dB) > dA )
                {
                    if(dC<dB)
                        return new Vector3(0,180,0);
                    else
                        return new Vector3(0,0,180);
                }
            
                var x = Angleof(dA,dB,dC);
                var y = Angleof(dB,dA,dC);
                var z = 180-x-y;              
                return new Vector3(x,y,z);
            }
            
            public static void Pose(this Limp limp , Vector3 target)
            {
                RePose(limp,target,true);
            }
            
            public static void Pose(this Limp limp , Vector3 target , Quaternion orientation)
            {
                RePose(limp,target,true);
                // This is set after RePose has restored the old end rotation, so the given
                // orientation wins.
                limp.end.rotation = orientation;                
            }

            public static void Pose(this Limp limp ,Transform target , bool usetargetorientation = false)
            {
                RePose(limp,target.position,true);
                if(usetargetorientation)
                {
                    limp.end.rotation = target.rotation;
                }
            }            

            public static void Push(this Limp limp , Vector3 offset)
            {
                // The offset is added to the end's current position, so repeated calls keep moving
                // it.
                RePose(limp,limp.end.position +  offset,true);
            }            

            public static bool CanReach(this Limp limp , Vector3 targetposition)
            {
                float  fsum = (limp.upper.position-limp.lower.position).magnitude 
                            + (limp.lower.position- limp.end.position).magnitude;
            
                var tlength = (targetposition - limp.upper.position).magnitude;

                return fsum  >=   tlength  ;
                
            
            }
            
            public static void RePose(Limp limp , Vector3 targetposition , bool keepEndOrientation = true)
            {
                // Saved before the bones turn, so it can be written back at the end.
                var originalRotation = limp.end.rotation;
                   
                float axisFlip = limp.flipAxis ? -1 : 1;
                
                // Each vector runs from a joint back to the one above it; their lengths and the
                // angle between them drive the solve.
                var towardElbow = (limp.upper.position-limp.lower.position);
                var towardWrist = (limp.lower.position- limp.end.position);

                var tt = targetposition - limp.upper.position;		

            
                var angle = Vector3.Angle(towardElbow,towardWrist);
                // This is 0 when the segments are within 15° of straight and 1 from 30° on. A
                // nearly straight limb gives a poor cross product, so the pole then relies on
                // limp.Axis().
                var fLinear = Mathf.InverseLerp(15,30, angle);

                var crossnormal = Vector3.Cross(towardWrist.normalized,towardElbow.normalized);
                var stablepole = (crossnormal.normalized)*axisFlip;
                                
                var axis =  limp.Axis();

                var targetmagnitude = tt.magnitude;

                var anglesFromTriangle =  TrianglesFromLengths(targetmagnitude ,towardElbow.magnitude , towardWrist.magnitude);
            
                // Reflecting across the plane normal to axis makes the pole's component along axis
                // positive, so the blend toward axis below cannot cancel to zero.
                if(Vector3.Dot(stablepole,axis) < 0 )
                {
                    stablepole = Vector3.Reflect(stablepole,axis);
                }

                var poleNormal = Vector3.Lerp(axis , stablepole   ,fLinear).normalized ;
                // Z lies in the bend plane, perpendicular to tt; OrthoNormalize then makes both
                // unit length.
                var Z = Vector3.Cross(tt , poleNormal );
                Vector3.OrthoNormalize( ref tt , ref Z);

                
                var Yangle = (anglesFromTriangle.z)*axisFlip;


                // Looks down the target line with Z as up, pitches by the root angle of the
                // triangle and steps the upper segment's length, which gives the elbow. With the
                // (180,0,0) result the pitch is 0 and the elbow lies on the target line.
                var upvector = (Quaternion.LookRotation(tt,Z) *  Quaternion.Euler(Yangle,0,0) ) * new Vector3(0,0,towardElbow.magnitude) ;
                var elbowPos = limp.upper.position + upvector;

                // After the look rotation, this turns each bone so its local −Y axis lies along
                // its segment.
                var flipangles = Quaternion.Euler(90,0,180);
            
                limp.upper.rotation = Quaternion.LookRotation(elbowPos-limp.upper.position,poleNormal) * flipangles;
                // The lower bone is aimed from the solved elbow at the target, so an unreachable
                // target leaves the end short of it.
                limp.lower.rotation = Quaternion.LookRotation(targetposition-elbowPos,poleNormal) * flipangles;

                if(keepEndOrientation)
                {
                    limp.end.rotation = originalRotation;
                }
            }

        }

        [System.Serializable]
        public partial class IKbody
        {
            public Shoulder LeftShoulder;
            public Shoulder RightShoulder;
            public Transform Pelvis;
            public Transform Head;
            public Transform[] Spine;
            public Transform LeftHand,RightHand,LeftFoot,RightFoot;

            public Transform HipTarget,FaceTarget;

            public IKbody(Animator animator)
            {
                SetupFromHumanoid(animator);
            }

            void UpdateCOG()
            {
                Vector3 COGposition = Vector3.zero;
                for(int i = 0 ; i < Spine.Length ; i++)
                    COGposition += Spine[i].position;

                COGposition /= Spine.Length;
                // Stores the mean spine position relative to the pelvis; Spine includes the hips,
                // so the pelvis counts in the mean.
                torsoCOGoffset = COGposition - Pelvis.position;
            
            }
        
            public Vector3 Torso 
            {
                get { UpdateCOG(); 
                    return Pelvis.position + torsoCOGoffset;  }
                // Moves the pelvis so the averaged point lands on the value, using the offset
                // measured before the move.
                set { UpdateCOG(); 
                    Pelvis.position = value - torsoCOGoffset;  }
            }

            public void PoseIt()
            {
                // The pelvis moves first because limb roots follow the hips in a humanoid
                // hierarchy, so each limb solves from its final root.
                Pelvis.position = HipTarget.position;
                
                IKTools.Pose(LeftArm,LeftHand,false);
                IKTools.Pose(RightArm,RightHand,false);
                IKTools.Pose(LeftLeg,LeftFoot,false);
                IKTools.Pose(RightLeg,RightFoot,false);            
            }
        
            public void SetTargets()
            {
                // Reverse of PoseIt: puts the targets where the bones are, so a following PoseIt
                // changes nothing.
                HipTarget.position = Pelvis.position;
                LeftHand.position = LeftArm.end.position;
                RightHand.position = RightArm.end.position;
                LeftFoot.position = LeftLeg.end.position;
                RightFoot.position = RightLeg.end.position;
            }

            public void DrawGizmo()
            {
                Gizmos.DrawLine(HipTarget.position,LeftHand.position);
                Gizmos.DrawLine(HipTarget.position,RightHand.position);
                Gizmos.DrawLine(HipTarget.position,LeftFoot.position);
                Gizmos.DrawLine(HipTarget.position,RightFoot.position);
            }

            public void SetupFromHumanoid(Animator animator)
            {
                if(animator.isHuman)
                {
                    // One shared hint axis; flipAxis is set only for the left arm and the right
                    // leg.
                    var axis = new Vector3(0,0,-1);

                    Pelvis = animator.GetBoneTransform(HumanBodyBones.Hips);

                    Head = animator.GetBoneTransform(HumanBodyBones.Head);
                
                    Spine = new Transform[]{
                        animator.GetBoneTransform(HumanBodyBones.Hips),
                        animator.GetBoneTransform(HumanBodyBones.Spine),
                        animator.GetBoneTransform(HumanBodyBones.Chest),
                        animator.GetBoneTransform(HumanBodyBones.Neck)
                    };
            
                    LeftArm = new Limp(
                        animator.GetBoneTransform(HumanBodyBones.LeftUpperArm),
                        animator.GetBoneTransform(HumanBodyBones.LeftLowerArm),
                        animator.GetBoneTransform(HumanBodyBones.LeftHand),
                        axis,true);
                
                    RightArm = new Limp(
                        animator.GetBoneTransform(HumanBodyBones.RightUpperArm),
                        animator.GetBoneTransform(HumanBodyBones.RightLowerArm),
                        animator.GetBoneTransform(HumanBodyBones.RightHand),
                        axis,false);
                
                    LeftLeg = new Limp(
                        animator.GetBoneTransform(HumanBodyBones.LeftUpperLeg),
                        animator.GetBoneTransform(HumanBodyBones.LeftLowerLeg),
                        animator.GetBoneTransform(HumanBodyBones.LeftFoot),
                        axis,false);
                
                    RightLeg = new Limp(
                        animator.GetBoneTransform(HumanBodyBones.RightUpperLeg),
                        animator.GetBoneTransform(HumanBodyBones.RightLowerLeg),
                        animator.GetBoneTransform(HumanBodyBones.RightFoot),
                        axis,true);
                }

            }

        }

        [System.Serializable]
        public struct Shoulder
        {
            public Transform bone;
            public Quaternion initialRotation;
            public float maximumangle ;

            /// <summary>
            /// bone must be assigned; SetupFromHumanoid does not fill the shoulders.
            /// </summary>
            public void Init()
            {
                initialRotation = bone.localRotation;
            }
        }
}
