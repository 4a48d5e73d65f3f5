/*
 * Body model persistor that touches no storage. Save and Delete report success for any input, and
 * LoadProfiles always returns a new empty list, so nothing is kept between sessions.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio.Data.Persisted
{
    [CreateAssetMenu(fileName = "PersistorProfileFileDummy.Asset", menuName = "Studio/Persistors/Profile file dummy", order = 2)]
    public class SourcePersistorBodyModelDummy : SourcePersistorBodyModel
    {
        public override bool Save(BodyModel profiles)
        {
            return true;
        }

        public override bool Delete(BodyModel p)
        {
            return true;
        }

        public override List<BodyModel> LoadProfiles()
        {
            return new List<BodyModel>();
        }
    }
}
