/*
 * Persists the studio settings, including the list of known solutions, through
 * StudioSerializer_v1_1 and keeps each solution's folder on disk. Load drops entries that are
 * empty, that point to missing folders or that repeat a path. It saves again if any entry was
 * dropped, then makes sure each remaining folder exists. CreateSolution registers a folder and
 * gives every recording in it a meta file. It also adds a default project file when none exists
 * and an Export folder, then saves the settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio;
using Jalvorix.Smartsuit.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorSolutionBinary.Asset", menuName = "Studio/Persistors/Solution binary", order = 2)]
    public class SourcePersistorSolutionBinary : SourcePersistorSolution
    {
        /// <summary>
        /// Store used to write empty meta files for recordings found when a solution is created;
        /// nothing here assigns it, so it must be set on the asset.
        /// </summary>
        public StoreRecMetaFile metaFileStore;
        public override bool Save(string solutionsPath, StudioSettings settings)
        {
            Debug.Log("<color=green>Saving studio settings" + solutionsPath + "</color>");
            StudioSerializer_v1_1.WriteSettings(solutionsPath, settings);
            return true;
        }

        public override StudioSettings Load(string solutionsPath)
        {
            var read = StudioSerializer_v1_1.ReadSettings(solutionsPath);
            Debug.Log("Read settings : " + read.qualityLevel);
            CleanSolutions(solutionsPath, read);
            foreach (var s in read.solutions)
            {
                InitSolution(s);
            }
            return read;
        }

        public void CleanSolutions(string solutionsPath, StudioSettings settings)
        {
            List<Solution> toRemove = new List<Solution>();

            foreach (var s in settings.solutions)
            {
                // Trailing whitespace is trimmed first so that paths differing only in trailing
                // spaces count as duplicates; null paths stay null and are removed below.
                s.path = s.path?.TrimEnd();
            }

            foreach (var s in settings.solutions)
            {
                if (String.IsNullOrEmpty(s.path))
                {
                    toRemove.Add(s);
                }
                else if (!Directory.Exists(s.path))
                {
                    toRemove.Add(s);
                }
            }

            // For each pair with equal paths the earlier entry is marked for removal, so the last
            // occurrence survives. For example, paths X, Y, X become Y, X. The outer loop stops
            // one short of the end because the last entry has no later partner.
            for (int i = 0; i < settings.solutions.Count - 1; ++i)
            {
                var A = settings.solutions[i];
                for (int j = i + 1; j < settings.solutions.Count; ++j)
                {
                    var B = settings.solutions[j];
                    if (A != B && A.path == B.path)
                    {
                        if (!toRemove.Contains(A))
                        {
                            toRemove.Add(A);
                        }
                        break;
                    }
                }
            }

            foreach (var s in toRemove)
            {
                settings.solutions.Remove(s);
            }

            // Settings are written back only when something was removed, so a clean load causes no
            // write.
            if (toRemove.Count > 0)
            {
                Save(solutionsPath, settings);
            }
        }

        public void InitSolution(Solution solution)
        {
            if (!Directory.Exists(solution.path))
            {
                Directory.CreateDirectory(solution.path);
            }
        }

        public override Solution CreateSolution(string solutionsPath, string fullpath, StudioSettings settings)
        {
            return FinalizeSolution(solutionsPath, fullpath, settings);
        }

        private Solution FinalizeSolution(string solutionsPath, string file, StudioSettings settings)
        {
            // A null or empty path returns null and leaves the settings untouched.
            if (!String.IsNullOrEmpty(file))
            {
                var solution = new Solution() { path = file, creationDate = DateTime.Now, editDate = DateTime.Now };
                settings.solutions.Add(solution);
                InitSolution(solution);
                ImportSolution(solution);
                var projectFile = StoreWarehouse.Get<StoreSolutionProject>().LookupProjectFile(solution);
                // With no .ss file in the folder a default project file is stored; an existing one
                // is kept unchanged.
                if (String.IsNullOrEmpty(projectFile))
                {
                    Debug.LogWarning("Will set export folder to : " + CrossPlatform.Path(solution.path,"Export"));
                    StoreWarehouse.Get<StoreSolutionProject>().Store(solution, new ProjectFile()
                    {
                        projectName = CrossPlatform.Filename(solution.path),
                        defaultProfileNames = new List<string>(),
                        exportFolder = CrossPlatform.pathSeperator + "Export",
                        numOfRecordings = 0,
                        openHierarchy = new List<string>()
                    }
                    );
                }
                else
                {
                    Debug.Log("Project already exists... just opening...");
                }
                // The Export folder is created on disk under solution.path, while the project file
                // records it as a separator-prefixed relative "Export".
                if (!Directory.Exists(CrossPlatform.Path(solution.path, "Export")))
                {
                    Directory.CreateDirectory(CrossPlatform.Path(solution.path, "Export"));
                }
                Save(solutionsPath, settings);
                return solution;
            }
            return null;
        }

        public void ImportSolution(Solution solution)
        {
            // Searches all subfolders; each .srec file without a sibling "<name>.srec.meta" gets
            // an empty meta file, and existing meta files are left alone.
            var allRecFiles = Directory.GetFiles(solution.recordingsPath, "*.srec", SearchOption.AllDirectories);
            foreach (var fold in allRecFiles)
            {
                var dir = new FileInfo(fold + ".meta");
                if (!dir.Exists)
                {
                    metaFileStore.Save(dir.FullName, new RecMetaFile() { });
                }
            }
        }
    }
}
