/*
 * Holds one recording in memory as a list of per-suit tracks. Each track is found by its suit name
 * through a lookup cache that fills on demand. GetInfo can add a missing track, seeded from a live
 * actor of that name or from defaults. FramesCount and Duration take the largest value over all
 * tracks, and Calculate pads the shorter tracks to that duration. Create and Load set up
 * file-backed recordings, and FlashToFile and ExtractSnip write them out through the serializer.
 */
using Jalvorix;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Studio;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

[Serializable]
[DataContract]
public class RecInfo
{
    public const string extension = ".srec";

    [DataMember]
    public string basename;

    [NonSerialized]
    public string fullpath;
    public string version;

    [DataMember]
    public List<SSRInfo> ssrInfo = new List<SSRInfo>();
    /// <summary>
    /// Cache from suit name to track. It is not a data member, so after loading it starts empty and
    /// GetInfo fills it from ssrInfo.
    /// </summary>
    Dictionary<string, SSRInfo> suitToInfo = new Dictionary<string, SSRInfo>();

    public Guid Guid { get; set; }

    public int Version { get; set; }

    public byte[] Hash { get; set; }

    /// <summary>
    /// Gets the path to the file holding the meta-information about this Studio recording
    /// </summary>
    public string MetafilePath
    {
        get
        {
            return this.fullpath + ".meta";
        }
    }

    public bool HasInfo(string suitname)
    {
        return GetInfo(suitname, false) != null;
    }

