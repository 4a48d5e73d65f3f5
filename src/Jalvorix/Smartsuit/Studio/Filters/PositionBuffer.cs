using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    public partial struct PositionBuffer
    {
        public PositionBuffer(int frames)
        {
            positions = new Vector3[frames];
        }

        public void Store(int index, Vector3 value)
        {
            positions[index] = value;
        }

        /// <summary>
        /// Box average over 2 × feather + 1 samples centred on index; with feather 2 at index 0,
        /// positions 0, 0, 0, 1 and 2 are averaged because out-of-range indices clamp to the ends.
        /// </summary>
        public Vector3 Sample(int index, int feather)
        {
            if (feather < 1)  
                return positions[Mathf.Clamp(index, 0, positions.Length - 1)];

            Vector3 sample = Vector3.zero;
            for(int i = 0; i < feather * 2 + 1; i++)
            {
                sample += positions[Mathf.Clamp(index - feather + i, 0, positions.Length - 1)];
            }

            return sample / (feather * 2 + 1);
        }
        /// <summary>
        /// Fraction of steps in the window that moved no more than changeThreshold, from 1 (all still,
        /// locked) to 0 (moving every frame); the first step compares against the sample just
        /// before the window.
        /// </summary>
        public float LockBlend(int index, int feather, float changeThreshold)
        {
            Vector3 last = positions[Mathf.Clamp(index - feather - 1, 0, positions.Length - 1)];
            int changes = 0;
            for (int i = 0; i < feather * 2 + 1; i++)
            {
                var v = positions[Mathf.Clamp(index - feather + i, 0, positions.Length - 1)];
                var dist = Vector3.Distance(v, last);
                if (dist > changeThreshold)
                {
                    changes++;
                }
                last = v;
            }
            return 1f - (float)changes / (float)(feather * 2 + 1);
        }

    }
}
