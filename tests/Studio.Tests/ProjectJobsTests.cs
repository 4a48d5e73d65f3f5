using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Studio;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

namespace Studio.Tests
{
    // The projects' part of the scene, built as the scene gives it: the stores with their persistors and the shared variables.
    public class ProjectJobsTests
    {
        static T SO<T>() where T : ScriptableObject => ScriptableObject.CreateInstance<T>();

        static void Set(object target, string field, object value)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(field);
        }

        static SolutionReference Shared<V>(V variable) where V : SolutionVariable => new SolutionReference { useConstant = false, variable = variable };

        // The stores, under a home of its own (the projects folder is in the user's documents).
        static GameObject Stores(StudioSettingsVariable settings)
        {
            Environment.SetEnvironmentVariable("HOME", Path.Combine(Application.persistentDataPath, "home-" + Guid.NewGuid().ToString("N")));
            var go = new GameObject("Stores");
            go.SetActive(false);
            go.AddComponent<IOWarehouseSetup>();
            var solutions = SO<StoreSolution>();
            var solutionFiles = SO<SourcePersistorSolutionBinary>();
            solutions.persistor = solutionFiles;
            solutions.settings = settings;
            var projects = SO<StoreSolutionProject>();
            projects.persistor = SO<SourcePersistorProjectFileBinary>();
            var bodies = SO<StoreBodyModel>();
            bodies.persistor = SO<SourcePersistorBodyModelBinary>();
            bodies.profiles = SO<DataSourceBodyProfiles>();
            var metas = SO<StoreRecMetaFile>();
            metas.persistor = SO<SourcePersistorMetaFileBinary>();
            solutionFiles.metaFileStore = metas;
            Set(go.AddComponent<StoreWarehouse>(), "stores", new SourceStore[] { solutions, projects, bodies, metas });
            go.SetActive(true);
            return go;
        }

        static GameObject WithText(string name, Transform parent)
        {
            var go = new GameObject(name, typeof(Text));
            go.transform.SetParent(parent);
            return go;
        }

        [Fact]
        public void FirstRunMakesTheDemoAndANewProjectJoinsTheRecentList()
        {
            Scene.Frames(0);
            PlayerPrefs.DeleteKey("FirstUseProject1");
            PlayerPrefs.DeleteKey("FirstUseProfile1");
            var settings = SO<StudioSettingsVariable>();
            var stores = Stores(settings);
            var solution = SO<SolutionVariable>();

            var playback = new GameObject("Actor").AddComponent<RawPlayback>();
            playback.enabled = false;
            var managerObject = new GameObject("SolutionManager");
            managerObject.SetActive(false);
            var manager = managerObject.AddComponent<SolutionManager>();
            manager.selectedSolution = Shared(solution);
            Set(manager, "currentProjectFile", new ProjectFileReference());
            Set(manager, "studioSettings", settings);
            Set(manager, "selectedDirectory", SO<StringVariable>());
            Set(manager, "selectedFile", SO<StringVariable>());
            managerObject.SetActive(true);
            Scene.Frames(1);

            var demo = Path.Combine(SolutionUtils.defaultProjectPath, "SmartsuitDemo");
            Assert.True(manager.IsKnownSolution(demo));
            var demoSolution = settings.Value.solutions.Single(s => s.path == demo);
            Assert.True(File.Exists(Path.Combine(demoSolution.recordingsPath, "scene-1", "demo-take.srec")));
            Assert.Equal(1, StoreWarehouse.Get<StoreSolutionProject>().Load(demoSolution).numOfRecordings);
            Assert.Equal("DemoProfile", StoreWarehouse.Get<StoreBodyModel>().FindSameProfile("DemoProfile").name);

            // The dashboard: the new-project form and the recent list with its row template.
            var view = new GameObject("Projects");
            view.SetActive(false);
            var rowPrefab = new GameObject("Row").AddComponent<ProjectRow>();
            rowPrefab.pathTxt = WithText("Path", rowPrefab.transform).GetComponent<Text>();
            rowPrefab.dateTxt = WithText("Date", rowPrefab.transform).GetComponent<Text>();
            rowPrefab.descrTxt = WithText("Info", rowPrefab.transform).GetComponent<Text>();
            rowPrefab.profilesContainer = rowPrefab.transform;
            rowPrefab.currentSolution = Shared(solution);
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            rowPrefab.transform.SetParent(prefabs.transform); // a template kept out of play, as a prefab is
            var recent = view.AddComponent<RecentProjectsView>();
            recent.rowPrefab = rowPrefab;
            recent.container = new GameObject("List").transform;
            var projectView = view.AddComponent<ProjectView>();
            projectView.currentSolution = Shared(solution);
            projectView.recentProjects = recent;
            projectView.projectName = WithText("Name", view.transform).AddComponent<InputField>();
            projectView.newProject = new GameObject("New", typeof(Outline)).AddComponent<NewProjectDropable>();
            view.SetActive(true);
            Scene.Frames(1);

            projectView.projectName.text = "Dance";
            projectView.CreateProject();
            Scene.Frames(1);

            var dance = Path.Combine(SolutionUtils.defaultProjectPath, "Dance");
            Assert.True(Directory.Exists(dance));
            Assert.Single(Directory.GetFiles(dance, "*.ss"));
            Assert.Equal(dance, solution.Value.path);
            Assert.Equal("Dance", StoreWarehouse.Get<StoreSolutionProject>().Load(solution.Value).projectName);
            var rows = recent.container.GetComponentsInChildren<ProjectRow>(true);
            Assert.Equal(new[] { "Dance", "SmartsuitDemo" }, rows.Take(2).Select(r => r.pathTxt.text));

            Object.Destroy(playback.gameObject);
            Object.Destroy(view);
            Object.Destroy(prefabs);
            Object.Destroy(recent.container.gameObject);
            Object.Destroy(managerObject);
            Object.Destroy(stores);
            Scene.Frames(1);
        }

