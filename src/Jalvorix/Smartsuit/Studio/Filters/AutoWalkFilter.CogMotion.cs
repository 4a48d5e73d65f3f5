/*
 * Tracks one moving point as a candidate for locking root motion. UpdateVelocity feeds each new
 * position into three velocity estimates smoothed at different rates. Step extrapolates the point
 * forward under gravity when no new position arrives. ValidateAgainst compares the latest change
 * with another CogMotion and releases the lock on upward motion, a change of direction, a jump
 * peak, a speed peak or downward motion. Lock changes pass through TrySetLock, whose cooldown is
 * counted down by Age, which Step, UpdateVelocity and Reset each call and which also ramps weight.
 */
using UnityEngine;
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [FilterClass("Locomotion", true, 0, true, FilterGroup.ROOT_MOTION, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE)]
    public partial class AutoWalkFilter : Filter
    {
        

        private partial struct CogMotion
        {
            public float W { get { return weight * fade; ; } }
            public bool LimpSlowed(Vector3 position)
            {
                // A trailing point eases toward position with a 0.03 smoothing time and a 0.2
                // speed cap; it counts as limp-slowed only while the gap is under both limpspeed
                // and 0.05.
                limpPos = Vector3.SmoothDamp(limpPos, position, ref limpsmooth, 0.03f, 0.2f, 0.01f);
                var d = Vector3.Distance(position, limpPos);
                return (d < limpspeed && d < 0.05f);
            }
            public Vector3 Prediction()
            {
                // One-step-ahead estimate: the current point plus the sharp velocity plus the
                // current acceleration.
                return nextPoint + sharpVelocity + acceleration;
            }
            public void Step()
            {
                nextPoint.x += sharpVelocity.x;
                nextPoint.y += sharpVelocity.y;
                nextPoint.z += sharpVelocity.z;

                // Gravity is rebuilt each step and is half again as strong while sharpVelocity.y
                // is negative, so descents speed up faster than rises slow down.
                acceleration = new Vector3(0, -gravityconstant, 0);
                if (sharpVelocity.y < 0)
                    acceleration.y *= 1.5f;

                velocity.y += acceleration.y;
                sharpVelocity.y += acceleration.y;
                softVelocity.y += acceleration.y;


                // prevPoint is back-computed from the smoothed velocity, so Change reflects the
                // extrapolated motion.
                prevPoint = nextPoint - velocity;

                steps++;
                Age();
            }
            public void UpdateVelocity(Vector3 newPoint, int framenumber = 0)
            {
                // Captured before the points move, because Change is computed from them.
                var oldChange = Change;
                prevPoint = nextPoint;
                nextPoint = newPoint;
                // The step is clamped to length 0.125; for example, a jump of (0.3,0,0.4) has
                // length 0.5 and becomes (0.075,0,0.1).
                var newChange = Vector3.ClampMagnitude(nextPoint - prevPoint, 0.125f);
                // Turn between consecutive steps, mapped to 0..1, where 1 is a full reversal.
                float angle = Vector3.Angle(oldChange, newChange) / 180f;

                // Rises are capped at 0.03 per step while drops keep up to 1, so the velocity
                // estimates lag upward moves.
                newChange.y = Mathf.Clamp(newChange.y, -1, 0.03f);

                float time = 0.5f;

                // Three filters chase the same target with smoothing times 0.08, 0.03 and 0.16
                // (normal, sharp and soft), sharing a 0.5 speed cap and a fixed 0.01 time step.
                velocity = Vector3.SmoothDamp(velocity, newChange, ref smooth, 0.08f, time, 0.01f);
                sharpVelocity = Vector3.SmoothDamp(sharpVelocity, newChange, ref sharpSmooth, 0.03f, time, 0.01f);
                softVelocity = Vector3.SmoothDamp(softVelocity, newChange, ref softSmooth, 0.16f, time, 0.01f);

                // noise moves a quarter of the way toward the new turn value on each update.
                noise = Mathf.Lerp(noise, angle, 0.5f * 0.5f);

                // Uses the unclamped new Change, so acceleration can exceed what the clamped
                // velocities show.
                acceleration = Vector3.Lerp(acceleration, Change - oldChange, 0.5f);
                Age();
            }
            public void Reset(Vector3 r)
            {
                // Re-locks at r with zero motion; weight and acceleration are left as they are,
                // and Age then counts cooldown down once.
                locked = true;
                velocity = Vector3.zero;
                smooth = Vector3.zero;
                sharpVelocity = Vector3.zero;
                sharpSmooth = Vector3.zero;
                softVelocity = Vector3.zero;
                softSmooth = Vector3.zero;
                prevPoint = r;
                nextPoint = r;
                Age();
            }
            public Vector3 Change { get { return nextPoint - prevPoint; } }
            public void Age()
            {
                if (cooldown > 0) cooldown--;
                // While locked, weight climbs 0.075 per call and reaches 1 after 14 calls from 0;
                // once unlocked, it drops straight to 0.
                weight = Mathf.Clamp01(weight + (locked ? 0.075f : -1f));

            }
            public void TrySetLock(bool set)
            {

                // A change is accepted only after the cooldown expires, and it then blocks further
                // changes until Age has run twice.
                if (cooldown == 0)
                {
                    locked = set;
                    cooldown = 2;
                }
                else
                {
                    if (locked != set)
                        if (verbose)
                            Debug.Log("<color=red>" + name + " did not change lock state </color>");
                }
            }

            public float CurrentDot { get { return Vector3.Dot(Change.normalized, velocity.normalized); } }
            public bool DidChangeState()
            {
                // Reports a flip only once, because the current state is stored; a second call
                // without a new lock change returns false.
                bool last = previouslockstate;
                previouslockstate = locked;

                return last != locked;
            }
            /// <summary>
            /// Checks the rules in order and applies only the first match; each rule can only
            /// release the lock, and the cooldown may still refuse it.
            /// </summary>
            public void ValidateAgainst(ref CogMotion motion, int frame)
            {
                msg = string.Empty;
                fade = 1;
                dotToMotion = Vector3.Dot(Change, motion.sharpVelocity);


                string label = name;

                if (direction_cooldown > 0)
                    direction_cooldown--;
                // Cosine with straight down: above 0.55 means mostly downward, and an absolute
                // value under 0.7 means more than about 45 degrees off vertical.
                var dot = Vector3.Dot(Vector3.down, Change.normalized);


                // Upmotion: this point drops while the other motion's smoothed velocity rises.
                if (Change.y < -0.001f && motion.velocity.y > 0.01f)
                {
                    TrySetLock(false);
                    label += " :: Upmotion ";
                }
                else if (direction_cooldown == 0 && Vector3.Dot(Change.normalized, softVelocity.normalized) < 0.2f && Mathf.Abs(dot) < 0.7f)
                {
                    label += " :: Change of direction ";
                    // Blocks another direction-change release for the next 12 validations.
                    direction_cooldown = 12;
                    TrySetLock(false);
                }
                else if (Vector3.Dot(Change, acceleration) < 0f && sharpVelocity.magnitude > 0.015f && sharpVelocity.y > 0f && acceleration.y < -0.001f)
                {
                    label += " :: JumpPeak ";
                    TrySetLock(false);
                }
                else if (Mathf.Abs(dot) < 0.7f &&
                   sharpVelocity.magnitude > 0.01f && acceleration.magnitude > 0.005f)
                {
                    label += " :: SpeedPeak ";
                    TrySetLock(false);
                }
                else if (dot > 0.55f && acceleration.magnitude > 0.001f && sharpVelocity.y > 0)
                {
                    TrySetLock(false);
                    label += " :: downmotion ";
                }

                // Only a matched rule alters the label, so the log and msg are set then, even if
                // the cooldown kept the lock unchanged.
                if (label != name)
                {
                    label += " :: on frame " + frame;
                    Debug.Log(label);
                    msg = label + "\n" + Change.ToString("0.000") + "\n";

                }
            }
            public string Values()
            {
                return string.Empty;
            }

            public void PostValidate(ref CogMotion motion, int frame)
            {
            }
        }
    }
}
