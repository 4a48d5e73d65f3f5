/*
 * Holds the hips joint, found by name under the actor, at the fixed point (0, 1, 0) so that the
 * body moves in place, blended by the first weight curve. The horizontal lock is always on, and
 * the vertical lock is optional.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [FilterClass("Treadmill", true, 10, true, FilterGroup.ROOT_MOTION)]
    public class TreadmillFilter : Filter
    {
        string jointName;
        bool LockHorizontal = true;

        [FilterParam(Title = "Lock Vertical", SupportsLive = true)]
        public bool LockVertical;

        public TreadmillFilter()
        {
            jointName = "JalvorixGuy_Hips";
            position = new Vector3(0f, 1f, 0f);
            
        }

        public override Color GetCurveColor(int i)
        {
            return Colors.Filter.TreadmillColor;
        }

        public override bool IsPreprocessable { get { return false; } }

        Transform target;
        Vector3 position;

        protected override void AfterFrame(float normalizedTime, int currentFrame, Frame frame)
        {
            if (!target)
            {
                target = this.FilteredActor.transform.Find(jointName);
            }
            float weight = Weight(NormalizedTime, 0);

            // length is the hips' drift from the fixed point, so subtracting it from the hips' own
            // position lands exactly on that point. target and self are looked up with the same
            // name.
            Vector3 length = target.transform.position - position;
            Transform self = this.FilteredActor.transform.Find(jointName);
            Vector3 targetPos = self.transform.position - length;
            Vector3 selfPos = self.transform.position;


            // With Lock Vertical off, the hips keep their height: hips at (2, 0.9, 3) move to (0,
            // 0.9, 0) at weight 1.
            if (!LockVertical)
            {
                targetPos.y = selfPos.y;
            }
            if (!LockHorizontal)
            {
                targetPos.x = selfPos.x;
                targetPos.z = selfPos.z;

            }
            self.transform.position = Vector3.Lerp(selfPos, targetPos, weight);
        }

        public override bool ResetCurves()
        {
            return base.ResetCurves();
        }
    }
}
