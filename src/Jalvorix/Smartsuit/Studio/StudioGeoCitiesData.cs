/*
 * Holds cities grouped by country and shows only the cities of the country in the studio_country
 * setting, sorted by name. Init parses the CSV text asset into allCities. OnEnable maps each
 * country's full name from countries to its cities and selects the current country's list. A later
 * studio_country change swaps the list and raises OnDataChange.
 */
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Studio;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	[CreateAssetMenu(fileName = "Cities.Asset", menuName = "Studio/Sources/Studio Data Cities", order = 2)]
	public class StudioGeoCitiesData : StudioDataSource<GeoCity>
	{
		public StudioGeoCountriesData countries;
		
		
		[HideInInspector]
		public List<GeoCity> allCities = new List<GeoCity>();
		
		/// <summary>
		/// Keys are country full names; a city whose country text matches no key ends up in no
		/// list.
		/// </summary>
		Dictionary<string, List<GeoCity>> countriesToCities = new Dictionary<string, List<GeoCity>>();
		
		public TextAsset rawDataCSV;

		void Awake()
		{
		}

		void OnEnable()
		{
			SolutionSettingsManager.OnSettingChange += SolutionSettingsManager_OnSettingChange;

			countriesToCities.Clear();

			for (var idx = 0; idx < countries.Count; idx++)
			{
				var country = countries[idx] as GeoCountry;
				if (!countriesToCities.ContainsKey(country.fullname))
				{
					countriesToCities.Add(country.fullname, new List<GeoCity>());
				}
			}

			var count = 0;

			foreach (var city in allCities)
			{
				if (countriesToCities.ContainsKey(city.country))
				{
					count++;
					countriesToCities[city.country].Add(city);
				}
			}

			var settingCountry = SolutionSettingsManager.GetString(SolutionSettingsManager.Setting.studio_country);

			// A setting that matches no country gives -1 from GetIndex, and Mathf.Max turns that
			// into index 0, so the first country is the fallback.
			var country_index = Mathf.Max(0, countries.GetIndex(settingCountry));
			var newCountry = countries[country_index] as GeoCountry;

			_data = countriesToCities[newCountry.fullname];
			// OrderBy with ToList makes a new sorted list and leaves the dictionary's list
			// unchanged.
			_data = _data.OrderBy(delegate(GeoCity x) { return x.name; }).ToList();
		}

		[ContextMenu("Initialize")]
		public override void Init()
		{
			// Clear also empties allCities and raises OnDataChange.
			Clear();
			_data.Clear();

			var mydata = this.rawDataCSV.text;

			var lines = mydata.Split(new char[] {'\n'});
			Debug.LogError("Parsing : " + lines.Length + " lines");
			// Starts at 1 to skip the header line. Each line is split on double quotes: even
			// pieces are outside quotes and are split on commas with empty entries dropped, odd
			// pieces are quoted fields kept whole. Example: a,"b,c",d splits into a, | b,c | ,d
			// and gives the fields a, b,c and d. An empty unquoted field is dropped and moves
			// later columns down.
			for (var idx = 1; idx < lines.Length; idx++)
			{
				if (string.IsNullOrEmpty(lines[idx]))
					continue;

				var splitValues = lines[idx].Split(new char[] {'\"'});
				var newSplit = new List<string>();

				try
				{
					for (var i = 0; i < splitValues.Length; i++)
					{
						if (i % 2 == 0)
						{
							var values = splitValues[i].Split(new string[] {","}, System.StringSplitOptions.RemoveEmptyEntries);
							newSplit.AddRange(values);
						}
						else
						{
							newSplit.Add(splitValues[i]);
						}
					}

					// Uses column 0 for the name, 2 and 3 for latitude and longitude, 5 for the
					// country and 6 for the ISO2 code; numbers parse in invariant culture, so the
					// decimal mark is a period.
					allCities.Add(new GeoCity
					{
						country = newSplit[5].Trim(),
						iso2Country = newSplit[6].ToLowerInvariant(),
						name = newSplit[0],
						latitude = float.Parse(newSplit[2], System.Globalization.CultureInfo.InvariantCulture),
						longitude = float.Parse(newSplit[3], System.Globalization.CultureInfo.InvariantCulture),
					});
				}
				catch (System.Exception exp)
				{
					Debug.Log("line: " + lines[idx]);
					Debug.Log("quotes: " + splitValues.Length);
					foreach (var lline in newSplit)
					{
						Debug.Log(lline);
					}
					// A failed parse or index logs the line and its fields, then ends the whole
					// Init; cities added before it stay in allCities.
					throw new System.Exception("failed...\n" + exp.StackTrace);
				}
			}
		}
		
		[ContextMenu("Clear")]
		public override void Clear()
		{
			allCities.Clear();
			base.Clear();
		}

		private void SolutionSettingsManager_OnSettingChange(SolutionSettingsManager.Setting setting, object value)
		{
			// Other settings are ignored; the list is rebuilt as in OnEnable and then listeners
			// are told.
			if (setting == SolutionSettingsManager.Setting.studio_country)
			{
				var settingCountry = value.ToString();

				var country_index = Mathf.Max(0, countries.GetIndex(settingCountry));
				var newCountry = countries[country_index] as GeoCountry;

				_data = countriesToCities[newCountry.fullname];
				_data = _data.OrderBy(delegate(GeoCity x) { return x.name; }).ToList();
				
				TriggerDataChagne();
			}
		}
	}
}
