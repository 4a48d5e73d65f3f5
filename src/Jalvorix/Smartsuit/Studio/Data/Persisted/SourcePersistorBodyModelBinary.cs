/*
 * Stores each body model as a .ssprof file in the persistent-data "profiles" folder and creates
 * that folder when it is missing. Save removes the old file when the profile has been renamed. It
 * then writes under the name returned by MakeUniqueFileName and updates absolutePath. LoadProfiles
 * reads every profile and upgrades any profile without a uuid by giving it one and rewriting its
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorBodyModelBinary.Asset", menuName = "Studio/Persistors/Body model binary", order = 2)]
    public class SourcePersistorBodyModelBinary : SourcePersistorBodyModel
    {

        public override bool Delete(BodyModel p)
        {
            // Returns false when no file is found, for example when absolutePath is empty because
            // the profile was never saved.
            if (File.Exists(p.absolutePath))
            {
                CrossPlatform.DeleteFile(p.absolutePath);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override bool Save(BodyModel profile)
        {
            if (!Directory.Exists(CrossPlatform.PathPersistentData("profiles")))
            {
                Directory.CreateDirectory(CrossPlatform.PathPersistentData("profiles"));
            }
            // A stored file whose name no longer matches profile.name is deleted before writing,
            // so a rename does not leave the old file behind.
            if (!String.IsNullOrEmpty(profile.absolutePath) &&
                File.Exists(profile.absolutePath) &&
                CrossPlatform.Filename(profile.absolutePath) != profile.name)
            {
                File.Delete(profile.absolutePath);
            }
            var actualname = CrossPlatform.MakeUniqueFileName(profile.name, ".ssprof", CrossPlatform.PathPersistentData("profiles"));
            var full = CrossPlatform.PathPersistentData("profiles", actualname);
            // absolutePath is set to the new path before writing, so it points there even if
            // WriteBodyModel reports failure.
            profile.absolutePath = full;
            return StudioSerializer_v1_2.WriteBodyModel(full, profile);
        }

        public override List<BodyModel> LoadProfiles()
        {
            try
            {
                if (!Directory.Exists(CrossPlatform.PathPersistentData("profiles")))
                {
                    Directory.CreateDirectory(CrossPlatform.PathPersistentData("profiles"));
                }
                var path = CrossPlatform.PathPersistentData("profiles");
                List<BodyModel> files = new List<BodyModel>();
                files.AddRange(StudioSerializer_v1_2.ReadBodyModels(path, ".ssprof"));
                foreach (var bp in files)
                {
                    // A missing uuid marks a profile from before version 1.2; it gets a new uuid
                    // and is rewritten in place at its own path.
                    if (String.IsNullOrEmpty(bp.uuid))
                    {
                        Debug.LogWarning("Upgrading profile : " + bp.name + " to version 1.2 with uuid");
                        bp.GenerateNewUUID();
                        StudioSerializer_v1_2.WriteBodyModel(bp.absolutePath, bp);
                    }
                }
                return files;
            }
            catch (Exception EX)
            {
                Debug.LogError("Failed to deserialize\n" + EX.Message + "\n" + EX.StackTrace);
                return new List<BodyModel>();
            }
        }
    }
}
