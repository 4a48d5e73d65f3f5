/*
 * Reads and writes the studio's binary files: motion recordings with one section per suit,
 * settings holding a list of solution paths, and single body-model profiles. Each of these formats
 * starts with a magic number checked through StudioSerializer_v1_0.SameMagic, followed by a
 * version that the readers use to pick a layout or give up. Recordings are written suit by suit
 * (header, sensor IDs, counts, then timestamps, sample values, hip positions and raw frames), and
 * ReadRecording_v1_1 consumes the fields in exactly that order. SanityCheck_v1_1 walks the same
 * layout using the sizes in Doctor_v1_1, without parsing values, and compares where it ends with
 * the file length. The main readers answer a missing file or a wrong magic with null or default
 * objects rather than an exception.
 */
using System.IO;
using System;
using UnityEngine;
using System.Collections.Generic;
using Jalvorix.Smartsuit;

namespace Jalvorix.Studio
{

	/// <summary>
	/// Extends the v1_0 serializer, reusing its magic numbers, Timestamp, block_version, SameMagic
	/// and solution reader, and adds the version-2 recording layout, settings version 3 and
	/// body-model files.
	/// </summary>
	public class StudioSerializer_v1_1 : StudioSerializer_v1_0
	{
		/// <summary>
		/// Recording file version written into each header and the only version SanityCheck_v1_1
		/// accepts; ReadRecording_v1_1 reads the stored byte but does not check it.
		/// </summary>
		protected const byte file_version = 2;
		/// <summary>
		/// Settings format version written by WriteSettings; ReadSettings hands only this version
		/// to ReadSettingsInternal.
		/// </summary>
		protected const int currentProjectListFileVersion = 3;
		/// <summary>
		/// Written into the recording header right after the suit count; the reader reads it into
		/// osVersion without using it.
		/// </summary>
		private static readonly byte os_version = 5;

		/// <summary>
		/// Byte sizes of the recording blocks, used by SanityCheck_v1_1 to skip through a file;
		/// SUIT_HEADER_SIZE sums to 100 bytes and ends with the sensor-count byte.
		/// </summary>
		protected class Doctor_v1_1
		{
			//ud_RECORDING_HEADER
			public static readonly uint FILE_HEADER_SIZE = 4 + 1 + 1 + 4 + 1 + 1 + 1 + 1 + 1 + 4;
			//ud_SUIT_INFO_DETAILS
			public static readonly uint SUIT_HEADER_SIZE = 1 + 3 + 16 + 4 + 4 + 32 + 4 * 9 + 3 + 1;
			//ud_SUIT_SENSOR_INFO_DETAILS
			public static readonly uint SUIT_SENSOR_INFO_SIZE = 16 + 4;
			//ud_TIMECODE
			public static readonly uint T_BLOCK_SIZE = 4;
			//ud_SAMPLE_ID
			public static readonly uint S_BLOCK_SIZE = 4;
			// 3 * 4 bytes
			public static readonly uint HIP_BLOCK_SIZE = 4 * 3;
			//ud_RAW_FRAME
			public static readonly uint RAW_BLOCK_HEAD = 4;
			/// <summary>
			/// Raw bytes per sensor per frame; one frame's raw block is RAW_BLOCK_HEAD plus this
			/// times the sensor count, e.g. 4 + 60 * 19 = 1144 bytes for 19 sensors.
			/// ReadRecording_v1_1 uses it too.
			/// </summary>
			public static readonly uint RAW_BLOCK_SIZE = 60;
		}

		/// <summary>
		/// Result of SanityCheck_v1_1: status 0 when the walked size matches the file, 1 when it
		/// does not, 2 when the file is not version 2; description is a readable summary.
		/// </summary>
		public struct DoctorAnalysis
		{
			public int status;
			public string description;
		}

