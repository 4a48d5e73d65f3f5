using UnityEngine;

namespace Jalvorix.Smartsuit
{
    /// <summary>
    /// Legacy Class that will anchor a rigged actor using the lowest collider point on the selected avatar
    /// </summary>
    public partial class Monkey
    {
        public Transform root;
        public Transform hip;
        public Collider[] colliders;

        int monkeyIndex;
        bool initialized;

        /// <summary>
        /// Creates a Monkey for a Transform
        /// </summary>
        /// <param name="setRoot"></param>
        public Monkey(Transform setRoot)
        {
            Init(setRoot);
        }

        /// <summary>
        /// Initializes the data for the monkey to have a transform.  
        /// </summary>
        public void Init(Transform setRoot)
        {
            root = setRoot;
            Init();
        }

        /// <summary>
        /// used when editing the root transform at runtime, not advised to use
        /// </summary>
        public void Init()
        {
            // Collider set is fixed here; colliders added later need Init again.
            colliders = root.GetComponentsInChildren<Collider>();
            collidersets = new Physics.ColliderandPoint[colliders.Length];
            monkeyIndex = 0;
            for (int i = 0; i < colliders.Length; i++)
            {
                collidersets[i].collider = colliders[i];
                collidersets[i].UpdateToLowestPoint();
            }
            Animator animator = root.GetComponent<Animator>();

            // Humanoid rigs anchor on the hips bone; otherwise the root itself moves.
            if (animator && animator.isHuman)
                hip = animator.GetBoneTransform(HumanBodyBones.Hips);
            else
                hip = root;

            ZeroPosition();
            initialized = true;
        }

        /// <summary>
        /// Sets the hip's height to be the zero position for the monkey.  this is importnant because the at rest hip behavior was run in a particular case
        /// </summary>
        public void ZeroPosition()
        {
            // Moves the hip to the world origin horizontally while keeping its height.
            ZeroPosition(new Vector3(0, hip.position.y, 0));
        }

        /// <summary>
        /// Drops the root transform to the specified position and sets the target to be the colliders' coordinates 
        /// </summary>
        /// <param name="pos"></param>
        public void ZeroPosition(Vector3 pos)
        {
            hip.position = pos;
            MonkeyThisPosition();
        }

        /// <summary>
        /// Locks the position of the anchor to the loweset collider contact point at its current position.  
        /// </summary>
        public void MonkeyThisPosition()
        {
            if (collidersets.Length > 0)
            {
                collidersets[monkeyIndex].UpdateToLowestPoint();//temporary force//
                monkeyPosition = collidersets[monkeyIndex].worldPoint;
                // The anchor is kept on the ground plane.
                monkeyPosition.y = 0;
            }
        }

        /// <summary>
        /// Sets the anchor point to the stored color to be covariant only if the lowest point is on the ground
        /// </summary>
        public void MonkeyGround()
        {
            monkeyPosition.y = 0;
        }

        /// <summary>
        /// draws the position of the anchor point with a line in the scene.
        /// </summary>
        public void DrawDebugMonkey()
        {
            if (collidersets.Length == 0)
            {
                Debug.Log("This monkey has no colliders");
                return;
            }
            Vector3 p = collidersets[monkeyIndex].worldPoint;
            Debug.DrawRay(p, Vector3.up * 0.1f, Color.green);
        }

        /// <summary>
        /// Returns the index of the collider which has the lowest point
        /// </summary>
        /// <returns>The index of the collider with the loweset point</returns>
        public int LowestCurrentCollider()
        {
            
            // Refreshes every collider's lowest point before picking the lowest.
            Vector3[] points = new Vector3[collidersets.Length];
            for (int i = 0; i < points.Length; i++)
            {
                collidersets[i].UpdateToLowestPoint();
                points[i]= collidersets[i].worldPoint;
            }

            return Physics.lowestVectorIndex(points);
        }

        /// <summary>
        /// Returns the index of the collider which has the lowest point
        /// </summary>
        /// <returns>The index of the collider with the loweset point</returns>
        public int LowestCurrentColliderBiased(string contains, bool updatepoint = true)
        {

            Vector3[] points = new Vector3[collidersets.Length];
            for (int i = 0; i < points.Length; i++)
            {
                if(updatepoint )
                    collidersets[i].UpdateToLowestPoint();
                if(collidersets[i].collider.name.Contains(contains) )
                    points[i] = collidersets[i].worldPoint;
                else
                    points[i] = Vector3.up*1000;
            }


            return Physics.lowestVectorIndex(points);
        }

        public int ColliderWithName(string name )
        {
             int Index =0;
            float minY = 10000000f;
            for(int i=0;i<collidersets.Length;i++)
            {
                if(collidersets[i].collider.name.Contains(name))
                {
                    // Returns 0 when no name matches, so callers then use the first collider.
                    float y = collidersets[i].GetLowestPoint().y;
                    if(y<minY)
                    {
                        minY = y;
                        Index  = i;
                    }
                }
            }

            return Index;
        }

