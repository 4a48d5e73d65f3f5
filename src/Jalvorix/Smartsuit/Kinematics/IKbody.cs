/*
 * Declares the four limbs of IKbody and a torso offset field.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Kinematics
{
        public partial class IKbody
        {
            public Limp LeftArm, RightArm, LeftLeg, RightLeg;

            Vector3 torsoCOGoffset;
        }
}
