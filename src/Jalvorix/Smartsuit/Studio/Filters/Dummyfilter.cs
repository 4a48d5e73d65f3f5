using UnityEngine;



#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [FilterClass("Dummy", false, -90, false)]
    public class Dummyfilter : Filter
    {
        public override bool HasGizmo
        {
            get { return true; }
        }
    }
}
