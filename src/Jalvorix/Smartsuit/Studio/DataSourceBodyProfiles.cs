/*
 * Data source of body models with lookups by name.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "BodyProfiles.Asset", menuName = "Studio/Sources/Body Profiles data", order = 2)]
    public class DataSourceBodyProfiles : StudioDataSource<BodyModel>
    {
        public override void Init()
        {
        }

        /// <summary>
        /// Returns the first stored profile with this name other than the given instance, or null
        /// when no other profile uses the name.
        /// </summary>
        public BodyModel OtherProfileWithSameName(string name, BodyModel profile)
        {
            foreach (var p in _data)
            {
                if (p.name == name && p != profile)
                {
                    return p;
                }
            }
            return null;
        }

        public BodyModel GetProfileByName(string name)
        {
            foreach (var p in _data)
            {
                if (p.name == name)
                {
                    return p;
                }
            }
            // A miss returns a new BodyModel rather than null, so callers cannot use null to
            // detect an unknown name.
            return new BodyModel();
        }
    }
}
