 /*
  * One captured sample: a timestamp with arrays of labels, rotations, angles, positions and
  * forward and up vectors.
  */
 using UnityEngine;
namespace Jalvorix.Smartsuit.Studio.Research
{
    public class ML_Data
    {
        public string[] labels;
        public float timestamp;
        public Quaternion[] rotations;
        public float[] angles;
        public Vector3[] positions;
        public Vector3[] forward;
        public Vector3[] up;
    }
}
