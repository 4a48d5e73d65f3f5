/*
 * Shows one saved solution in the recent projects list and keeps its default body profiles in step
 * with the project file. Init must supply the solution before Start; without one the row hides
 * itself. Reset fills the texts and rebuilds the profile heads from the file. AddProfile and
 * RemoveProfile change the heads and then write the uuid list back, using the in-memory project
 * file when this row is the open solution. Dropping a dragged ProfileHead adds its profile, a
 * click toggles the shared selection, and a second click within 0.3 s opens the solution.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Jalvorix.Studio;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

namespace Jalvorix.Smartsuit.Studio {
    public class ProjectRow : MonoBehaviour, IDropHandler {
        public SolutionReference currentSolution;
        public ProjectFileReference currentProjectFile;

        List<ProfileHead> heads = new List<ProfileHead>();
        public RecentProjectsView projectsview;

        /// <summary>
        /// Shared by all rows; at most one row is selected, and null means none.
        /// </summary>
        public static ProjectRow selectedRow;
        Solution solution;
        public Text pathTxt, dateTxt, descrTxt;
        public Transform profilesContainer;
        /// <summary>
        /// Starts far enough in the past that the first click can never count as a double click.
        /// </summary>
        float lastTimeClicked = -4.0f;

        bool started = false;
        /// <summary>
        /// Rebuilt on every read from the current heads, in their order; the list written to the
        /// project file comes from here.
        /// </summary>
        List<string> defaultProfiles {
            get {
                List<string> r = new List<string>();
                foreach (var head in heads) {
                    r.Add(head.profile.uuid);
                }
                return r;
            }
        }

        public bool HasProfile(string uuid) {
            return defaultProfiles.Contains(uuid);
        }


        public ProfileHead headPrefab;

        public void Init(Solution sol) {
            solution = sol;
        }

        public void OnSaveProjectFile(Solution solution, ProjectFile file) {
            // Rows match solutions by path, so events for other solutions are ignored.
            if (solution.path == this.solution.path) {
                Reset(file);
            }
        }

        public void OnDeleteSolution(Solution solution) {
            if (solution.path == this.solution.path) Destroy(gameObject);
        }

        void Start() {
            started = true;
            if (solution == null) {
                gameObject.SetActive(false);
                return;
            }

            Reset();

            outline = GetComponent<UnityEngine.UI.Outline>();
        }

        new UnityEngine.UI.Outline outline;
        void Update() {
            if (!outline) {
                outline = GetComponent<UnityEngine.UI.Outline>();
            }
            // Outline colour: green on the selected row and white on the others. With no row
            // selected, white while a profile head is being dragged, light grey otherwise.
            if (outline) {
                if (selectedRow) {
                    GetComponent<UnityEngine.UI.Outline>().effectColor = (selectedRow != this) ? Colors.White : Colors.Green;
                }
                else {
                    GetComponent<UnityEngine.UI.Outline>().effectColor = (ProfileHead.dragHead) ? Colors.White : Colors.LightGrey;
                }
            }
        }

        public void OnBodyModelDeleted(BodyModel model) {
            if (HasProfile(model.uuid)) {
                RemoveProfile(model.uuid);
            }
        }

        public int profileSize = 32;

        /// <summary>
        /// The texts are only set once Start has run. Passing pFile skips loading from the store.
        /// Heads are rebuilt with save off, so loading never writes the file back.
        /// </summary>
        public void Reset(ProjectFile pFile = null) {
            if (pFile == null) {
                pFile = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);
            }
            if (started) {
                pathTxt.text = solution.name;
                dateTxt.text = solution.creationDate.ToString("MMMM dd, yyyy");
                descrTxt.text = "Takes: " + pFile.numOfRecordings;
            }

            var profiles = pFile.defaultProfileNames;

            foreach (var head in heads) {
                Destroy(head.gameObject);
            }
            heads.Clear();

            foreach (var profileName in profiles) {
                AddProfile(StoreWarehouse.Get<StoreBodyModel>().GetProfileByUUID(profileName), false);
            }
        }

        /// <summary>
        /// Null profiles and uuids already shown are ignored, so a profile appears at most once per
        /// row.
        /// </summary>
        public void AddProfile(BodyModel profile, bool save = true) {
            if (profile == null) {
                return;
            }
            if (HasProfile(profile.uuid)) {
                return;
            }
            var newHead = Instantiate(headPrefab);
            newHead.Init(profile, false);
            newHead.SetSizeAndText(new Vector2(profileSize, profileSize), 1, 11);

            newHead.transform.SetParent(profilesContainer);
            heads.Add(newHead);
            if (save) {
                Debug.Log("Saving : " + defaultProfiles.Count);
                ProjectFile file;
                // For the open solution, the shared in-memory file is edited and stored, which
                // keeps that copy in step with the stored one.
                if (currentSolution.Value != null && solution.path == currentSolution.Value.path) {
                    file = currentProjectFile.Value;
                }
                else {
                    file = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);
                }
                file.defaultProfileNames = defaultProfiles;


                StoreWarehouse.Get<StoreSolutionProject>().Store(solution, file);
            }


        }
        /// <summary>
        /// Saves the project file even when no head matches uuid.
        /// </summary>
        public void RemoveProfile(string uuid) {
            ProfileHead head = null;
            foreach (var h in heads) {
                if (h.profile.uuid == uuid) {
                    Destroy(h.gameObject);
                    head = h;
                }
            }
            if (head) {
                heads.Remove(head);
            }

            ProjectFile file;
            if (currentSolution.Value != null && solution.path == currentSolution.Value.path) {
                file = currentProjectFile.Value;
            }
            else {
                file = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);
            }

            file.defaultProfileNames = defaultProfiles;

            StoreWarehouse.Get<StoreSolutionProject>().Store(solution, file);

        }

        public void OpenSolution() {
            selectedRow = null;
            currentSolution.Value = solution;
        }

        public void SelectSolution() {
            selectedRow = (selectedRow != this) ? this : null;
            // A second click within 0.3 s opens the solution; OpenSolution then clears whatever
            // selection the toggle above left.
            if (Time.time - lastTimeClicked < 0.3f) {
                OpenSolution();
            }
            lastTimeClicked = Time.time;
        }

        public void DeleteSolution() {
            Debug.LogWarning("Deleting Solution");
            StoreWarehouse.Get<StoreSolution>().DeleteSolution(solution);
            projectsview.ResetNewSolutions();
        }

        /// <summary>
        /// Acts only while a profile head is being dragged; the dragged copy is marked droppedOK
        /// and destroyed after its profile has been added and saved.
        /// </summary>
        public void OnDrop(PointerEventData eventData) {
            if (ProfileHead.dragHead) {
                AddProfile(ProfileHead.dragHead.profile);
                ProfileHead.dragHead.droppedOK = true;
                Destroy(ProfileHead.dragHead.gameObject);
            }
            Debug.Log("on drop");
        }
    }
}