		/// <summary>
		/// Writes rec to path, replacing any existing file. The order must match ReadRecording_v1_1
		/// and the Doctor_v1_1 sizes: file header, then per suit a 100-byte header, 20 bytes per
		/// sensor, frame and timestamp counts, and the four data blocks.
		/// </summary>
		public static void WriteRecording(RecInfo rec, string path)
		{

			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				using (var w = new BinaryWriter(fs))
				{

					w.Write(StudioSerializer_v1_0.rec_magic_number);
					 
					w.Write(block_version);
					w.Write(new byte[4]); //skip 4 bytes

					// ReadRecordingFileVersion finds this byte after the magic, one byte and the
					// four skipped bytes.
					w.Write(file_version);
					// Suit count is stored in a single byte; the reader loops over suits this many
					// times.
					w.Write((byte)rec.ssrInfo.Count);
					w.Write(os_version);

					//timestamp
					w.Write((byte)1);// Datasource
					w.Write(StudioSerializer_v1_0.Timestamp);


					//-------------- for each suit
					foreach (SSRInfo info in rec.ssrInfo)
					{
						//suit header
						w.Write(block_version);

						// Pads short names with spaces and the next line cuts long ones to three,
						// so an ASCII name always fills exactly 3 bytes; the padding is written
						// back into info.suitname.
						while (info.suitname.Length < 3)
						{
							info.suitname += " ";
						}
						w.Write(System.Text.Encoding.ASCII.GetBytes(info.suitname.Substring(0, 3)));//3

						// Writes 16 bytes either way: the four IDs, or four zero words when the ID
						// array is null or not exactly four long.
						if (info.suitIds.unique_id != null && info.suitIds.unique_id.Length == 4)
						{
							w.Write(info.suitIds.unique_id[0]);
							w.Write(info.suitIds.unique_id[1]);
							w.Write(info.suitIds.unique_id[2]);
							w.Write(info.suitIds.unique_id[3]);
						}
						else
						{
							w.Write((uint)0);
							w.Write((uint)0);
							w.Write((uint)0);
							w.Write((uint)0);
						}


						w.Write(info.suitIds.firmware);
						w.Write(info.suitIds.bootloader);

						// A suit without a body model is written with BodyModel.Default() renamed
						// to "Default".
						Smartsuit.BodyModel b = (info.bodyModel != null) ? info.bodyModel : Smartsuit.BodyModel.Default();
						if (info.bodyModel == null)
							b.name = "Default";

						// The name goes into a zero-filled 32-byte field; ReadRecording_v1_1 trims
						// the trailing zeros back off.
						var byteName = new byte[32];
						System.Buffer.BlockCopy(System.Text.Encoding.ASCII.GetBytes(b.name), 0, byteName, 0, System.Text.Encoding.ASCII.GetBytes(b.name).Length);
						w.Write(byteName, 0, 32);//32
						// The nine measurements are written in this order, with AnkleHeight before
						// FootLength, unlike the body-model file; the recording reader follows
						// this order.
						w.Write(b.TotalHeight);// 4
						w.Write(b.ShoulderHeight);// 4
						w.Write(b.HipHeight);// 4
						w.Write(b.HipWidth);// 4
						w.Write(b.ShoulderWidth);// 4
						w.Write(b.ArmSpan);// 4
						w.Write(b.AnkleHeight);// 4
						w.Write(b.FootLength);// 4
						w.Write(b.HeelOffset);// 4
						w.Write(b.color); // 3
						// This sensor-count byte is the last byte of the 100-byte suit header,
						// where SanityCheck_v1_1 reads it at offset 99.
						w.Write((byte)info.sensorCount); //1



						// Writes exactly sensorCount entries of 20 bytes; when details is null or
						// shorter, a zero-ID entry with a default version fills the gap so the
						// layout still matches the count.
						for (int sensorIndex = 0; sensorIndex < info.sensorCount; sensorIndex++)
						{

							var sensorInfo = (info.sensorInfo.details != null && sensorIndex <= info.sensorInfo.details.Length - 1) ? info.sensorInfo.details[sensorIndex] : new SmartsuitSensorInfo() { id_unique = new uint[] { 0, 0, 0, 0 } };

							w.Write(sensorInfo.id_unique[0]);
							w.Write(sensorInfo.id_unique[1]);
							w.Write(sensorInfo.id_unique[2]);
							w.Write(sensorInfo.id_unique[3]);
							w.Write(sensorInfo.version);
						}

						// The frame count drives the reader's sample, hip and raw loops, while the
						// next count sizes only the timestamp block, so the two may differ.
						w.Write(info.FramesCount); 

						w.Write(info.tData.Count); //share count

						//body

						foreach (int ts in info.tData)
						{ //ts
							w.Write(ts);
						}
						// sData, hipPositions and rawData are written in full, so the file reads
						// back only if each holds FramesCount entries and every raw array is 4 +
						// 60 * sensorCount bytes, the lengths the reader derives from those
						// counts.
						foreach (float sID in info.sData)
						{ 
							w.Write(sID);
						}
						foreach (Vector3 hip in info.hipPositions)
						{
							w.Write(hip.x);
							w.Write(hip.y);
							w.Write(hip.z);
						}
						foreach (byte[] raw in info.rawData)
						{
							w.Write(raw);
						}


					}
				}
			}
		}

