/*
 * Test helper run from the context menu that sorts a frame's sensors into six per-branch lists by
 * address and logs each sensor's branch and position.
 */
using UnityEngine;
using System.Collections.Generic;
namespace Jalvorix.Smartsuit{
    public partial class hubBranchSort : MonoBehaviour
    {
        public Frame frame;
        public Branch[] Branches;

        /// <summary>The sensors on one branch of the hub.</summary>
        public struct Branch
        {
            public MCU[] sensors;
        }

        private void BranchesFromFrame(Frame frame) {
            List<MCU>[] sortedMCU = new List<MCU>[6];
            for (int i = 0; i < sortedMCU.Length; i++) { sortedMCU[i] = new List<MCU>(); }

            for(int a = 0; a < frame.sensors.Length; a++)
            {
                byte add = frame.sensors[a].addr;
                // Both operands are integers, so the division already truncates: address 70 gives
                // branch 2 and position 6.
                int branch = Mathf.FloorToInt(add / 32);
                int position = add % 32;

                sortedMCU[branch].Add(frame.sensors[a]);

                Debug.Log("Sensor " + a + " be: " + branch + " #: " + position);

            }

            // Only sizes Branches at six default entries; the sorted lists stay local to this
            // method.
            Branches = new Branch[sortedMCU.Length];
        }


        [ContextMenu("test")]
        void test() { BranchesFromFrame(frame); }

        void Start() {}

        void Update() {}

    }
}
