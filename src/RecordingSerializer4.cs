/*
 * Reads and writes Smartsuit recording files in one binary layout. A fixed header (magic bytes,
 * version and reserved bytes, suit count, OS and settings bytes, timestamp, length-prefixed ASCII
 * studio version) is followed by one block per suit. Each suit block carries its name, hub ids,
 * body model and per-sensor records, then the timeline arrays and the per-frame raw and VR
 * payloads. Nothing in the file marks field boundaries, so Read must consume fields in exactly the
 * order and sizes WriteRecording emits them; a size change on one side shifts every later read.
 */
using System.IO;
using Jalvorix.Smartsuit;
using Jalvorix.Studio;
using UnityEngine;

/// <summary>
/// Holds no instance state, so one instance can read or write any number of files.
/// </summary>
public class RecordingSerializer4
{
    /// <summary>
    /// Written as a single header byte after the four reserved bytes; Read consumes that position
    /// without checking it, so it never rejects a file by version.
    /// </summary>
    public const byte file_version = 4;

    /// <summary>
    /// Magic Number ID, used to identify a Smartsuit Recording file.
    /// <para>Equals the ascii values in hexadecimal of TELRIDEX!SR</para>
    /// </summary>
    protected static readonly byte[] rec_magic_number = { 0x52, 0x4B, 0x4B, 0x21, 0x53, 0x52 };

    /// <summary>
    /// Written once in the header right after the magic bytes and again as the first byte of every
    /// suit block; Read skips both without comparing them.
    /// </summary>
    protected static readonly byte block_version = 0x01;
    /// <summary>
    /// Header byte written after the suit count; Read skips it.
    /// </summary>
    protected static readonly byte os_version = 0x05;

