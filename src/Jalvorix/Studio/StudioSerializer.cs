using System;
using System.IO;

namespace Jalvorix.Studio
{
    public enum SanityCheck
    {
        LooksFine,
        FailShitNotOk
    }

    public struct SanityCheckResult
    {
        public SanityCheck status;
        public string description;
    }

    /// <summary>
    /// Reads a recording of any version: the file version byte picks the serializer that wrote it.
    /// </summary>
    public class StudioSerializer : StudioSerializer_v1_2
    {
        /// <summary>
        /// Null for a file that fails the sanity check or is of an unknown version.
        /// </summary>
        public static RecInfo ReadRecording(string path)
        {
            if (SanityCheck(path).status != Jalvorix.Studio.SanityCheck.LooksFine)
                return null;
            switch (ReadRecordingFileVersion(path))
            {
                case StudioSerializer_v1_1.file_version: return ReadRecording_v1_1(path);
                case StudioSerializer_v1_2.file_version: return ReadRecording_v1_2(path);
                case RecordingSerializer4.file_version: return new RecordingSerializer4().Read(path);
            }
            return null;
        }

        /// <summary>
        /// Walks the file by its sizes, as the reader of its version would, and passes it only when
        /// the walk ends exactly at the file's end. A file of no known version, or one cut inside a
        /// header, fails.
        /// </summary>
        public static SanityCheckResult SanityCheck(string path)
        {
            DoctorAnalysis analysis;
            try
            {
                switch (ReadRecordingFileVersion(path))
                {
                    case StudioSerializer_v1_1.file_version: analysis = SanityCheck_v1_1(path); break;
                    case StudioSerializer_v1_2.file_version: analysis = SanityCheck_v1_2(path); break;
                    case RecordingSerializer4.file_version: analysis = SanityCheck_v4(path); break;
                    default: analysis = new DoctorAnalysis() { status = 2, description = "Not a recording of a known version." }; break;
                }
            }
            catch (Exception e)
            {
                analysis = new DoctorAnalysis() { status = 1, description = "The file ends inside a header: " + e.Message };
            }
            UnityEngine.Debug.Log("Sanity check " + path + ": " + analysis.description);
            return new SanityCheckResult()
            {
                status = analysis.status == 0 ? Jalvorix.Studio.SanityCheck.LooksFine : Jalvorix.Studio.SanityCheck.FailShitNotOk,
                description = analysis.description
            };
        }

        /// <summary>
        /// Version 4 is version 3 with the studio version after the header and 88 bytes of VR
        /// transforms per frame after the raw frames.
        /// </summary>
        static DoctorAnalysis SanityCheck_v4(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            long at = Doctor_v1_1.FILE_HEADER_SIZE;
            at += 4 + BitConverter.ToInt32(data, (int)at);
            for (int i = 0; i < RecordingsNumber(ref data); i++)
            {
                byte sensors = data[at + Doctor_v1_2.SUIT_HEADER_SIZE - 1];
                at += Doctor_v1_2.SUIT_HEADER_SIZE + sensors * Doctor_v1_2.SUIT_SENSOR_INFO_SIZE;
                long frames = BitConverter.ToInt32(data, (int)at);
                long stamps = BitConverter.ToInt32(data, (int)at + 4);
                at += 8 + Doctor_v1_2.T_BLOCK_SIZE * stamps;
                at += frames * (Doctor_v1_2.S_BLOCK_SIZE + Doctor_v1_2.HIP_BLOCK_SIZE + Doctor_v1_2.RAW_BLOCK_HEAD + Doctor_v1_2.RAW_BLOCK_SIZE * sensors + 88);
                if (at < 0 || at > data.Length) break;
            }
            bool fine = at == data.Length;
            return new DoctorAnalysis() { status = fine ? 0 : 1, description = "v4 - suits: " + RecordingsNumber(ref data) + " - head: " + at + " total: " + data.Length };
        }
    }
}
