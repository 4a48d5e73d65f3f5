/*
 * Meta file persistor that keeps nothing. Save reports success without writing, and Load ignores
 * the path and returns a new empty RecMetaFile each time.
 */
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorProfileFileDummy.Asset", menuName = "Studio/Persistors/Meta file dummy", order = 2)]
    public class SourcePersistorMetaFileDummy : SourcePersistorMetaFile
    {
        public override RecMetaFile Load(string path)
        {
            return new RecMetaFile();
        }

        public override bool Save(string path, RecMetaFile profile)
        {
            return true;
        }
    }
}
