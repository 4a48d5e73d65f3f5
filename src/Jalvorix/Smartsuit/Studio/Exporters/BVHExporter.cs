/*
 * Same keying as FBXExporter; only the final write becomes BVH.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Exporters
{
    public class BVHExporter : FBXExporter
    {
        public BVHExporter(Personality personality) : base(personality)
        {
        }

        public override void Export(string fullExportName)
        {
            // Frame time is 1/bvhFps seconds, so 30 gives about 0.0333; the hips bone name is
            // passed as well.
            exporter.ExportBVH(fullExportName, -1, targetPersonality.anim.GetBoneTransform(HumanBodyBones.Hips).name, 1 / CloneExportOptions.bvhFps);
        }
    }
}
