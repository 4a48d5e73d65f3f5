/*
 * Keeps the chosen solution, its project file and its export folder in step, and prepares the
 * studio at startup. Start adds OnSelectedSolutionChange as a listener on the selected-solution
 * variable. It then loads the stored solutions, profiles and WiFi presets, applies the saved
 * graphics quality, seeds the demo project and profile once, and starts the suit listener as soon
 * as its receiver exists. Each selection change loads that solution's project file, recounts its
 * recordings and stores them, then raises OnSelectSolution. After port-range and graphics-quality
 * settings change, they are applied again through the settings event.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit;
using Jalvorix.Smartsuit.Studio;
using Jalvorix.Smartsuit.Usb;
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Studio {
	/// <summary>
	/// Scene component that owns the selected solution, keeps its project file and export folder in
	/// step, loads the WiFi presets, starts the suit listener and seeds the demo project and profile on
	/// first run.
	/// </summary>
	public class SolutionManager : MonoBehaviour {
		#region IEventHandle
		[SerializeField] StudioEventSolution OnNewSolution;
  		[SerializeField] StudioEventSolution OnDeleteSolution;
		[SerializeField] StudioEventSolution OnSelectSolution;

		#endregion
		#region Serialization

		[SerializeField] ProjectFileReference currentProjectFile;
		[SerializeField] StudioSettingsVariable studioSettings;
		[SerializeField] WifiPresets wifiPresets;
		#endregion
		#region Singleton
		public static SolutionManager I;

		public SolutionManager()
		{
		}
		#endregion

		/// <summary>
		/// Reads the new selection from selectedSolution.Value and compares it with the cached
		/// _selectedSolution, to tell a real switch from a repeated change.
		/// </summary>
		public void OnSelectedSolutionChange(Solution value) {
			Debug.Log("Something changed!!");
			bool isNewSolution = false;
			// A switch counts as new when nothing was cached, when the new value is null, or when
			// the paths differ. In that case the old file and directory selection is cleared and
			// any raw playback is unloaded.
			if (_selectedSolution == null || selectedSolution.Value == null || _selectedSolution.path != selectedSolution.Value.path) {
				selectedFile.Value = string.Empty;
				selectedDirectory.Value = string.Empty;

				if(RawPlayback.PlayingS)
					RawPlayback.UnloadPlayback();

				isNewSolution = true;
			}
			
			// The cache is set before the null check, so clearing the selection also clears the
			// cache, and the next non-null pick is treated as new.
			_selectedSolution = selectedSolution.Value;
			if(_selectedSolution == null)
				return;
				
			// The project file must be loaded first, because UpdateProjectStatistics writes its
			// recount into currentProjectFile.Value and stores it straight back.
			currentProjectFile.Value = StoreWarehouse.Get<StoreSolutionProject>().Load(_selectedSolution);
			UpdateProjectStatistics();
			Debug.LogWarning("Loaded currentProjectFile!" + currentProjectFile.Value.exportFolder);

			if(OnSelectSolution != null)
				OnSelectSolution.Raise(_selectedSolution);

			// if solution has changed, check if selectedDirectory isn't an export folder
		    // and choose a proper one if needed
			if (isNewSolution) {
				string[] dirs = Directory.GetDirectories(_selectedSolution.path);
           
				if (dirs.Length > 0) {
					selectedDirectory.Value = dirs[0];
                
					// Example: folders sol/Export and sol/scene-1 with export folder "/Export". If
					// FullExportFolder yields the same string as dirs[0], scene-1 is preselected.
					if (selectedDirectory.Value == SolutionUtils.FullExportFolder(selectedSolution.Value, currentProjectFile.Value) && dirs.Length > 1) {
						// if it's an export folder and we have more project folders, select another one
						selectedDirectory.Value = dirs[1];
					} else {
						// if it's not, we don't want to preselect a folder
						selectedDirectory.Value = string.Empty;
					}
				} else {
					// empty solution folder, no folders to select
					selectedDirectory.Value = string.Empty;
				}
			}

			// if there is no export folder yet, create one
			if (!Directory.Exists(SolutionUtils.FullExportFolder(selectedSolution.Value, currentProjectFile.Value))) {
				// This runs on every selection change, not only on new ones, and CreateDirectory
				// also creates any missing parent folders.
				Directory.CreateDirectory(SolutionUtils.FullExportFolder(selectedSolution.Value, currentProjectFile.Value));
			}
		}


		private Solution _sandbox;
		/// <summary>
		/// Built on first read with a path named "sandbox" under persistent data; only the Solution
		/// object is made, no folder.
		/// </summary>
		public Solution Sandbox {
			get {
				if(_sandbox == null) {
					_sandbox = new Solution {
						path = CrossPlatform.PathPersistentData("sandbox")
					};
				}

				return _sandbox;
			}
		}

		private void Awake() {
			// Set in Awake so it is in place before any Start runs, including this class's own
			// Start.
			I = this;
		}

		Solution _selectedSolution;
		public SolutionReference selectedSolution;
		string _selectedDirectory;

		[SerializeField] StringVariable selectedDirectory;
		[SerializeField] StringVariable selectedFile;

		string _selectedFile;

		void Start() {
			selectedSolution.variable.OnChange.AddListener(OnSelectedSolutionChange);
			// load solutions of Jalvorix Studio
			StoreWarehouse.Get<StoreSolution>().Load();
			StoreWarehouse.Get<StoreBodyModel>().LoadProfiles();
			StoreWarehouse.Get<StoreWiFiPresets>().Load(wifiPresets);
			StartCoroutine(WaitAndStartSocket());
			// The stored quality counts from one, while Unity's level index counts from zero: the
			// default 3 selects level 2. The true argument also applies the costly changes.
			QualitySettings.SetQualityLevel(SolutionSettingsManager.GetInt(SolutionSettingsManager.Setting.studio_int_graphics_quality) - 1, true);
			PrepareForFirstUse();
			SolutionSettingsManager.OnSettingChange += SolutionSettingsManager_OnSettingChange;
		}

		/// <summary>
		/// Accepts "start-end" or a single port. "14041-14045" listens on 14041 to 14045,
		/// "14050-14045" becomes 14050 to 14050, and "14043" gives 14043 to 14043.
		/// </summary>
		private void SolutionSettingsManager_OnSettingChange(SolutionSettingsManager.Setting setting, object value) {
			if(setting == SolutionSettingsManager.Setting.studio_port_range) {
				// Fallback when parsing throws. Listening is restarted after the try either way,
				// and a start that was parsed before the throw is kept.
				int start = 14041;
				int end = 14041;
				try {
					if(value.ToString().Contains("-")) {
						start = int.Parse(value.ToString().Split('-')[0]);
						end = int.Parse(value.ToString().Split('-')[1]);
					} else {
						start = int.Parse(value.ToString());
						end = int.Parse(value.ToString());
					}
	
					if(start > end)
						end = start;
				} catch (System.Exception e) {
					Debug.LogError("Failed to parse port range : " + e.Message + "\n" + e.StackTrace);
				}

				SmartsuitReceiver.I.RestartListening(start, end);
			} else if(setting == SolutionSettingsManager.Setting.studio_int_graphics_quality) {
				QualitySettings.SetQualityLevel(SolutionSettingsManager.GetInt(SolutionSettingsManager.Setting.studio_int_graphics_quality) - 1, true);
			} 
		}

		/// <summary>
		/// Yields one frame at a time until the receiver's static instance exists, then parses the
		/// stored range the same way as the setting handler.
		/// </summary>
		private IEnumerator WaitAndStartSocket() {
			while(SmartsuitReceiver.I == null)
				yield return null;

			int portRangeStart = 14041;
			int portRangeEnd = 14041;
			try {
				if(SolutionSettingsManager.GetString(SolutionSettingsManager.Setting.studio_port_range).Contains("-")) {
					portRangeStart = int.Parse(SolutionSettingsManager.GetString(SolutionSettingsManager.Setting.studio_port_range).Split('-')[0]);
					portRangeEnd = int.Parse(SolutionSettingsManager.GetString(SolutionSettingsManager.Setting.studio_port_range).Split('-')[1]);
				} else {
					portRangeStart = int.Parse(SolutionSettingsManager.GetString(SolutionSettingsManager.Setting.studio_port_range));
					portRangeEnd = int.Parse(SolutionSettingsManager.GetString(SolutionSettingsManager.Setting.studio_port_range));
				}

				if(portRangeStart > portRangeEnd)
					portRangeEnd = portRangeStart;

			} catch (System.Exception e) {
				Debug.LogError("Failed to parse port range : " + e.Message + "\n" + e.StackTrace);
			}
			
			SmartsuitReceiver.I.RestartListening(portRangeStart, portRangeEnd);
		}
		
		public bool IsKnownSolution(string solutionPath) {
			// Exact string comparison against the paths in the studio settings' solution list.
			foreach (var item in studioSettings.Value.solutions) {
				if(item.path == solutionPath)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Each part is guarded by its own PlayerPrefs flag, which is set before any work is done,
		/// so each part runs at most once for the stored preferences, even if creation throws.
		/// </summary>
		private void PrepareForFirstUse() {
			if(PlayerPrefs.GetInt("FirstUseProject1", 0) == 0) {
				Debug.LogWarning("Creating Demo Project");
				PlayerPrefs.SetInt("FirstUseProject1", 1);
				bool createFirstProject = true;
				if(IsKnownSolution(CrossPlatform.Path(SolutionUtils.defaultProjectPath, "SmartsuitDemo"))) {
					Debug.LogWarning("There is already a demo project");
					createFirstProject = false;
				}

				if(createFirstProject) {
					var solution = StoreWarehouse.Get<StoreSolution>().CreateSolution(CrossPlatform.Path(SolutionUtils.defaultProjectPath, "SmartsuitDemo"));

					Directory.CreateDirectory(CrossPlatform.Path(solution.recordingsPath, "scene-1"));
					int numOfRecordings = 0;
					// Copies the bundled recordings from streaming assets into scene-1. A file
					// such as take.srec_meta is saved as take.srec.meta beside its recording.
					// FileInfo.CopyTo without overwrite fails when the target already exists.
					foreach (string file in Directory.GetFiles(CrossPlatform.PathStreaming("Studio", "DefaultRecordings"))) {
						var info = new FileInfo(file);
						Debug.LogWarning("Copying file: " + info.FullName + " into scene-1 ");
						if (info.Extension == StudioExtensions.Recording) {
							numOfRecordings++;
							info.CopyTo(CrossPlatform.Path(solution.recordingsPath, "scene-1", info.Name));
						}

						if (info.Extension == StudioExtensions.Recording + "_meta") {
							info.CopyTo(CrossPlatform.Path(solution.recordingsPath, "scene-1", info.Name.Replace("_meta", ".meta")));
						}
					}

					// The leading separator makes "Export" relative to the solution folder once
					// SolutionUtils.FullExportFolder resolves it.
					var projectFile = new ProjectFile { projectName = "SmartsuitDemo", exportFolder = CrossPlatform.pathSeperator + "Export", numOfRecordings = numOfRecordings };
					StoreWarehouse.Get<StoreSolutionProject>().Store(solution, projectFile);
				}
			} else {
				Debug.LogWarning("Demo Project already created once...");
			}

			if(PlayerPrefs.GetInt("FirstUseProfile1", 0) == 0) {
				PlayerPrefs.SetInt("FirstUseProfile1", 1);
				bool createProfile = true;
				foreach (var item in StoreWarehouse.Get<StoreBodyModel>().profiles) {
					if(item.name == "DemoProfile") {
						Debug.LogWarning("There is already a demo profile");
						createProfile = false;
						break;
					}
				}

				if(createProfile) {
					var profile = BodyModel.Default();
					profile._Color = new Color32(0x00, 0x8A, 0x98, 0xFF);
					profile.TotalHeight = Mathf.Abs(profile.TotalHeight);
					profile.name = "DemoProfile";
					StoreWarehouse.Get<StoreBodyModel>().Add(profile);
				}
			} else {
				Debug.LogWarning("Default profile has already been created once...");
			}
		}

		/// <summary>
		/// Counts the recording files in every folder below the recordings path and saves the
		/// total. Needs both a selected solution and a loaded project file.
		/// </summary>
		public void UpdateProjectStatistics() {
			currentProjectFile.Value.numOfRecordings = Directory.GetFiles(selectedSolution.Value.recordingsPath, "*" + StudioExtensions.Recording, SearchOption.AllDirectories).Length;
			StoreWarehouse.Get<StoreSolutionProject>().Store(selectedSolution.Value, currentProjectFile.Value);
			Debug.Log("Updating project statistics... " + currentProjectFile.Value.numOfRecordings);
		}

		/// <summary>
		/// Gives every recording without a sidecar an empty RecMetaFile: scene-1/take.srec gets
		/// scene-1/take.srec.meta. Existing meta files are left as they are.
		/// </summary>
		public void ImportSolution(Solution solution) {
			var files = Directory.GetFiles(solution.recordingsPath, "*" + StudioExtensions.Recording, SearchOption.AllDirectories);
			foreach (var file in files) {
				var info = new FileInfo(file + ".meta");
				if (!info.Exists)
					StoreWarehouse.Get<StoreRecMetaFile>().Save(info.FullName, new RecMetaFile());
			}
		}
	}
}
