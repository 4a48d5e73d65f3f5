using Nancy;
using Nancy.Extensions;
using Jalvorix.Studio;
using UnityEngine;
using SRect = UnityEngine.Rect;
namespace Jalvorix.Smartsuit.Studio
{
    public class CloneExportOptions : MonoBehaviour
    {
        /// <summary>
        /// Shared, process-wide export settings; every exporter reads these statics at call time,
        /// so a change here affects any export already in progress.
        /// </summary>
        public static int interpolationType = 1;
        public static int fps = 30;
        public static CloneExporter.FBXFileFormat format;
        public static bool hierarchy = true;
        public static float bvhFps = 30;
        public static string filename = "export";
        public static CloneExporter.FBXFileVersion version = CloneExporter.FBXFileVersion.FBX201600;
        public delegate void OnExportEvent();
        public static OnExportEvent OnStartExport;
        public static OnExportEvent OnFinishExport;
        public static bool useKeyReducer, useUnroll, useResample, onlyBones;
        public static CloneActor.ExportType exportType;
        public static bool _Cloning;
        public static float timestampOffset;
        public static float previousTime;
        /// <summary>
        /// Sentinel below any real timestamp, meaning no start timestamp has been captured yet for
        /// the current export.
        /// </summary>
        public static float startTimestamp = -10;
        public static Jalvorix.Studio.RecRegion region;
        public static SkeletonTarget skeletonTarget;

        /// <summary>
        /// Picks the exporter for the current exportType; it must be set (StartCloning sets it)
        /// before this is called, or an unknown value throws.
        /// </summary>
        public static IExporter CreateExporter(Personality personality)
        {
            switch (exportType)
            {
                case CloneActor.ExportType.ET_FBX:
                    return new Exporters.FBXExporter(personality);
                case CloneActor.ExportType.ET_BVH:
                    return new Exporters.BVHExporter(personality);
                case CloneActor.ExportType.ET_CSV:
                    return new Exporters.CSVExporter(personality);
                default:
                    throw new UnityException("No suitable exporter found");
            }
        }
        /// <summary>
        /// Restarts every loaded playback from the beginning at speed 10 with looping off, so the
        /// export runs faster than real time and stops at the end of the recording.
        /// </summary>
        public static void StartCloning(CloneActor.ExportType exportType, Jalvorix.Studio.RecRegion region)
        {
            if (RawPlayback.currentRecording == null) { Debug.LogWarning("Nothing to export."); OnFinishExport?.Invoke(); return; }
            CloneExportOptions.region = region;
            CloneExportOptions.exportType = exportType;
            // Reset per export so timing state from a previous run cannot leak into this one.
            startTimestamp = -10;
            timestampOffset = 0;
            previousTime = 0;
            foreach (RawPlayback rawPlayback in RawPlayback.playbacks)
            {
                rawPlayback.Stop();
                rawPlayback.loop = false; // We'll check for timestamps to stop recording for better precision, since we pipe the data as fast as possible
                rawPlayback.playbackSpeed.Value = 10; // We want to play as quickly as possible, we'll control grabbing information via timestamps instead
                rawPlayback.Play(SkeletonTarget.DEFAULT);
            }
            // Set after the rewinds (Stop pushes the first frame at once, and the first Update pushes it
            // again) and before playback starts, so the first frame is keyed once and the finish-loop
            // handler treats the next loop end as the end of this export.
            _Cloning = true;
            if (OnStartExport != null)
            {
                OnStartExport();
            }
        }
        void Start()
        {
            // Each instance subscribes here and must unsubscribe in OnDestroy, or a destroyed
            // component would still be called.
            RawPlayback.OnFinishLoop += I_OnFinishLoop;
        }
        public void OnSelectSolution(Solution solution)
        {
            // Requires currentProjectFile to be assigned; the export path is derived from the
            // selected solution and the current project.
            filename = SolutionUtils.FullExportFolder(solution, currentProjectFile.Value);
        }
        void OnDestroy()
        {
            RawPlayback.OnFinishLoop -= I_OnFinishLoop;
        }
        public ProjectFileReference currentProjectFile;
        /// <summary>
        /// Runs only for the first loop end after StartCloning; clearing _Cloning first means other
        /// instances or later loops do not finish the export twice.
        /// </summary>
        void I_OnFinishLoop()
        {
            if (_Cloning)
            {
                _Cloning = false;
                foreach (RawPlayback rawPlayback in RawPlayback.playbacks)
                {
                    // Returns playback to normal speed after the accelerated export run.
                    rawPlayback.playbackSpeed.Value = 1;
                }
                if (OnFinishExport != null)
                {
                    OnFinishExport();
                }
            }
        }
    }
}
