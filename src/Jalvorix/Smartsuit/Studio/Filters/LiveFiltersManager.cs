/*
 * Tracks which live filters are switched on, keeping one flag per entry of the filter data asset,
 * and publishes itself as the static instance in Awake. Start builds one dummy Filter per entry
 * and then re-enables every filter whose type name is saved in the default-live-filters store.
 * Enabling a filter clears the other members of its group, raises the activate event and, once
 * start-up is over, writes the choice back to the store; disabling does the reverse. The flag
 * array is created in Start, so callers must wait until Start has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio.Filters
{
	public class LiveFiltersManager : MonoBehaviour
	{
		public static LiveFiltersManager I { get; private set; }

		public FilterStruct[] FilterStructs { get { return filterSource.Data; } }

		public FilterData filterSource;

		public List<Filter> dummyLiveFilters = new List<Filter>();

		public delegate void LiveFiltersManagerDel(int index);
		public event LiveFiltersManagerDel OnLiveFilterActivate;
		public event LiveFiltersManagerDel OnLiveFilterDeactivate;

		private void Awake()
		{
			I = this;
		}

		private bool[] filterFlags;

		private bool started;

		// Use this for initialization
		void Start()
		{
			filterFlags = new bool[filterSource.Data.Length];

			// Saved entries are assembly-qualified type names; a name that matches no filter type
			// is skipped.
			var indices = StoreWarehouse.Get<StoreDefaultLiveFilters>().Get();

			foreach (var filter in filterSource.Data)
			{
				// Dummies are created in data order, so GetDummy(int) uses the same indices as the
				// flags.
				dummyLiveFilters.Add(filter.CreateFilter());
			}
			foreach (var index in indices)
			{
				for (int i = 0; i < filterSource.Data.Length; i++)
				{
					if (filterSource.Data[i].type.AssemblyQualifiedName == index)
					{
						EnableFilter(i);
						break;
					}
				}
			}
			// This is set only after the saved filters are restored, so the EnableFilter calls
			// above do not write back to the store the names they were read from.
			started = true;
		}

		public void EnableFilter(int index)
		{
			// Filters that share a group other than NONE exclude one another, and NONE filters
			// never switch each other off. Members cleared this way raise no deactivate event and
			// stay in the store.
			if(filterSource.Data[index].Group!=FilterGroup.NONE)
			for (int i = 0; i < filterSource.Data.Length; i++)
			{
				if (i != index && filterSource.Data[i].Group == filterSource.Data[index].Group)
					filterFlags[i] = false;
			}

			filterFlags[index] = true;

			if (OnLiveFilterActivate != null)
				OnLiveFilterActivate(index);

			if(started)
				StoreWarehouse.Get<StoreDefaultLiveFilters>().Add(filterSource.Data[index].type.AssemblyQualifiedName);
		}

		public void DisableFilter(int index)
		{
			filterFlags[index] = false;

			if (OnLiveFilterDeactivate != null)
				OnLiveFilterDeactivate(index);

			if (started)
				StoreWarehouse.Get<StoreDefaultLiveFilters>().Remove(filterSource.Data[index].type.AssemblyQualifiedName);
		}

		public bool IsFilterEnabled(int index)
		{
			return filterFlags[index];
		}

		public Color GetFilterColor(int index)
		{
			// This builds a fresh Filter instance just to read the colour of curve 0, instead of
			// using the dummy.
			return FilterStructs[index].CreateFilter().GetCurveColor(0);
		}

		public bool DoesFilterSupportLive(int index)
		{
			return filterSource.Data[index].SupportsLive;
		}

		public Filter GetDummy(int index)
		{
			return dummyLiveFilters[index];
		}

		/// <summary>
		/// Returns the first dummy whose runtime type is exactly filterType (a subclass does not
		/// match), or null if there is none.
		/// </summary>
		public Filter GetDummy(Type filterType)
		{
			foreach (var filter in dummyLiveFilters)
			{
				if (filter.GetType() == filterType)
					return filter;
			}
			return null;
		}

		public Filter GetDummy<T>() where T : Filter
		{
			return GetDummy(typeof(T));
		}

		public int ActiveFiltersCount
		{
			get
			{
				int i = 0;
				foreach (var value in filterFlags)
				{
					if (value)
						i++;
				}
				return i;
			}
		}
	}
}
