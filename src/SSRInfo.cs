/*
 * One suit's track in a recording, stored as parallel lists where index i is frame i. These are
 * the raw bytes, the timestamps in sData, the hip positions and the VR transforms. tData holds the
 * indices of marked frames. Frames are appended through the Add methods, and AddS rebases
 * timestamps so they start at 0 and keep rising. GetFrameByTime searches sData, so the lists must
 * stay the same length and sData must stay ascending; OrderFrames sorts frames by their parsed
 * timestamps to keep it so.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Jalvorix.Smartsuit;
using System.Runtime.Serialization;
using Jalvorix.Smartsuit.Studio;

[Serializable]
[DataContract]
public partial class SSRInfo
{
    [DataMember]
    [Obsolete("This variable is left here for compatibility reasons. Is not and should not taken into consideration because it had meaning when we had multiple files for one recording.")]
    public string basename;
    /// <summary>
    /// The Smartsuit name that is used for echoing on sockets over the network
    /// </summary>
    [DataMember]
    public string suitname;

    [DataMember]
    [Obsolete("Use FramesCount instead... this is old and it should kill itself", true)]
    public int framesCount;


    public List<byte[]> rawData;

    [DataMember]
    public List<int> tData;

    [DataMember]
    public List<float> sData;

    public List<float> yData;
    /// <summary>
    /// Deprecated as publicly exposed field. This value is not trusted anymore and should only be read by the backwards compatible serializers
    /// </summary>
    [Obsolete("Deprecated: Is left here for backwards compatibility with the old recordings. No use in the new recordings.")]
    public List<string> hoData;

    [DataMember]
    public List<float> vData;

    public List<Vector3> hipPositions;
    public List<SSRInfo.VRTransform> vrData;

    float[] hipPosVector;
    float[] hipRotQuat;

    public BodyModel bodyModel;
    public SmartsuitHubInfo suitIds;
    public SmartsuitSensorsInfo sensorInfo;

    public float heading;

    float timeOffset = 0;
    float startOffset = 0;

    public SSRInfo()
    {
        rawData = new List<byte[]>();
        tData = new List<int>();
        sData = new List<float>();
        yData = new List<float>();
        hoData = new List<string>();
        hipPositions = new List<Vector3>();
        vData = new List<float>();
        vrData = new List<SSRInfo.VRTransform>();

        hipPosVector = new float[3];
        hipRotQuat = new float[4];
    }

    public int sensorCount
    {
        get
        {
            // Based on the first frame only, so it needs at least one frame; a 124-byte frame
            // gives (124 - 4) / 60 = 2.
            return (rawData[0].Length - 4) / 60;
        }
    }


    public Vector3 HipStartPosition
    {
        get
        {
            return new Vector3(hipPosVector[0], hipPosVector[1], hipPosVector[2]);
        }
        set
        {
            Debug.Log("Setting hip startposition: " + value.x + "," + value.y + "," + value.z);
            hipPosVector[0] = value.x;
            hipPosVector[1] = value.y;
            hipPosVector[2] = value.z;
        }
    }

    public int FramesCount
    {
        get
        {
            if (rawData == null)
            {
                return 0;
            }

            return rawData.Count;
        }
    }

    public Quaternion HipStartRotation
    {
        get
        {
            return new Quaternion(hipRotQuat[0], hipRotQuat[1], hipRotQuat[2], hipRotQuat[3]);
        }
        set
        {
            hipRotQuat[0] = value.x;
            hipRotQuat[1] = value.y;
            hipRotQuat[2] = value.z;
            hipRotQuat[3] = value.w;
        }
    }

    /// <summary>
    /// Parses each raw frame's timestamp and logs any that does not rise. It then bubble-sorts by
    /// that timestamp, swapping sData, rawData and hipPositions in step. The count returned is the
    /// number of swaps, not the number of misplaced frames; e.g. timestamps 1, 3, 2 need one swap.
    /// </summary>
    public int OrderFrames()
    {
        int potencialMistakes = 0;

        float t = 0;
        byte[] d = null;
        Vector3 h;
        float[] timestamps = new float[FramesCount];
        Frame[] frames = new Frame[FramesCount];

        float p = 0;

        //with contors seem to be small mistakes sometimes so we sort also by timestamps
        for (int i = 0; i < FramesCount; i++)
        {
            timestamps[i] = StudioUtils.ParseFrame(rawData[i]).timestamp;
            if (i > 0)
            {
                if (timestamps[i] <= timestamps[i - 1])
                    Debug.Log("<color=yellow>" + timestamps[i] + "</color>");
            }
        }

        for (int i = 0; i < FramesCount; i++)
        {
            for (int j = 0; j < FramesCount - 1; j++)
            {
                if (timestamps[j] > timestamps[j + 1])
                {
                    potencialMistakes++;
                    p = timestamps[j + 1];
                    timestamps[j + 1] = timestamps[j];
                    timestamps[j] = p;

                    t = sData[j + 1];
                    sData[j + 1] = sData[j];
                    sData[j] = t;

                    d = rawData[j + 1];
                    rawData[j + 1] = rawData[j];
                    rawData[j] = d;

                    h = hipPositions[j + 1];
                    hipPositions[j + 1] = hipPositions[j];
                    hipPositions[j] = h;
                }
            }
        }

        Debug.LogWarning("<color=yellow>" + "Re-orders that happened: " + potencialMistakes + "(this doesn't necessary apply to how many frames were wrong)" + "</color>");

        return potencialMistakes;
    }

    /// <summary>
    /// An approximate binary search over sData, so it relies on ascending timestamps.
    /// </summary>
    public int GetFrameByTime(float t)
    {
        return SearchUtils.FindIndexApproximateBinarySearch(sData, t);
    }

    /// <summary>
    /// The span from the first to the last timestamp, or 0 with fewer than 2.
    /// </summary>
    public float Duration
    {
        get
        {
            if (sData.Count < 2)
            {
                return 0;
            }

            return sData[sData.Count - 1] - sData[0];
        }
    }

    /// <summary>
    /// A linear search over the marked frame indices.
    /// </summary>
    public bool HasT(int frame)
    {
        return tData.Contains(frame);
    }

    public void AddRaw(byte[] data)
    {
        rawData.Add(data);
    }

    public void AddHipPosition(Vector3 pos)
    {
        hipPositions.Add(pos);
    }

    /// <summary>
    /// The first sample sets timeOffset, so it is stored as 0. A later sample landing more than 1 s
    /// before the last stored value counts as a clock reset, and storing continues from that last
    /// value. E.g. 100 → 0, 101 → 1, then 5 gives -95, so startOffset becomes 1, timeOffset becomes
    /// 5, and 1 is stored.
    /// </summary>
    public void AddS(float s)
    {
        if (sData.Count == 0)
        {
            timeOffset = s;
        }
        else if (startOffset + s - timeOffset < sData[sData.Count - 1] - 1)
        {
            Debug.LogWarning("Normalizing data");
            startOffset = sData[sData.Count - 1];
            timeOffset = s;
        }
        sData.Add(startOffset + s - timeOffset);
    }

    /// <summary>
    /// Marks the index that the next raw frame will get.
    /// </summary>
    public void AddT()
    {
        tData.Add(rawData.Count);
    }

    public void AddT(int t)
    {
        tData.Add(t);
    }

    public void AddV(float v)
    {
        vData.Add(v);
    }

    /// <summary>
    /// A missing head or controller leaves the default pose for that part.
    /// </summary>
    public void AddVRs(float timestamp, Transform head, Transform left, Transform right)
    {
        VRTransform trs = new VRTransform();
        trs.timestamp = timestamp;
        if (head)
        {
            trs.headPosition = head.localPosition;
            trs.headRotation = head.localRotation;
        }
        if (left)
        {
            trs.leftControllerPosition = left.localPosition;
            trs.leftControllerRotation = left.localRotation;
        }
        if (right)
        {
            trs.rightControllerPosition = right.localPosition;
            trs.rightControllerRotation = right.localRotation;
        }

        vrData.Add(trs);
    }

    public void AddVRs(byte[] source, int startIndex)
    {
        VRTransform trs = VRTransform.FromBytes(source, startIndex);

        vrData.Add(trs);
    }

    public void AddVRs(VRTransform vr)
    {
        vrData.Add(vr);
    }


    /// <summary>
    /// If this track is shorter than duration, one frame is added at sData[0] + duration that
    /// repeats the last raw frame, hip position and any VR transform. The track needs at least one
    /// frame.
    /// </summary>
    public void Synchronize(float duration)
    {
        Debug.Log("Synchronizing: " + Duration);
        if (Duration < duration)
        {
            sData.Add(sData[0] + duration);
            AddRaw(rawData[rawData.Count - 1]);
            AddHipPosition(hipPositions[hipPositions.Count - 1]);
            if (vrData.Count > 0) AddVRs(vrData[vrData.Count - 1]);
        }
        Debug.Log("Synchronized: " + Duration);
    }
}
