using System;
using System.IO;
using System.Collections.Generic;

namespace Jalvorix.Studio
{
    /// <summary>
    /// The first file formats: the magic numbers every studio file starts with, the settings file
    /// version 1, the binary meta file and the project file.
    /// </summary>
    public class StudioSerializer_v1_0
    {
        // RecordingsNumber reads the suit count at byte 12, so the recording magic is 6 bytes.
        public static readonly byte[] rec_magic_number = { 0x52, 0x4B, 0x4B, 0x21, 0x53, 0x52 };
        public static readonly byte[] profiles_magic_number = { 0x52, 0x4B, 0x4B, 0x21, 0x53, 0x50, 0x52, 0x46 };
        public static readonly byte[] projects_magic_number = { 0x52, 0x4B, 0x4B, 0x21, 0x53, 0x50, 0x52, 0x4A };
        public static readonly byte[] project_magic_number = { 0x52, 0x4B, 0x4B, 0x21, 0x53, 0x53 };
        public static readonly byte[] meta_magic_number = { 0x52, 0x4B, 0x4B, 0x21, 0x53, 0x4D };
        protected static readonly byte block_version = 0x01;
        protected const int projectFileVersion = 1;

        static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Seconds since 1970 (UTC) now, as the Int32 a file header holds.
        /// </summary>
        public static int Timestamp
        {
            get { return (int)DateTimeToUnixTimestamp(DateTime.UtcNow); }
        }

        public static bool SameMagic(byte[] a, byte[] b)
        {
            if (a == null || b == null || a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return false;
            return true;
        }

        public static double DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - epoch).TotalSeconds;
        }

        public static DateTime UnixTimeStampToDateTime(double unixTimeStamp)
        {
            return epoch.AddSeconds(unixTimeStamp).ToLocalTime();
        }

        /// <summary>
        /// Settings file version 1 held only the solutions: magic, Int32 version, Int32 count, then
        /// per solution an Int32 length, the ASCII path and the creation date as a double.
        /// </summary>
        public static List<Solution> ReadSolutions(string path)
        {
            var solutions = new List<Solution>();
            try
            {
                using (var r = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
                {
                    if (!SameMagic(r.ReadBytes(projects_magic_number.Length), projects_magic_number)) return solutions;
                    r.ReadInt32();
                    int count = r.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        Solution s = new Solution();
                        s.path = System.Text.Encoding.ASCII.GetString(r.ReadBytes(r.ReadInt32()));
                        s.creationDate = UnixTimeStampToDateTime(r.ReadDouble());
                        solutions.Add(s);
                    }
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Failed to read solutions. Invalid format.\n" + e.Message);
            }
            return solutions;
        }

        /// <summary>
        /// The binary meta file held the regions: magic, Int32 version, Int32 count, then per region
        /// its name (length-prefixed) and start and end times. Anything else gives an empty meta
        /// file.
        /// </summary>
        public static RecMetaFile ReadMetaFile(string path)
        {
            var meta = new RecMetaFile();
            try
            {
                using (var r = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
                {
                    if (!SameMagic(r.ReadBytes(meta_magic_number.Length), meta_magic_number)) return meta;
                    r.ReadInt32();
                    int count = r.ReadInt32();
                    for (int i = 0; i < count; i++)
                        meta.regions.Add(new RecRegion() { name = r.ReadString(), StartTime = r.ReadSingle(), EndTime = r.ReadSingle() });
                }
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Failed to read binary meta file " + path + "\n" + e.Message);
                meta.regions.Clear();
            }
            return meta;
        }

        public static void WriteProjectFile(string path, ProjectFile file)
        {
            using (var w = new BinaryWriter(new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None)))
            {
                w.Write(project_magic_number);
                w.Write(projectFileVersion);
                w.Write(file.projectName ?? "");
                w.Write(file.numOfRecordings);
                w.Write(file.exportFolder ?? "");
                WriteStrings(w, file.openHierarchy);
                WriteStrings(w, file.defaultProfileNames);
            }
        }

        /// <summary>
        /// Throws on a file that is not a project file; the persistor then falls back to a default
        /// project.
        /// </summary>
        public static ProjectFile ReadProjectFile(string path)
        {
            using (var r = new BinaryReader(new FileStream(path, FileMode.Open, FileAccess.Read)))
            {
                if (!SameMagic(r.ReadBytes(project_magic_number.Length), project_magic_number))
                    throw new InvalidDataException("Not a project file: " + path);
                r.ReadInt32();
                return new ProjectFile()
                {
                    projectName = r.ReadString(),
                    numOfRecordings = r.ReadInt32(),
                    exportFolder = r.ReadString(),
                    openHierarchy = ReadStrings(r),
                    defaultProfileNames = ReadStrings(r)
                };
            }
        }

        static void WriteStrings(BinaryWriter w, List<string> list)
        {
            w.Write(list == null ? 0 : list.Count);
            if (list != null)
                foreach (var s in list) w.Write(s ?? "");
        }

        static List<string> ReadStrings(BinaryReader r)
        {
            var list = new List<string>();
            for (int i = r.ReadInt32(); i > 0; i--) list.Add(r.ReadString());
            return list;
        }
    }
}
