/*
 * Attribute placed on filter classes that records how each filter is presented and what it needs:
 * its title, Studio visibility, ordering value, live support, group, and body-model and suit-data
 * requirements. The constructor sets every value once, and the properties expose them read-only
 * through IFilterSetup.
 */
using System;

namespace Jalvorix.Smartsuit.Studio.Filters
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true, 
		AllowMultiple = true)]
    public class FilterClass : Attribute, IFilterSetup
    {
        public FilterClass(string title, bool displayInStudio = true, int priority = 0, 
			bool supportsLive = false,
			FilterGroup group = FilterGroup.NONE,
			FilterSuitBodyModelMode bodyModelRequirement = FilterSuitBodyModelMode.NONE,
			FilterSuitDataMode dataRequirement = FilterSuitDataMode.NONE
			)
        {
            Title = title;
            DisplayInStudio = displayInStudio;
            // The priority argument is stored as Order, and defaults to 0 when omitted.
            Order = priority;
            SupportsLive = supportsLive;
            Group = group;
			RequirementBodyModel = bodyModelRequirement;
			RequirementData = dataRequirement;
        }

        public string Title { get; private set; } 
		public bool DisplayInStudio { get; private set; }
        public int Order { get; private set; }
        public bool SupportsLive { get; private set; }
        public FilterGroup Group { get; private set; }
		public FilterSuitBodyModelMode RequirementBodyModel { get; private set; }
		public FilterSuitDataMode RequirementData { get; private set; }	
		
    }
}
