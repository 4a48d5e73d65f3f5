/*
 * Fills the database for a project inside one transaction. It inserts the project, then for each
 * .srec under the solution's recordings path stores the recording with the SHA1 hash of its file.
 * It also stores the regions and filters from the recording's .meta sidecar, all linked by the
 * recording's Guid.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using Jalvorix.Smartsuit.Studio;
using System.Text;

namespace Jalvorix.Smartsuit.Studio
{
    public class ProjectInitializer : MonoBehaviour
    {
        public DatabaseHelper databaseHelper;
        public SolutionReference solution;
        public ProjectFileReference project;

        public IEnumerator Initialize()
        {
            float startTime = Time.realtimeSinceStartup;

            databaseHelper.BeginTransaction();

            databaseHelper.InsertProject(project.Value, solution.Value);

            var dirInfo = new DirectoryInfo(solution.Value.recordingsPath);
            FileInfo[] recFiles = dirInfo.GetFiles("*.srec", SearchOption.AllDirectories);
            foreach (var recFile in recFiles)
            {
                StoreRecording(recFile, project.Value, solution.Value);
            }

            databaseHelper.CommitTransaction();

            Debug.LogError("Time spent intialising: " + (Time.realtimeSinceStartup - startTime).ToString("0.00000 sec"));

            // The single yield comes after all the work, so the whole import runs synchronously in
            // the coroutine's first step.
            yield return null;
        }

        private void StoreRecording(FileInfo recFile, ProjectFile proj, Solution solution)
        {
            RecInfo info = RecInfo.Load(recFile.FullName);
            byte[] hash = HashComputer.ComputeSHA1(recFile);

            databaseHelper.InsertRecording(info, solution.recordingsPath, proj.Guid, hash);

            // The meta file path is the recording's full path with ".meta" appended.
            RecMetaFile metaFile = StoreWarehouse.Get<StoreRecMetaFile>().Load(recFile.FullName + ".meta");
            foreach (var region in metaFile.regions)
            {
                databaseHelper.InsertRegion(region, info.Guid);
            }

            foreach (Filter filter in metaFile.filters)
            {
                // Filters are stored as the ASCII bytes of the string from
                // StudioJsonUtility.ToAssemblyString, the same encoding SQLiteTester uses when
                // inserting filters.
                byte[] filterAsBytes = Encoding.ASCII.GetBytes(StudioJsonUtility.ToAssemblyString(filter));

                databaseHelper.InsertFilter(filter, filterAsBytes, info.Guid);
            }
        }
    }
}
