/*
 * Abstract asset interface for saving, deleting and loading body models, with the storage chosen
 * by each subclass.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    public abstract class SourcePersistorBodyModel : ScriptableObject
    {
        public abstract bool Save(BodyModel profile);
        public abstract bool Delete(BodyModel p);
        public abstract List<BodyModel> LoadProfiles();
    }
}
