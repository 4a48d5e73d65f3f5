/*
 * Records a studio actor's filtered motion as an animation take and writes it through an exporter
 * when playback loops. Each instance joins the static clones list and listens to the actor's
 * OnAfterFilters and the playback's OnFinishLoop. Once the global cloning option is set, the next
 * frame picks a target personality, renames its root, builds the export name and creates the
 * exporter. Each later frame adds keys at a time that never runs backwards, and the loop end
 * exports and disposes the exporter. CancelCloning drops the take instead.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Runtime.InteropServices;

using Jalvorix.Smartsuit;
using System.Text;
using System.IO;

using System;

using System.Linq;

namespace Jalvorix.Smartsuit.Studio
{
  public class CloneActor : MonoBehaviour
  {
    public enum ExportType { ET_FBX, ET_BVH, ET_CSV };

    public SolutionReference currentSolution;
    public ProjectFileReference currentProjectFile;

    public static List<CloneActor> clones = new List<CloneActor>();

    private Personality targetPersonality;
    private SmartsuitStudioActor actor;

    private IExporter exporter;

    private bool cloning = false;
    private string rootName;
    private int frameCount = 0;
    /// <summary>
    /// A startTimestamp below zero means unset; the first frame after a reset stores its playback
    /// time there.
    /// </summary>
    float startTimestamp = -10f, timestampOffset = 0f, previousTime = 0f;
    string fullExportName = string.Empty;


    void Awake()
    {
      clones.Add(this);
    }

    void Start()
    {
      actor = GetComponent<SmartsuitStudioActor>();
      actor.OnAfterFilters += Actor_OnNewFrame;

      RawPlayback.OnFinishLoop += Playback_OnFinishLoop;
    }

    private void Playback_OnFinishLoop()
    {
      if (cloning)Export();
    }
    void OnDestroy()
    {
      if (actor) actor.OnAfterFilters -= Actor_OnNewFrame;

      RawPlayback.OnFinishLoop -= Playback_OnFinishLoop;

      clones.Remove(this);
    }

    private void Actor_OnNewFrame(ref Frame hub)
    {
      if (CloneExportOptions._Cloning && !cloning)
      {
        StartCloning();
      }
      if (startTimestamp < 0) startTimestamp = hub.state.playbackTime;
      // Shifts every key by 0.1 s, so the first frame after StartCloning keys at 0.1 × 1000 = 100,
      // after the key AddKeysTPose placed at 0.
      float adjustment = 0.1f;
      float addedTime = hub.state.playbackTime - startTimestamp + timestampOffset + adjustment;
      // When playback time goes backwards, as on a loop or seek, the offset grows by the drop so
      // that the time does not decrease. Example: previous 5.1 and new 0.2 raise the offset by
      // 4.9, and the key lands at 5.1 again.
      if (previousTime > addedTime)
      {
        timestampOffset += Mathf.Abs(previousTime - addedTime);
        addedTime = hub.state.playbackTime - startTimestamp + timestampOffset + adjustment;
      }
      previousTime = addedTime;

      if (cloning)
      {
        frameCount++;
        exporter.AddKeys(addedTime * 1000);
      }
    }

    public void StartCloning()
    {
      // The default skeleton is the actor's own Personality; the others are its alternative characters.
      if (CloneExportOptions.skeletonTarget == SkeletonTarget.DEFAULT)
      {
        targetPersonality = GetComponent<Personality>();
      }
      else {
        targetPersonality = actor.GetComponent<ActorPersonalities>().GetPersonalityByTarget(CloneExportOptions.skeletonTarget);
      }

      // With no personality, cloning stays off, so the next frame tries again while the cloning
      // option is still set.
      if (targetPersonality == null) {
        Debug.LogError("Failed to find personality for : "+CloneExportOptions.skeletonTarget.ToString());
        return;
      }

      Debug.Log("<color=yellow>Initializing cloning with personality " + targetPersonality.name + "</color>");

      rootName = targetPersonality.transform.name;
      // The root keeps this name while cloning; Export and CancelCloning restore the stored
      // rootName.
      targetPersonality.transform.name = "JalvorixGuy_root";

      frameCount = 0;
      targetPersonality.StoreRootPose(targetPersonality.transform);

      Debug.Log("Start cloning");
      if (CloneExportOptions.hierarchy) {
          fullExportName = CrossPlatform.Path(CloneExportOptions.filename , CrossPlatform.RelativePath(RawPlayback.currentRecording.fullpath, currentSolution.Value.recordingsPath).Replace(".srec",string.Empty)+"_"+actor.HubID );
      }
      else {
        // ? recording file relative to projectpath
        string relativeRecordingPath = CrossPlatform.RelativePath(RawPlayback.currentRecording.fullpath , currentSolution.Value.recordingsPath);
        // ? split relative path into seperate folders
        string[] directory = CrossPlatform.SplitPath(relativeRecordingPath);

        // Joins projectName with each relative folder using underscores: with project P, parts a
        // and b.srec and hub 3, the name becomes Pa_b_3.
        StringBuilder f = new StringBuilder(currentProjectFile.Value.projectName);

        foreach (var dir in directory) {
          f.Append(dir+"_");
        }
        // ? remowe the last unwanted underscore
        f.Length -= 1;


        fullExportName = CrossPlatform.Path(CloneExportOptions.filename , f.ToString().Replace(".srec",string.Empty)+"_"+actor.HubID);
      }

      if (CloneExportOptions.region != null) {
        fullExportName += "_"+CloneExportOptions.region.name;
      }

      // The reset happens here, so the frame that triggered StartCloning becomes the time origin.
      startTimestamp = -10f;
      timestampOffset = 0f;
      previousTime = 0f;
      exporter = CloneExportOptions.CreateExporter(targetPersonality);
      exporter.Clone();
      exporter.AddKeysTPose(0);

      cloning = true;
    }

    // A cancelled export drops the keys taken so far.
    public void CancelCloning()
    {
      if (!cloning) return;
      cloning = false;
      targetPersonality.transform.name = rootName;
      exporter.Dispose();
    }

    /// <summary>
    /// Restores the root name and stops cloning before writing; the export folder is created on
    /// demand, and the method returns false only when there is no exporter.
    /// </summary>
    bool Export()
    {
      targetPersonality.transform.name = rootName;
      cloning = false;
      Debug.Log("Exporting::: " + frameCount + " frames");

      if (!Directory.Exists(CloneExportOptions.filename))
      {
        Directory.CreateDirectory(CloneExportOptions.filename);
      }


      if (exporter != null)
      {
        exporter.Export(fullExportName);
        exporter.Dispose();
        return true;
      }

      return false;
    }
  }
}

// -- CSV -- //
namespace Jalvorix.Smartsuit.Studio.Research {
  public class CloneActorCSV : MonoBehaviour {
  }
}