    /// <summary>
    /// Each match is added to the cache, so suit names must be unique in ssrInfo; a second match
    /// would make Dictionary.Add throw. With createIfNotFound, a new track is added to ssrInfo and
    /// to the cache.
    /// </summary>
    public SSRInfo GetInfo(string suitname, bool createIfNotFound = true)
    {
        if (!suitToInfo.ContainsKey(suitname))
        {
            foreach (var info in ssrInfo)
            {
                if (info.suitname == suitname)
                {
                    suitToInfo.Add(suitname, info);
                }
            }
        }

        if (createIfNotFound && !suitToInfo.ContainsKey(suitname))
        {
            suitToInfo.Add(suitname, AddInfo(suitname));
        }

        if (suitToInfo.ContainsKey(suitname))
        {
            return suitToInfo[suitname];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// ExtractSnip calls this on rec itself, so searching this instance's ssrInfo and filling rec's
    /// cache refer to the same recording. A missing track is created from copy.
    /// </summary>
    SSRInfo GetInfo(RecInfo rec, SSRInfo copy, bool createIfNotFound = true)
    {
        if(!rec.suitToInfo.ContainsKey(copy.suitname))
        {
            foreach (var info in ssrInfo)
            {
                if(info.suitname  == copy.suitname)
                {
                    rec.suitToInfo.Add(copy.suitname, info);
                }
            }
        }

        if (createIfNotFound && !rec.suitToInfo.ContainsKey(copy.suitname))
        {
            rec.suitToInfo.Add(copy.suitname, AddInfo(rec, copy));
        }

        if (rec.suitToInfo.ContainsKey(copy.suitname))
        {
            return rec.suitToInfo[copy.suitname];
        }
        else
        {
            return null;
        }
    }

    public int FramesCount
    {
        get
        {
            int frames = 0;
            foreach (var info in ssrInfo)
            {
                frames = Mathf.Max(frames, info.FramesCount);
            }

            return frames;
        }
    }
    public float Duration
    {
        get
        {
            float dura = 0;
            foreach (var info in ssrInfo)
            {
                dura = Mathf.Max(dura, info.Duration);
            }
            return dura;
        }
    }

    public String filename
    {
        get
        {
            return CrossPlatform.Filename(this.fullpath);
        }
    }

    /// <summary>
    /// Runs only when some track has more than 2 frames. For example, with tracks of 10 s and 9.5
    /// s, the shorter one gets one padding frame at 10 s.
    /// </summary>
    public void Calculate()
    {
        if (FramesCount > 2)
        {
            foreach (var info in ssrInfo)
            {
                info.Synchronize(Duration);
            }
        }
    }

    /// <summary>
    /// Uses the named live actor's avatar body model, hub IDs and sensor info when that actor
    /// exists, and default values otherwise.
    /// </summary>
    SSRInfo AddInfo(string suitname)
    {
        SmartsuitActor actor = SuitDataRecorder.I.GetLiveActorByName(suitname);
        BodyModel bodyModel;
        SmartsuitHubInfo suitIds;
        SmartsuitSensorsInfo sensorInfo;
        if (actor)
        {
            bodyModel = actor.GetComponent<ScaleAvatar>().AvatarBodyModel.Clone();
            suitIds = actor.SuitIds;
            sensorInfo = actor.SuitInfo;

            Debug.Log("Got dimensions from avatar : " + bodyModel.TotalHeight);
        }
        else
        {
            bodyModel = BodyModel.Default();
            suitIds = new SmartsuitHubInfo();
            sensorInfo = new SmartsuitSensorsInfo();

            Debug.Log("Got dimensions from default : " + bodyModel.TotalHeight);
        }

        SSRInfo inf = new SSRInfo()
        {
            basename = basename,
            suitname = suitname,
            bodyModel = bodyModel,
            suitIds = suitIds,
            sensorInfo = sensorInfo
        };
        ssrInfo.Add(inf);

        return inf;
    }

    /// <summary>
    /// Clones the source body model but keeps the same hub and sensor info objects, then adds the
    /// new track to rec.
    /// </summary>
    SSRInfo AddInfo(RecInfo rec, SSRInfo info)
    {
        BodyModel bodyModel = info.bodyModel.Clone();
        SmartsuitHubInfo suitIds = info.suitIds;
        SmartsuitSensorsInfo sensorInfo = info.sensorInfo;

        SSRInfo inf = new SSRInfo()
        {
            basename = rec.basename,
            suitname = info.suitname,
            bodyModel = bodyModel,
            suitIds = suitIds,
            sensorInfo = sensorInfo
        };
        rec.ssrInfo.Add(inf);

        return inf;
    }

    public void AddInfo(SSRInfo info)
    {
        ssrInfo.Add(info);
    }

    /// <summary>
    /// The unique name has the extension removed, e.g. "take-1" yields a basename and a fullpath in
    /// the directory ending in .srec.
    /// </summary>
    public static RecInfo Create(string directory, string baseFileName = "take-1")
    {
        RecInfo rec = new RecInfo();
        rec.basename = CrossPlatform.MakeUniqueFileName(baseFileName, extension, new string[] { directory }).Replace(extension, string.Empty);
        rec.fullpath = CrossPlatform.Path(new string[] { directory, rec.basename + extension });

        return rec;
    }

    /// <summary>
    /// Writes to the recorder's directory under basename, not to fullpath.
    /// </summary>
    public void FlashToFile()
    {
        Debug.Log("Flashing to file... " + basename);
        StudioSerializer_v1_2.WriteRecording(this, CrossPlatform.Path(new string[] { SuitDataRecorder.I.GetDirectory, basename + RecInfo.extension }));
    }


    /// <summary>
    /// Copies frames from the frame at start through the frame at end, inclusive, for each track.
    /// AddS rebases the copied timestamps so the snip starts at 0. Empty VR transforms are added
    /// when the source has none, which keeps vrData one-to-one with frames. The path is set after
    /// Calculate, and then the file is written.
    /// </summary>
    public RecInfo ExtractSnip(string fname, float start, float end)
    {
        if (end <= start)
        {
            throw new UnityException("Start time must be lower than the end time");
        }

        RecInfo rec = new RecInfo();
        string parentFolder = CrossPlatform.ParentFolder(this.fullpath);
        rec.basename = CrossPlatform.Purename(CrossPlatform.MakeUniqueFileName(fname, RecInfo.extension, new string[] { parentFolder }));

        foreach (var info in ssrInfo)
        {
            SSRInfo crop = rec.GetInfo(rec, info, true);
            var startF = info.GetFrameByTime(start);
            var endF = info.GetFrameByTime(end);
            for (int i = startF; i <= endF; i++)
            {
                crop.AddHipPosition(info.hipPositions[i]);
                crop.AddRaw(info.rawData[i]);
                crop.AddS(info.sData[i]);
                if (info.vrData.Count > 0)
                {
                    crop.AddVRs(info.vrData[i]);
                }
                else
                {
                    crop.AddVRs(new SSRInfo.VRTransform());
                }
            }
        }

        rec.Calculate();

        rec.fullpath = CrossPlatform.Path(new string[] { parentFolder, rec.basename + RecInfo.extension });
        StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);

        return rec;
    }

    /// <summary>
    /// Returns null when no file exists at the path; a recording that reads as null or with no
    /// tracks is returned without logging.
    /// </summary>
    public static RecInfo Load(string path)
    {
        if (System.IO.File.Exists(path))
        {
            var rec = Jalvorix.Studio.StudioSerializer.ReadRecording(path);
            if (rec == null || rec.ssrInfo.Count == 0) return rec;
            Debug.Log("Just got : " + rec.fullpath + ", " + rec.ssrInfo.Count + " , " + rec.ssrInfo[0].suitname);
            return rec;
        }
        return null;
    }
}
