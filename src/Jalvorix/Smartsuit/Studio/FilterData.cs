/*
 * Builds the list of filters shown in the studio by scanning every loaded assembly for types that
 * carry FilterClass. It keeps non-abstract types marked DisplayInStudio and sorts them by Order.
 * Init can also be run from the asset's context menu.
 */
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Studio.Filters;
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
    [CreateAssetMenu(fileName = "Filters.Asset", menuName = "Studio/Sources/Filters data", order = 2)]
    public class FilterData : StudioDataSource<FilterStruct>
    {
        protected override bool RequireInitialize => true;

        [ContextMenu("Init")]
        override public void Init()
        {
            Clear();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (var Type in assembly.GetTypes())
                {
                    // inherit is true, so a FilterClass inherited from a base class can also
                    // qualify a type; only the first attribute found is used.
                    var atts = Type.GetCustomAttributes(typeof(FilterClass), true);
                    if (atts.Length > 0)
                    {
                        var veryCard = atts[0] as FilterClass;
                        if (veryCard.DisplayInStudio && !Type.IsAbstract)
                        {
                            FilterStruct fs = new FilterStruct() { Setup = (FilterClass)atts[0], type = Type };
                            _data.Add(fs);
                        }
                    }
                }
            }
            // OrderBy is stable, so filters with equal Order keep the order in which their
            // assemblies and types were found.
            _data = _data.OrderBy(x => x.Order).ToList();
            TriggerDataChagne();
        }
    }
}