        [Fact]
        public void ProjectInitializerFillsTheDatabaseWithTheTakes()
        {
            Scene.Frames(0);
            var settings = SO<StudioSettingsVariable>();
            settings.Value = new StudioSettings();
            var stores = Stores(settings);
            var solution = StoreWarehouse.Get<StoreSolution>().CreateSolution(Path.Combine(SolutionUtils.defaultProjectPath, "Db"));
            var takeDir = Path.Combine(solution.recordingsPath, "scene-1");
            Directory.CreateDirectory(takeDir);
            var take = Path.Combine(takeDir, "demo-take.srec");
            File.Copy(Path.Combine(Application.streamingAssetsPath, "Studio", "DefaultRecordings", "demo-take.srec"), take);

            File.Delete(Path.Combine(Application.persistentDataPath, "projects.db"));
            var db = SO<SQLiteHelper>();
            db.Init("projects.db");
            var init = new GameObject("Init").AddComponent<ProjectInitializer>();
            init.databaseHelper = db;
            init.solution = new SolutionReference { constantValue = solution };
            init.project = new ProjectFileReference { constantValue = StoreWarehouse.Get<StoreSolutionProject>().Load(solution) };
            var run = init.Initialize();
            while (run.MoveNext()) { }

            var guid = db.ReadProjectGuid(solution.path);
            Assert.Equal(init.project.Value.Guid, guid);
            var recorded = Assert.Single(db.ReadRecordings(guid, solution.recordingsPath));
            Assert.Equal(System.Security.Cryptography.SHA1.HashData(File.ReadAllBytes(take)), db.ReadRecordingHash(recorded.Guid));
            db.Close();
            Object.Destroy(init.gameObject);
            Object.Destroy(stores);
            Scene.Frames(1);
        }