    /// <summary>
    /// Returns null when the leading bytes differ from the magic bytes, or when any exception
    /// occurs, in which case the exception is logged. Otherwise it fills a RecInfo with one SSRInfo
    /// per suit block.
    /// </summary>
    public RecInfo Read(string path)
    {
        Debug.LogError("Reading recording v1_2 " + path);
        try
        {
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    RecInfo r = new RecInfo();
                    r.fullpath = path;
                    // ReadBytes returns a shorter array rather than throwing when the file ends
                    // before six bytes.
                    byte[] magic_number = reader.ReadBytes(rec_magic_number.Length);
                    if (!StudioSerializer_v1_0.SameMagic(magic_number, rec_magic_number)) return null;

                    // These header bytes are consumed only to advance the stream; none is
                    // validated, so the layout is assumed from the magic alone.
                    reader.ReadByte(); //file version byte
                    reader.ReadBytes(4); //reserved bytes
                    reader.ReadByte(); // suitinfo version

                    // Read as one unsigned byte, so at most 255 suit blocks can follow.
                    byte numOfSuits = reader.ReadByte();

                    reader.ReadByte(); // os version;
                    reader.ReadByte(); // settings
                    reader.ReadInt32(); //timestamp

                    // The version string is prefixed with an Int32 length and decoded as ASCII;
                    // reading it positions the reader at the first suit block.
                    int studioVersionLength = reader.ReadInt32();
                    string studioVersion = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(studioVersionLength));
                    for (int k = 0; k < numOfSuits; k++)
                    {

                        SSRInfo ssri = new SSRInfo();
                        // Each suit block opens with its own block version byte, skipped like the
                        // header one.
                        reader.ReadByte(); // block version

                        // Always exactly three ASCII bytes; the writer pads short names with
                        // spaces, so a name written as "AB" reads back as "AB " with the space
                        // kept.
                        string suitname = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(3));
                        // Object initializer members are evaluated in source order, which keeps
                        // these reads sequential: four id uints, firmware, bootloader, a 12-byte
                        // serial number, then three API versions.
                        ssri.suitIds = new SmartsuitHubInfo
                        {
                            unique_id = new uint[] {
                                reader.ReadUInt32(),
                                reader.ReadUInt32(),
                                reader.ReadUInt32(),
                                reader.ReadUInt32(),

                            },
                            firmware = reader.ReadUInt32(),
                            bootloader = reader.ReadUInt32(),
                            serial_number = reader.ReadBytes(12),

                            usb_api_version = reader.ReadUInt32(),
                            wifi_api_version = reader.ReadUInt32(),
                            bt_api_version = reader.ReadUInt32()
                        };
                        // Fixed 32-byte name field; the writer's zero padding is trimmed, so
                        // "Default" (7 bytes plus 25 zeros) reads back as "Default".
                        string currentmodel = System.Text.Encoding.ASCII.GetString(reader.ReadBytes(32)).TrimEnd('\0');
                        // Nine floats in the writer's order: total height, shoulder height, hip
                        // height, hip width, shoulder width, arm span, ankle height, foot length,
                        // heel offset.
                        float height = reader.ReadSingle();
                        float shoulderHeight = reader.ReadSingle();
                        float hipHeight = reader.ReadSingle();
                        float hipWidth = reader.ReadSingle();
                        float shoulderWidth = reader.ReadSingle();
                        float armSpan = reader.ReadSingle();
                        float ankleHeight = reader.ReadSingle();
                        float footLength = reader.ReadSingle();
                        float heelOffset = reader.ReadSingle();
                        byte[] color = reader.ReadBytes(3);

                        // This count decides both how many sensor records follow and the byte size
                        // of every raw frame further down.
                        byte sensorCounts = reader.ReadByte();

                        ssri.sensorInfo = new SmartsuitSensorsInfo();
                        ssri.sensorInfo.details = new SmartsuitSensorInfo[sensorCounts];
                        // Each record is four single bytes followed by fifteen uints, 64 bytes in
                        // all.
                        for (int sensorI = 0; sensorI < sensorCounts; sensorI++)
                        {
                            // read the n sensor info;
                            SmartsuitSensorInfo si = default(SmartsuitSensorInfo);
                            si.first_buffer1 = reader.ReadByte();
                            si.first_buffer2 = reader.ReadByte();
                            si.first_buffer3 = reader.ReadByte();
                            si.first_buffer4 = reader.ReadByte();

                            si.signature = reader.ReadUInt32();
                            si.version = reader.ReadUInt32();
                            si.boot_status = reader.ReadUInt32();
                            si.boot_version = reader.ReadUInt32();
                            si.is_Calibrated = reader.ReadUInt32();
                            si.epoch = reader.ReadUInt32();
                            si.calibrationID = reader.ReadUInt32();
                            si.reserved = new uint[]
                            {
                                reader.ReadUInt32(),
                                reader.ReadUInt32(),
                                reader.ReadUInt32(),
                            };
                            si.id_unique = new uint[] {
                                reader.ReadUInt32(),
                                reader.ReadUInt32(),
                                reader.ReadUInt32(),
                                reader.ReadUInt32(),
                            };
                            // The record's last uint is assigned to version again, overwriting the
                            // value read above; the writer emits the same version field in both
                            // places.
                            si.version = reader.ReadUInt32();

                            // details is sized from the count byte, so it holds exactly
                            // sensorCounts records.
                            ssri.sensorInfo.details[sensorI] = si;

                        }

                        ssri.suitname = suitname;
                        ssri.bodyModel = new BodyModel
                        {
                            name = currentmodel,
                            color = color,
                            TotalHeight = height,
                            HipHeight = hipHeight,
                            ShoulderHeight = shoulderHeight,
                            HipWidth = hipWidth,
                            ShoulderWidth = shoulderWidth,
                            ArmSpan = armSpan,
                            AnkleHeight = ankleHeight,
                            FootLength = footLength,
                            HeelOffset = heelOffset,

                        };

                        // Frame count: the S, hip, raw and VR arrays below each hold exactly this
                        // many entries.
                        int length = reader.ReadInt32();

                        // The T values carry their own Int32 count, so their number need not match
                        // the frame count.
                        int tCount = reader.ReadInt32();
                        for (int c = 0; c < tCount; c++) ssri.AddT(reader.ReadInt32());
                        for (int c = 0; c < length; c++) ssri.AddS(reader.ReadSingle());
                        // Each hip position is three floats, x then y then z, 12 bytes per frame.
                        for (int c = 0; c < length; c++) ssri.AddHipPosition(new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()));

                        // With 4 sensors each raw frame is 4 + 240 = 244 bytes, so a 100-frame
                        // suit holds 24,400 raw bytes.
                        int packs = 4 + 60 * sensorCounts; // obvious, but prepare for variable packs.
                        for (int s = 0; s < length; s++) ssri.AddRaw(reader.ReadBytes(packs));

                        // Each VR/node frame is taken as a fixed 88-byte block; the next suit
                        // block lines up only if every written block had that size.
                        int vrtSize = 88;
                        for (int s = 0; s < length; s++) ssri.AddVRs(reader.ReadBytes(vrtSize), 0);

