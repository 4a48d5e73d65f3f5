/*
 * Rebuilds the project rows from the studio settings' solution list, on Start and whenever
 * ProjectView calls ResetNewSolutions, destroying the previous rows first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// The known projects, one ProjectRow each, the newest first.
    /// </summary>
    public class RecentProjectsView : MonoBehaviour
    {
        public ProjectRow rowPrefab;
        public Transform container;

        List<ProjectRow> rows = new List<ProjectRow>();

        void Start()
        {
            ResetNewSolutions();
        }

        public void ResetNewSolutions()
        {
            foreach (var row in rows)
            {
                if (row)
                {
                    Destroy(row.gameObject);
                }
            }
            rows.Clear();

            var solutions = StoreWarehouse.Get<StoreSolution>().settings.Value.solutions;
            // Walks the list from its last index down, so with three solutions the rows are index
            // 2, 1, 0; an empty list leaves no rows.
            for (int i = solutions.Count - 1; i >= 0; i--)
            {
                var row = Instantiate(rowPrefab);
                // Set before Init, so the row already knows this view while it initialises.
                row.projectsview = this;
                row.Init(solutions[i]);
                row.transform.SetParent(container);
                rows.Add(row);
            }
        }
    }
}
