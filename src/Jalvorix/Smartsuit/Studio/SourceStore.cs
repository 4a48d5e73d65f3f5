/*
 * Defines asset stores that sit in front of persistor objects for body model profiles, default
 * live filter names, recording meta files, solution settings, project files and WiFi presets. Each
 * store checks that its persistor is assigned and otherwise returns false, an empty value or a
 * default object. StoreWarehouse gathers the configured store assets in Awake and hands them out
 * through a static Get keyed by each store's exact runtime type, using WarehouseDictionary as the
 * type-keyed map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalvorix.Smartsuit.Studio.Data.Persisted;
using Jalvorix.Studio;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Jalvorix.Smartsuit.Studio
{
    /// <summary>
    /// Empty base, so every store asset can sit in one array and be looked up by type.
    /// </summary>
    public class SourceStore : ScriptableObject
    {
    }

    [CreateAssetMenu(fileName = "StoreBodyModel.Asset", menuName = "Studio/Stores/Body model", order = 2)]
	public class StoreBodyModel : SourceStore
	{
		public SourcePersistorBodyModel persistor;
		public DataSourceBodyProfiles profiles;
		public StudioEventBodyModel OnStoreProfile;
		public StudioEventBodyModel OnNewProfile;
		public StudioEventBodyModel OnDeleteProfile;
		
		/// <summary>
		/// Returns true only when a persistor is assigned and its Save succeeds; OnStoreProfile is
		/// raised only in that case.
		/// </summary>
		public bool Store(BodyModel bodyModel)
		{
			if (persistor && persistor.Save(bodyModel))
			{
				if (OnStoreProfile)
				{
					OnStoreProfile.Raise(bodyModel);
				}
				
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// The profile leaves the in-memory list only after the persistor delete succeeds, so a
		/// failed delete leaves the list as it was.
		/// </summary>
		public bool Delete(BodyModel bodyModel)
		{
			if (persistor && persistor.Delete(bodyModel))
			{
				profiles.Remove(bodyModel);
				if (OnDeleteProfile)
				{
					OnDeleteProfile.Raise(bodyModel);
				}
				return true;
			}

			return false;
		}
		
		/// <summary>
		/// Rejects the same instance or any profile with an equal name and logs a warning. An
		/// accepted profile is added to the list and given a fresh UUID before it is saved. If the
		/// save fails, the profile stays in the list and false is returned. OnNewProfile is raised
		/// only after a successful save.
		/// </summary>
		public bool Add(BodyModel bodyModel)
		{
			if (profiles.Contains(bodyModel))
			{
				Debug.LogWarning("Profile " + bodyModel.name + " is allready stored.");
				return false;
			}

			foreach (var profile in profiles)
			{
				if (profile.name == bodyModel.name)
				{
					Debug.LogWarning("Profile " + bodyModel.name + " already exists.");
					return false;
				}
			}

			profiles.Add(bodyModel);
			bodyModel.GenerateNewUUID();

			if (Store(bodyModel))
			{
				if (OnNewProfile)
				{
					OnNewProfile.Raise(bodyModel);
				}
				return true;
			}

			return false;
		}
		
		public BodyModel CreateAndAdd()
		{
			var profile = new BodyModel();
			profile.GenerateNewUUID();
			profile.name = "New Profile";
			// The result of Add is ignored, so the new profile is returned even when a profile
			// named New Profile already exists and this one was kept out of the list.
			Add(profile);
			return profile;
		}

		/// <summary>
		/// Without a persistor the current list is kept; otherwise it is replaced by the persisted
		/// profiles.
		/// </summary>
		public void LoadProfiles()
		{
			if (persistor)
			{
				profiles.Clear();
				profiles.AddRange(persistor.LoadProfiles());
			}
		}

		public BodyModel GetProfileByUUID(string uuid)
		{
			foreach (var profile in profiles)
			{
				if (profile.uuid == uuid)
					return profile;
			}

			return null;
		}
		
		/// <summary>
		/// Matches by exact name and returns BodyModel.Default() instead of null when no profile
		/// has that name.
		/// </summary>
		public BodyModel FindSameProfile(string pName)
		{
			foreach (var profile in profiles)
			{
				if (profile.name == pName)
					return profile;
			}

			return BodyModel.Default();
		}
	}
	
	[CreateAssetMenu(fileName = "StoreDefaultLiveFilters.Asset", menuName = "Studio/Stores/Default live filters", order = 2)]
	public class StoreDefaultLiveFilters : SourceStore
	{
		public SourcePersistorDefaultFilters persistor;
		public FiltersStaticList defaultLiveFilters;
		/// <summary>
		/// A runtime working copy created on first use by Init and refreshed from the persistor on
		/// every Get.
		/// </summary>
		FiltersStaticList currentDefaults;

		bool Save()
		{
			return persistor && persistor.Save(currentDefaults);
		}
		
		void Init()
		{
			if (!currentDefaults)
			{
				currentDefaults = ScriptableObject.CreateInstance<FiltersStaticList>();
			}
		}
		
		/// <summary>
		/// Reloads the working copy on each call. If the persistor fails to load, the list is reset
		/// to the configured defaultLiveFilters. Without a persistor the working copy is left as it
		/// is.
		/// </summary>
		public string[] Get()
		{
			Init();
			if (persistor && !persistor.Load(currentDefaults))
			{
				currentDefaults.defaultFilters.Clear();
				currentDefaults.defaultFilters.AddRange(defaultLiveFilters.defaultFilters);
			}

			return currentDefaults.DefaultFilters;
		}

		/// <summary>
		/// Reloads first, so the duplicate check and the save work on the persisted list. A filter
		/// that is already present is neither added nor saved.
		/// </summary>
		public void Add(string filter)
		{
			Get();

			if (!currentDefaults.defaultFilters.Contains(filter))
			{
				currentDefaults.defaultFilters.Add(filter);
				Save();
			}
		}
		public void Remove(string filter)
		{
			Get();
			if (currentDefaults.defaultFilters.Contains(filter))
			{
				currentDefaults.defaultFilters.Remove(filter);
				Save();
			}
		}
	}

	[CreateAssetMenu(fileName = "StoreRecMetaFile.Asset", menuName = "Studio/Stores/Rec meta file", order = 2)]
	public class StoreRecMetaFile : SourceStore
	{
		public SourcePersistorMetaFile persistor;
		
		/// <summary>
		/// When a persistor is set, the log line reads profile.filters, so profile and its filters
		/// must not be null.
		/// </summary>
		public bool Save(string path, RecMetaFile profile)
		{
			if (persistor)
			{
				Debug.Log("Saving metafile " + path + ", " + profile.filters.Count);
				return persistor.Save(path, profile);
			}
			return false;
		}
		
		/// <summary>
		/// Without a persistor an empty RecMetaFile is returned instead of null.
		/// </summary>
		public RecMetaFile Load(string path)
		{
			if (persistor)
			{
				return persistor.Load(path);
			}

			return new RecMetaFile();
		}
	}
	
	[CreateAssetMenu(fileName = "StoreSolution.Asset", menuName = "Studio/Stores/Solution", order = 2)]
	public class StoreSolution : SourceStore
	{
		public StudioEventSolution OnSolutionCreated;
		public SourcePersistorSolution persistor;
		public StudioSettingsVariable settings;

		public string SettingsPath
		{
			get
			{
				// Settings are always read from and written to this one file in the persistent
				// data folder.
				return CrossPlatform.PathPersistentData("projects.ssproj");
			}
		}
		
		public bool Store()
		{
			if (persistor && persistor.Save(SettingsPath, settings.Value))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Loading replaces the value of the shared settings variable, so every reader of settings
		/// sees the result. Without a persistor a new StudioSettings is returned and the variable
		/// is not touched.
		/// </summary>
		public StudioSettings Load()
		{
			if (persistor)
			{
				settings.Value = persistor.Load(SettingsPath);
				return settings.Value;
			}

			return new StudioSettings();
		}

		/// <summary>
		/// Returns null without a persistor. OnSolutionCreated gets whatever object the persistor
		/// returned.
		/// </summary>
		public Solution CreateSolution(string fullpath)
		{
			if (persistor)
			{
				var solution = persistor.CreateSolution(SettingsPath, fullpath, settings.Value);
				if (OnSolutionCreated)
				{
					OnSolutionCreated.Raise(solution);
				}
				return solution;
			}
			return null;
		}

		/// <summary>
		/// Marks the solution as deleted, removes its folder if it exists, drops it from the
		/// settings list and saves the settings. The result of Store is ignored.
		/// </summary>
		public void DeleteSolution(Solution solution)
		{
			solution.deleted = true;

			if (System.IO.Directory.Exists(solution.path))
			{
				CrossPlatform.DeleteFolder(solution.path);
			}

			settings.Value.solutions.Remove(solution);
			Store();
		}
	}

	[CreateAssetMenu(fileName = "StoreBodyModel.Asset", menuName = "Studio/Stores/Project File", order = 2)]
	public class StoreSolutionProject : SourceStore
	{
		public SourcePersistorProjectFile persistor;
		public StudioEventSolutionProject OnStoreProjectFile;

		public bool Store(Solution solution, ProjectFile projectFile)
		{
			if (persistor && persistor.Save(solution, projectFile))
			{
				if (OnStoreProjectFile)
				{
					OnStoreProjectFile.Raise(solution, projectFile);
				}
				return true;
			}
			return false;
		}

		public string LookupProjectFile(Solution solution)
		{
			if (persistor)
			{
				return persistor.LookupProjectFile(solution);
			}

			return string.Empty;
		}

		/// <summary>
		/// Without a persistor a default project file is built. Its name comes from the solution
		/// folder's file name, and its export folder is the path separator followed by Export.
		/// </summary>
		public ProjectFile Load(Solution solution)
		{
			if (persistor)
			{
				return persistor.Load(solution);
			}
			else
			{
				var pf = new ProjectFile();
				pf.projectName = CrossPlatform.Filename(solution.path);
				pf.exportFolder = CrossPlatform.pathSeperator + "Export";
				return pf;
			}
		}
	}

	/// <summary>
	/// Scene component that holds the active warehouse in a static field. Get works only while one
	/// is enabled, because OnDisable clears I.
	/// </summary>
	public class StoreWarehouse : MonoBehaviour
	{
		static StoreWarehouse I;

		[SerializeField]
		SourceStore[] stores;

		WarehouseDictionary<SourceStore> dict = new WarehouseDictionary<SourceStore>();

		void OnEnable()
		{
			I = this;
		}

		void OnDisable()
		{
			I = null;
		}

		void Awake()
		{
			// Keys come from runtime types, so Get<T> finds a store only when T is exactly its
			// class and not a base class. Two stores of the same class make the dictionary Add
			// throw.
			dict.Clear();
			foreach (var store in stores)
			{
				dict.Set(store.GetType(), store);
			}
		}

		public static T Get<T>() where T : SourceStore
		{
			return I.dict.Get<T>();
		}
	}
	
	[CreateAssetMenu(fileName = "StoreWiFiPresets.Asset", menuName = "Studio/Stores/WiFi presets", order = 2)]
	public class StoreWiFiPresets : SourceStore
	{
		public SourcePersistorWiFiPresets persistor;
		
		public bool Save(Usb.WifiPresets wifiPresets)
		{
			return persistor && persistor.Save(wifiPresets);
		}

		/// <summary>
		/// Without a persistor the presets passed in are left untouched.
		/// </summary>
		public void Load(Usb.WifiPresets wifiPresets)
		{
			if (persistor)
			{
				 persistor.Load(wifiPresets);
			}
		}
	}
	
}

/// <summary>
/// Maps a type to one value of H by exact type; Get&lt;T&gt; throws UnityException when T has no
/// entry.
/// </summary>
public class WarehouseDictionary<H>
{
	bool init;
	Dictionary<System.Type, H> dict = new Dictionary<System.Type, H>();

	public T Get<T>() where T : H
	{
		var typeOfT = typeof(T);
		if (dict.ContainsKey(typeOfT))
		{
			return (T) dict[typeOfT];
		}
		else
		{
			throw new UnityEngine.UnityException("Type not in warehouse");
		}
	}

	/// <summary>
	/// The key is the static type T, which can differ from the runtime type of store; adding the
	/// same key twice throws.
	/// </summary>
	public void Set<T>(T store) where T : H
	{
		dict.Add(typeof(T), store);
	}

	/// <summary>
	/// A type that is neither H nor derived from H is ignored without notice; a duplicate key
	/// throws from Dictionary.Add.
	/// </summary>
	public void Set<T>(System.Type type, T store) where T : H
	{
		if (type.IsSubclassOf(typeof(H)) || type == typeof(H))
		{
			dict.Add(type, store);
		}
	}

	public void Unset<T>() where T : H
	{
		if (dict.ContainsKey(typeof(T)))
		{
			dict.Remove(typeof(T));
		}
	}

	public void Clear()
	{
		dict.Clear();
	}
}
