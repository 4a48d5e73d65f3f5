/*
 * Version 1.2 of the studio file code, layered on the v1_1 serializer. Body-model profiles are
 * written in profile format 2 through a backup, write and read-back cycle. They are read by
 * checking the version after the magic number and handing off to the v1_1 or v1_2 reader.
 * Recordings are written by RecordingSerializer4 and read from the v1.2 binary layout into a
 * RecInfo with one SSRInfo per suit. SanityCheck_v1_2 walks the same layout by offsets alone to
 * see whether the declared sizes add up to the file length.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using Jalvorix.Smartsuit;

namespace Jalvorix.Studio
{
    public class StudioSerializer_v1_2 : StudioSerializer_v1_1
    {
        /// <summary>
        /// Profile format version written after the magic number; ReadBodyModel routes this value
        /// to ReadBodyModel_v1_2 and 1 to the v1_1 reader.
        /// </summary>
        protected const int currentProfileFileVersion = 2;
        /// <summary>
        /// Recording version byte that SanityCheck_v1_2 accepts; any other version gets status 2.
        /// </summary>
        protected const byte file_version = 3;

        /// <summary>
        /// Writes the profile with up to 10 tries. Each try renames any existing file to ".backup"
        /// first, then reads the result back to check it. A bad write puts the backup back in
        /// place; false means no try read back.
        /// </summary>
        public static bool WriteBodyModel(string path, BodyModel profile)
        {
            bool success = false;
            int trials = 10;
            while (!success && trials > 0)
            {
                trials--;
                // The current file is moved aside first so a failed try can put it back; an older
                // backup is deleted first because File.Move will not overwrite an existing file.
                if (File.Exists(path))
                {
                    if (File.Exists(path + ".backup")) File.Delete(path + ".backup");
                    File.Move(path, path + ".backup");
                }

                try
                {
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    using (BinaryWriter writer = new BinaryWriter(fs))
                    {
                        // Layout, mirrored by ReadBodyModel_v1_2: magic, int32 version, int32 uuid
                        // length and ASCII uuid, a zero-padded 32-byte name, the colour, then nine
                        // floats in this order. Changing one side without the other breaks
                        // reading.
                        writer.Write(StudioSerializer_v1_0.profiles_magic_number);
                        writer.Write(currentProfileFileVersion);
                        byte[] uuid = System.Text.Encoding.ASCII.GetBytes(profile.uuid);
                        writer.Write(uuid.Length);
                        writer.Write(uuid);
    
                        // The name is copied into a fixed 32-byte field, and the reader trims the
                        // trailing zeros. An ASCII name over 32 bytes makes BlockCopy throw, which
                        // the catch below handles like any other write error.
                        byte[] name = new byte[32];
                        byte[] nameReal = System.Text.Encoding.ASCII.GetBytes(profile.name);
                        Buffer.BlockCopy(nameReal, 0, name, 0, nameReal.Length);
                        writer.Write(name, 0, 32);
                        writer.Write(profile.color);
                        writer.Write(profile.TotalHeight);
                        writer.Write(profile.ShoulderHeight);
                        writer.Write(profile.HipHeight);
                        writer.Write(profile.HipWidth);
                        writer.Write(profile.ShoulderWidth);
                        writer.Write(profile.ArmSpan);
                        writer.Write(profile.FootLength);
                        writer.Write(profile.AnkleHeight);
                        writer.Write(profile.HeelOffset);
                    }
                }
                }
                catch
                {
                    // A write error removes the partial file, restores the backup and rethrows, so
                    // no further tries are made.
                    if (File.Exists(path)) File.Delete(path);
                    if (File.Exists(path + ".backup")) File.Move(path + ".backup", path);
                    throw;
                }

                {
                    // Verification reads back through the version-dispatching reader and compares
                    // only name and ArmSpan; a failed read yields BodyModel.Default(), which is
                    // then compared the same way.
                    BodyModel read = ReadBodyModel(path);
                    success = (read.name == profile.name && read.ArmSpan == profile.ArmSpan);
                    // 10 - trials is the 1-based number of the try just made.
                    UnityEngine.Debug.Log("File written successfully " + success + " on trial " + (10 - trials));
                    if (success && File.Exists(path + ".backup"))
                    {
                        UnityEngine.Debug.Log("Cleaning backup " + path + ".backup");
                        File.Delete(path + ".backup");
                    }
                    if (!success)
                    {
                        UnityEngine.Debug.Log("Failed... restoring backup.");
                        // Restoring the backup here means the next pass moves it aside again
                        // before retrying, so the prior file survives if every try fails.
                        if (File.Exists(path)) File.Delete(path);
                        if (File.Exists(path + ".backup")) File.Move(path + ".backup", path); 
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Searches subfolders too, using "*" plus the extension as the pattern, so ".x" becomes
        /// "*.x". Every match adds one entry, and unreadable files appear as default models, so the
        /// list length equals the number of files found.
        /// </summary>
        public static List<BodyModel> ReadBodyModels(string folderPath, string extension)
        {
            List<BodyModel> profiles = new List<BodyModel>();

            UnityEngine.Debug.LogWarning("Checking readbodymodels for : " + folderPath);
            string[] files = System.IO.Directory.GetFiles(folderPath, "*" + extension, SearchOption.AllDirectories);
            foreach (string file in files)
            {
                profiles.Add(ReadBodyModel(file));
            }
            return profiles;
        }

        /// <summary>
        /// A missing file, or any version other than 1 or 2, yields BodyModel.Default() rather than
        /// an error.
        /// </summary>
        public static BodyModel ReadBodyModel(string path)
        {
            if (!File.Exists(path)) return BodyModel.Default();
            int version = ReadFileVersion(path, StudioSerializer_v1_0.profiles_magic_number);
            switch (version)
            {
                case 1:
                    return StudioSerializer_v1_1.ReadBodyModel(path); 
                case currentProfileFileVersion:
                    return ReadBodyModel_v1_2(path);
                default:
                    return BodyModel.Default();
            }
        }

        protected static BodyModel ReadBodyModel_v1_2(string path)
        {
            if (!File.Exists(path))
            {
                return BodyModel.Default();
            }
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(fs))
                {
                    try
                    {                 
                        byte[] magicNumber = reader.ReadBytes(StudioSerializer_v1_0.profiles_magic_number.Length);
                        if (!StudioSerializer_v1_0.SameMagic(magicNumber, StudioSerializer_v1_0.profiles_magic_number))
                        {
                            UnityEngine.Debug.LogError("Invalid file format");
                            return BodyModel.Default();
                        }

                        // Read only to step past the version field; ReadBodyModel has already
                        // chosen this reader by its value.
                        int version = reader.ReadInt32();

                        BodyModel profile = new BodyModel();
                        int uuidLength = reader.ReadInt32();
                        // A negative or oversized uuid length is turned into EndOfStreamException,
                        // so a corrupt length ends in the catch below and the default model.
                        if (uuidLength < 0 || uuidLength > fs.Length - fs.Position) throw new EndOfStreamException();
                        profile.uuid = Encoding.ASCII.GetString(reader.ReadBytes(uuidLength));
                        profile.name = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                        profile.color = reader.ReadBytes(3);
                        profile.TotalHeight = reader.ReadSingle();
                        profile.ShoulderHeight = reader.ReadSingle();
                        profile.HipHeight = reader.ReadSingle();
                        profile.HipWidth = reader.ReadSingle();
                        profile.ShoulderWidth = reader.ReadSingle();
                        profile.ArmSpan = reader.ReadSingle();
                        profile.FootLength = reader.ReadSingle();
                        profile.AnkleHeight = reader.ReadSingle();
                        profile.HeelOffset = reader.ReadSingle();
                        profile.absolutePath = path;
                        return profile;
                    }
                    catch (System.Exception e)
                    {
                        UnityEngine.Debug.LogError("Failed to read body models. Invalid format.\n" + e.Message + "\n" + e.StackTrace);
                        return BodyModel.Default();

                    }
                }
            }
        }

        /// <summary>
        /// Writing is delegated entirely to RecordingSerializer4.
        /// </summary>
        public static void WriteRecording(RecInfo rec, string path)
        {
            RecordingSerializer4 rs = new RecordingSerializer4();
            rs.WriteRecording(rec, path);
        }

        /// <summary>
        /// Reads a v1.2 recording. A bad magic number, or any exception while reading (which is
        /// logged), gives null; otherwise the result is a RecInfo with one SSRInfo per suit.
        /// </summary>
        public static RecInfo ReadRecording_v1_2(string path)
        {
            UnityEngine.Debug.LogError("Reading recording v1_2 " + path);
            try
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
                {
                    using (BinaryReader reader = new BinaryReader(fs))
                    {

                        RecInfo info = new RecInfo();
                        info.fullpath = path;
                        byte[] magicNumber = reader.ReadBytes(StudioSerializer_v1_0.rec_magic_number.Length);
                        if (!StudioSerializer_v1_0.SameMagic(magicNumber, StudioSerializer_v1_0.rec_magic_number))
                        {
                            return null;
                        }

                        // The header after the magic holds a version byte, five padding bytes, the
                        // suit count, two padding bytes, an int32 frame count and an
                        // int32-prefixed ASCII name. The version, the top-level frame count and
                        // the name are read only to advance the stream, because each suit carries
                        // its own frame count.
                        byte recversion = reader.ReadByte();
                        byte[] padding = reader.ReadBytes(4);
                        byte padding0 = reader.ReadByte();
                        byte suits = reader.ReadByte();
                        byte padding1 = reader.ReadByte();
                        byte padding2 = reader.ReadByte();
                        int frames = reader.ReadInt32();
                        int namelength = reader.ReadInt32();
                        if (namelength < 0 || namelength > fs.Length - fs.Position) throw new EndOfStreamException();
                        string name = Encoding.ASCII.GetString(reader.ReadBytes(namelength));

                        for (int i = 0; i < suits; i++)
                        {
                            // Each suit starts with a 124-byte header. It holds a pad byte, a
                            // 3-byte suit name, the hub ids (16-byte unique id, firmware,
                            // bootloader, 12-byte serial, three API versions), a 32-byte name,
                            // nine floats, a 3-byte colour and the sensor count. The float order
                            // here puts AnkleHeight before FootLength, unlike the profile file.
                            SSRInfo ssr = new SSRInfo();
                            byte suitpad = reader.ReadByte();
                            string suitname = Encoding.ASCII.GetString(reader.ReadBytes(3));
                            ssr.suitIds = new SmartsuitHubInfo();
                            ssr.suitIds.unique_id = new uint[4];
                            ssr.suitIds.unique_id[0] = reader.ReadUInt32();
                            ssr.suitIds.unique_id[1] = reader.ReadUInt32();
                            ssr.suitIds.unique_id[2] = reader.ReadUInt32();
                            ssr.suitIds.unique_id[3] = reader.ReadUInt32();
                            ssr.suitIds.firmware = reader.ReadUInt32();
                            ssr.suitIds.bootloader = reader.ReadUInt32();
                            ssr.suitIds.serial_number = reader.ReadBytes(12);
                            ssr.suitIds.usb_api_version = reader.ReadUInt32();
                            ssr.suitIds.wifi_api_version = reader.ReadUInt32();
                            ssr.suitIds.bt_api_version = reader.ReadUInt32();
                            string name1 = Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                            float totalheight = reader.ReadSingle();
                            float shoulderheight = reader.ReadSingle();
                            float hipheight = reader.ReadSingle();
                            float hipwidth = reader.ReadSingle();
                            float shoulderwidth = reader.ReadSingle();
                            float armspan = reader.ReadSingle();
                            float anklehgeight = reader.ReadSingle();
                            float footlonght = reader.ReadSingle();
                            float heeloffset = reader.ReadSingle();
                            byte[] color = reader.ReadBytes(3);
                            byte nsensors = reader.ReadByte();
                            ssr.sensorInfo = new SmartsuitSensorsInfo();
                            ssr.sensorInfo.details = new SmartsuitSensorInfo[nsensors];
                            for (int s = 0; s < nsensors; s++)
                            {
                                // Each sensor record is 64 bytes: four single bytes and fifteen
                                // uint32 fields. version is read twice and keeps the later value.
                                SmartsuitSensorInfo sInfo = new SmartsuitSensorInfo();
                                sInfo.first_buffer1 = reader.ReadByte();
                                sInfo.first_buffer2 = reader.ReadByte();
                                sInfo.first_buffer3 = reader.ReadByte();
                                sInfo.first_buffer4 = reader.ReadByte();
                                sInfo.signature = reader.ReadUInt32();
                                sInfo.version = reader.ReadUInt32();
                                sInfo.boot_status = reader.ReadUInt32();
                                sInfo.boot_version = reader.ReadUInt32();
                                sInfo.is_Calibrated = reader.ReadUInt32();
                                sInfo.epoch = reader.ReadUInt32();
                                sInfo.calibrationID = reader.ReadUInt32();
                                sInfo.reserved = new uint[3];
                                sInfo.reserved[0] = reader.ReadUInt32();
                                sInfo.reserved[1] = reader.ReadUInt32();
                                sInfo.reserved[2] = reader.ReadUInt32();
                                sInfo.id_unique = new uint[4];
                                sInfo.id_unique[0] = reader.ReadUInt32();
                                sInfo.id_unique[1] = reader.ReadUInt32();
                                sInfo.id_unique[2] = reader.ReadUInt32();
                                sInfo.id_unique[3] = reader.ReadUInt32();
                                sInfo.version = reader.ReadUInt32();
                                ssr.sensorInfo.details[s] = sInfo;
                            }
                            // Per-suit frame count, followed by the count of timestamp headers;
                            // SanityCheck_v1_2 reads the same two ints in this order.
                            int nframes = reader.ReadInt32();
                            ssr.suitname = suitname;
                            ssr.bodyModel = new BodyModel();
                            ssr.bodyModel.name = name1;
                            ssr.bodyModel.color = color;
                            ssr.bodyModel.TotalHeight = totalheight;
                            ssr.bodyModel.HipHeight = hipheight;
                            ssr.bodyModel.ShoulderHeight = shoulderheight;
                            ssr.bodyModel.HipWidth = hipwidth;
                            ssr.bodyModel.ShoulderWidth = shoulderwidth;
                            ssr.bodyModel.ArmSpan = armspan;
                            ssr.bodyModel.AnkleHeight = anklehgeight;
                            ssr.bodyModel.FootLength = footlonght;
                            ssr.bodyModel.HeelOffset = heeloffset;

                            int headers = reader.ReadInt32();
                            // Counts are checked against the bytes left before looping, using long
                            // arithmetic so a large count cannot overflow the check. A failing
                            // check throws and ends in the null return.
                            if (headers < 0 || (long)headers * 4 > fs.Length - fs.Position) throw new EndOfStreamException();
                            for (int h = 0; h < headers; h++)
                            {
                                int stamp = reader.ReadInt32();
                                ssr.AddT(stamp);
                            }
                            // Each frame needs a 4-byte S value, a 12-byte hip position and a raw
                            // block of 4 bytes plus 60 per sensor; with 19 sensors that is 4 + 12
                            // + 1144 = 1160 bytes per frame. The three per-frame arrays are stored
                            // one after another, not interleaved.
                            if (nframes < 0 || (long)nframes * (4 + 12 + 4 + 60 * nsensors) > fs.Length - fs.Position) throw new EndOfStreamException();
                            for (int i2 = 0; i2 < nframes; i2++)
                            {
                                ssr.AddS(reader.ReadSingle());
                            }
                            for (int i2 = 0; i2 < nframes; i2++)
                            {
                                ssr.AddHipPosition(new UnityEngine.Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));
                            }
                            // Raw blocks use 60 bytes per sensor, not the 64 of the sensor info
                            // records above.
                            int headersize = 4 + 60 * nsensors;
                            for (int f = 0; f < nframes; f++)
                            {
                                ssr.AddRaw(reader.ReadBytes(headersize));
                            }

                            info.AddInfo(ssr);
                        }
                        info.version = "v1.2";

                        return info;
                    }
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogError("Failed to read file " + e.Message + "\n" + e.StackTrace);
                return null;
            }
        }

        /// <summary>
        /// Checks a recording by walking its declared sizes over the raw bytes instead of parsing
        /// values. Status 0 means the walk ended exactly at the file length. Status 1 means it fell
        /// short, ran past the end or left the buffer. Status 2 means the version byte was not
        /// file_version.
        /// </summary>
        public static StudioSerializer_v1_1.DoctorAnalysis SanityCheck_v1_2(string path)
        {
            int recversion = ReadRecordingFileVersion(path);
            switch (recversion)
            {
                case file_version:
                    byte[] data = File.ReadAllBytes(path);

                    byte numOfSuits = RecordingsNumber(ref data);

                    // Starts past the fixed file header, then skips the int32 name length and the
                    // name it counts.
                    long jumper = (int)StudioSerializer_v1_1.Doctor_v1_1.FILE_HEADER_SIZE;
                    bool inBounds = jumper >= 0 && jumper + 4 <= data.Length;
                    if (inBounds) jumper += (long)BitConverter.ToInt32(data, (int)jumper) + 4;

                    for (int i = 0; i < numOfSuits && inBounds; i++)
                    {
                        // The sensor count is the last byte of the 124-byte suit header, so it is
                        // read at the header start + 123, before the sensor records are skipped.
                        long sensorsIndex = jumper + Doctor_v1_2.SUIT_HEADER_SIZE - 1;
                        if (jumper < 0 || sensorsIndex >= data.Length)
                        {
                            inBounds = false;
                            break;
                        }
                        byte sensorsCount = data[sensorsIndex];
                        jumper += (int)Doctor_v1_2.SUIT_HEADER_SIZE + sensorsCount * (int)Doctor_v1_2.SUIT_SENSOR_INFO_SIZE;

                        // Eight bytes are needed for the frame count and header count read next;
                        // if they are not there, the walk stops and the file is reported as bad.
                        if (jumper + 8 > data.Length)
                        {
                            inBounds = false;
                            break;
                        }
                        int totalFrames = BitConverter.ToInt32(data, (int)jumper);
                        jumper += 4;
                        int totalSensordataHeaders = BitConverter.ToInt32(data, (int)jumper);
                        jumper += 4;

                        // Block sizes come from Doctor_v1_2 and its base. Multiplying in long
                        // keeps corrupt counts from wrapping, and a jumper beyond the file simply
                        // fails the final equality check.
                        jumper += (long)(int)Doctor_v1_2.T_BLOCK_SIZE * totalSensordataHeaders;
                        jumper += (long)(int)Doctor_v1_2.S_BLOCK_SIZE * totalFrames;
                        jumper += (long)(int)Doctor_v1_2.HIP_BLOCK_SIZE * totalFrames;
                        jumper += (long)totalFrames * ((int)Doctor_v1_2.RAW_BLOCK_HEAD + (int)Doctor_v1_2.RAW_BLOCK_SIZE * sensorsCount);
                    }
                    bool matchFileSizeFrames = inBounds && jumper == data.Length;

                    return new StudioSerializer_v1_1.DoctorAnalysis()
                    {
                        status = matchFileSizeFrames ? 0 : 1,
                        description = "v3 - suits: " + numOfSuits + " - frames:  head: "
                        + jumper + " total : " + data.Length + " - status: " + (matchFileSizeFrames ? "It looks fine to me" : "it doesnt look good")
                    };
                default:
                    return new StudioSerializer_v1_1.DoctorAnalysis()
                    {
                        status = 2,
                        description = "I can only understand version " + (StudioSerializer_v1_2.file_version) + " recordings."
                    };
            }
        }

        /// <summary>
        /// Extends the v1_1 size table with the v1.2 suit layout: 124 bytes of suit header, as laid
        /// out in ReadRecording_v1_2, and 64 bytes per sensor info record (4 bytes plus fifteen
        /// uint32).
        /// </summary>
        protected class Doctor_v1_2 : Doctor_v1_1
        {
            public static readonly uint SUIT_HEADER_SIZE = 124;
            public static readonly uint SUIT_SENSOR_INFO_SIZE = 64;

        }
    }
}