        [Fact]
        public void ProfileWithATakenNameIsRefusedWithAMessage()
        {
            Scene.Frames(0);
            var stores = Stores(SO<StudioSettingsVariable>());
            var anna = new BodyModel { name = "Anna", TotalHeight = 1.7f };
            StoreWarehouse.Get<StoreBodyModel>().Add(anna);

            // The panel on its canvas, with the pieces its Start and buttons reach.
            var canvas = new GameObject("Canvas", typeof(Canvas));
            GameObject Part(string name, params Type[] components)
            {
                var go = new GameObject(name, components);
                go.transform.SetParent(canvas.transform);
                return go;
            }
            T Off<T>(T behaviour) where T : Behaviour { behaviour.enabled = false; return behaviour; }
            SuccessButton Success(string name)
            {
                var part = Part(name);
                part.SetActive(false);
                var b = part.AddComponent<SuccessButton>();
                b.button = Part(name + "Button").AddComponent<Button>();
                return b;
            }
            var go = Part("BodyDimensions");
            go.SetActive(false);
            var panel = go.AddComponent<BodyDimensionsPanel>();
            panel.loader = Part("Loader");
            panel.overlayFill = Part("Overlay");
            panel.nameErrorIndicator = Part("NameError");
            panel.nameErrorText = Part("NameErrorText", typeof(Text)).GetComponent<Text>();
            panel.nameErrorOutline = Part("NameOutline", typeof(Outline)).GetComponent<Outline>();
            panel.heightErrorOutline = Part("HeightOutline", typeof(Outline)).GetComponent<Outline>();
            panel.helper = Off(Part("Helper").AddComponent<DimensionHelper>());
            panel.ruller = Off(Part("Ruler").AddComponent<UIRuller>());
            panel.confirmClosePop = Part("Confirm").AddComponent<ConfirmPanel>();
            panel.SaveSuccesButton = Success("Save");
            panel.ApplySuccessToSuitButton = Success("Apply");
            panel.SaveAsButton = Part("SaveAs").AddComponent<Button>();
            go.SetActive(true);
            Scene.Frames(1);

            // A new profile is given the name of one already kept, and saved.
            var name = Part("Name", typeof(Text)).AddComponent<InputField>();
            panel.selectedProfile = BodyModel.Default();
            panel.bufferProfile = panel.selectedProfile.Clone();
            name.text = "Anna";
            panel.setBufferedName(name);
            panel.SaveBufferedProfile();

            Assert.Equal("Anna already exists. Do you want to edit this profile?", panel.nameErrorText.text);
            Assert.True(panel.nameErrorIndicator.activeSelf);
            Assert.False(panel.SaveSuccesButton.button.interactable);
            var kept = StoreWarehouse.Get<StoreBodyModel>().profiles;
            Assert.Null(kept.OtherProfileWithSameName("Anna", anna));
            Assert.False(kept.Contains(panel.bufferProfile));
            Object.Destroy(canvas);
            Object.Destroy(stores);
            Scene.Frames(1);
        }

