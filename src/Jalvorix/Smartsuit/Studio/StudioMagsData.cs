/*
 * Holds a grid of magnetic field samples parsed from a whitespace-separated text asset and returns
 * the sample nearest a latitude and longitude. CreateInputFile writes a query file covering the
 * globe in 3-degree steps beside appProviderPath. GetGeoInfo combines the nearest sample with a
 * gravity value that depends on latitude and height.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;
using StreamWriter = System.IO.StreamWriter;

namespace Jalvorix.Smartsuit.Studio
{
	[CreateAssetMenu(fileName = "Mags.Asset", menuName = "Studio/Sources/Studio Data Mags", order = 2)]
	public class StudioMagsData : StudioDataSource<GeoMagInfo>
	{
		public string appProviderPath;
		public TextAsset rawData;

		/// <summary>
		/// Divisor that turns the computed gravity into a multiple of this reference value.
		/// </summary>
		const float oneGrav = 9.81566F;

		[ContextMenu("Initialize")]
		public override void Init()
		{
			Clear();

			var lines = rawData.text.Split(new char[] {'\n'});
			for (var idx = 1; idx < lines.Length; idx++)
			{
				if (string.IsNullOrEmpty(lines[idx]))
					continue;
				// After the header line, columns 3 and 4 are latitude and longitude and columns 10
				// to 12 are the field components; runs of spaces count as one separator.
				var values = lines[idx].Split(new string[] {" "}, System.StringSplitOptions.RemoveEmptyEntries);
				this._data.Add(new GeoMagInfo
				{
					latitude = float.Parse(values[3], CultureInfo.InvariantCulture),
					longitude = float.Parse(values[4], CultureInfo.InvariantCulture),

					x = float.Parse(values[10], CultureInfo.InvariantCulture),
					y = float.Parse(values[11], CultureInfo.InvariantCulture),
					z = float.Parse(values[12], CultureInfo.InvariantCulture),
				});
			}
		}


		[ContextMenu("CreateInputFile")]
		public void CreateInputFile()
		{
			var pathBuild = CrossPlatform.ParentFolder(this.appProviderPath);
			using (var sw = new StreamWriter(CrossPlatform.Path(pathBuild, "studioInput.txt")))
			{
				// Latitudes from -90 to 87 and longitudes from -180 to 177 in steps of 3 give 60 ×
				// 120 = 7200 lines.
				for (float lat = -90; lat < 90; lat += 3)
				{
					for (float lon = -180; lon < 180; lon += 3)
					{
						sw.WriteLine("2017.5 M K0 " + lat + " " + lon);
					}
				}
			}
		}


		public GeoMagInfo Get(float lat, float lon)
		{
			if (this._data.Count == 0)
				throw new Exception("Mags is empty");

			// Linear scan over all samples; on a tie the earlier sample is kept.
			var min = this._data[0];

			foreach (var mag in this._data)
			{
				if (mag.Distance(lat, lon) < min.Distance(lat, lon))
				{
					min = mag;
				}
			}

			return min;
		}

		[ContextMenu("Test")]
		public void Test()
		{
			Debug.LogError(Get(37, -122));
		}

		public SmartsuitGeoInfo GetGeoInfo(float latitude, float longitude, float height)
		{
			var mag = Get(latitude, longitude);

			// Grav calculation as specified on the WGS84 website
			var rad = latitude * Mathf.PI / 180;
			// At latitude 0 both sine terms vanish, so gr is 9.780327.
			var gr = 9.780327F * (1 + 0.0053024F * Mathf.Pow(Mathf.Sin(rad), 2) - 0.0000058F * Mathf.Pow(Mathf.Sin(2 * rad), 2));
			// Height correction of -3.086e-6 per unit of height; a height of 1000 gives -0.003086.
			var corr = -3.086f * Mathf.Pow(10, -6) * height;
			// At latitude 0 and height 0 this is 9.780327 / 9.81566 ≈ 0.9964.
			var gravity = (gr + corr) / StudioMagsData.oneGrav;

			// Only the x and z components of the sample are passed on, each divided by 100000.
			return new SmartsuitGeoInfo
			{
				latitude = latitude,
				longitude = longitude,
				earthMagFieldX = mag.x / 100000f,
				earthMagFieldZ = mag.z / 100000f,
				gravity = gravity,
			};
		}
	}
}
