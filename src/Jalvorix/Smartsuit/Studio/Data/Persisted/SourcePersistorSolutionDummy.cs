/*
 * Solution persistor that touches no disk. Load returns fresh default settings and Save reports
 * success. CreateSolution ignores its arguments and returns a new Solution that is not added to
 * the settings.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorSolutionDummy.Asset", menuName = "Studio/Persistors/Solution dummy", order = 2)]
    public class SourcePersistorSolutionDummy : SourcePersistorSolution
    {

        public override Solution CreateSolution(string solutionsPath, string fullpath, StudioSettings settings)
        {
            return new Solution();
        }

        public override StudioSettings Load(string solutionsPath)
        {
            return new StudioSettings();
        }

        public override bool Save(string solutionsPath, StudioSettings settings)
        {
            return true;
        }
    }
}
