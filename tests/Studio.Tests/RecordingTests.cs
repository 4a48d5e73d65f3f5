/*
 * Checks the recording file format and the timeline's playback controls. Take builds a take in
 * memory; the serializer tests write it out, read it back and compare it frame by frame, including
 * for truncated files and older format versions. LoadedTake writes a take into a fresh project,
 * loads it into playback and collects the frames the playback actor shows after its filters. The
 * timeline tests drive the recorder panel through console commands. They check RawPlayback's
 * static state, the regions saved in the take's .meta file and the snippet files made from
 * regions.
 */
using System;
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit.Studio;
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
            // Each take goes in its own temporary folder named with a GUID.
            var dir = Path.Combine(Path.GetTempPath(), "studio-rec-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            new GameObject("IO").AddComponent<IOWarehouseSetup>();
            var rec = RecInfo.Create(dir, "take-1");
            var suit = new SSRInfo() { suitname = "S01", bodyModel = Jalvorix.Smartsuit.BodyModel.Default() };
            for (int i = 0; i < frames; i++)
            {
                // Each raw frame is 4 + 60 × 19 = 1144 bytes, all equal to the frame's index cast
                // to a byte.
                suit.AddRaw(Enumerable.Repeat((byte)i, 4 + 60 * 19).ToArray());
                // Frame times start at 5 s and step by 0.1 s, so 10 frames span 5.0 to 5.9 s.
                suit.AddS(5 + i * 0.1f);
                suit.AddHipPosition(new Vector3(i, 1, 0));
                suit.AddVRs(new SSRInfo.VRTransform() { timestamp = i, headRotation = Quaternion.Euler(0, 10 * i, 0) });
            }
            // A single T value is added for the whole take.
            suit.AddT(0);
            rec.AddInfo(suit);
            return rec;
        }

        /// <summary>
        /// Compares the two takes frame by frame; withVR is false for formats that store no VR
        /// transforms.
        /// </summary>
        static void AssertSameFrames(SSRInfo expected, SSRInfo read, bool withVR = true)
        {
            Assert.Equal(expected.FramesCount, read.FramesCount);
            for (int i = 0; i < expected.FramesCount; i++)
            {
                Assert.Equal(expected.rawData[i], read.rawData[i]);
                // Frame times are compared to 4 decimal places.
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
            // The file is written twice to the same path; the frame count that is read back shows
            // the second write replaced the first.
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);

            var read = RecInfo.Load(rec.fullpath);

            // A file written by the v1_2 serializer reports its version as "v1.3".
            Assert.Equal("v1.3", read.version);
            Assert.Equal("S01", read.ssrInfo[0].suitname);
            AssertSameFrames(rec.ssrInfo[0], read.ssrInfo[0]);
            // The duration is the last frame time minus the first: 5.9 − 5.0 = 0.9 s.
            Assert.Equal(0.9f, read.Duration, 4);
        }

        [Fact]
        public void BrokenRecordingFailsTheSanityCheck()
        {
            var rec = Take(10);
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);
            Assert.Equal(SanityCheck.LooksFine, StudioSerializer.SanityCheck(rec.fullpath).status);
            var bytes = File.ReadAllBytes(rec.fullpath);

            // Cut one byte short, to 8 bytes and to 30 bytes, the file fails the sanity check each
            // time and Load returns null.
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
            // A v1_1 file reports "v1.1" and is compared without VR data.
            Assert.Equal("v1.1", v2.version);
            AssertSameFrames(rec.ssrInfo[0], v2.ssrInfo[0], false);

            // Version 3 is version 4 without the VR transforms (88 bytes a frame, last in the file).
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);
            var bytes = File.ReadAllBytes(rec.fullpath);
            // The test treats byte 11 as the format version. Setting it to 3 and cutting 6 × 88
            // bytes (one 88-byte VR record for each of the 6 frames) gives a file that Load
            // reports as "v1.2".
            bytes[11] = 3;
            File.WriteAllBytes(rec.fullpath, bytes.Take(bytes.Length - 6 * 88).ToArray());
            var v3 = RecInfo.Load(rec.fullpath);
            Assert.Equal("v1.2", v3.version);
            AssertSameFrames(rec.ssrInfo[0], v3.ssrInfo[0], false);
        }

        [Fact]
        public void ProjectFileIsReadBack()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ss");
            // Every field set here, plus one open folder, must read back unchanged.
            var file = new ProjectFile() { projectName = "Dance", numOfRecordings = 3, exportFolder = "/Export" };
            file.openHierarchy.Add("day-1");
            StudioSerializer_v1_0.WriteProjectFile(path, file);

            var read = StudioSerializer_v1_0.ReadProjectFile(path);

            Assert.Equal(("Dance", 3, "/Export"), (read.projectName, read.numOfRecordings, read.exportFolder));
            Assert.Equal(new[] { "day-1" }, read.openHierarchy);
            // When no default profiles were written, the list reads back empty.
            Assert.Empty(read.defaultProfileNames);
        }

        const string Timeline = "Studio/Canvas/Timeline/RecorderPanel/";
        static string Console(string line) => PanelJobsTests.Console(line);

        // The start's scene with a project of its own and, loaded, its take of suit S01: frame i at 0.1 s * i,
        // its hips at x = i. Returns the frames the playback actor is shown.
        internal static System.Collections.Generic.List<Jalvorix.Smartsuit.Frame> LoadedTake(int frames = 10)
        {
            // Unlike ProjectJobsTests.Start, this does not reset the home folder or the first-run
            // flags.
            StudioStart.CreateScene();
            Scene.Frames(1);
            var path = Path.Combine(Path.GetTempPath(), "studio-takes-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(path, "scene-1"));
            var rec = RecInfo.Create(Path.Combine(path, "scene-1"), "take-1");
            var suit = new SSRInfo() { suitname = "S01", bodyModel = Jalvorix.Smartsuit.BodyModel.Default() };
            for (int i = 0; i < frames; i++)
            {
                // Each raw frame starts with the ASCII bytes of "S01", followed by 1 + 60 × 19
                // zero bytes.
                suit.AddRaw(System.Text.Encoding.ASCII.GetBytes("S01").Concat(new byte[1 + 60 * 19]).ToArray());
                // Frame times are 0, 0.1, 0.2 …, so 10 frames end at 0.9 s, and a seek to t shows
                // the frame at or before t.
                suit.AddS(i * 0.1f);
                suit.AddHipPosition(new Vector3(i, 1, 0));
                suit.AddVRs(new SSRInfo.VRTransform());
            }
            suit.AddT(0);
            rec.AddInfo(suit);
            StudioSerializer_v1_2.WriteRecording(rec, rec.fullpath);
            // Makes the new folder the selected project, so regions and snippets are written
            // beside the take.
            StudioStart.selectedSolution.Value = StoreWarehouse.Get<StoreSolution>().CreateSolution(path);
            Scene.Frames(1);
            Assert.True(RawPlayback.LoadPlayback(RecInfo.Load(rec.fullpath)));
            var shown = new System.Collections.Generic.List<Jalvorix.Smartsuit.Frame>();
            // The handler records every frame after filters, so seek tests can read the frame last
            // shown.
            ActorsManager.I.GetPlaybackByName("S01").OnAfterFilters += (ref Jalvorix.Smartsuit.Frame f) => shown.Add(f);
            // Waiting for preprocessing to finish makes the collected frames come from the loaded
            // take.
            Scene.Until(() => !FilteredActorPreprocessor.I.Preprocessing);
            Scene.Frames(1);
            return shown;
        }

        [Fact]
        public void TheTimelinePlaysPausesStopsLoopsAndChangesSpeed()
        {
            // 30 frames make the take 2.9 s long.
            LoadedTake(30);
            Console("click " + Timeline + "Pause");
            Assert.False(RawPlayback.PlayingS);
            Assert.False(RawPlayback.PlayingS);
            Console("click " + Timeline + "LoopOff");
            Console("click " + Timeline + "Advanced");
            Console("click " + Timeline + "AdvancedPlayback/SpeedBtn");
            // The slider's steps map to speeds: a value of 5 gives 4× speed here, and the next
            // test shows a value of 1 gives 0.25×.
            Console("call " + Timeline + "AdvancedPlayback/Speed Slider set_value 5");
            Assert.Equal(4, StudioStart.playbackSpeed.Value);
            Console("click " + Timeline + "Play");
            Assert.True(RawPlayback.PlayingS);
            Scene.Frames(3, 20);
            // After a few frames, playback has moved past the start but not reached the 2.9 s end.
            Assert.InRange(RawPlayback.S_CurrentTime, 0.2f, 2.9f);
            // Not looping, the take stops at its end and rewinds.
            Scene.Until(() => !RawPlayback.PlayingS);
            // With looping off, reaching the end stops playback and rewinds it to 0.
            Assert.Equal(0, RawPlayback.S_CurrentTime);
            Console("click " + Timeline + "LoopOn");
            Console("click " + Timeline + "Play");
            // With looping on, the take is still playing after twenty frames.
            Scene.Frames(20, 20);
            Assert.True(RawPlayback.PlayingS);
            Console("click " + Timeline + "Stop");
            Assert.False(RawPlayback.PlayingS);
            Assert.Equal(0, RawPlayback.S_CurrentTime);
            Assert.Contains("Frame = \"0\"", Console("ls " + Timeline + "Frame"));
            // Space toggles between play and pause.
            Console("key Space");
            Assert.True(RawPlayback.PlayingS);
            Console("key Space");
            Assert.False(RawPlayback.PlayingS);
            // Closes advanced playback again.
            Console("click " + Timeline + "Advanced");
        }

        [Fact]
        public void TheSpeedWidgetShowsItsSpeedAndADoubleClickResetsItToOne()
        {
            LoadedTake();
            Console("click " + Timeline + "Advanced");
            Console("click " + Timeline + "AdvancedPlayback/SpeedBtn");
            Console("call " + Timeline + "AdvancedPlayback/Speed Slider set_value 1");
            Assert.Equal((0.25f, 0.25f), (StudioStart.playbackSpeed.Value, RawPlayback.PlaybackSpeedS));
            Assert.Contains("Value = \"0.25 x\"", Console("ls " + Timeline + "AdvancedPlayback/Speed"));
            // Two clicks in a row count as a double click, which sets the speed back to 1 and the
            // label to "1 x".
            Console("click " + Timeline + "AdvancedPlayback/Speed");
            Console("click " + Timeline + "AdvancedPlayback/Speed");
            Assert.Equal((1f, 1f), (StudioStart.playbackSpeed.Value, RawPlayback.PlaybackSpeedS));
            Assert.Contains("Value = \"1 x\"", Console("ls " + Timeline + "AdvancedPlayback/Speed"));
            Console("click " + Timeline + "AdvancedPlayback/SpeedBtn");
            // Clicking SpeedBtn again makes the speed widget inactive.
            Assert.Contains("Speed (inactive)", Console("ls " + Timeline + "AdvancedPlayback"));
            Console("click " + Timeline + "Advanced");
        }

        [Fact]
        public void AZoomedTimelineSeeksAndMarksTimeWithinItsPartUntilAdvancedPlaybackIsOff()
        {
            LoadedTake();
            Console("click " + Timeline + "Pause");
            Console("click " + Timeline + "Advanced");
            // Two scroll steps zoom the 0.9 s take to show 0 to 0.72 s. Tick5, at half the
            // scrubber, then seeks to 0.5 × 0.72 = 0.36 s.
            Console("call " + Timeline + "AdvancedPlayback/Zoom ZoomRegion ScrollZoom -1 0");
            Console("call " + Timeline + "AdvancedPlayback/Zoom ZoomRegion ScrollZoom -1 0");
            Console("click " + Timeline + "Scrubber/Tick5");
            Assert.Equal(0.36f, RawPlayback.S_CurrentTime, 4);
            var marks = Console("ls " + Timeline + "TimeSlices");
            // Marks inside the zoomed part are shown, while 0.8 lies past 0.72 and is inactive.
            Assert.Contains("Text = \"0.7\"", marks);
            Assert.Contains("Text (inactive) = \"0.8\"", marks);
            Console("click " + Timeline + "Advanced");
            // With advanced playback off, the zoom is dropped and Tick5 seeks to 0.5 × 0.9 = 0.45
            // s.
            Console("click " + Timeline + "Scrubber/Tick5");
            Assert.Equal(0.45f, RawPlayback.S_CurrentTime, 4);
        }

        [Fact]
        public void AHandleDraggedPastTheSelectedRegionInAZoomedTimelineStopsAtTheRegionsEnd()
        {
            LoadedTake();
            // The drag from the 20 % mark to the 60 % mark makes a region from 0.2 × 0.9 = 0.18 s
            // to 0.6 × 0.9 = 0.54 s.
            Console("drag " + Timeline + "Regions/Tick2 " + Timeline + "Regions/Tick6");
            Scene.Frames(1);
            Console("click " + Timeline + "Regions/Container/RegionPanel(Clone)/Actions/Play");   // 0.18 s to 0.54 s
            Console("click " + Timeline + "Pause");
            Console("click " + Timeline + "Advanced");
            Console("call " + Timeline + "AdvancedPlayback/Zoom ZoomRegion ScrollZoom -1 0");
            Console("call " + Timeline + "AdvancedPlayback/Zoom ZoomRegion ScrollZoom -1 0");   // 0 s to 0.72 s shown
            // Tick4 sits at 0.4 × 0.72 ≈ 0.29 s, inside the region.
            Console("click " + Timeline + "Scrubber/Tick4");
            // Pressed within the region, the handle is dragged to the end of the scrubber.
            Console("call " + Timeline + "Scrubber RecordingSlider Down");
            Console("call " + Timeline + "Scrubber Slider set_value 1");
            // The slider ends at 0.54 / 0.72 = 0.75: time is held at the region's end even though
            // the handle was set to 1.
            Assert.Equal((0.54f, 0.75f), ((float)Math.Round(RawPlayback.S_CurrentTime, 4), (float)Math.Round(RecordingSlider.I.slider.value, 4)));
            Console("click " + Timeline + "Advanced");
        }

        [Fact]
        public void SeekingShowsThatTimesFrameOnThePlaybackActor()
        {
            var shown = LoadedTake();
            Console("click " + Timeline + "Pause");
            Console("click " + Timeline + "Scrubber/Tick5");

            Assert.Equal(0.45f, RawPlayback.S_CurrentTime, 4);
            // 0.45 s falls between frame 4 (0.4 s) and frame 5 (0.5 s), so frame 4 is shown, with
            // its hips at x = 4.
            Assert.Equal((4, new Vector3(4, 1, 0)), (shown.Last().state.currentFrame, shown.Last().state.hipPos));
            Assert.Contains("Frame = \"4\"", Console("ls " + Timeline + "Frame"));
            Assert.False(RawPlayback.PlayingS);
        }

        [Fact]
        public void ARegionIsAddedRenamedPlayedRemovedAndUndoneAndKeepsItsBounds()
        {
            LoadedTake();
            var path = RawPlayback.currentRecording.fullpath;
            // Reads the regions saved in the take's .meta file through the meta-file store.
            Func<RecRegion[]> saved = () => StoreWarehouse.Get<StoreRecMetaFile>().Load(path + ".meta").regions.ToArray();
            // A drag on the region strip from its mark at 20 % to the one at 60 %.
            Console("drag " + Timeline + "Regions/Tick2 " + Timeline + "Regions/Tick6");
            Scene.Frames(1);
            const string region = Timeline + "Regions/Container/RegionPanel(Clone)/";
            Console("type " + region + "Name intro");

            var intro = Assert.Single(saved());
            // The drag from 20 % to 60 % of 0.9 s gives 0.18 to 0.54 s, rounded to 4 places.
            Assert.Equal(("intro", 0.18f, 0.54f), (intro.name, (float)Math.Round(intro.StartTime, 4), (float)Math.Round(intro.EndTime, 4)));
            // Reloading the take checks that the region is read back from the meta file, not kept
            // in memory.
            RawPlayback.LoadPlayback(RecInfo.Load(path));
            Scene.Frames(2);
            var shown = Console("ls " + region);
            Assert.Contains("Start = \"0.18\"", shown);
            // The length is 0.54 − 0.18 = 0.36.
            Assert.Contains("Length = \"0.36\"", shown);
            Console("click " + region + "Actions/Play");
            Scene.Frames(10, 10);
            Assert.True(RawPlayback.PlayingS);
            Assert.InRange(RawPlayback.S_CurrentTime, 0.18f, 0.54f);
            Console("click " + region + "Actions/Snippet");
            // From the frame shown at the region's start to the one shown at its end.
            var snippet = RecInfo.Load(Path.Combine(Path.GetDirectoryName(path), "take-1-intro.srec"));
            // The snippet runs from frame 1 (0.1 s, shown at 0.18) to frame 5 (0.5 s, shown at
            // 0.54), so its hips' x values are 1 to 5.
            Assert.Equal(new float[] { 1, 2, 3, 4, 5 }, snippet.ssrInfo[0].hipPositions.Select(h => h.x));

            Console("click " + region + "Actions/Remove");
            Assert.Empty(saved());
            // Ctrl+Z brings the removed region back, and Ctrl+Shift+Z removes it again.
            Console("key LeftControl Z");
            Assert.Equal("intro", saved().Single().name);
            Console("key LeftControl LeftShift Z");
            Assert.Empty(saved());
            // A name with a colon is read back whole.
            Console("key LeftControl Z");
            Console("type " + region + "Name intro: jump");
            Assert.Equal("intro: jump", saved().Single().name);
        }

        [Fact]
        public void DraggingARegionsHandleResizesItCtrlZUndoesItAndUnloadingRemovesIt()
        {
            LoadedTake();
            var path = RawPlayback.currentRecording.fullpath;
            Func<float[]> saved = () => StoreWarehouse.Get<StoreRecMetaFile>().Load(path + ".meta").regions.Select(r => (float)Math.Round(r.StartTime, 4)).ToArray();
            Console("drag " + Timeline + "Regions/Tick2 " + Timeline + "Regions/Tick6");
            const string region = Timeline + "Regions/Container/RegionPanel(Clone)/";
            // The handle's drag goes to the handle (the strip under it would start a new region).
            Console("drag " + region + "Left " + Timeline + "Regions/Tick1");
            Scene.Frames(1);
            Assert.Equal(new[] { 0.09f }, saved());
            Assert.Contains("Length = \"0.45\"", Console("ls " + region));
            Console("key LeftControl Z");
            // Ctrl+Z puts the start back to 0.18.
            Assert.Equal(new[] { 0.18f }, saved());

            // Unloading the take removes the region panels, and the listing shows no exception.
            RawPlayback.UnloadPlayback();
            var shown = Console("ls " + Timeline + "Regions/Container");
            Assert.DoesNotContain("RegionPanel(Clone)", shown);
            Assert.DoesNotContain("Exception", shown);
        }
    }
}
