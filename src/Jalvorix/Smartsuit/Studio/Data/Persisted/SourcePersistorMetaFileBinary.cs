/*
 * Writes recording meta files as JSON text and reads them back. Load falls back to the older
 * StudioSerializer_v1_0 reader when the JSON route fails. Save appends ".meta" when the path lacks
 * it, but Load uses the path exactly as given.
 */
using System;
using System.IO;
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorBodyModelBinary.Asset", menuName = "Studio/Persistors/Meta file binary", order = 2)]
    public class SourcePersistorMetaFileBinary : SourcePersistorMetaFile
    {
        public override bool Save(string path, RecMetaFile metaFile)
        {
            if (!path.EndsWith(".meta"))
            {
                path += ".meta";
            }
            Debug.Log("Saving meta file");
            var json = StudioJsonUtility.ToJson(metaFile);
            File.WriteAllText(path, json);
            return true;
        }

        public override RecMetaFile Load(string path)
        {
            Debug.LogWarning("Trying to load meta file : " + path);
            if (!File.Exists(path))
            {
                // A missing file is not treated as an error; it yields a new empty RecMetaFile
                // instead of null or an exception.
                return new RecMetaFile();
            }
            try
            {
                var json = File.ReadAllText(path);
                RecMetaFile recMetaFile = StudioJsonUtility.FromJSon<RecMetaFile>(json);
                Debug.Log("Load meta file : " + recMetaFile.filters.Count);
                if (recMetaFile == null)
                {
                    Debug.LogError("Failed to read json meta file. Trying to read as binary.");
                    return StudioSerializer_v1_0.ReadMetaFile(path);
                }
                else
                {
                    return recMetaFile;
                }
            }
            catch (Exception EX)
            {
                Debug.LogError("Failed to read json meta file. Trying to read as binary.\n" + EX.Message + "\n" + EX.StackTrace);
                return StudioSerializer_v1_0.ReadMetaFile(path);
            }
        }
    }
}
