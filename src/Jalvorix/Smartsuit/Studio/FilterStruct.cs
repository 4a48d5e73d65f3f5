/*
 * Wraps a filter setup and a filter type. The setup properties are forwarded from Setup, and the
 * title is the value shown in lists. CreateFilter builds a new Filter of the given type.
 */
using System;
using Jalvorix.Smartsuit.Studio.Filters;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	[Serializable]
	public class FilterStruct : Filters.IFilterSetup, IValuable
	{
		public FilterClass Setup;
		public Type type;
		public FilterStruct() { }

		public string Title { get { return Setup.Title; } }
		public bool DisplayInStudio { get { return Setup.DisplayInStudio; } }
		public int Order { get { return Setup.Order; } }
		public bool SupportsLive { get { return Setup.SupportsLive; } }
		public FilterGroup Group { get { return Setup.Group; } }
		public FilterSuitBodyModelMode RequirementBodyModel { get { return Setup.RequirementBodyModel; } }
		public FilterSuitDataMode RequirementData { get { return Setup.RequirementData; } }
		
		public string AsValue()
		{
			return Title;
		}

		public Filter CreateFilter()
		{
			// The type needs a public parameterless constructor and must derive from Filter, or
			// this call or the cast throws.
			return (Filter) Activator.CreateInstance(type);
		}
	}
}
