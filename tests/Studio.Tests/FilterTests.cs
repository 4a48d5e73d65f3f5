/*
 * Tests filter building blocks in FilterTests: curves, position buffers, IK, props, Monkey and the
 * elbow hinge, each on data or GameObjects it builds itself. The FilterJobsTests part tests whole
 * filters in one of two ways. On a live actor, Add attaches the filter, then Run or Feed pushes
 * frames through it. On a synthetic take, Take builds the frames and LoadAndPreprocess bakes them.
 * Shared filter settings come from manager.GetDummy and are changed before the frame that uses
 * them, so the filter reads the new values. The results are read back as hips positions, bone
 * rotations or curve keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Studio.Tests
{
    public class FilterTests
    {
        [Fact]
        public void WholeKeyCurvesStepAndOthersBlend()
        {
            // Keys go in out of time order, so the check that follows shows that Add keeps them
            // sorted by time.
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
            // A whole-key curve holds each key's value until past the next key's time: 0.25 and
            // 0.5 both give 1, and only 0.75 gives the 0 of the key at 0.5.
            Assert.Equal(new[] { 1f, 1f, 0f }, new[] { steps.Evaluate(0.25f), steps.Evaluate(0.5f), steps.Evaluate(0.75f) });
            var smooth = Curve(false);
            // Blending halfway between the keys at 0 (value 1) and 0.5 (value 0) gives 0.5; at the
            // key itself it gives exactly 0.
            Assert.Equal(0.5f, smooth.Evaluate(0.25f), 4);
            Assert.Equal(0f, smooth.Evaluate(0.5f), 4);
        }

        [Fact]
        public void BodySmoothBufferAveragesAndTellsAStillFootFromAMovingOne()
        {
            var buffer = new PositionBuffer(6);
            float[] xs = { 0, 0, 0, 0, 1, 2 };
            for (int i = 0; i < xs.Length; i++) buffer.Store(i, new Vector3(xs[i], 0, 0));
            // Sample(0, 2) averages five samples, from index -2 to 2, with the ends repeated:
            // (0+0+0+1+2)/5 = 0.6.
            var ramp = new PositionBuffer(3);
            for (int i = 0; i < 3; i++) ramp.Store(i, new Vector3(i, 0, 0));
            Assert.Equal(0.6f, ramp.Sample(0, 2).x, 4); // 0, 0, 0, 1, 2: the ends repeat
            Assert.Equal(1f, buffer.LockBlend(1, 1, 0.1f)); // a still foot is locked
            // Around index 4 the foot moves 1 a frame, and the blend falls to a third.
            Assert.Equal(1f / 3f, buffer.LockBlend(4, 1, 0.1f), 4);
        }

        [Fact]
        public void FootIKPlantsTheFootOnItsTarget()
        {
            // Each position is set after parenting, so the points given are world positions.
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
            // The bones are about 0.453 apart, thigh to shin and shin to foot, so the leg reaches
            // about 0.906. The target is sqrt(0.53) ≈ 0.728 from the thigh, within reach, so an
            // exact plant is expected.
            var leg = new IKLimp(foot);
            var target = new Vector3(0.1f, 0.3f, 0.2f);
            leg.Solve(target);
            Assert.True(Vector3.Distance(foot.position, target) < 0.001f, foot.position.ToString());
            // The other bones are children of the hips, so this one call removes the whole chain.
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
            // One frame passes before the activator is read. The assertions expect the stick to be
            // hidden after it, although it was created active.
            Scene.Frames(1);
            IPropActivator activator = actor.GetComponent<IPropActivator>();
            var seen = new List<bool> { stick.gameObject.activeSelf };
            activator.SetProp(PropSocket.LEFT_HAND, PropType.STICK);
            seen.Add(stick.gameObject.activeSelf);
            activator.SetProp(PropSocket.RIGHT_HAND, PropType.NONE);
            seen.Add(stick.gameObject.activeSelf);
            activator.SetProp(PropSocket.LEFT_HAND, PropType.NONE);
            seen.Add(stick.gameObject.activeSelf);
            // The stick is hidden after the frame and shown when the left hand asks for a STICK.
            // Clearing the right hand leaves it alone, and clearing the left hand hides it again.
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
            // The right foot is 10 cm higher, so the left is the lowest foot and the one Monkey
            // treats as planted.
            Foot("RightFoot", new Vector3(0.1f, 0.15f, 0));
            var monkey = new Jalvorix.Smartsuit.Monkey(hips);
            left.transform.localPosition += new Vector3(0.2f, 0, 0);
            // The left foot slid 0.2 in x. Update moves the hips -0.2 so the foot returns to its
            // world place; the hips go from x 0 to -0.2.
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
            // The elbow at (0, -0.3, 0) and the wrist at (0.2, -0.5, 0) bend in the xy plane. The
            // cross product of the upper arm and forearm points along +z, the forward axis given
            // to the hinge.
            var hinge = new ForceHingeContinuity(shoulder, elbow, wrist, Vector3.forward);
            elbow.rotation = Quaternion.AngleAxis(50, Vector3.down) * elbow.rotation; // the forearm swings out of the bend plane
            // After the forearm swings 50° out of that plane, ApplyUpdate must bring the bend
            // normal back along the shoulder's forward axis, either sign.
            hinge.ApplyUpdate();
            Vector3 bend = Vector3.Cross(elbow.position - shoulder.position, wrist.position - elbow.position).normalized;
            Assert.True(Mathf.Abs(Vector3.Dot(bend, shoulder.rotation * Vector3.forward)) > 0.999f, bend.ToString());
            Object.Destroy(shoulder.gameObject);
        }
    }

    // The filter families on an actor, live or playing a take (the fixture and its helpers are in FilterJobsTests.cs).
    public partial class FilterJobsTests
    {
        [Fact]
        public void SmoothAveragesTheHipsOverItsFrames()
        {
            // The hips alternate 0 and 0.2 a frame, so an average over the filter's frames comes
            // to 0.1, not the 0.2 the suit gives at frame 31.
            var actor = LoadAndPreprocess(Take(60, i => i % 2 == 0 ? 0 : 0.2f, new SmoothFilter()));
            Assert.Equal(0.1f, HipsXAt(actor, 31), 3);   // the suit puts it at 0.2
        }

        [Fact]
        public void JointLimitTakesTheRollOutOfTheHips()
        {
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            var limit = Add<JointLimitFilter>(actor);
            var settings = (JointLimitFilter)manager.GetDummy<JointLimitFilter>();
            // With legs and feet off, only the hips are limited. The check expects the 10° roll to
            // go while the 30° pitch and 40° yaw stay.
            settings.Legs = settings.Feet = false;
            Scene.Frames(1);
            hips.rotation = Quaternion.Euler(30, 40, 10);
            Run(limit);
            Assert.True(Quaternion.Angle(Quaternion.Euler(30, 40, 0), hips.rotation) < 0.5f, hips.rotation.eulerAngles.ToString());
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void SoftStraightReadsTheResetPostureAsTheTPose()
        {
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            Quaternion rest = hips.rotation;
            var straight = Add<StraightFilter>(actor);
            // Every sensor address reports the same rotation, so the whole body reads one pose.
            Frame Reading(Quaternion q) => new Frame { sensors = actor.Actor.BoneOfAddr.Select(a => new MCU { addr = (byte)a, quaternion = q }).ToArray() };
            Quaternion bent = Quaternion.Euler(20, 70, -15);
            Run(straight);
            straight.OnLiveActorReset();
            // 101 steady bent readings over one second follow the reset. The hips must end at the
            // rotation saved before the filter was added, as the reading at reset stands for the
            // T-pose.
            for (int i = 0; i < 101; i++) straight.PAfterFrame(i * 0.01f, i, Reading(bent));
            Assert.True(Quaternion.Angle(rest, hips.rotation) < 0.5f, hips.rotation.eulerAngles.ToString());
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void SpringLagsBehindAJumpOfTheHipsAndSettles()
        {
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            var spring = Add<SpringFilter>(actor);
            var settings = (SpringFilter)manager.GetDummy<SpringFilter>();
            settings._spring = 0.1f;
            settings._damping = 0.9f;
            Scene.Frames(1);
            float t = 0;
            // t is shared across calls, so timestamps keep rising 0.02 s a frame from one Hold to
            // the next.
            void Hold(Vector3 at, int frames) { for (int i = 0; i < frames; i++) { hips.position = at; Feed(actor, t += 0.02f); } }
            Hold(new Vector3(0, 1, 0), 200);
            Assert.True(Vector3.Distance(new Vector3(0, 1, 0), hips.position) < 0.01f, hips.position.ToString());
            Hold(new Vector3(1, 1, 0), 1);
            // One frame after a 1 m jump, the hips must lag somewhere between 1 cm and 90 cm along
            // x.
            Assert.InRange(hips.position.x, 0.01f, 0.9f);
            // 200 more frames (4 s) must settle them within 1 cm of the new place.
            Hold(new Vector3(1, 1, 0), 200);
            Assert.True(Vector3.Distance(new Vector3(1, 1, 0), hips.position) < 0.01f, hips.position.ToString());
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void OpenVRPutsTheHandsOnTheControllers()
        {
            var actor = LiveActor();
            Transform hips = actor.Actor.Bone(HumanBodyBones.Hips);
            Vector3 left = actor.Actor.Bone(HumanBodyBones.LeftHand).position, right = actor.Actor.Bone(HumanBodyBones.RightHand).position;
            var vr = Add<OpenVRFilter>(actor);
            var moved = new Vector3(0.3f, 0.1f, -0.2f);
            // Each controller is set off from its hand plus the move by a fixed offset, mirrored
            // in x between the hands. The assertions expect the filter to take this offset back
            // out.
            VRInput.LeftController.SetPositionAndRotation(left + moved - new Vector3(-0.015f, -0.018f, -0.1f), Quaternion.identity);
            VRInput.RightController.SetPositionAndRotation(right + moved - new Vector3(0.015f, -0.018f, -0.1f), Quaternion.identity);
            Scene.Frames(1);
            Run(vr);
            // The hips are expected at (0, 1, 0) plus the same move, so the whole actor follows
            // the controllers.
            Assert.True(Vector3.Distance(new Vector3(0, 1, 0) + moved, hips.position) < 1e-4f, hips.position.ToString());
            Assert.True(Vector3.Distance(left + moved, actor.Actor.Bone(HumanBodyBones.LeftHand).position) < 1e-4f);
            // The controllers are static and shared, so they are put back at the origin for later
            // tests.
            VRInput.LeftController.position = VRInput.RightController.position = Vector3.zero;
        }

        /// <summary>
        /// Runs the shared planted-foot check with Walk.
        /// </summary>
        [Fact]
        public void WalkKeepsTheLockedFootPlanted() { LockedFootStaysPlanted<WalkFilter>(); }

        /// <summary>
        /// Runs the same check with Locomotion.
        /// </summary>
        [Fact]
        public void LocomotionKeepsTheLockedFootPlanted() { LockedFootStaysPlanted<AutoWalkFilter>(); }

        // Walk locks the feet by its curves (left, right), live Locomotion the lower foot: the hips move so a locked foot keeps its place on the floor.
        void LockedFootStaysPlanted<T>() where T : Filter
        {
            var actor = LiveActor();
            actor.Actor.Bone(HumanBodyBones.Hips).position += Vector3.up;   // both feet in the air, the right one higher
            actor.Actor.Bone(HumanBodyBones.RightFoot).localPosition += new Vector3(0, 0.15f, 0);
            Transform foot = actor.Actor.Bone(HumanBodyBones.LeftFoot);
            var walk = Add<T>(actor);
            // A curve held at 0 over the whole span leaves the right foot unlocked, so only the
            // left foot can hold.
            walk.curves[1].Clear();
            walk.curves[1].Add(new BezierFrame { time = 0, value = 0 });
            walk.curves[1].Add(new BezierFrame { time = 1, value = 0 });
            // The first frame fixes where the left foot stands. The second comes after the foot
            // has slid 0.2 along its local z.
            Feed(actor, 0.01f);
            Vector3 planted = foot.position;
            foot.localPosition += new Vector3(0, 0, 0.2f);
            Feed(actor, 0.02f);
            // Only x and z are compared, so the foot may change height but must not slide on the
            // floor.
            Assert.True(Vector3.Distance(Vector3.Scale(planted, new Vector3(1, 0, 1)), Vector3.Scale(foot.position, new Vector3(1, 0, 1))) < 1e-3f, foot.position.ToString("F4"));
            UnityEngine.Object.Destroy(actor.gameObject);
        }

        [Fact]
        public void BodySmoothAveragesTheHipsOverItsHipFrames()
        {
            var actor = LoadAndPreprocess(Take(40, i => i % 2 == 0 ? 0 : 0.2f, new ikSmoothFilter()));
            // Frames 12 to 28 surround frame 20. The odd ones, 13 to 27, are the 8 at 0.2, which
            // gives 1.6 / 17 ≈ 0.094.
            Assert.Equal(0.2f * 8 / 17, HipsXAt(actor, 20), 3);   // 17 frames about it, 8 of them at 0.2
        }

        [Fact]
        public void MasterExampleHoldsTheHipsWhereTheLeftFootWasPlanted()
        {
            var actor = LoadAndPreprocess(Take(10, i => 0.1f * i, new MasterExampleFilter()));
            // The take moves 0.1 a frame, yet the hips stay at 0 for frames 0 to 5.
            for (int frame = 0; frame < 6; frame++) Assert.Equal(0f, HipsXAt(actor, frame), 3);   // the take walks 0.1 a frame
        }

        [Fact]
        public void MotionGraphDrawsEachSensorsFieldAndTheLeftLegsStep()
        {
            float[] field = { 0, 0.6f, 0.8f, 1f };   // x times y of the field of sensors 0 to 3
            var actor = LoadAndPreprocess(Take(10, i => 0, new MotionGraphFilter(), (i, s) => new[] { 0f, 0f, 0f, 1f, 0f, 0f, 0f, 0f, 0f, 0f, 1f, s < 4 ? field[s] : 0, -1f }));
            var graph = (MotionGraphFilter)actor.GetFilterAtIndex(0);
            // Sensors 0 to 3 by their field, then the left leg (1 to 3 rising over 0.5: a step) and the right.
            Assert.Equal(new[] { 2.5f, 1.6f, 1.3f, 1f, 1f, 0f }, new uint[] { 0, 1, 2, 3, 20, 21 }.Select(c => (float)Math.Round(graph.GetColumnHeight(c, 0.5f), 3)));
        }

        // Stands for a take whose left foot steps down half way: lowers it before the filters run.
        class LeftStep : MonoBehaviour, IFilterBeforeGizmo
        {
            /// <summary>
            /// Each call past timestamp 0.45 lowers the left foot 1 cm, so it is lower from that
            /// frame on.
            /// </summary>
            public void Do(Filter filter) { if (filter.FilteredActor.Timestamp > 0.45f) filter.Animator.GetBoneTransform(HumanBodyBones.LeftFoot).position += Vector3.down * 0.01f; }
            public void OnLoop(Filter filter) { }
            public void Dispose() { }
        }

        [Fact]
        public void SlaveExampleBakesTheWeightToOneWhereTheLeftFootIsLower()
        {
            var actor = LoadAndPreprocess(Take(10, i => 0, new SlaveExampleFilter()), a => a.gameObject.AddComponent<LeftStep>());
            var keys = ((SlaveExampleFilter)actor.GetFilterAtIndex(0)).curves[0].keys;
            // Frame 5 (of 0 to 9) is the first with the left foot lower: keyed 0 just before it and 1 at it.
            Assert.Equal(new[] { (0f, 0f), (0.546f, 0f), (0.556f, 1f), (1f, 0f) }, keys.ConvertAll(k => ((float)Math.Round(k.time, 3), k.value)));
        }

        [Fact]
        public void ToeBendPointsATipBelowTheFloorAtTheFloor()
        {
            var actor = LiveActor();
            Transform left = actor.Actor.Bone(HumanBodyBones.LeftToes), right = actor.Actor.Bone(HumanBodyBones.RightToes);
            foreach (var (toe, height) in new[] { (left, 0.02f), (right, 0.1f) })
                toe.SetPositionAndRotation(new Vector3(toe.position.x, height, 0.1f), Quaternion.Euler(-30, 0, 0));   // its end 5 cm forward and down
            // Only the left toe, 2 cm up, points its tip below the floor. The right, 10 cm up,
            // must keep its -30° pitch.
            var toes = Add<ToeFilter>(actor);
            Run(toes);
            Vector3 tip = left.GetChild(0).position - left.position;
            // The expected tip direction runs down the toe's 2 cm height to the floor and forward
            // half of its 5 cm reach.
            Assert.True(Vector3.Angle(new Vector3(0, -0.02f, 0.05f * 0.5f), tip) < 0.1f, tip.ToString("F4"));   // toward the floor under the tip
            Assert.True(Quaternion.Angle(Quaternion.Euler(-30, 0, 0), right.rotation) < 0.1f, right.rotation.eulerAngles.ToString());
            UnityEngine.Object.Destroy(actor.gameObject);
        }
    }
}