                        r.AddInfo(ssri);
                    }
                    // The version label is fixed, independent of the header bytes skipped above.
                    r.version = "v1.3";
                    return r;
                }
            }
        }
        catch (System.Exception e)
        {
            // Any exception ends here with a null result, including FileNotFoundException from
            // FileMode.Open or EndOfStreamException from a truncated file; the using blocks have
            // already closed the file.
            Debug.LogError($"Failed to read file {e.Message}\n{e.StackTrace}");
            return null;
        }
    }

    /// <summary>
    /// FileMode.Create replaces an existing file at path.
    /// </summary>
    public void WriteRecording(RecInfo rec, string path)
    {
        Debug.LogError("Writing version 3 recording");
        // FileShare.None keeps other handles off the file while writing. Exceptions are not caught
        // here and reach the caller; one raised midway leaves a partly written file.
        using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // Read skips the header bytes by position, so their order and sizes must stay:
                // magic, block version, four zero bytes, file version, suit count, OS version,
                // settings, timestamp.
                writer.Write(rec_magic_number);//magic number  6
                writer.Write(block_version); //block file version 1

                writer.Write(new byte[4]); //2+ reservedbytes = 4

                writer.Write(file_version);// ss v info version = 1
                // The suit count is cast to byte and wraps above 255; for example, 256 suits
                // writes 0, and Read would then see no blocks.
                writer.Write((byte)rec.ssrInfo.Count);// number of suits =1
                writer.Write(os_version);// operating system = 1
                // The settings byte is always 1; Read skips it.
                writer.Write((byte)1); // settings = 1
                // Read consumes this as an Int32, so the timestamp must occupy four bytes.
                writer.Write(StudioSerializer_v1_0.Timestamp); // timestamp = 4

                // ASCII encoding turns each non-ASCII character into a replacement byte. The byte
                // count goes first because Read uses it to know how many bytes to take.
                byte[] studioVersionBytes = System.Text.Encoding.ASCII.GetBytes(SmartsuitStudioVersion.Version);

                writer.Write(studioVersionBytes.Length);
                writer.Write(studioVersionBytes);

                // here is the variable area. First byte repeats the same as before.

                foreach (SSRInfo ssr in rec.ssrInfo)
                {
                    writer.Write(block_version); // 1 (1)

                    // Pads the name in place on the SSRInfo, so the caller's object keeps the
                    // trailing spaces; "A" becomes "A  ". Longer names are cut to their first
                    // three characters by Substring.
                    while (ssr.suitname.Length < 3)
                    {
                        ssr.suitname += " ";
                    }
                    writer.Write(System.Text.Encoding.ASCII.GetBytes(ssr.suitname.Substring(0, 3))); // 3 (4)
                                                                                                     // Can only save 4 uint unique ID's
                    if (ssr.suitIds.unique_id != null && ssr.suitIds.unique_id.Length == 4)
                    {
                        writer.Write(ssr.suitIds.unique_id[0]); // 4 (8)
                        writer.Write(ssr.suitIds.unique_id[1]); // 4 (12)
                        writer.Write(ssr.suitIds.unique_id[2]); // 4 (16)
                        writer.Write(ssr.suitIds.unique_id[3]); // 4 (20)
                    }
                    else
                    {
                        writer.Write((uint)0); // 4 (8)
                        writer.Write((uint)0); // 4 (12)
                        writer.Write((uint)0); // 4 (16)
                        writer.Write((uint)0); // 4 (20)
                    }

                    writer.Write(ssr.suitIds.firmware); //4 bytes (24)
                    writer.Write(ssr.suitIds.bootloader); //4 bytes (28)
                    // Read takes exactly 12 bytes at this position, so whatever SerialNumber
                    // writes must occupy 12 bytes for the later fields to line up.
                    writer.Write(ssr.suitIds.SerialNumber);

                    writer.Write(ssr.suitIds.usb_api_version);//4
                    writer.Write(ssr.suitIds.wifi_api_version);//4
                    writer.Write(ssr.suitIds.bt_api_version);//4


                    // The zero-filled buffer gives a fixed-width name: shorter names are padded
                    // with zero bytes, which Read trims, and longer ones are cut at 32 bytes.
                    byte[] namebuffer = new byte[32];
                    // A missing body model is replaced by BodyModel.Default() named "Default", so
                    // the block always contains model fields.
                    var model = (ssr.bodyModel != null ? ssr.bodyModel : BodyModel.Default());
                    if (ssr.bodyModel == null) model.name = "Default";
                    // will truncate if needed
                    var bytesOfName = System.Text.Encoding.ASCII.GetBytes(model.name);
                    System.Buffer.BlockCopy(bytesOfName, 0, namebuffer, 0, System.Math.Min(bytesOfName.Length, namebuffer.Length));

                    writer.Write(namebuffer, 0, 32);


                    writer.Write(model.TotalHeight);
                    writer.Write(model.ShoulderHeight);
                    writer.Write(model.HipHeight);
                    writer.Write(model.HipWidth);
                    writer.Write(model.ShoulderWidth);
                    writer.Write(model.ArmSpan);
                    writer.Write(model.AnkleHeight);
                    writer.Write(model.FootLength);
                    writer.Write(model.HeelOffset);

                    // Read takes three bytes here, so color must hold exactly three.
                    writer.Write(model.color);

                    // The count is cast to byte while the loop writes sensorCount records, so
                    // counts above 255 would write more records than the stored count.
                    writer.Write((byte)ssr.sensorCount); // 4 sensors (+17)

                    for (int i = 0; i < ssr.sensorCount; i++)
                    {
                        SmartsuitSensorInfo sensorInfo;
                        // When details is null or shorter than sensorCount, each missing position
                        // gets a zeroed record. Short id or reserved arrays are replaced with
                        // zeros, so every record is written at full size and the indexing below
                        // stays in range.
                        if (ssr.sensorInfo.details != null && i <= ssr.sensorInfo.details.Length - 1)
                        {
                            sensorInfo = ssr.sensorInfo.details[i];
                            if (sensorInfo.id_unique == null || sensorInfo.id_unique.Length < 4) sensorInfo.id_unique = new uint[4];
                            if (sensorInfo.reserved == null || sensorInfo.reserved.Length < 3) sensorInfo.reserved = new uint[3];
                        }
                        else
                        {
                            sensorInfo = new SmartsuitSensorInfo();
                            sensorInfo.id_unique = new uint[4];
                            sensorInfo.reserved = new uint[3];
                        }
                        writer.Write(sensorInfo.first_buffer1); // 1 byte
                        writer.Write(sensorInfo.first_buffer2); // 1 byte
                        writer.Write(sensorInfo.first_buffer3); // 1 byte
                        writer.Write(sensorInfo.first_buffer4); // 1 byte
                        writer.Write(sensorInfo.signature); // uint32 // 4
                        writer.Write(sensorInfo.version); // uint32 // 4
                        writer.Write(sensorInfo.boot_status); // uint32 // 4
                        writer.Write(sensorInfo.boot_version); // uint32 // 4
                        writer.Write(sensorInfo.is_Calibrated); // uint32 // 4
                        writer.Write(sensorInfo.epoch); // uint32 // 4
                        writer.Write(sensorInfo.calibrationID); // uint32 // 4
                        writer.Write(sensorInfo.reserved[0]);// uint32
                        writer.Write(sensorInfo.reserved[1]);// uint32 // 4
                        writer.Write(sensorInfo.reserved[2]);// uint32 // 4
                        writer.Write(sensorInfo.id_unique[0]);// uint32 // 4
                        writer.Write(sensorInfo.id_unique[1]);// uint32 // 4
                        writer.Write(sensorInfo.id_unique[2]);// uint32 // 4
                        writer.Write(sensorInfo.id_unique[3]);// uint32 // 4
                        // Writing version a second time as the last uint makes each record four
                        // bytes plus fifteen uints, matching Read field by field.
                        writer.Write(sensorInfo.version); // uint32 // 4  // 60 totals

                    } // 16 + 60 * 4 = 256 total sensor info

                    // Read takes this Int32 as the count for the S, hip, raw and VR loops, so each
                    // of those lists must hold exactly FramesCount entries or later suit blocks
                    // are read from the wrong offset.
                    writer.Write(ssr.FramesCount); //4 (260)

                    // T part of the timeline
                    writer.Write(ssr.tData.Count);
                    // Only tData is preceded by its own count, so its length may differ from
                    // FramesCount.
                    foreach (int t in ssr.tData)
                        writer.Write(t); // 4 * N

                    // S part of the timeline
                    foreach (float time in ssr.sData)
                        writer.Write(time); // 4 * N

                    // the Hip Raw positions
                    foreach (Vector3 hipPosition in ssr.hipPositions)
                    {
                        writer.Write(hipPosition.x);
                        writer.Write(hipPosition.y);
                        writer.Write(hipPosition.z);
                    } // 12 * N

                    // all the Smartsuit RAW frame data
                    foreach (byte[] rawSample in ssr.rawData)
                        writer.Write(rawSample); // (4 + 60 * 4) *N

                    // The VR/Nodes data
                    foreach (SSRInfo.VRTransform vrt in ssr.vrData)
                    {
                        // ToBytes output is written without a length, so each must be exactly 88
                        // bytes to match Read's fixed VR block size.
                        writer.Write(vrt.ToBytes());
                    }
                }
            }
        }
    }
}
