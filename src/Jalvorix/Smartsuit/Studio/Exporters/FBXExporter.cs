/*
 * Adapts CloneExporter to the IExporter steps: Clone sets up the rig from the personality's T-pose
 * data, AddKeys and AddKeysTPose key frames, Export writes the file and Dispose frees the
 * CloneExporter. Every call reads the static CloneExportOptions at the moment it runs, so changing
 * them mid-export affects only the keys after the change.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public class FBXExporter : IExporter
    {
        protected CloneExporter exporter;
        protected Personality targetPersonality;
        public FBXExporter(Personality personality)
        {
            // Each exporter owns its own CloneExporter, released only by Dispose.
            exporter = new CloneExporter(false, "clone.clone");
            this.targetPersonality = personality;
        }

        public virtual void AddKeys(float time)
        {
            // Keys the live pose at the given time, passing the humanoid hips bone's name and the
            // current onlyBones and interpolation settings.
            exporter.AddKeys(targetPersonality.transform, targetPersonality.ignoreBones,
                     targetPersonality.transform, targetPersonality.isBone,
                     targetPersonality.anim.GetBoneTransform(HumanBodyBones.Hips).name,
                     time, CloneExportOptions.onlyBones, CloneExportOptions.interpolationType, true);
        }

        public virtual void AddKeysTPose(float time)
        {
            // Keys the stored T-pose rotations, scaled translations and scales at time 0.
            exporter.AddKeys(targetPersonality.transform, targetPersonality.ignoreBones,
                targetPersonality.tposeLCR, targetPersonality.tposeLCTScaled, targetPersonality.tposeLCS,
                targetPersonality.isBone, CloneExportOptions.onlyBones, 0.0f, CloneExportOptions.interpolationType);
        }

        public virtual void Clone()
        {
            exporter.Clone(targetPersonality.transform, targetPersonality.ignoreBones,
                targetPersonality.tposeLCR, targetPersonality.tposeLCTScaled, targetPersonality.tposeLCS,
                targetPersonality.isBone, CloneExportOptions.onlyBones);

        }

        public virtual void Export(string fullExportName)
        {
            exporter.ExportFBX(fullExportName, CloneExportOptions.version.ToString(),
                CloneExportOptions.useUnroll,
                CloneExportOptions.useKeyReducer, CloneExportOptions.useResample, CloneExportOptions.fps,
                (int)CloneExportOptions.format);

        }

        public virtual void Dispose()
        {
            exporter.Destroy();
        }
    }
}
