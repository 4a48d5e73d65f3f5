/*
 * Drives the studio's start scene through text console commands and checks what they leave behind:
 * files on disk, settings and static state. Start gives each test a fresh HOME and resets the
 * first-run flags, so the demo project and profile get created. Restart destroys the scene,
 * rereads PlayerPrefs and builds it again, to check what a real restart would keep. Row and Demo
 * turn displayed names into console paths and file paths under the demo project, so the explorer
 * tests depend on the folder layout Start produces. Tests that change the explorer lock put it
 * back to true in a finally block, because that setting outlives the test.
 */
using System;
using System.IO;
using System.Linq;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Studio;
using UnityEngine;
using Xunit;

namespace Studio.Tests
{
    // The projects' jobs from the start's scene, through the console's commands.
    public class ProjectJobsTests
    {
        /// <summary>
        /// Creates a ScriptableObject with no asset behind it; the profile test uses it to build a
        /// separate store that reads the saved profiles back from disk.
        /// </summary>
        static T SO<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        /// <summary>
        /// Every command goes through PanelJobsTests.Console, which returns its output as text; the
        /// tests search that text for entries such as Name = "...".
        /// </summary>
        internal static string Console(string line) => PanelJobsTests.Console(line);

        // The start as after the first run's questions, in a home of its own: the demo project and profile are made.
        internal static GameObject Start()
        {
            // The GUID in "N" format is 32 hex digits with no dashes, so each call gets a new home
            // folder and sees no projects or profiles from earlier tests.
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Application.persistentDataPath, "home-" + Guid.NewGuid().ToString("N")));
            // Deleting this key and setting both first-time flags makes the start behave like a
            // first run, which is what creates the demo project and the demo profile.
            PlayerPrefs.DeleteKey("FirstUseProject1");
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.studio_first_time_local_settings, true);
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.studio_bool_first_time_walkthrough, true);
            var studio = StudioStart.CreateScene();
            // Two frames let the start-up run before the caller sends its first command.
            Scene.Frames(2);
            return studio;
        }

        // As after a restart: the scene is gone, PlayerPrefs are read again and the start runs again.
        internal static void Restart(GameObject studio)
        {
            // Destroy only takes effect at the end of a frame, so one frame passes before
            // PlayerPrefs are reloaded and a second scene is built.
            UnityEngine.Object.Destroy(studio);
            Scene.Frames(1);
            // Rereading the stored prefs means the new start sees only what was written out, not
            // values still held in memory.
            ProjectsTests.ReloadPlayerPrefs();
            // The new root is not returned; later lookups find it by its name, Studio.
            StudioStart.CreateScene();
            Scene.Frames(2);
        }

        /// <summary>
        /// Both prefixes end in a slash so a child name can be appended: Explorer points at the
        /// explorer's rows and Body at the profile editor.
        /// </summary>
        const string Explorer = "Studio/Canvas/Explorer/Scroller/Content/", Body = "Studio/Canvas/BodyDimensions/";

        // The console path of the explorer's row showing that name.
        internal static string Row(string shown)
        {
            // The root is looked up by name on every call, so this still works after Restart has
            // replaced the scene.
            var rows = GameObject.Find("Studio").transform.Find("Canvas/Explorer/Scroller/Content");
            for (int i = 0; i < rows.childCount; i++)
                if (rows.GetChild(i).GetComponent<ExplorerRow>().pathTxt.text == shown) return Explorer + "TakeRow(Clone)[" + i + "]";
            throw new ArgumentException("no row " + shown);
        }

        /// <summary>
        /// Demo() with no arguments is the demo project's folder; Demo("scene-1", "x.srec") is
        /// defaultProjectPath, then the demo folder, then scene-1/x.srec.
        /// </summary>
        internal static string Demo(params string[] parts) => Path.Combine(new[] { SolutionUtils.defaultProjectPath, "SmartsuitDemo" }.Concat(parts).ToArray());

        /// <summary>
        /// Covers the recent-projects list: it starts with the demo project, and a created project
        /// moves to its top across a restart.
        /// </summary>
        [Fact]
        public void NewProjectJoinsTheRecentListIsSelectedFromItAfterARestartAndAnotherOpensFromIt()
        {
            var studio = Start();
            var list = Console("ls Studio/Canvas/Projects/Recent/List");
            // The demo project is listed with one take, and the demo profile is listed beside it.
            Assert.Contains("Name = \"SmartsuitDemo\"", list);
            Assert.Contains("Takes = \"Takes: 1\"", list);
            Assert.Contains("Name = \"DemoProfile\"", Console("ls Studio/Canvas/Projects/Profiles/List"));

            Console("type Studio/Canvas/Projects/Name Dance");
            Console("click Studio/Canvas/Projects/Create");
            var dance = Path.Combine(SolutionUtils.defaultProjectPath, "Dance");
            // Create writes exactly one .ss file in a folder named after the project, selects that
            // project and closes the projects panel.
            Assert.Single(Directory.GetFiles(dance, "*.ss"));
            Assert.Equal(dance, StudioStart.selectedSolution.Value.path);
            Assert.False(ProjectView.I.ActivePanel);

            Restart(studio);
            list = Console("ls Studio/Canvas/Projects/Recent/List");
            // With a minimum of 0, this checks that Dance is listed at all and appears before the
            // demo, so the newest project comes first after the restart.
            Assert.InRange(list.IndexOf("\"Dance\""), 0, list.IndexOf("\"SmartsuitDemo\""));
            // The first click only selects the row, and the frame after it lets the row show its
            // green outline. The second click on the selected row makes it the selected solution.
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)[0]");
            Scene.Frames(1);
            Assert.Equal("Dance", ProjectRow.selectedRow.pathTxt.text);
            Assert.Equal(Jalvorix.Colors.Green, ProjectRow.selectedRow.GetComponent<UnityEngine.UI.Outline>().effectColor);
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)[0]");
            Assert.Equal(dance, StudioStart.selectedSolution.Value.path);
            // Reopens the projects panel to reach the second row's Open button, which switches to
            // the demo project; its explorer then lists scene-1.
            Console("click Studio/Canvas/Header/ProjectsBtn");
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)[1]/Open");
            Assert.Equal(Demo(), StudioStart.selectedSolution.Value.path);
            Assert.Contains("Name = \"scene-1\"", Console("ls " + Explorer));
        }

        /// <summary>
        /// A name with a non-ASCII letter must survive being stored and read back in the recent
        /// list.
        /// </summary>
        [Fact]
        public void ProjectNamedWithAnAccentStaysInTheRecentListAfterARestart()
        {
            var studio = Start();
            Console("type Studio/Canvas/Projects/Name Café");
            Console("click Studio/Canvas/Projects/Create");
            Restart(studio);
            Assert.Contains("Name = \"Café\"", Console("ls Studio/Canvas/Projects/Recent/List"));
        }

        [Fact]
        public void ExplorerRenamesMovesAndDeletesTakesWithTheirMetaAndMakesFolders()
        {
            Start();
            // Two extra takes are copied from the demo take, each with a "{}" .meta file, so the
            // test can check the meta file travels with its take.
            foreach (var take in new[] { "walk", "jump" })
            {
                File.Copy(Demo("scene-1", "demo-take.srec"), Demo("scene-1", take + ".srec"));
                File.WriteAllText(Demo("scene-1", take + ".srec.meta"), "{}");
            }
            // A fresh home holds only the demo project, so its single ProjectRow needs no index in
            // the path.
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)/Open");
            // Opening the scene-1 folder gives its takes their own rows, which Row can then find.
            Console("click " + Row("scene-1") + "/Expand/Folder/OpenFolder");

            // The " right" suffix makes a right-click, which opens the explorer's context menu for
            // that row.
            Console("click " + Row("walk") + " right");
            Console("click Studio/Canvas/ExplorerMenu/Rename");
            // Typing into the row's Rename field renames both the .srec file and its .meta file.
            Console("type " + Row("walk") + "/Expand/Rename run");
            Assert.True(File.Exists(Demo("scene-1", "run.srec")) && File.Exists(Demo("scene-1", "run.srec.meta")));
            Assert.False(File.Exists(Demo("scene-1", "walk.srec")) || File.Exists(Demo("scene-1", "walk.srec.meta")));

            Console("click " + Row("scene-1") + " right");
            Console("click Studio/Canvas/ExplorerMenu/NewFolder");
            // The new folder first appears as group-1 and is renamed through the same field.
            Console("type " + Row("group-1") + "/Expand/Rename takes-b");
            Assert.True(Directory.Exists(Demo("scene-1", "takes-b")));

            // Dropping a take's row on a folder's row moves the take and its meta file into that
            // folder.
            Console("drag " + Row("run") + " " + Row("takes-b"));
            Assert.True(File.Exists(Demo("scene-1", "takes-b", "run.srec")) && File.Exists(Demo("scene-1", "takes-b", "run.srec.meta")));
            Assert.False(File.Exists(Demo("scene-1", "run.srec.meta")));

            Console("click " + Row("jump") + " right");
            Console("click Studio/Canvas/ExplorerMenu/Delete");
            // Delete removes both files and the row as well.
            Assert.False(File.Exists(Demo("scene-1", "jump.srec")) || File.Exists(Demo("scene-1", "jump.srec.meta")));
            Assert.DoesNotContain("\"jump\"", Console("ls " + Explorer));
        }

        [Fact]
        public void ExplorerListsTakesNamedWithADateAndTime()
        {
            Start();
            // The two names differ only in their digits, and the smaller number must be listed
            // first.
            foreach (var take in new[] { "take-20240131123045", "take-20240131124500" })
                File.Copy(Demo("scene-1", "demo-take.srec"), Demo("scene-1", take + ".srec"));
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)/Open");
            Console("click " + Row("scene-1") + "/Expand/Folder/OpenFolder");
            var list = Console("ls " + Explorer);
            Assert.InRange(list.IndexOf("\"take-20240131123045\""), 0, list.IndexOf("\"take-20240131124500\""));
        }

        [Fact]
        public void ExplorerKeepsItsRowsWhenATakeWasAddedOutsideTheStudio()
        {
            // The copy lands after the explorer has already listed scene-1, so the rename happens
            // with a file on disk that has no row yet. The folder's row and the renamed row must
            // both remain.
            Start();
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)/Open");
            Console("click " + Row("scene-1") + "/Expand/Folder/OpenFolder");
            File.Copy(Demo("scene-1", "demo-take.srec"), Demo("scene-1", "copied.srec"));
            Console("click " + Row("demo-take") + " right");
            Console("click Studio/Canvas/ExplorerMenu/Rename");
            Console("type " + Row("demo-take") + "/Expand/Rename run");
            var list = Console("ls " + Explorer);
            Assert.Contains("Name = \"scene-1\"", list);
            Assert.Contains("Name = \"run\"", list);
        }

        [Fact]
        public void TheExplorersLockIsASettingReadBackAfterARestart()
        {
            var studio = Start();
            // The lock is on at this point; the finally block puts it back on for the tests that
            // follow.
            try
            {
                // Clicking the lock stores false in browser_lock straight away.
                Console("click Studio/Canvas/Explorer/Lock");
                Assert.False(SolutionSettingsManager.GetBool(SolutionSettingsManager.Setting.browser_lock));
                Restart(studio);
                // After the restart, the toggle's State is built from the stored setting rather
                // than a default.
                Assert.Equal(1, GameObject.Find("Studio").transform.Find("Canvas/Explorer/Lock").GetComponent<ToggleButton>().State);
            }
            finally { SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.browser_lock, true); }
        }

        [Fact]
        public void ExplorerLoadsATake()
        {
            Start();
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)/Open");
            Console("click " + Row("scene-1") + "/Expand/Folder/OpenFolder");
            Console("click " + Row("demo-take") + " right");
            Console("click Studio/Canvas/ExplorerMenu/Load");
            // Load sets the static current recording to that file and marks it as having data.
            Assert.Equal(Demo("scene-1", "demo-take.srec"), RawPlayback.currentRecording.fullpath);
            Assert.True(RawPlayback.hasData);
            Scene.Frames(2);
            // After two frames, exactly one playback actor is alive, named with the P_ prefix and
            // the suit's name.
            Assert.Equal("P_S01", RawPlayback.playbacks.Single(p => p.GetComponent<SmartsuitStudioActor>().actorAlive).name);
            // Its actor's card says it is playback.
            var card = Console("ls Studio/Canvas/Diagnostics/DiagnosticsCard(Clone)");
            Assert.Contains("Name = \"S01\"", card);
            // The newline and indent in this string follow the ls output, where the Text entry
            // sits under PlaybackIndicator.
            Assert.Contains("PlaybackIndicator\n    Text = \"Playback\"", card);

            // A truncated take is refused with a message, and the one loaded is let go.
            var bytes = File.ReadAllBytes(Demo("scene-1", "demo-take.srec"));
            // Keeping the first half of the bytes truncates the take that is still loaded.
            File.WriteAllBytes(Demo("scene-1", "demo-take.srec"), bytes.Take(bytes.Length / 2).ToArray());
            Console("click " + Row("demo-take") + " right");
            Console("click Studio/Canvas/ExplorerMenu/Load");
            Assert.Contains("Text = \"The recording can't be parsed.\"", Console("ls Studio/Canvas/Notifications/Container"));
            // The failed load clears the current recording and removes its actor's diagnostics
            // card.
            Assert.Null(RawPlayback.currentRecording);
            Assert.DoesNotContain("DiagnosticsCard(Clone)", Console("ls Studio/Canvas/Diagnostics"));
        }

        [Fact]
        public void RecordingAddsTheTakesRowToTheSelectedFolderAndTellsItWhileTheExplorerIsHidden()
        {
            // With the lock off, the explorer is hidden. StartWithSuit runs Start and returns a
            // suit process that the finally block kills and waits for.
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.browser_lock, false);
            var suit = StudioJobsTests.StartWithSuit(Start);
            try
            {
                Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)/Open");
                // Selecting scene-1 makes it the folder that new takes are written to.
                Console("click " + Row("scene-1"));
                Console("key R");
                // While recording is running, the take already has a row, marked as temporary.
                Assert.True(ExplorerRow.GetRow(StudioStart.activeRecording.Value.fullpath).isTemp);
                Scene.Frames(30, 10);
                Console("key R");
                // The second R stops recording; the row for take-1.srec is then no longer
                // temporary.
                Assert.False(ExplorerRow.GetRow(Demo("scene-1", "take-1.srec")).isTemp);
                Assert.Contains("Name = \"take-1\"", Console("ls " + Row("take-1")));
                // The left-side notification names the new take by its path inside the project.
                Assert.Contains("scene-1/take-1.srec", Console("ls Studio/Canvas/NotificationsLeft/Container"));
            }
            finally { suit.Kill(); suit.WaitForExit(); SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.browser_lock, true); }
        }

        [Fact]
        public void RelockedExplorerShowsOnceTheCommandsDropdownCloses()
        {
            SolutionSettingsManager.SetBool(SolutionSettingsManager.Setting.browser_lock, false);
            Start();
            // With the lock off, the explorer stays hidden after start.
            Assert.False(ExplorerPanel.I.Showing);
            Console("click Studio/Canvas/Header/CommandsBtn");
            Console("click Studio/Canvas/Projects/Recent/List/ProjectRow(Clone)/Open");
            // Relocking while the commands dropdown is open does not show the explorer, even five
            // frames later; it shows only once the dropdown closes.
            Console("click Studio/Canvas/Explorer/Lock");
            Scene.Frames(5);
            Assert.False(ExplorerPanel.I.Showing);
            Console("click Studio/Canvas/Header/CommandsBtn");
            Assert.True(ExplorerPanel.I.Showing);
        }

        [Fact]
        public void ProfileMadeWithGivenDimensionsIsSavedAndScalesTheAvatar()
        {
            var studio = Start();
            Console("click Studio/Canvas/Projects/Profiles/AddProfile");
            Console("type " + Body + "Name Tall Anna");
            // Each dimension is typed in whole centimetres; the assertion below expects metres,
            // e.g. 192 becomes 1.92.
            foreach (var (dimension, cm) in new[] { ("TotalHeight", 192), ("ShoulderHeight", 161), ("HipHeight", 102), ("AnkleHeight", 8), ("ArmSpan", 195),
                ("ShoulderWidth", 42), ("HipWidth", 19), ("FootLength", 28), ("HeelOffset", 6) })
                Console("type " + Body + "Dimensions/" + dimension + "/Input " + cm);
            Console("click " + Body + "Save");
            Assert.Contains("Name = \"Tall Anna\"", Console("ls Studio/Canvas/Projects/Profiles/List"));

            // This store is separate from the running one, with a binary persistor, so the values
            // are read from the saved file.
            var store = SO<StoreBodyModel>();
            store.persistor = SO<SourcePersistorBodyModelBinary>();
            store.profiles = SO<DataSourceBodyProfiles>();
            store.LoadProfiles();
            var saved = store.profiles.GetProfileByName("Tall Anna");
            Assert.Equal((1.92f, 1.61f, 1.02f, 0.08f, 1.95f, 0.42f, 0.19f, 0.28f, 0.06f), (saved.TotalHeight, saved.ShoulderHeight, saved.HipHeight,
                saved.AnkleHeight, saved.ArmSpan, saved.ShoulderWidth, saved.HipWidth, saved.FootLength, saved.HeelOffset));
            var hips = studio.transform.Find("ProfileAvatar/JalvorixGuy_Hips");
            Transform upper = hips.Find("LeftUpperLeg"), lower = upper.Find("LeftLowerLeg"), foot = lower.Find("LeftFoot");
            // The avatar's legs reach from the hip height down to the ankle height.
            Assert.Equal(1.02f - 0.08f, Vector3.Distance(upper.position, lower.position) + Vector3.Distance(lower.position, foot.position), 3);
        }

        [Fact]
        public void AProfileWhoseNameDoesNotReadBackIsReportedUnsavedAndTheOldFileKept()
        {
            // A standalone file outside the profiles folder, deleted before Start.
            string path = Path.Combine(Application.persistentDataPath, Guid.NewGuid().ToString("N") + ".ssprof");
            StudioSerializer_v1_2.WriteBodyModel(path, new BodyModel { name = "Zoe", uuid = "1" });
            // A name that does not read back the same (ë against e) makes WriteBodyModel return
            // false in both serializer versions, and the file keeps the name from the first write.
            Assert.False(StudioSerializer_v1_2.WriteBodyModel(path, new BodyModel { name = "Zoë", uuid = "1" }));
            Assert.False(StudioSerializer_v1_1.WriteBodyModel(path, new BodyModel { name = "Zoë" }));
            Assert.Equal("Zoe", StudioSerializer_v1_2.ReadBodyModel(path).name);
            File.Delete(path);
            Start();
            // Storing through the running store reports the same refusal.
            Assert.False(StoreWarehouse.Get<StoreBodyModel>().Store(new BodyModel { name = "Zoë", uuid = "1" }));
        }

        [Fact]
        public void ProfileIsRefusedOnATakenNameWithAMessageAndOnABadHeight()
        {
            Start();
            Console("click Studio/Canvas/Projects/Profiles/AddProfile");
            Console("type " + Body + "Name DemoProfile");
            // A taken name shows a message in NameError, and Save is not interactable; "show"
            // prints component details such as interactable=False.
            Assert.Contains("Text = \"DemoProfile already exists. Do you want to edit this profile?\"", Console("ls " + Body + "NameError"));
            Assert.Contains("interactable=False", Console("show " + Body + "Save"));

            Console("type " + Body + "Name Bea");
            // With a free name, a negative height puts an outline on the input and keeps Save
            // disabled.
            Console("type " + Body + "Dimensions/TotalHeight/Input -5");
            Assert.Contains("Outline: ", Console("show " + Body + "Dimensions/TotalHeight/Input"));
            Assert.Contains("interactable=False", Console("show " + Body + "Save"));
        }

        [Fact]
        public void ShowProfilesListsTheStoredProfilesToRenameDeleteAndAdd()
        {
            Start();
            var store = StoreWarehouse.Get<StoreBodyModel>();
            // Adds two profiles to the running store.
            foreach (var name in new[] { "Cy", "Dee" }) store.Add(new BodyModel { name = name });
            Console("click Studio/Canvas/Projects/Profiles/AddProfile");
            Console("click " + Body + "ShowProfiles");
            string list = Console("ls " + Body + "ProfileOptions/Scroller/Content");
            var names = store.profiles.Data.Select(p => p.name).ToList();
            Assert.All(names, name => Assert.Contains("Name = \"" + name + "\"", list));
            // An option's index is its profile's index in store.profiles.Data, so the options
            // appear in store order. The index is worked out again on every call because renames
            // and deletes change it.
            string Option(string name) => Body + "ProfileOptions/Scroller/Content/ProfileOption(Clone)[" + System.Array.FindIndex(store.profiles.Data, p => p.name == name) + "]/";

            Console("click " + Option("Cy") + "Rename");
            Console("type " + Option("Cy") + "NewName Cyd");
            Console("click " + Option("Dee") + "Delete");
            // A profile counts as saved when a file named after it, with .ssprof, exists in the
            // persistent data's profiles folder.
            bool Saved(string name) => File.Exists(Path.Combine(Jalvorix.CrossPlatform.PathPersistentData("profiles"), name + ".ssprof"));
            Assert.True(Saved("Cyd"));
            // Renaming removes the file under the old name, and deleting removes the deleted
            // profile's file.
            Assert.False(Saved("Cy") || Saved("Dee"));
            Assert.DoesNotContain("\"Dee\"", Console("ls " + Body + "ProfileOptions/Scroller/Content"));

            Console("click " + Body + "ProfileOptions/New");
            // New adds an option whose NewName field holds "New Profile".
            Assert.Contains("NewName = \"New Profile\"", Console("ls " + Option("New Profile")));
        }

        [Fact]
        public void AColourPickedForAProfileIsInItsFileAfterARestart()
        {
            var studio = Start();
            Console("click Studio/Canvas/Projects/Profiles/AddProfile");
            Console("type " + Body + "Name Eve");
            Console("type " + Body + "Dimensions/TotalHeight/Input 170");
            Console("click " + Body + "Color");
            // The test expects Color0 to be red; converting both sides to Color32 compares 8-bit
            // channels rather than floats.
            Console("click Studio/Canvas/ColorPicker/Color0");
            Console("click " + Body + "Save");
            Restart(studio);
            Assert.Equal((Color32)Jalvorix.Colors.Red, (Color32)StoreWarehouse.Get<StoreBodyModel>().profiles.GetProfileByName("Eve")._Color);
        }
    }
}
