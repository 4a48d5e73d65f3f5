/*
 * Stores a solution's project file as "<projectName>.ss" in the solution folder and treats the
 * first .ss file found there as the current one. Save deletes an existing .ss file with a
 * different name before writing, so renaming the project replaces the file. Load tries a file
 * named after the folder next, then falls back to a default project.
 */
using System;
using System.IO;
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorProjectFileBinary.Asset", menuName = "Studio/Persistors/Project file binary", order = 2)]
    public class SourcePersistorProjectFileBinary : SourcePersistorProjectFile
    {
        public override bool Save(Solution solution, ProjectFile file)
        {
            var filename = CrossPlatform.Path(solution.path, file.projectName + ".ss");
            var old = LookupProjectFile(solution);
            if (!String.IsNullOrEmpty(old) && old != filename)
            {
                File.Delete(old);
            }
            StudioSerializer_v1_0.WriteProjectFile(filename, file);
            return true;
        }

        /// <summary>
        /// Returns the first path that GetFiles gives, whose order is not guaranteed, or an empty
        /// string when the folder has no .ss file.
        /// </summary>
        public override string LookupProjectFile(Solution solution)
        {
            var files = Directory.GetFiles(solution.path, "*.ss", SearchOption.TopDirectoryOnly);
            foreach (var f in files)
            {
                return f;
            }
            return String.Empty;
        }

        public override ProjectFile Load(Solution solution)
        {
            try
            {
                var filepath = LookupProjectFile(solution);
                if (String.IsNullOrEmpty(filepath))
                {
                    filepath = CrossPlatform.Path(solution.path, CrossPlatform.Filename(solution.path) + ".ss");
                }
                if (File.Exists(filepath))
                {
                    return StudioSerializer_v1_0.ReadProjectFile(filepath);
                }
            }
            catch (Exception EX)
            {
                Debug.LogError("Failed to load project file, returning default " + EX.Message + "\n" + EX.StackTrace);
            }
            // Reached when no file exists or reading throws. The default project uses the folder
            // name as its project name and a separator-prefixed "Export" as its export folder.
            return new ProjectFile() { projectName = CrossPlatform.Filename(solution.path), exportFolder = CrossPlatform.pathSeperator + "Export" };
        }
    }
}
