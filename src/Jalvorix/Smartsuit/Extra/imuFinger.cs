/*
 * Drives a hand rig: the hand takes the IMU rotation directly, and each finger is blended with the
 * given influence.
 */
using TMPro;
using UnityEngine;

namespace Jalvorix.Smartsuit.Extra {
	public partial class imuFinger : SmartsuitLinked<Smartsuit> {
		partial struct IMUHand {
			public void Update (Quaternion handquat, Quaternion[] fingers, float imuinfl) {
				hand.rotation = handquat;
				// The loop stops at the shorter array, so unmatched digits or extra finger
				// rotations are skipped instead of going out of range.
				for(var i = 0; i < Mathf.Min( Digits.Length, fingers.Length ); ++i)
					UpdateDigit( hand, Digits[i], fingers[i] , imuinfl);
			}
		}
	}
}
