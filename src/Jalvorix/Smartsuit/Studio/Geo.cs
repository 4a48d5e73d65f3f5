/*
 * Builds and checks a table of magnetic declination, inclination and field strength keyed by
 * latitude and longitude. The Geo component walks the city list in its cities field and queries a
 * web service for one city at a time inside a coroutine. It parses each reply into a GeoMag,
 * collects the results in a GeoMagData and writes them as JSON to GeoMagsPath. GeoMagData.Get and
 * the Distance methods find the entry nearest a coordinate by flat Euclidean distance in degrees.
 * GeoCountryData indexes GeoCountry records by ISO2 code and also keeps them in insertion order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class Geo : MonoBehaviour {
        /// <summary>
        /// Read only by TestGeoMags. RequestGeoInfo fills a local GeoMagData of the same name
        /// instead, so gathering never changes this field.
        /// </summary>
        public StudioMagsData mags;
        /// <summary>
        /// Source of coordinates for both gathering and testing; its allCities list is walked in
        /// index order.
        /// </summary>
        public StudioGeoCitiesData cities;
        
        

        /// <summary>
        /// Output JSON file. RequestGeoInfo deletes any existing file at this path before writing.
        /// </summary>
        string GeoMagsPath => CrossPlatform.PathData("resources", "geoMags.json");
        string GeoCountriesPath => CrossPlatform.PathData("resources", "countrycodetoname.txt");
        string GeoCitiesPath => CrossPlatform.PathData("resources", "worldcitiespop.csv");
        
        


        // Use this for initialization
        void Start () {
        }

        // Update is called once per frame
        void Update ()
        {
            
        }

        public void Test()
        {
            for (float lat = -50; lat <= 50; lat += 10f)
            {
                float longitude = 12f;
            }
            
            
        }
        
        /// <summary>
        /// Runs from the inspector context menu. For each city it takes the entry that mags.Get
        /// returns and counts it as wrong when that entry lies 3 or more degrees away. For example,
        /// a city at (10, 20) matched to (12, 23) gives sqrt(4 + 9), about 3.61, and counts.
        /// </summary>
        [ContextMenu("Test geo mags")]
        public void TestGeoMags()
        {
            Debug.Log(mags.Count);
            int badCount = 0;
            foreach (GeoCity city in cities.allCities)
            {
                GeoMagInfo mag = mags.Get(city.latitude, city.longitude);
                if (mag.Distance(city.latitude, city.longitude) >= 3)
                {
                
                    badCount++;
                }
                
                Debug.Log(city+" : "+mag.Distance(city.latitude, city.longitude)+" - ");
            }
            Debug.Log("Found wrong : "+badCount);
        }

        /// <summary>
        /// Returns at once; the requests and the file write continue over later frames inside the
        /// coroutine.
        /// </summary>
        [ContextMenu("Process geo mags")]
        public void GatherGeoMags()
        {
            StartCoroutine(RequestGeoInfo());
        }

        /// <summary>
        /// Each city adds exactly one GeoMag, and an error adds an empty one with zero coordinates
        /// and values. So while the loop runs to its end, list index matches city index.
        /// </summary>
        IEnumerator RequestGeoInfo()
        {
            GeoMagData mags=new GeoMagData();
            for (int i = 0; i < cities.allCities.Count; i++)
            {
                GeoCity city = cities.allCities[i];
                Debug.Log("Processing "+i+" / "+cities.allCities.Count+" = "+city);
                WWW www = new WWW("http://www.magnetic-declination.com/srvact/?lat="+city.latitude+"&lng="+city.longitude+"&act=1");

                // Suspends the coroutine until the request completes.
                yield return www;
                
                if (!string.IsNullOrEmpty(www.error))
                {
                    Debug.Log("Got error : "+www.error);
                    Debug.Log(www.text);
                    mags.Add(new GeoMag());
                    
                }
                else
                {
                    Debug.Log(www.text);

                    GeoMag mag=new GeoMag();
                    mag.longitude = city.longitude;
                    mag.latitude = city.latitude;
                    
                    // Empty pieces are dropped, so indices 0, 2 and 3 count only the non-empty
                    // segments of the reply.
                    string[] lines = www.text.Split(new []{"<br/>"}, StringSplitOptions.RemoveEmptyEntries);
                    
                    string declinationText = lines[0];
                    string inclinationText = lines[2];
                    string magStrengthText = lines[3];
                
                    // Removes a leading plus so that only a minus marks the sign for the later
                    // test.
                    if (declinationText.StartsWith("+"))
                    {
                        declinationText = declinationText.Substring(1);
                    }
                
                    // Degrees are the text before the first '&'. Minutes are the text between the
                    // first ';' and the next apostrophe.
                    float declDegree = float.Parse(declinationText.Split('&')[0]);
                    float declMin = float.Parse(declinationText.Split(';')[1].Split('\'')[0]);
                
                    // Cuts the fixed label so the number starts the text.
                    inclinationText = inclinationText.Substring("Inclination: ".Length);
                
                    if (inclinationText.StartsWith("+"))
                    {
                        inclinationText = inclinationText.Substring(1);
                    }
                
                    float inclDegree = float.Parse(inclinationText.Split('&')[0]);
                    float inclMin = float.Parse(inclinationText.Split(';')[1].Split('\'')[0]);

                    // Strips the label, then takes the text before the unit suffix nT as the
                    // strength.
                    magStrengthText = magStrengthText.Substring("Magnetic field strength:  ".Length);
                
                    float magStrength = float.Parse(magStrengthText.Split(new[] {"nT"}, StringSplitOptions.RemoveEmptyEntries)[0]);
                
                    Debug.Log(declDegree+", "+declMin+" : "+inclDegree+", "+inclMin+" : "+magStrength);
                    
                    // Minutes become fractional degrees. For example, 2° 30' gives 2 + 30/60 =
                    // 2.5. With a negative degree part the minutes are subtracted, so -2° 30'
                    // gives -2.5.
                    mag.declination = declinationText.StartsWith("-") ? declDegree - (declMin / 60) : declDegree + (declMin / 60);
                    mag.inclination = inclinationText.StartsWith("-") ? inclDegree - (inclMin / 60) : inclDegree + (inclMin / 60);
                    mag.fieldStrength = magStrength;

                    mags.Add(mag);
                }

                // Waits one second after each request, so requests are spaced at least a second
                // apart.
                yield return new WaitForSeconds(1f);
            }

            // Reached only after every city has been processed; an exception from float.Parse ends
            // the coroutine before this, leaving any earlier file untouched.
            if (File.Exists(GeoMagsPath))
            {
                File.Delete(GeoMagsPath);
            }
            
            Debug.Log("Writting json file.... "+GeoMagsPath+" - "+mags.Count);
            // JsonUtility serializes the struct's public mags list.
            string json = JsonUtility.ToJson(mags);
            File.WriteAllText(GeoMagsPath, json);
            
        }
    }

    [Serializable]
    public struct GeoMagData
    {
        /// <summary>
        /// Null until the first Add.
        /// </summary>
        public List<GeoMag> mags;

        public void Add(GeoMag mag)
        {
            if (mags == null)
            {
                mags=new List<GeoMag>();
            }
            mags.Add(mag);
        }

        public int Count => mags!=null?mags.Count:0;

        /// <summary>
        /// Linear scan for the entry nearest (lat, lon). Only a strictly smaller distance replaces
        /// the current best, so on ties the earliest entry wins. For example, for (10, 20) the
        /// entries (10, 22) at distance 2 and (13, 24) at distance 5 give the first. Throws when
        /// the list is empty.
        /// </summary>
        public GeoMag Get(float lat, float lon)
        {
            if (mags.Count == 0)
            {
                throw new Exception("Mags is empty");
            }

            GeoMag bestGeoMag = mags[0];
            
            foreach (GeoMag mag in mags)
            {
                if (mag.Distance(lat, lon) < bestGeoMag.Distance(lat, lon))
                {
                    bestGeoMag = mag;
                }
            }

            return bestGeoMag;
        }

        public GeoMag Get(GeoCity city)
        {
            return Get(city.latitude, city.longitude);
        }
    }
    
    /// <summary>
    /// Coordinate with x, y and z components; this is the type mags.Get returns in TestGeoMags.
    /// </summary>
    [Serializable]
    public class GeoMagInfo:IValuable
    {
        public float longitude;
        public float latitude;
        public float x,y,z;

        /// <summary>
        /// Treats latitude and longitude as plane axes in degrees; for example, (0, 0) to (3, 4)
        /// gives 5.
        /// </summary>
        public float Distance(float lat, float lon)
        {
            return Mathf.Sqrt(Mathf.Pow((lat - latitude),2)+Mathf.Pow((lon - longitude),2));
        }
        
        public string AsValue()
        {
            return ToString();
        }

        public override string ToString()
        {
            return "Lan:"+latitude+", Lon:"+longitude+", x:"+x+", y:"+y+", z:"+z;
        }
    }
    
    /// <summary>
    /// One sample: declination and inclination in decimal degrees and field strength as parsed from
    /// the reply.
    /// </summary>
    [Serializable]
    public class GeoMag:IValuable
    {
        public float longitude;
        public float latitude;
        public float declination;
        public float inclination;
        public float fieldStrength;

        /// <summary>
        /// Degrees to radians; for example, 90 gives about 1.5708.
        /// </summary>
        public float DeclinationRad => declination * (float) Math.PI / 180;
        public float InclinationRad => inclination * (float) Math.PI / 180;
        
        public string AsValue()
        {
            return ToString();
        }
        
        /// <summary>
        /// Same flat distance as GeoMagInfo.Distance; GeoMagData.Get uses it to pick the nearest
        /// entry.
        /// </summary>
        public float Distance(float lat, float lon)
        {
            return Mathf.Sqrt(Mathf.Pow((lat - latitude),2)+Mathf.Pow((lon - longitude),2));
        }

        public override string ToString()
        {
            return "Lan:"+latitude+", Lon:"+longitude+", Dec:"+declination+", Inc:"+inclination+", Str:"+fieldStrength;
        }
    }

    /// <summary>
    /// Keeps countries twice: keyed by ISO2 for lookup and in a list for index order. The first Add
    /// creates both collections together.
    /// </summary>
    public struct GeoCountryData
    {
        private Dictionary<string, GeoCountry> iso2Dict;
        private List<GeoCountry> list;

        public void Add(GeoCountry country)
        {
            if (iso2Dict == null)
            {
                iso2Dict=new Dictionary<string, GeoCountry>();
                list = new List<GeoCountry>();
            }
            // Dictionary.Add throws on a duplicate ISO2 code before the list is touched, so the
            // two collections stay in step.
            iso2Dict.Add(country.iso2Code, country);
            list.Add(country);
        }

        /// <summary>
        /// Throws when nothing was ever added or the code is unknown.
        /// </summary>
        public GeoCountry GetFromIso2(string iso2)
        {
            if (iso2Dict == null)
            {
                throw new Exception("iso2Dict not initialized");
            }
            if (!iso2Dict.ContainsKey(iso2))
            {
                throw new Exception("country code not found");
            }

            return iso2Dict[iso2];
        }

        /// <summary>
        /// Empties both collections but keeps them allocated, so a later Add reuses them.
        /// </summary>
        public void Clear()
        {
            if (iso2Dict != null)
            {
                iso2Dict.Clear();
            }

            if (list != null)
            {
                list.Clear();
            }
        }

        public int Count => iso2Dict?.Count ?? 0;

        /// <summary>
        /// Position follows Add order; the country is returned as object.
        /// </summary>
        public object this[int i] => list[i];
    }

    [Serializable]
    public class GeoCountry : IValuable
    {
        public string fullname;
        public string iso2Code;
        public string iso3Code;
        public int isoNumericCode;
        
        /// <summary>
        /// Gives the full name as the value.
        /// </summary>
        public string AsValue()
        {
            return fullname;
        }

        public override string ToString()
        {
            return "Fn: "+fullname+", ISO2:"+iso2Code+", ISO3:"+iso3Code+", Num:"+isoNumericCode;
        }
    }
    
    
    [Serializable]
    public class GeoCity : IValuable
    {
        public string name;
        public string country;
        public string iso2Country;
        public float latitude;
        public float longitude;


        public override string ToString()
        {
            return "Co:"+country+", iso2:"+iso2Country+", name:"+name+", lat:"+latitude+", lon:"+longitude;
        }
        
        /// <summary>
        /// Gives the city name as the value.
        /// </summary>
        public string AsValue()
        {
            return name;
        }
    }
}
