/*
 * Data source of Solution entries; its Init leaves the data as it is.
 */
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Projects.Asset", menuName = "Studio/Sources/Projects data", order = 2)]
    public class DataSourceProjects : StudioDataSource<Solution>
    {
        public override void Init()
        {
        }
    }
}
