using System.IO;
using Jalvorix.Studio;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The projects dashboard: the recent projects, the body profiles and the new-project form. It
    /// closes when a project is opened.
    /// </summary>
    public class ProjectView : MonoBehaviour
    {
        public static ProjectView I;

        public SolutionReference currentSolution;
        public InputField projectName;
        public NewProjectDropable newProject;
        public RecentProjectsView recentProjects;

        public bool ActivePanel { get { return isActiveAndEnabled; } }

        void Awake()
        {
            I = this;
        }

        void Start()
        {
            currentSolution.variable.OnChange.AddListener(solution => gameObject.SetActive(solution == null));
        }

        public void ShowPanel()
        {
            gameObject.SetActive(true);
            recentProjects.ResetNewSolutions();
        }

        /// <summary>
        /// Makes the project in the projects folder under the typed name (made unique), with the
        /// profiles dropped on the new-project area as its default profiles, and opens it.
        /// </summary>
        public void CreateProject()
        {
            if (string.IsNullOrEmpty(projectName.text))
            {
                return;
            }
            Directory.CreateDirectory(SolutionUtils.defaultProjectPath);
            var name = CrossPlatform.MakeUniqueName(projectName.text, SolutionUtils.defaultProjectPath);
            var solution = StoreWarehouse.Get<StoreSolution>().CreateSolution(CrossPlatform.Path(SolutionUtils.defaultProjectPath, name));
            var file = StoreWarehouse.Get<StoreSolutionProject>().Load(solution);
            file.defaultProfileNames = newProject.defaultProfiles;
            StoreWarehouse.Get<StoreSolutionProject>().Store(solution, file);

            newProject.Reset();
            projectName.text = string.Empty;
            recentProjects.ResetNewSolutions();
            currentSolution.Value = solution;
        }
    }
}
