using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class FilterTests
    {
        [FilterClass("Joint Limit", priority: -10)]
        abstract class LimitLike { }
        abstract class LimitChild : LimitLike { }

        [Fact]
        public void FilterClassNamedPriorityIsTheOrderAndTheRestDefault()
        {
            // A filter reads its setup from the first FilterClass found, its base class's included.
            var setup = (FilterClass)typeof(LimitChild).GetCustomAttributes(typeof(FilterClass), true)[0];
            Assert.Equal(("Joint Limit", -10, true, false), (setup.Title, setup.Order, setup.DisplayInStudio, setup.SupportsLive));
            Assert.Equal((FilterGroup.NONE, FilterSuitBodyModelMode.NONE, FilterSuitDataMode.NONE),
                (setup.Group, setup.RequirementBodyModel, setup.RequirementData));
        }

        [Fact]
        public void WholeKeyCurvesStepAndOthersBlend()
        {
            StudioCurve Curve(bool whole)
            {
                var curve = new StudioCurve(whole, Color.white);
                curve.Add(new BezierFrame { time = 1, value = 1 });
                curve.Add(new BezierFrame { time = 0, value = 1 });
                curve.Add(new BezierFrame { time = 0.5f, value = 0 });
                return curve;
            }
            var steps = Curve(true);
            Assert.Equal(new[] { 0f, 0.5f, 1f }, steps.keys.ConvertAll(k => k.time));
            Assert.Equal(new[] { 1f, 1f, 0f }, new[] { steps.Evaluate(0.25f), steps.Evaluate(0.5f), steps.Evaluate(0.75f) });
            var smooth = Curve(false);
            Assert.Equal(0.5f, smooth.Evaluate(0.25f), 4);
            Assert.Equal(0f, smooth.Evaluate(0.5f), 4);
        }

        [Fact]
        public void BodySmoothBufferAveragesAndTellsAStillFootFromAMovingOne()
        {
            var buffer = new PositionBuffer(6);
            float[] xs = { 0, 0, 0, 0, 1, 2 };
            for (int i = 0; i < xs.Length; i++) buffer.Store(i, new Vector3(xs[i], 0, 0));
            var ramp = new PositionBuffer(3);
            for (int i = 0; i < 3; i++) ramp.Store(i, new Vector3(i, 0, 0));
            Assert.Equal(0.6f, ramp.Sample(0, 2).x, 4); // 0, 0, 0, 1, 2: the ends repeat
            Assert.Equal(1f, buffer.LockBlend(1, 1, 0.1f)); // a still foot is locked
            Assert.Equal(1f / 3f, buffer.LockBlend(4, 1, 0.1f), 4);
        }

        [Fact]
        public void FootIKPlantsTheFootOnItsTarget()
        {
            Transform Bone(string name, Transform parent, Vector3 position)
            {
                var t = new GameObject(name).transform;
                if (parent) t.SetParent(parent);
                t.position = position;
                return t;
            }
            var hips = Bone("hips", null, new Vector3(0, 1, 0));
            var thigh = Bone("thigh", hips, new Vector3(0.1f, 1, 0));
            var shin = Bone("shin", thigh, new Vector3(0.1f, 0.55f, 0.05f));
            var foot = Bone("foot", shin, new Vector3(0.1f, 0.1f, 0));
            var leg = new IKLimp(foot);
            var target = new Vector3(0.1f, 0.3f, 0.2f);
            leg.Solve(target);
            Assert.True(Vector3.Distance(foot.position, target) < 0.001f, foot.position.ToString());
            Object.Destroy(hips.gameObject);
        }

        [Fact]
        public void PropTestShowsOnlyThePropOfTheChosenType()
        {
            var actor = new GameObject("actor");
            var hand = new GameObject("hand");
            hand.transform.SetParent(actor.transform);
            var stick = new GameObject("stick").AddComponent<Prop>();
            stick.propType = PropType.STICK;
            stick.transform.SetParent(hand.transform);
            var props = actor.AddComponent<Props>();
            props.leftHand = hand.transform;
            Scene.Frames(1);
            IPropActivator activator = actor.GetComponent<IPropActivator>();
            var seen = new List<bool> { stick.gameObject.activeSelf };
            activator.SetProp(PropSocket.LEFT_HAND, PropType.STICK);
            seen.Add(stick.gameObject.activeSelf);
            activator.SetProp(PropSocket.RIGHT_HAND, PropType.NONE);
            seen.Add(stick.gameObject.activeSelf);
            activator.SetProp(PropSocket.LEFT_HAND, PropType.NONE);
            seen.Add(stick.gameObject.activeSelf);
            Assert.Equal(new[] { false, true, true, false }, seen);
            Object.Destroy(actor);
        }

        [Fact]
        public void MonkeyCancelsTheSlideOfThePlantedFoot()
        {
            // Locomotion, Walk and Monkey anchor the hips on the lowest foot collider this way.
            var hips = new GameObject("hips").transform;
            hips.position = new Vector3(0, 1, 0);
            SphereCollider Foot(string name, Vector3 position)
            {
                var foot = new GameObject(name).AddComponent<SphereCollider>();
                foot.radius = 0.05f;
                foot.transform.SetParent(hips);
                foot.transform.position = position;
                return foot;
            }
            var left = Foot("LeftFoot", new Vector3(-0.1f, 0.05f, 0));
            Foot("RightFoot", new Vector3(0.1f, 0.15f, 0));
            var monkey = new Jalvorix.Smartsuit.Monkey(hips);
            left.transform.localPosition += new Vector3(0.2f, 0, 0);
            monkey.Update();
            Assert.True(Vector3.Distance(left.transform.position, new Vector3(-0.1f, 0.05f, 0)) < 1e-4f, left.transform.position.ToString());
            Assert.True(Vector3.Distance(hips.position, new Vector3(-0.2f, 1, 0)) < 1e-4f, hips.position.ToString());
            Object.Destroy(hips.gameObject);
        }

        [Fact]
        public void JointCorrectionBendsTheElbowInItsHingePlane()
        {
            var shoulder = new GameObject("shoulder").transform;
            var elbow = new GameObject("elbow").transform;
            elbow.SetParent(shoulder);
            elbow.position = new Vector3(0, -0.3f, 0);
            var wrist = new GameObject("wrist").transform;
            wrist.SetParent(elbow);
            wrist.position = new Vector3(0.2f, -0.5f, 0);
            var hinge = new ForceHingeContinuity(shoulder, elbow, wrist, Vector3.forward);
            elbow.rotation = Quaternion.AngleAxis(50, Vector3.down) * elbow.rotation; // the forearm swings out of the bend plane
            hinge.ApplyUpdate();
            Vector3 bend = Vector3.Cross(elbow.position - shoulder.position, wrist.position - elbow.position).normalized;
            Assert.True(Mathf.Abs(Vector3.Dot(bend, shoulder.rotation * Vector3.forward)) > 0.999f, bend.ToString());
            Object.Destroy(shoulder.gameObject);
        }
    }
}