        /// <summary>
        /// Updates the position of the anchor point based on the hip motion and the rotations of the other transforms
        /// </summary>
        public void Update()
        {
            if (collidersets.Length == 0)
                return;
            //Utilizing the storedpoint from this monkey and the current collider to fix the position of the hip based on their changing positions.  
            Vector3 oldPosition = collidersets[monkeyIndex].worldPoint;
            // Moves the hip so the previous anchor collider returns to its locked spot, cancelling
            // foot slide.
            Vector3 delta = monkeyPosition- oldPosition;

            hip.position += delta;

            //After the current colliders have been moved from the position.  Find the lowest collider and then translate the hip by the opposite value
            int index = LowestCurrentCollider();
            monkeyPosition = collidersets[index].worldPoint;

            //CONSIDER: Instead of moving it perfectly to the anchor point. Move it slowly to the anchor point
            Vector3 pos = hip.position;
            // Height correction decays 3% per frame so the body eases toward ground contact.
            monkeyPosition.y *=0.97f;
            // Dips deeper than 0.2 below ground are ignored rather than corrected.
            if(monkeyPosition.y <- 0.2f)
            {
                monkeyPosition.y = 0;
            }
            pos.y += monkeyPosition.y;
            hip.position = pos;
            monkeyIndex = index; //assigns the index for the current collider script
        }

        /// <summary>
        /// updates with one foot or the other biased 
        /// </summary>
        public void UpdateSpecial(int LatheralSelect=0 )
        {
            if (collidersets.Length == 0)
                return;
            //Utilizing the storedpoint from this monkey and the current collider to fix the position of the hip based on their changing positions.  
            Vector3 oldPosition = collidersets[monkeyIndex].worldPoint;
            Vector3 delta = monkeyPosition - oldPosition;

            hip.position += delta;

            //After the current colliders have been moved from the position.  Find the lowest collider and then translate the hip by the opposite value
            int index = LowestCurrentColliderBiased( LatheralSelect == 0 ? "Left" : "Right");
            monkeyPosition = collidersets[index].worldPoint;

            //CONSIDER: Instead of moving it perfectly to the anchor point. Move it slowly to the anchor point
            Vector3 pos = hip.position;

                // Height correction is disabled here; only horizontal locking applies.
                monkeyPosition.y = 0;
            pos.y += monkeyPosition.y;
            hip.position = pos;
            monkeyIndex = index; //assigns the index for the current collider script
        }

        /// <summary>
        /// Updates the anchor only on the predefined index
        /// </summary>
        public void UpdateForced(int testindex)
        {
            if (collidersets.Length == 0)
                return;
            //Utilizing the storedpoint from this monkey and the current collider to fix the position of the hip based on their changing positions.  
            Vector3 oldPosition = collidersets[monkeyIndex].worldPoint;
            Vector3 delta = monkeyPosition - oldPosition;

            hip.position += delta;

            //After the current colliders have been moved from the position.  Find the lowest collider and then translate the hip by the opposite value
            monkeyPosition = collidersets[testindex].worldPoint;

            //CONSIDER: Instead of moving it perfectly to the anchor point. Move it slowly to the anchor point
            Vector3 pos = hip.position;
            monkeyPosition.y = 0;
            pos.y += monkeyPosition.y;
            hip.position = pos;
            monkeyIndex = testindex; //assigns the index for the current collider script
        }

        /// <summary>
        /// locks the hip in place for colliders that are blocked by the floor.  Returns the offset of the hip assuming that these colliders are stationary
        /// <para>If used incorrectly can crash the program.  so here were are I only keep it here in case we need it later.</para>
        /// </summary>
        /// <param name="locked"></param>
        /// <returns></returns>
        public Vector3 HipPositionWithMask( string[] locked, bool storepoint = false )
        {
            // Averages the hip offset that each named collider implies if it had stayed put.
            Vector3 hipOffsetSum = Vector3.zero;
            if(collidersets.Length ==0 || locked.Length ==0)
            {
                return hipOffsetSum;
            }
            Vector3 originalHip = hip.position;
            for (int i=0;i<locked.Length;i++)
            {
                //make the mask for this collider//
                int index = ColliderWithName(locked[i]);

                //get the position of the collider before the anchor jump
                Vector3 previousPoint = collidersets[index].getPreviousPoint();
                //zero to just being a horizontal offset
                previousPoint.y = 0;

                //store the position before editing
                Vector3 pre = collidersets[index].worldPoint;
                //update even if it wont contain elements of the mask//
                collidersets[index].UpdateToLowestPoint();
                Vector3 post = collidersets[index].worldPoint;

                Vector3 heightOnly = new Vector3(0, post.y- pre.y, 0);
                Vector3 hipgoal = (pre-previousPoint)+heightOnly;
                hipOffsetSum += hipgoal;

                if(storepoint)
                {
                    // Stores the collider point as it would be with the hip moved back, then
                    // restores the hip.
                    hip.position = originalHip - hipgoal;
                    collidersets[index].StorePoint();
                    hip.position = originalHip;
                }
            }
            // Dividing by the count averages the offsets; empty input already returned zero.
            return hipOffsetSum / locked.Length;
        }

        public Vector3 LowestContactPointContaining(string search )
        {
            int index = ColliderWithName(search);
            return collidersets[index].GetLowestPoint();
            
        }

        /// <summary>
        /// Refreshes the stored points for all of the colliders in the collection of the Monkey
        /// </summary>
        public void StorePoints()
        {
            for (int i=0;i<collidersets.Length;i++)
            {
                collidersets[i].StorePoint();
            }
        }
        public void DrawGizmos()
        {
            // Drawn only in edit mode after Init.
            if (Application.isPlaying || !initialized)
                return;
            Gizmos.color = Color.yellow;
            Collider[] items = hip.GetComponents<Collider>();
            foreach(Collider col in items)
            { 
            Vector3 p = Physics.LowestPointOnCollider( col);
            Gizmos.DrawLine( root.transform.position, p);
            }
        }
    }
}
