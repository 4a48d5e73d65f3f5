/*
 * Builds a sensor Frame from a SmartsuitActor's current bone transforms, so an animated actor can
 * be fed in as suit data. FromActor copies the actor's state fields into a new Frame. For each
 * sensor slot it then reads the matching humanoid bone, tags it with a sensor identifier, and
 * converts its rotation and position out of Unity space with ReferenceSpace.Unity2NED. The frame
 * property rebuilds the Frame, with toes, on every read.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit
{
    public class Actor2HubFrame
    {
        public SmartsuitActor actor;
        public static Frame FromActor(SmartsuitActor actor, bool includeToes = true)
        {

            // Each position in this table equals the HumanBodyBones value used for the bone
            // lookup. Index 0 (Hips) maps to HipsPelvisC, and indexes 19 and 20 (LeftToes,
            // RightToes) map to the toe sensors.
            int[] translateId = new int[]{
            ((byte)SensorIdentifier.HipsPelvisC),
            ((byte)SensorIdentifier.ThighLeft),
            ((byte)SensorIdentifier.ThighRight),
            ((byte)SensorIdentifier.ShinLeft),
            ((byte)SensorIdentifier.ShinRight),
            ((byte)SensorIdentifier.FootLeft),
            ((byte)SensorIdentifier.FootRight),
            ((byte)SensorIdentifier.LowerBackL5),
            ((byte)SensorIdentifier.SpineT8),
            ((byte)SensorIdentifier.NeckLowerC7),
            ((byte)SensorIdentifier.HeadC1),
            ((byte)SensorIdentifier.ClavicleLeft),
            ((byte)SensorIdentifier.ClavicleRight),
            ((byte)SensorIdentifier.UpperArmLeft),
            ((byte)SensorIdentifier.UpperArmRight),
            ((byte)SensorIdentifier.ForeArmLeft),
            ((byte)SensorIdentifier.ForeArmRight),
            ((byte)SensorIdentifier.HandLeft),
            ((byte)SensorIdentifier.HandRight),
            ((byte)SensorIdentifier.ToesLeft),
            ((byte)SensorIdentifier.ToesRight)
           };

            // Dropping toes gives 19 slots, which removes exactly the last two table entries.
            int count = includeToes ? 21 : 19;

            Frame frame = new Frame(actor.CurrentState.name, actor.CurrentState.ipAddress, count, actor.CurrentState.isUnicast,
                actor.CurrentState.hasProfile, actor.CurrentState.profileToggle, actor.CurrentState.isRunningBodyModel, actor.CurrentState.isUsingFuseData,
                actor.CurrentState.timestamp, actor.CurrentState.state);


            for (int pid = 0; pid < frame.sensors.Length; pid++)
            {
                Transform current = actor.Bone((HumanBodyBones)pid);
                frame.sensors[pid].addr = (byte)translateId[pid];
                // The actor's pose offset for this bone is divided out before conversion, giving
                // the sensor orientation rather than the raw bone rotation.
                frame.sensors[pid].quaternion = ReferenceSpace.Unity2NED(current.rotation * Quaternion.Inverse(actor.poseOffsets[pid]));
                // The magnetometer field carries the bone's world position, converted the same
                // way.
                frame.sensors[pid].magnetometer = ReferenceSpace.Unity2NED(current.position);
                // Acceleration is a random unit-length vector, and the gyro is a random vector of
                // length at most 0.001.
                frame.sensors[pid].acceleration = UnityEngine.Random.onUnitSphere;
                frame.sensors[pid].gyro = UnityEngine.Random.insideUnitSphere * 0.001f;
            }
            return frame;
        }

        public Frame frame
        {
            get
            {
                return FromActor(actor, true);
            }
        }
    }
}
