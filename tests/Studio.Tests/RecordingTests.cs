using System;
using System.IO;
using System.Linq;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    public class RecordingTests
    {
        // A take of one 19-sensor suit: frame i is 0.1 s after frame i-1 and its raw bytes all equal i.
        internal static RecInfo Take(int frames)
        {
            var dir = Path.Combine(Path.GetTempPath(), "studio-rec-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            new GameObject("IO").AddComponent<IOWarehouseSetup>();
            var rec = RecInfo.Create(dir, "take-1");
            var suit = new SSRInfo() { suitname = "S01", bodyModel = Jalvorix.Smartsuit.BodyModel.Default() };
            for (int i = 0; i < frames; i++)
            {
                suit.AddRaw(Enumerable.Repeat((byte)i, 4 + 60 * 19).ToArray());
                suit.AddS(5 + i * 0.1f);
                suit.AddHipPosition(new Vector3(i, 1, 0));
                suit.AddVRs(new SSRInfo.VRTransform() { timestamp = i, headRotation = Quaternion.Euler(0, 10 * i, 0) });
            }
            suit.AddT(0);
            rec.AddInfo(suit);
            return rec;
        }

        static void AssertSameFrames(SSRInfo expected, SSRInfo read, bool withVR = true)
        {
            Assert.Equal(expected.FramesCount, read.FramesCount);
            for (int i = 0; i < expected.FramesCount; i++)
            {
                Assert.Equal(expected.rawData[i], read.rawData[i]);
                Assert.Equal(expected.sData[i], read.sData[i], 4);
                Assert.Equal(expected.hipPositions[i], read.hipPositions[i]);
                if (withVR) Assert.Equal(expected.vrData[i].headRotation, read.vrData[i].headRotation);
            }
            Assert.Equal(expected.tData, read.tData);
            Assert.Equal(expected.bodyModel.ArmSpan, read.bodyModel.ArmSpan);
        }

        [Fact]
        public void RecordingIsReadBackWithTheSameFrames()
        {
            var rec = Take(10);
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);

            var read = RecInfo.Load(rec.fullpath);

            Assert.Equal("v1.3", read.version);
            Assert.Equal("S01", read.ssrInfo[0].suitname);
            AssertSameFrames(rec.ssrInfo[0], read.ssrInfo[0]);
            Assert.Equal(0.9f, read.Duration, 4);
        }

        [Fact]
        public void BrokenRecordingFailsTheSanityCheck()
        {
            var rec = Take(10);
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);
            Assert.Equal(SanityCheck.LooksFine, StudioSerializer.SanityCheck(rec.fullpath).status);
            var bytes = File.ReadAllBytes(rec.fullpath);

            foreach (int length in new[] { bytes.Length - 1, 8, 30 })
            {
                File.WriteAllBytes(rec.fullpath, bytes.Take(length).ToArray());
                Assert.Equal(SanityCheck.FailShitNotOk, StudioSerializer.SanityCheck(rec.fullpath).status);
                Assert.Null(RecInfo.Load(rec.fullpath));
            }
        }

        [Fact]
        public void OlderVersionsLoad()
        {
            var rec = Take(6);
            StudioSerializer_v1_1.WriteRecording(rec, rec.fullpath);
            var v2 = RecInfo.Load(rec.fullpath);
            Assert.Equal("v1.1", v2.version);
            AssertSameFrames(rec.ssrInfo[0], v2.ssrInfo[0], false);

            // Version 3 is version 4 without the VR transforms (88 bytes a frame, last in the file).
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);
            var bytes = File.ReadAllBytes(rec.fullpath);
            bytes[11] = 3;
            File.WriteAllBytes(rec.fullpath, bytes.Take(bytes.Length - 6 * 88).ToArray());
            var v3 = RecInfo.Load(rec.fullpath);
            Assert.Equal("v1.2", v3.version);
            AssertSameFrames(rec.ssrInfo[0], v3.ssrInfo[0], false);
        }

        [Fact]
        public void SnippetIsATakeOfJustItsSpan()
        {
            var rec = Take(10);
            var snip = rec.ExtractSnip("take-1-region", 0.35f, 0.65f);

            var read = RecInfo.Load(snip.fullpath);
            Assert.Equal("take-1-region.srec", Path.GetFileName(read.fullpath));
            Assert.Equal(4, read.FramesCount);
            Assert.Equal(new byte[] { 3, 4, 5, 6 }, read.ssrInfo[0].rawData.Select(r => r[0]).ToArray());
            Assert.Equal(0.3f, read.Duration, 4);
        }

        [Fact]
        public void ProjectFileIsReadBack()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ss");
            var file = new ProjectFile() { projectName = "Dance", numOfRecordings = 3, exportFolder = "/Export" };
            file.openHierarchy.Add("day-1");
            StudioSerializer_v1_0.WriteProjectFile(path, file);

            var read = StudioSerializer_v1_0.ReadProjectFile(path);

            Assert.Equal(("Dance", 3, "/Export"), (read.projectName, read.numOfRecordings, read.exportFolder));
            Assert.Equal(new[] { "day-1" }, read.openHierarchy);
            Assert.Empty(read.defaultProfileNames);
        }
    }
}
