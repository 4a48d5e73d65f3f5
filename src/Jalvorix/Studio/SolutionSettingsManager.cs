/*
 * Stores studio settings in PlayerPrefs, each keyed by the name of its Setting enum member, with
 * typed defaults kept in SettingDefaults. Setters write the value and then raise OnSettingChange,
 * which SolutionManager uses to apply the port range and graphics quality again. Getters look up
 * the default first and throw SettingsManagerException when it is missing or has a different type,
 * so every setting that is read needs a default entry of the matching type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Jalvorix.Studio {
	public static class SolutionSettingsManager {
		/// <summary>
		/// Member names are the PlayerPrefs keys, so renaming a member orphans its stored value.
		/// no_setting sits at 999, outside the run of normal values.
		/// </summary>
		public enum Setting {
			studio_setting_floor,
			studio_setting_poorDataDisplay,
			studio_forward_ip,
			studio_forward_port,
			studio_forward,
			studio_country,
			studio_city,
			studio_forward_type,
			studio_port_range,
			studio_characters,
			studio_debug,
			studio_internal,
			studio_forward_port_command,
			studio_first_time_local_settings,
			studio_advanced_playback,
			studio_magnetic_bubbles,
			studio_actors_start_invisible,
			studio_bool_audio,
			studio_bool_poor_data_warning,
			studio_bool_first_time_walkthrough,
			browser_lock,
			studio_int_graphics_quality,
			studio_bool_graphics_auto_quality,
			studio_string_rest_service_api_key,
			studio_bool_web_command_server,
			studio_int_web_command_server_port,
			//add_new_above

			no_setting = 999
		};

		/// <summary>
		/// The runtime type of a default decides which getter accepts it. studio_port_range holds a
		/// string, so only GetString reads it, while the 0/1 flags work with both GetInt and
		/// GetBool.
		/// </summary>
		private static Dictionary<Setting, object> SettingDefaults = new Dictionary<Setting, object> { 
            { Setting.studio_setting_floor, 0 },
            { Setting.studio_setting_poorDataDisplay, 1 },
            { Setting.studio_forward_ip, "127.0.0.1"},
            { Setting.studio_forward_port, 14043},
            { Setting.studio_forward, 0},
            { Setting.studio_country, "Denmark"},
            { Setting.studio_city, "København"},
            { Setting.studio_forward_type, 0},
            { Setting.studio_port_range, "14041"},
            { Setting.studio_characters, 0},
            { Setting.studio_debug, 0},
            { Setting.studio_internal, 0},
            { Setting.studio_forward_port_command, 4000},
            { Setting.studio_first_time_local_settings, 0},
            { Setting.studio_advanced_playback, 0},
            { Setting.studio_magnetic_bubbles, 0},
            { Setting.studio_actors_start_invisible, 0},
            { Setting.studio_bool_audio, 1},
            { Setting.studio_bool_poor_data_warning, 1},
            { Setting.studio_bool_first_time_walkthrough, 0},
            { Setting.browser_lock, 1},
			{ Setting.studio_int_graphics_quality, 3},
			{ Setting.studio_bool_graphics_auto_quality, 0},
			{ Setting.studio_string_rest_service_api_key, "1234"},
			{ Setting.studio_bool_web_command_server, 0},
			{ Setting.studio_int_web_command_server_port, 14051},
			//add_new_above
        };
		public delegate void OnSettingDel(Setting setting, object value);
		/// <summary>
		/// Raised after the write with the setting and its new value; SetBool passes 1 or 0 as an
		/// int.
		/// </summary>
		public static event OnSettingDel OnSettingChange;

		#region Setters
		public static void SetString(Setting setting, string value) {
            PlayerPrefs.SetString(setting.ToString(), value);
			if(OnSettingChange != null)
				OnSettingChange(setting, value);
		}

		public static void SetInt(Setting setting, int value) {
            PlayerPrefs.SetInt(setting.ToString(), value);
			if(OnSettingChange != null)
				OnSettingChange(setting, value);
		}

		public static void SetFloat(Setting setting, float value) {
            PlayerPrefs.SetFloat(setting.ToString(), value);
			if(OnSettingChange != null)
				OnSettingChange(setting, value);
		}

		public static void SetBool(Setting setting, bool value) {
            PlayerPrefs.SetInt(setting.ToString(), value ? 1 : 0);
			if(OnSettingChange != null)
				OnSettingChange(setting, value ? 1 : 0);
		}
		#endregion

		#region Existance, Getters

		/// <summary>
		/// Checks if setting has a flag valueField - Return true if setting is whitelisted
		/// </summary>
		public static bool HasSpecialSetting(Setting setting) {
			// no_setting always passes. A missing key is first written as 0, which also fires
			// OnSettingChange, and the result is true only when the stored int equals 1988.
			if(setting == Setting.no_setting)
				return true;

			if(!HasSetting(setting))
				SetInt(setting, 0);

			return GetInt(setting) == 1988;
		}

		public static bool HasSetting(Setting setting) {
			return PlayerPrefs.HasKey(setting.ToString());
		}

		/// <summary>
		/// Falls back to the default while the key is unset; for example, studio_port_range reads
		/// "14041" until it is written.
		/// </summary>
		public static string GetString(Setting setting) {
			if(SettingDefaults.ContainsKey(setting)) {
				if(SettingDefaults[setting].GetType() == typeof(string))
					return PlayerPrefs.GetString(setting.ToString(), (string)SettingDefaults[setting]);
				else
					throw new SettingsManagerException("Default value for setting " + setting.ToString() + " is not of type string, but " + SettingDefaults[setting].GetType().ToString());
			} else
				throw new SettingsManagerException("Default value for setting " + setting.ToString() + " doesn't exist");
		}

		/// <summary>
		/// True only for a stored 1; 0, 2 or any other value reads as false.
		/// </summary>
		public static bool GetBool(Setting setting) {
			if(SettingDefaults.ContainsKey(setting)) {
				if(SettingDefaults[setting].GetType() == typeof(int))
					return PlayerPrefs.GetInt(setting.ToString(), (int)SettingDefaults[setting]) == 1;
				else
					throw new SettingsManagerException("Default value for setting " + setting.ToString() + " is not of type int, but " + SettingDefaults[setting].GetType().ToString());
			} else
				throw new SettingsManagerException("Default value for setting " + setting.ToString() + " doesn't exist");
		}

		public static int GetInt(Setting setting) {
			if(SettingDefaults.ContainsKey(setting)) {
				if(SettingDefaults[setting].GetType() == typeof(int))
					return PlayerPrefs.GetInt(setting.ToString(), (int)SettingDefaults[setting]);
				else
					throw new SettingsManagerException("Default value for setting " + setting.ToString() + " is not of type int, but " + SettingDefaults[setting].GetType().ToString());
			} else
				throw new SettingsManagerException("Default value for setting " + setting.ToString() + " doesn't exist");
		}

		/// <summary>
		/// Needs a default whose type is exactly float, such as 3f. An int default such as 3 fails
		/// the type check and throws.
		/// </summary>
		public static float GetFloat(Setting setting) {
			if(SettingDefaults.ContainsKey(setting)) {
				if(SettingDefaults[setting].GetType() == typeof(float))
					return PlayerPrefs.GetFloat(setting.ToString(), (float)SettingDefaults[setting]);
				else
					throw new SettingsManagerException("Default value for setting " + setting.ToString() + " is not of type float, but " + SettingDefaults[setting].GetType().ToString());
			} else
				throw new SettingsManagerException("Default value for setting " + setting.ToString() + " doesn't exist");
		}
		#endregion
	}
}
