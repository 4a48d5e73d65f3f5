/*
 * Builds the country list from a CSV text asset. It keeps one GeoCountry per distinct full name
 * from column 5, with lowercased and trimmed ISO codes from columns 6 and 7.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio
{
	[Serializable]
	[CreateAssetMenu(fileName = "Countries.Asset", menuName = "Studio/Sources/Studio Data Countries", order = 2)]
	public class StudioGeoCountriesData : StudioDataSource<GeoCountry>
	{
		public TextAsset rawDataCSV;

		[ContextMenu("Initialize")]
		public override void Init()
		{
			Debug.LogError("Initialinzing countries!!");
			Clear();
			var mydata = this.rawDataCSV.text;

			var lines = mydata.Split(new char[] {'\n'});

			Dictionary<string, string> countriesMap = new Dictionary<string, string>();
			
			// Skips the header line and splits each line the same quote-aware way as the city
			// parser: quoted pieces stay whole and the rest is split on commas.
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
					
					GeoCountry newG = new GeoCountry
					{
						fullname = newSplit[5].Trim(),
						iso2Code = newSplit[6].ToLowerInvariant().Trim(),
						iso3Code = newSplit[7].ToLowerInvariant().Trim(),
					};

					// Only the first row for each full name is kept. Items go straight into _data,
					// so no change event follows the load beyond the one raised by Clear.
					if (!countriesMap.ContainsKey(newG.fullname))
					{
						_data.Add(newG);
						countriesMap.Add(newG.fullname, newG.iso2Code);
					}
				}
				catch (System.Exception)
				{
					Debug.Log("line: " + lines[idx]);
					Debug.Log("quotes: " + splitValues.Length);
					foreach (var lline in newSplit)
					{
						Debug.Log(lline);
					}
				}
			}
		}
	}
}
