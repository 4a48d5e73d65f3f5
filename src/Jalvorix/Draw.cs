using UnityEngine;

namespace Jalvorix
{
    /// <summary>
    /// Jalvorix-Draw utilizes the unity gizmo and scene view to augment tools with OnDraw methods
    /// </summary>
    public static class Draw
    {
        //draws a circle 
        public static void Circle( Vector3 pos , Vector3 axis, float radius , Color color , int count =24 )
        {
            Vector3 last = pos + Quaternion.LookRotation( axis)*Vector3.up * radius;
            if (count < 3)
                count = 3;
            for(int i=0;i<count;i++)
            {
                // Dividing by count-1 makes the last point land back on the start, closing the
                // ring; count is at least 3.
                Vector3 point = pos + Quaternion.LookRotation(axis) * Quaternion.Euler(0, 0, 360f / (count - 1) * i) * Vector3.up * radius;
               
                Debug.DrawLine(last , point , color );
                last = point;
            }
        }

        //draws an arc
        public static void Arc(Vector3 pos, Vector3 axis, Vector3 secondaxis, float radius, float arc, Color color, int count = 12)
        {
            Vector3 last = pos + Quaternion.LookRotation(axis, secondaxis) * Vector3.up * radius;
            if (count < 3)
                count = 3;
            for (int i = 0; i < count; i++)
            {
                // Spans arc degrees from the start over count-1 segments.
                Vector3 point = pos + Quaternion.LookRotation(axis, secondaxis ) * Quaternion.Euler(0, 0, arc / (count - 1) * i) * Vector3.up * radius;
                Debug.DrawLine(last, point, color);
                last = point;
            }
        }

        //draws a triplanar axis
        public static void AxisOnTransform(Transform trans, Color color, float duration )
        {
            Debug.DrawLine(trans.position, trans.position + trans.forward * 0.1f, color,duration);
            Debug.DrawLine(trans.position, trans.position + trans.up * 0.05f, color, duration);
        }
        public static void Axis(Vector3 pos, Quaternion rot, Color color, float duration )
        {
            Debug.DrawLine(pos, pos + rot * Vector3.forward * 0.2f, Color.blue, duration);
            Debug.DrawLine(pos, pos + rot * Vector3.up * 0.15f, Color.green, duration);
            Debug.DrawLine(pos, pos + rot * Vector3.left * 0.1f, Color.red, duration);
        }


        /// <summary>
        /// given an array of points will connect the last point to the first and draw lines in the specified color between them all
        /// </summary>
        public static void Polygon(Vector3[] points, Color color)
        {
            // Closes the loop first; an empty array throws here.
            Debug.DrawLine(points[points.Length - 1], points[0], color);
            for (int i = 0; i < points.Length - 1; i++)
            {
                Debug.DrawLine(points[i], points[i + 1], color);
            }
        }
    }
}
