/*
 * Project file persistor that reads and writes nothing. Load builds a default project named after
 * the solution folder, with a separator-prefixed "Export" folder. Lookup always finds no file, and
 * Save reports success.
 */
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorBodyModelDummy.Asset", menuName = "Studio/Persistors/Body model dummy", order = 2)]
    public class SourcePersistorProjectFileDummy : SourcePersistorProjectFile
    {
        public override ProjectFile Load(Solution solution)
        {
            return new ProjectFile() { projectName = CrossPlatform.Filename(solution.path), exportFolder = CrossPlatform.pathSeperator + "Export" };
        }

        public override string LookupProjectFile(Solution solution)
        {
            return string.Empty;
        }

        public override bool Save(Solution solution, ProjectFile projectFile)
        {
            return true;
        }
    }
}
