using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Research
{
    /// <summary>
    /// Samples the actor's pose for MachineLearningPanel: one entry per sensor bone (the 19 of
    /// ReferenceSpace before the toes), all relative to the hips, so where the actor stands and
    /// which way it faces do not matter. The labels follow the order Export writes the columns in.
    /// </summary>
    public class MachineRecorder : MonoBehaviour
    {
        const int sensorCount = 19;
        Animator animator;
        string[] labels;

        public ML_Data GetML_Data()
        {
            if (!animator) animator = GetComponent<Animator>();
            var hips = animator.GetBoneTransform(HumanBodyBones.Hips);
            var data = new ML_Data
            {
                labels = Labels(),
                timestamp = Time.time,
                rotations = new Quaternion[sensorCount],
                angles = new float[sensorCount],
                positions = new Vector3[sensorCount],
                forward = new Vector3[sensorCount],
                up = new Vector3[sensorCount]
            };
            for (int i = 0; i < sensorCount; i++)
            {
                var bone = animator.GetBoneTransform(ReferenceSpace.HumanBodyMirrorBones[i]);
                if (!bone) continue;
                data.positions[i] = hips.InverseTransformPoint(bone.position);
                data.forward[i] = hips.InverseTransformDirection(bone.forward);
                data.up[i] = hips.InverseTransformDirection(bone.up);
                data.rotations[i] = Quaternion.Inverse(hips.rotation) * bone.rotation;
                data.angles[i] = Quaternion.Angle(Quaternion.identity, data.rotations[i]);
            }
            return data;
        }

        string[] Labels()
        {
            if (labels != null) return labels;
            var list = new System.Collections.Generic.List<string>();
            foreach (var part in new[] { "pos", "fwd", "up" })
                for (int i = 0; i < sensorCount; i++)
                    foreach (var axis in new[] { "x", "y", "z" })
                        list.Add(ReferenceSpace.HumanBodyMirrorBones[i] + "_" + part + "_" + axis);
            for (int i = 0; i < sensorCount; i++) list.Add(ReferenceSpace.HumanBodyMirrorBones[i] + "_angle");
            list.Add("timestamp");
            return labels = list.ToArray();
        }
    }
}
