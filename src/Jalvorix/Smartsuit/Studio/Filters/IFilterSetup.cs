/*
 * Describes how a filter is listed in Studio: title, order, group, live support, and its
 * body-model and data requirements.
 */
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters {
    public interface IFilterSetup {
        string Title { get; }
        bool DisplayInStudio { get; }
        int Order { get; }
        bool SupportsLive { get; }
        FilterGroup Group { get; }
        FilterSuitBodyModelMode RequirementBodyModel { get; }
        FilterSuitDataMode RequirementData { get; }
    }
}