		/// <summary>
		/// Walks the recording using only its stored counts and the Doctor_v1_1 sizes. Example with
		/// one suit, 19 sensors, 2 frames and 3 timestamps: 19 header + 100 + 380 = 499, +8 counts
		/// = 507, +12 timestamps = 519, +8 samples = 527, +24 hip = 551, +2 * 1144 raw = 2839,
		/// which must equal the file length.
		/// </summary>
		public static DoctorAnalysis SanityCheck_v1_1(string path)
		{
			//simulate reading, and where it stops compare it with the file size.
			if (ReadRecordingFileVersion(path) == StudioSerializer_v1_1.file_version)
			{
				// The whole file is loaded into memory and the walk indexes this array directly.
				byte[] file = System.IO.File.ReadAllBytes(path);


				// Suit count is taken from byte 12 of the file.
				var max_suits = RecordingsNumber(ref file);
				var curr = (int)Doctor_v1_1.FILE_HEADER_SIZE;

				for (int suitCount = 0; suitCount < max_suits; suitCount++)
				{
					// The sensor count is the last byte of the suit header, at curr + 99.
					var nSensors = file[curr + Doctor_v1_1.SUIT_HEADER_SIZE - 1];
					curr +=  (int)Doctor_v1_1.SUIT_HEADER_SIZE + nSensors * (int)Doctor_v1_1.SUIT_SENSOR_INFO_SIZE;

					var nFrames = BitConverter.ToInt32(file,curr); curr+=4;
					var nData = BitConverter.ToInt32(file,curr); curr+=4;
					curr += (int)Doctor_v1_1.T_BLOCK_SIZE * nData;
					curr += (int)Doctor_v1_1.S_BLOCK_SIZE * nFrames;
					curr += (int)Doctor_v1_1.HIP_BLOCK_SIZE * nFrames;
					curr += nFrames * (int)(Doctor_v1_1.RAW_BLOCK_HEAD + Doctor_v1_1.RAW_BLOCK_SIZE * nSensors);


				}
				// The match must be exact: trailing bytes or a short file both give status 1.
				var status = curr == file.Length;


				return new DoctorAnalysis() { status = status ? 0 : 1, description = $"v2 - suits: {max_suits} - frames:  head: {curr} total : {file.Length} - status: {(!status ? "it doesnt look good" : "It looks fine to me")}" };
			}
			// Any other version, including 0 for a wrong magic, gives status 2.
			return new DoctorAnalysis() { status = 2, description = "I can only understand version " + file_version + " recordings." };
		}

