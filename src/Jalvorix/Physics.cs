using UnityEngine;
 
namespace Jalvorix
{
    /// <summary>
    /// A Jalvorix class that works with Physics modules and components
    /// </summary>
    public static partial class Physics
    {

        /// <summary>
        /// TEST METHOD DONT USE
        /// </summary>
        /// <param name="capsule"></param>
        public static void CapsuleSupport( CapsuleCollider capsule )
        {
            Transform trans = capsule.transform;
            Vector3 dir = Vector3.right;
            if (capsule.direction == 1)
                dir = Vector3.up;
            else if (capsule.direction == 2)
                dir = Vector3.forward;

            // Half the straight section between the end spheres; a height below twice the radius
            // makes it negative.
            float height = (capsule.height - capsule.radius * 2) / 2;

            Vector3 one = trans.TransformVector(dir * height);
            Vector3 two = trans.TransformVector(-dir * height);

            // Picks the lower of the two segment ends in world space.
            Vector3 low = one.y < two.y ? one : two;
            Debug.DrawLine(one,two,Color.yellow );
            float lrad = (trans.TransformVector(Vector3.down * capsule.radius)).magnitude ;
            Vector3 LowPoint = new Vector3(0, -lrad);
            float mult = Mathf.Abs(Vector3.Dot(Vector3.up, (one - two)));
            Vector3 cpos = capsule.transform.TransformPoint(capsule.center);
            Vector3 go = cpos + low + LowPoint;
            Vector3 gofl = new Vector3(cpos.x, go.y, cpos.z);
            float flatrad = new Vector3(one.x, 0, one.z).magnitude;
            Draw.Circle(Vector3.Lerp(go,gofl,mult),Vector3.up, lrad +Mathf.Lerp(0,flatrad,mult), Color.Lerp(Color.yellow,Color.green,mult) );
        }

        /// <summary>
        /// EXPERIMENTAL:
        /// returns the lowest point of the capsule in world space
        /// </summary>
        public static Vector3 CapsuleLowPoint( CapsuleCollider capsule)
        {
            Vector3 dir = Vector3.right;
            if (capsule.direction == 1)
                dir = Vector3.up;
            else if (capsule.direction == 2)
                dir = Vector3.forward;

            float height = (capsule.height - capsule.radius * 2)/2;

            Vector3 one = capsule.transform.TransformVector(dir * height);
            Vector3 two = capsule.transform.TransformVector(-dir * height);

            Vector3 low = one.y < two.y ? one : two;
            // Lowest end of the segment, then down by the radius scaled by the transform.
            return capsule.transform.TransformPoint(capsule.center) + low + Vector3.down * capsule.transform.TransformVector(Vector3.down * capsule.radius).magnitude;
        }

        /// <summary>
        /// EXPERIMENTAL:
        /// returns the lowest point of the sphere in world space
        /// </summary>
        public static Vector3 SphereLowPoint( SphereCollider sphere)
        {

            return sphere.transform.TransformPoint(sphere.center) + Vector3.down * (sphere.transform.TransformVector(Vector3.down * sphere.radius)).magnitude;
        }
        /// <summary>
        /// returns the index of the lowest Vector3 in the array
        /// </summary>
        public static int lowestVectorIndex(Vector3[] points)
        {
            int index = 0;
            // Returns 0 for an empty array; ties keep the first index.
            float lowestY = float.MaxValue;
            for(int i=0;i< points.Length;i++)
            {
                if(points[i].y <lowestY)
                {
                    lowestY = points[i].y;
                    index = i;
                }
            }
            return index;
        }

        public static int lowestVectorIndex(Vector3[] points , float[] speeds , int current )
        {
            int index = 0;
            float lowestY = float.MaxValue;
            // Only points no faster than the current one can be chosen; if none qualify the result
            // is 0.
            float ogspeed = speeds[current];

            for (int i = 0; i < points.Length; i++)
            {
                if (points[i].y < lowestY && speeds[i]<=ogspeed)
                {
                    lowestY = points[i].y;
                    index = i;
                }
            }
            return index;
        }
        /// <summary>
        /// returns the world points in order of the  corners of a local box collider  
        /// </summary>
        public static Vector3[] boxCorners(BoxCollider box)
        {
            Vector3[] corners = new Vector3[8];
            int index = 0;
            // Visits x, y, z in -1 and +1, giving 8 corners with z varying fastest.
            for(int x = -1; x < 2; x = x + 2)
            {
                for(int y =-1; y < 2; y = y + 2)
                {
                    for (int z = -1; z < 2; z = z + 2)
                    {

                        corners[index] = box.transform.TransformPoint(box.center + Vector3.Scale(new Vector3((float)x, (float)y, (float)z), box.size / 2));
                        index++;
                    }
                }
            }
            return corners;
        }

        /// <summary>
        /// returns the lowest point on the box in world space 
        /// </summary>
        /// <param name="box"></param>
        /// <returns></returns>
        public static Vector3 BoxLowPoint( BoxCollider box )
        {
            Vector3[] points = boxCorners(box);
            return points[lowestVectorIndex(points)];
        }

        /// <summary>
        /// Returns the Minimum point of a mesh up to 0
        /// </summary>
        /// <param name="mesh"></param>
        /// <returns></returns>
        public static Vector3 MeshLowPoint( MeshCollider mesh)
        {
            if(mesh.sharedMesh!=null)
                {
                // Vertices are copied then transformed; cost grows with vertex count.
                Vector3[] points = mesh.sharedMesh.vertices;
                for(int i=0;i<points.Length;i++)
                {
                    points[i] = mesh.transform.TransformPoint(points[i]);
                }
                return points[lowestVectorIndex(points)];
            }

            //fallback
            return mesh.transform.position;
        }

        /// <summary>
        /// General Extension that returns the lowest point in world coordinates of any collider
        /// </summary>
        /// <param name="collider"></param>
        /// <returns></returns>
        public static Vector3 LowestPointOnCollider(Collider collider)
        {
            if(collider is BoxCollider)
                return BoxLowPoint((BoxCollider)collider);
            if (collider is SphereCollider)
                return SphereLowPoint((SphereCollider)collider);
            if (collider is CapsuleCollider)
                return CapsuleLowPoint((CapsuleCollider)collider);
            if (collider is MeshCollider)
                return MeshLowPoint((MeshCollider)collider);

            Debug.Log("Unsupported Collider");
             // Other collider types give the origin, which counts as ground height.
             return Vector3.zero ;
        }

    }
}