        // Gives each of the component's unset parts (objects, texts, images, fields...) a child of its own, as its prefab has.
        static T Parts<T>(T owner) where T : Component
        {
            foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(owner) as Object) continue;
                var child = new GameObject(f.Name, typeof(RectTransform));
                child.transform.SetParent(owner.transform);
                if (f.FieldType == typeof(GameObject)) f.SetValue(owner, child);
                else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && !typeof(T).IsAssignableFrom(f.FieldType))
                    f.SetValue(owner, f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform) ? child.transform : child.AddComponent(f.FieldType));
            }
            return owner;
        }

        [Fact]
        public void ExplorerRenamesMovesAndDeletesTakesWithTheirMetaAndMakesFolders()
        {
            Scene.Frames(0);
            var settings = SO<StudioSettingsVariable>();
            settings.Value = new StudioSettings();
            var stores = Stores(settings);
            var solution = StoreWarehouse.Get<StoreSolution>().CreateSolution(Path.Combine(SolutionUtils.defaultProjectPath, "Explore"));
            string Scene1(string name) => Path.Combine(solution.recordingsPath, "scene-1", name);
            Directory.CreateDirectory(Path.Combine(solution.recordingsPath, "scene-1"));
            Directory.CreateDirectory(Path.Combine(solution.recordingsPath, "scene-2"));
            foreach (var take in new[] { "walk", "jump" })
            {
                File.Copy(Path.Combine(Application.streamingAssetsPath, "Studio", "DefaultRecordings", "demo-take.srec"), Scene1(take + ".srec"));
                StoreWarehouse.Get<StoreRecMetaFile>().Save(Scene1(take + ".srec.meta"), new RecMetaFile());
            }

            var current = SO<SolutionVariable>();
            current.Value = solution;
            var projectFile = new ProjectFileReference { constantValue = StoreWarehouse.Get<StoreSolutionProject>().Load(solution) };
            StringVariable file = SO<StringVariable>(), folder = SO<StringVariable>();
            var playback = new GameObject("Actor").AddComponent<RawPlayback>();
            playback.enabled = false;
            var prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            var rowPrefab = new GameObject("Row", typeof(RectTransform));
            rowPrefab.transform.SetParent(prefabs.transform);
            var template = Parts(rowPrefab.AddComponent<ExplorerRow>());
            template.selectedFile = new StringReference { useConstant = false, variable = file };
            template.selectedDirectory = new StringReference { useConstant = false, variable = folder };
            template.currentSolution = Shared(current);
            template.currentProjectFile = projectFile;
            var events = new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
            var ui = new GameObject("Explorer", typeof(RectTransform));
            var explorer = ui.AddComponent<ExplorerPanel>();
            explorer.enabled = false; // it only follows the mouse and the screen
            Parts(explorer);
            explorer.rowPrefab = rowPrefab;
            (explorer.selectedFile, explorer.selectedDirectory, explorer.currentSolution, explorer.currentProjectFile) = (file, folder, Shared(current), projectFile);
            var menu = Parts(new GameObject("RightClick", typeof(RectTransform)).AddComponent<RightClickExplorerOptions>());
            explorer.OnSolutionSelected(solution);
            Scene.Frames(2);
            ExplorerRow Row(string path) => ExplorerRow.GetRow(path);

            // Rename "walk" to "run".
            menu.Show(Row(Scene1("walk.srec")), RightClickExplorerOptions.Mode.Recording);
            menu.Rename();
            var renamed = Row(Scene1("walk.srec"));
            renamed.renameField.text = "run";
            renamed.FinishRename();
            Assert.True(File.Exists(Scene1("run.srec")) && File.Exists(Scene1("run.srec.meta")));
            Assert.False(File.Exists(Scene1("walk.srec")) || File.Exists(Scene1("walk.srec.meta")));

            // Drag "run" onto scene-2.
            string Scene2(string name) => Path.Combine(solution.recordingsPath, "scene-2", name);
            ExplorerRow.dragged = Row(Scene1("run.srec"));
            Row(Path.Combine(solution.recordingsPath, "scene-2")).OnDrop(null);
            ExplorerRow.dragged = null;
            Assert.True(File.Exists(Scene2("run.srec")) && File.Exists(Scene2("run.srec.meta")));
            Assert.False(File.Exists(Scene1("run.srec.meta")));

            // Delete "jump".
            menu.Show(Row(Scene1("jump.srec")), RightClickExplorerOptions.Mode.Recording);
            menu.Delete();
            Assert.False(File.Exists(Scene1("jump.srec")) || File.Exists(Scene1("jump.srec.meta")));

            // A new folder in scene-2, named on its row.
            Scene.Frames(1);
            menu.Show(Row(Path.Combine(solution.recordingsPath, "scene-2")), RightClickExplorerOptions.Mode.Directory);
            menu.NewFolder();
            var made = Row(Path.Combine(solution.recordingsPath, "scene-2")).children.Single(r => r.isTemp);
            made.renameField.text = "takes-b";
            made.FinishRename();
            Assert.True(Directory.Exists(Scene2("takes-b")));

            foreach (var r in ExplorerRow.rows.ToList()) Object.Destroy(r.gameObject);
            Object.Destroy(made.gameObject);
            Object.Destroy(menu.gameObject);
            Object.Destroy(ui);
            Object.Destroy(events);
            Object.Destroy(prefabs);
            Object.Destroy(playback.gameObject);
            Object.Destroy(stores);
            Scene.Frames(1);
        }
    }
}