		/// <summary>
		/// Parses a file written by WriteRecording into a RecInfo with one SSRInfo per suit.
		/// Returns null when the magic differs or when any read throws, for example on a truncated
		/// file; header fields other than the suit count are read only to advance the stream.
		/// </summary>
		public static RecInfo ReadRecording_v1_1(string path)
		{
			UnityEngine.Debug.Log("Reading recording v1_1 "+path);
			try
			{
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					using (var r = new BinaryReader(fs))
					{
						RecInfo rec = new RecInfo();
						rec.fullpath = path;
						byte[] RecMagic = r.ReadBytes(StudioSerializer_v1_0.rec_magic_number.Length);

						if (!StudioSerializer_v1_0.SameMagic(RecMagic, StudioSerializer_v1_0.rec_magic_number))
							return null;

						/*short version =*/
						r.ReadByte();
						/*int unused =*/
						r.ReadBytes(4);

						/*byte file_version =*/
						r.ReadByte();
						var nSuits = r.ReadByte();
						var osVersion = r.ReadByte();//12
						var datasourceVersion = r.ReadByte();


						/* Timestamp = */
						r.ReadInt32();
						for (int suitsIndex = 0; suitsIndex < nSuits; suitsIndex++)
						{
							SSRInfo rinfo = new SSRInfo();
							//suit header
							/*byte suit_header_version =*/
							r.ReadByte();

							// The suit name keeps any padding spaces the writer added.
							string name = System.Text.Encoding.ASCII.GetString(r.ReadBytes(3));//20

							rinfo.suitIds = new SmartsuitHubInfo();

							rinfo.suitIds.unique_id = new uint[4] { r.ReadUInt32(), r.ReadUInt32(), r.ReadUInt32(), r.ReadUInt32() };

							rinfo.suitIds.firmware = r.ReadUInt32();
							rinfo.suitIds.bootloader = r.ReadUInt32();//36


							// Body-model values are read here, but the BodyModel is built only
							// after the timestamp and sample blocks have been consumed.
							var bodyModelName = System.Text.Encoding.ASCII.GetString(r.ReadBytes(32)).TrimEnd('\0');
							var bodyModelTotalHeight = r.ReadSingle();
							var bodyModelShoulderHeight = r.ReadSingle();
							var bodyModelHipHeight = r.ReadSingle();
							var bodyModelHipWidth = r.ReadSingle();
							var bodyModelShoulderWidth = r.ReadSingle();
							var bodyModelArmSpan = r.ReadSingle();
							var bodyModelAnkleHeight = r.ReadSingle();
							var bodyModelFootLength = r.ReadSingle();
							var bodyModelHeelOffset = r.ReadSingle();
							var bodyModelColor = r.ReadBytes(3);

							// This sensor count also fixes the raw-block length read for every
							// frame below.
							var nSensors = r.ReadByte();
							rinfo.sensorInfo = new SmartsuitSensorsInfo();
							rinfo.sensorInfo.details = new SmartsuitSensorInfo[nSensors];
							for (int sensorIndex = 0; sensorIndex < nSensors; sensorIndex++)
							{
								var info = new SmartsuitSensorInfo();
								info.id_unique = new uint[] { r.ReadUInt32(), r.ReadUInt32(), r.ReadUInt32(), r.ReadUInt32() };
								info.version = r.ReadUInt32();
								rinfo.sensorInfo.details[sensorIndex] = info;
							}
							rinfo.suitname = name;


							// frameCount sets the sample, hip and raw loops; shareCount sets only
							// the timestamp loop.
							var frameCount = r.ReadInt32();

							var shareCount = r.ReadInt32();

							for (int i = 0; i < shareCount; i++)
							{
								rinfo.AddT(r.ReadInt32());
							}

							for (int i = 0; i < frameCount; i++)
							{
								rinfo.AddS(r.ReadSingle());
							}

							rinfo.bodyModel = new BodyModel()
							{
								name = bodyModelName,
								color = bodyModelColor,
								TotalHeight = bodyModelTotalHeight,
								HipHeight = bodyModelHipHeight,
								ShoulderHeight = bodyModelShoulderHeight,
								HipWidth = bodyModelHipWidth,
								ShoulderWidth = bodyModelShoulderWidth,
								ArmSpan = bodyModelArmSpan,
								AnkleHeight = bodyModelAnkleHeight,
								FootLength = bodyModelFootLength,
								HeelOffset = bodyModelHeelOffset
							};
							for (int frame = 0; frame < frameCount; frame++)
							{
								rinfo.AddHipPosition(new Vector3(
									r.ReadSingle(),
									r.ReadSingle(),
									r.ReadSingle()
								));
							}


							// Bytes per raw frame: 4 head bytes plus 60 per sensor, the same as
							// RAW_BLOCK_HEAD + RAW_BLOCK_SIZE * nSensors in the sanity check.
							var blockEvenOrOdd = (int)(4 + Doctor_v1_1.RAW_BLOCK_SIZE * nSensors);
							for (int i = 0; i < frameCount; i++)
							{
								rinfo.AddRaw(r.ReadBytes(blockEvenOrOdd));
							}
							rec.AddInfo(rinfo);
						}
						// Version label set on every successfully parsed recording.
						rec.version = "v1.1";
						return rec;

					}
				}
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogError("Failed to read file " + e.Message + "\n" + e.StackTrace);
				return null;
			}
		}

		/// <summary>
		/// Obsolete with the error flag set, so any call fails to compile; the body only logs.
		/// </summary>
		[Obsolete("Deprecated function, please use WriteSettings instead", true)]
		public static void WriteSolutions(string path, List<Solution> solutions)
		{
			Debug.LogWarning("Deprecated function, please use WriteSettings");
		}

		[Obsolete("Deprecated function, please use ReadSettings instead", true)]
		public static List<Solution> ReadSolutions(string path)
		{
			Debug.LogWarning("Deprecated function, please use ReadSettings");
			return new List<Solution>();
		}

		/// <summary>
		/// Replaces path with the magic, version 3, the four settings fields, the solution count,
		/// then per solution a byte length, the UTF-8 bytes and the date from
		/// DateTimeToUnixTimestamp. ReadSettingsInternal reads the fields back in this order.
		/// </summary>
		public static void WriteSettings(string path, StudioSettings settings)
		{
			//delete directly to overwrite all content
			if (System.IO.File.Exists(path))
				System.IO.File.Delete(path);

			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				using (var w = new BinaryWriter(fs))
				{
					w.Write(projects_magic_number);
					w.Write(currentProjectListFileVersion);

					w.Write(settings.portNumber);
					w.Write(settings.autoQuality);
					w.Write(settings.qualityLevel);
					w.Write(settings.volume);
					w.Write(settings.solutions.Count);
					//Solutions
					foreach (Solution s in settings.solutions)
					{
						// Paths are stored as length-prefixed UTF-8 (plain ASCII for ASCII paths),
						// so non-ASCII characters round-trip.
						byte[] solution_path_raw = System.Text.Encoding.UTF8.GetBytes(s.path);
						w.Write(solution_path_raw.Length);
						w.Write(solution_path_raw);
						w.Write(DateTimeToUnixTimestamp(s.creationDate));
					}
				}
			}
		}


		/// <summary>
		/// Chooses a reader by the version after the projects magic: version 1 goes to the v1_0
		/// solution reader, leaving other settings at their defaults, and version 3 goes to
		/// ReadSettingsInternal. A missing file, a wrong magic (version 0) or any other version
		/// yields new StudioSettings().
		/// </summary>
		public static StudioSettings ReadSettings(string path)
		{
			if (!System.IO.File.Exists(path))
				return new StudioSettings();

			if (FileSameMagic(path, StudioSerializer_v1_0.projects_magic_number))
			{
				int version = ReadFileVersion(path, StudioSerializer_v1_0.projects_magic_number);
				switch (version)
				{
					case 1:
						var settings = new StudioSettings();
						settings.solutions = StudioSerializer_v1_0.ReadSolutions(path);
						return settings;
					case currentProjectListFileVersion:
						return ReadSettingsInternal(path);
				}
			}
			return new StudioSettings();
		}
		/// <summary>
		/// Reads the version-3 layout written by WriteSettings. Any exception while parsing is
		/// logged and default settings are returned; the version field is read only to advance the
		/// stream.
		/// </summary>
		protected static StudioSettings ReadSettingsInternal(string path)
		{
			if (!System.IO.File.Exists(path))
				return new StudioSettings();

			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (var r = new BinaryReader(fs))
				{
					try
					{
						var settings = new StudioSettings();
						byte[] magicFromFile = r.ReadBytes(StudioSerializer_v1_0.projects_magic_number.Length);

						if (!StudioSerializer_v1_0.SameMagic(magicFromFile, StudioSerializer_v1_0.projects_magic_number))
						{
							Debug.LogError("Reading solutions failed. Invalid magic number.");
							return new StudioSettings();
						}

						int version = r.ReadInt32();
						settings.portNumber = r.ReadInt32();
						settings.autoQuality = r.ReadBoolean();
						settings.qualityLevel = r.ReadInt32();
						settings.volume = r.ReadSingle();
						int numSolutions = r.ReadInt32();
						for (int i = 0; i < numSolutions; ++i)
						{
							Solution s = new Solution();
							// The length prefix counts UTF-8 bytes, not characters, matching the
							// writer.
							int pathLength = r.ReadInt32();
							s.path = System.Text.Encoding.UTF8.GetString(r.ReadBytes(pathLength));
							// Stored as a double and converted back through
							// UnixTimeStampToDateTime.
							s.creationDate = UnixTimeStampToDateTime(r.ReadDouble());
							settings.solutions.Add(s);
						}

						return settings;
					}
					catch (Exception e)
					{
						Debug.LogError("Failed to read solutions. Invalid format.\n" + e.Message + "\n" + e.StackTrace);
						return new StudioSettings();
					}
				}
			}
		}

		[Obsolete("Deprecated function, please use WriteBodyModel instead", true)]
		public static void WriteBodyModels(string path, List<Smartsuit.BodyModel> profiles)
		{
			Debug.LogWarning("Deprecated function, please use WriteBodyModel");
		}

		/// <summary>
		/// Writes profile as a body-model file (magic, version 1, 32-byte name, color bytes, nine
		/// floats) and verifies it by reading it back through ReadBodyModel.
		/// </summary>
		public static bool WriteBodyModel(string path, BodyModel profile)
		{
			bool wroteSafely = false;
			int tries = 10;
			// Each attempt moves the old file to .backup, writes, reads it back, and restores the
			// backup on mismatch. Up to 10 attempts are made; false means none read back.
			while (!wroteSafely && tries>0)
			{
				//delete directly to overwrite all content
				tries--;
				if (System.IO.File.Exists(path))
				{
					if (System.IO.File.Exists(path + ".backup"))
					{
						System.IO.File.Delete(path + ".backup");
					}
					// The current file is moved aside first, replacing any older backup, so a
					// failed attempt can be rolled back.
					System.IO.File.Move(path, path + ".backup");
				}
				using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
				{
					using (var w = new BinaryWriter(fs))
					{
						w.Write(StudioSerializer_v1_0.profiles_magic_number);
						// Version 1; ReadBodyModel parses every version with this same layout.
						w.Write(1); //version

						//name
						var byteName = new byte[32];

						var dataName = System.Text.Encoding.ASCII.GetBytes(profile.name);
						System.Buffer.BlockCopy(dataName, 0, byteName, 0, Math.Min(dataName.Length, 32));

						w.Write(byteName, 0, 32);
						// Color comes before the measurements here, unlike the recording suit
						// header; it must hold exactly three bytes, since ReadBodyModel reads
						// three.
						w.Write(profile.color);
						w.Write(profile.TotalHeight);
						w.Write(profile.ShoulderHeight);
						w.Write(profile.HipHeight);
						w.Write(profile.HipWidth);
						w.Write(profile.ShoulderWidth);
						w.Write(profile.ArmSpan);
						w.Write(profile.FootLength);
						w.Write(profile.AnkleHeight);
						w.Write(profile.HeelOffset);
					}
				}
				 
				// ReadBodyModel returns BodyModel.Default() on a failed read, which then fails the
				// comparison unless the profile matches the default.
				var candidate = ReadBodyModel(path);

				// Only name and ArmSpan are compared. A name longer than 32 ASCII bytes is cut to
				// fit above, and non-ASCII names read back differently, so they never
				// verify.
				wroteSafely = candidate.name == profile.name && candidate.ArmSpan == profile.ArmSpan;

				// The trial number counts from 1: after the first attempt tries is 9.
				Debug.Log("File written successfully "+wroteSafely+" on trial "+(10-tries));


				if (wroteSafely)
				{
					if (System.IO.File.Exists(path + ".backup"))
					{
						Debug.Log("Cleaning backup "+path+".backup");
						System.IO.File.Delete(path + ".backup");
					}
				}

				// On failure the new file is deleted and the backup moved back, so the next
				// attempt starts from the original file again.
				if (!wroteSafely)
				{
					Debug.Log("Failed... restoring backup.");
					//Failed.
					if (System.IO.File.Exists(path))
					{
						System.IO.File.Delete(path);
					}

					if (System.IO.File.Exists(path + ".backup"))
					{
						System.IO.File.Move(path + ".backup", path);
					}
				}
			}

			return wroteSafely;
		}

		/// <summary>
		/// Returns BodyModel.Default() for a missing file, a wrong magic or a parse exception;
		/// otherwise it fills every field and records the path it came from.
		/// </summary>
		public static Smartsuit.BodyModel ReadBodyModel(string path)
		{
			if (!System.IO.File.Exists(path))
				return Smartsuit.BodyModel.Default();

			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (var r = new BinaryReader(fs))
				{
					try
					{
						byte[] firstMagicRead = r.ReadBytes(StudioSerializer_v1_0.profiles_magic_number.Length);//8

						if (!StudioSerializer_v1_0.SameMagic(firstMagicRead, StudioSerializer_v1_0.profiles_magic_number))
						{
							Debug.LogError("Invalid file format");
							return Smartsuit.BodyModel.Default();
						}
						else
						{
							int version = r.ReadInt32(); //12
							var bm = new Smartsuit.BodyModel();
							// Every version goes through the default branch and the same layout.
							switch (version)
							{
								default:
									bm.name = System.Text.Encoding.ASCII.GetString(r.ReadBytes(32)).TrimEnd('\0');
									bm.color = r.ReadBytes(3);
									bm.TotalHeight = r.ReadSingle();
									bm.ShoulderHeight = r.ReadSingle();
									bm.HipHeight = r.ReadSingle();
									bm.HipWidth = r.ReadSingle();
									bm.ShoulderWidth = r.ReadSingle();
									bm.ArmSpan = r.ReadSingle();
									bm.FootLength = r.ReadSingle();
									bm.AnkleHeight = r.ReadSingle();
									bm.HeelOffset = r.ReadSingle();
									bm.absolutePath = path;
									break;
							}
							return bm;

						}
					}
					catch (Exception e)
					{
						Debug.LogError("Failed to read body models. Invalid format.\n" + e.Message + "\n" + e.StackTrace);
						return Smartsuit.BodyModel.Default();
					}
				}
			}
		}

		[Obsolete("No longer supported, please use ReadBodyModels(string folderPath, string extension", true)]
		public static List<Smartsuit.BodyModel> ReadBodyModels(string path)
		{
			Debug.LogWarning("Obsolete. Please use ReadBodyModels(string folderPath, string extension)");
			return new List<BodyModel>();
		}

		/// <summary>
		/// Collects one model for each file under folderPath, searching all subdirectories, whose
		/// name matches "*" + extension; a file that fails to read adds a default model instead of
		/// being skipped.
		/// </summary>
		public static List<Smartsuit.BodyModel> ReadBodyModels(string folderPath, string extension)
		{
			var profiles = new List<Smartsuit.BodyModel>();
			UnityEngine.Debug.LogWarning("Checking readbodymodels for : "+folderPath);

			foreach(string f in System.IO.Directory.GetFiles(folderPath, "*"+extension, System.IO.SearchOption.AllDirectories)){
				UnityEngine.Debug.LogWarning("Checking readbodymodels for : "+f);

				profiles.Add(ReadBodyModel(f));
			}
			return profiles;
		}

		/// <summary>
		/// Reads the byte at offset 12 as the suit count; an array of 12 bytes or fewer throws.
		/// </summary>
		protected static byte RecordingsNumber(ref byte[] data)
		{
			return data[12];
		}

		/// <summary>
		/// True when the file's leading bytes equal magic; the stream is opened without a try, so a
		/// missing file throws.
		/// </summary>
		protected static bool FileSameMagic(string path, byte[] magic)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (var r = new BinaryReader(fs))
				{
					RecInfo rec = new RecInfo();
					rec.fullpath = path;
					byte[] fileMagic = r.ReadBytes(magic.Length);
					return StudioSerializer_v1_0.SameMagic(fileMagic, magic);
				}
			}
		}

		/// <summary>
		/// Returns the Int32 that follows magic, or 0 when the magic differs; ReadSettings uses it
		/// to choose a settings reader.
		/// </summary>
		public static int ReadFileVersion(string path, byte[] magic)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (var r = new BinaryReader(fs))
				{
					RecInfo rec = new RecInfo();
					rec.fullpath = path;
					byte[] fileMagic = r.ReadBytes(magic.Length);
					if (!StudioSerializer_v1_0.SameMagic(fileMagic, magic))
						return 0;
					int file_version = r.ReadInt32();
					return file_version;
				}
			}
		}

		/// <summary>
		/// Returns the recording's file-version byte, found after the magic, one byte and four
		/// skipped bytes, or 0 when the magic differs.
		/// </summary>
		protected static byte ReadRecordingFileVersion(string path)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
			{
				using (var r = new BinaryReader(fs))
				{
					RecInfo rec = new RecInfo();
					rec.fullpath = path;
					byte[] RecMagic = r.ReadBytes(StudioSerializer_v1_0.rec_magic_number.Length);
					if (!StudioSerializer_v1_0.SameMagic(RecMagic, StudioSerializer_v1_0.rec_magic_number))
						return 0;
					/*file_version =*/
					r.ReadByte();
					/*unused =*/
					r.ReadBytes(4);
					byte file_version = r.ReadByte();
					return file_version;
				}
			}
		}
	}


}
