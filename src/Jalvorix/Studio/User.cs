/*
 * Keeps one User component reachable through current. If no User has run Awake, current creates
 * one on a new GameObject on first access, with token and version read from PlayerPrefs. loggedIn
 * holds only while the token is non-empty and expireDate lies in the future. A coroutine sends GET
 * requests built from a key-value dictionary and reports either the response text or the error
 * through a callback.
 */
using Jalvorix.Studio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Studio {
	public class User : MonoBehaviour {
		static User usr;

		public string token;
		public DateTime expireDate;
		public int version;
		public bool guest;
		public string username;

		private delegate void OnRequestDone(bool success, string result);

		public static User current {
			get {
				if(usr == null)
					usr = LoadUser();

				return usr;
			}
		}

		/// <summary>
		/// Reads through current, not through this instance. LoadUser sets expireDate to now, so a
		/// freshly loaded user is logged out until a later expiry is set.
		/// </summary>
		public bool loggedIn { get { return (!string.IsNullOrEmpty(current.token) && (current.expireDate - DateTime.Now).TotalSeconds > 0); } }

		void Awake() {
			// Awake replaces any cached instance with this component and loads its saved token
			// and version.
			usr = this;
			token = PlayerPrefs.GetString("token", string.Empty);
			version = PlayerPrefs.GetInt("version", 1);
		}

		private static User LoadUser() {
			User userInfo = new GameObject("User").AddComponent<User>();
			userInfo.token = PlayerPrefs.GetString("token", string.Empty);
			userInfo.expireDate = DateTime.Now;
			userInfo.version = PlayerPrefs.GetInt("version", 1);
			return userInfo;
		}

		public void LoginAsGuest() {
			current.token = string.Empty;
			current.guest = true;
		}

		public void Login(string username, string password) {
			this.username = username;
			token = "faketoken";
			expireDate = new DateTime(2030, 1, 1);
			guest = false;
		}

		public void TruckBehavior() {
		}

		/// <summary>
		/// Each pair is appended as key=value&amp;, so {a:1, b:2} requests url?a=1&amp;b=2&amp;.
		/// Yielding the WWW waits for completion, and an empty error string means success.
		/// </summary>
		IEnumerator SendRequestEnum(string url, Dictionary<string, string> data, User.OnRequestDone onDone) {
			StringBuilder strBldr = new StringBuilder();
			foreach (var item in data) {
				strBldr.Append(item.Key).Append("=").Append(item.Value).Append("&");
			}

			WWW www = new WWW(url + "?" + strBldr.ToString());
			yield return www;

			if(string.IsNullOrEmpty(www.error)) {
				if(onDone != null)
					onDone(true, www.text);
			} else {
				Debug.LogError("XDB request Failed : " + url + "?" + strBldr.ToString() + "\n" + www.error);
				if(onDone != null)
					onDone(false, www.error);
			}
		}

		public void ValidateToken() {

		}
	}
}
