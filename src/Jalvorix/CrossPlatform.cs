/*
 * Path helpers built on Unity's standard folders, plus deletion and unique naming. Every piece is
 * joined and split with the platform's directory separator, and the '/' in Unity's paths is
 * converted to it. On Windows, deletion sends items to the recycle bin; on other platforms it
 * deletes them outright. The unique-name helpers list the target folder through IOWarehouse's
 * IStudioDirectory and raise a numeric "-N" suffix until no entry matches.
 */
using System;
using System.Text;

namespace Jalvorix
{
	public class CrossPlatform
	{
		/// <summary>
		/// Path, SplitPath, ParentFolder and Filename all use this one character, so paths given
		/// with '/' must first be converted, as ParentFolderWithFix and the Path* helpers do.
		/// </summary>
		public static readonly char pathSeperator = System.IO.Path.DirectorySeparatorChar;

		public static string PersistentDataPath { get { return PathPersistentData (); } }
		public static string TempPath { get { return PathTemp (); } }
		public static string StreamingPath { get { return PathStreaming (); } }
		public static string DataPath { get { return PathData (); } }

		public static bool DeleteFolder (string path)
		{
			// The recycle bin is Windows only; elsewhere the folder is deleted.
			if (!OperatingSystem.IsWindows ()) { System.IO.Directory.Delete (path, true); return true; }
			// On Windows the result is whatever SendPathToRecycleBin reports. The other branch
			// reports true, because Directory.Delete signals failure by throwing.
			return WindowsExtensions.SendPathToRecycleBin (path);
		}

		public static bool DeleteFile (string path)
		{
			if (!OperatingSystem.IsWindows ()) { System.IO.File.Delete (path); return true; }
			return WindowsExtensions.SendPathToRecycleBin (path);
		}

		public static void OpenInExplorer (string path)
		{
			// There is no file explorer to show here: the folder is logged.
			if (!OperatingSystem.IsWindows ()) { UnityEngine.Debug.Log ("Folder: " + path); return; }
			System.Diagnostics.Process.Start (path);
		}


		// We have to deal with the possibility of File and Directory being in the same folder.
		public static string MakeUniqueName (string newname, params string[] path)
		{
			string fullpath = Path (path);

			string rootname = newname;
			int ruller = 0;

			string newstring;
			// A trailing numeric "-N" is split off so counting resumes from N. For example,
			// "take-3" becomes root "take" and is tried first as "take-3", then "take-4". A
			// non-numeric tail such as "a-b" keeps the whole name, so its first collision yields
			// "a-b-1".
			if (rootname.Contains ("-")) {
				int firstind = rootname.LastIndexOf ("-");
				string ntempname = rootname.Substring (0, firstind);
				string temp = rootname.Substring (firstind + 1);
				int result;
				if (int.TryParse (temp, out result)) {
					rootname = ntempname;
					ruller = result;
					newstring = $"{rootname}-{ruller}";
				} else {
					newstring = rootname;
				}
			} else {
				newstring = rootname;
			}


			// The listing is fetched again on every pass. The loop ends only when no directory
			// name equals the candidate exactly, and the comparison is case-sensitive.
			while (true) {
				// try to find a folder in the folder
				bool needToFind = true;
				// Only directory names are compared here; files in the folder are not checked.
				foreach (var directory in IOWarehouse.Get<IStudioDirectory> ().GetDirectories (fullpath)) {
					if (directory.Name == newstring) {
						needToFind = false;
					}
				}
				if (needToFind) {
					break;
				}
				ruller++;
				newstring = $"{rootname}-{ruller}";
			}
			return newstring;
		}

		public static string MakeUniqueFileName (string filename, string extension, params string[] path)
		{
			string fullpath = Path (path);

			string rootname = filename;
			int ruller = 0;

			string newstring;

			// The suffix is read from the name without its extension. Dots are stripped from the
			// extension, so ".fbx" and "fbx" both give "clip.fbx". If "clip-2.fbx" exists,
			// "clip-2" becomes "clip-3.fbx".
			if (rootname.Contains ("-")) {
				int firstind = rootname.LastIndexOf ("-");
				string ntempname = rootname.Substring (0, firstind);
				string temp = rootname.Substring (firstind + 1);
				int result;
				if (int.TryParse (temp, out result)) {
					rootname = ntempname;
					ruller = result;
					newstring = $"{rootname}-{ruller}.{extension.Replace (".", string.Empty)}";
				} else {
					newstring = $"{rootname}.{extension.Replace (".", string.Empty)}";
				}
			} else {
				newstring = $"{rootname}.{extension.Replace (".", string.Empty)}";
			}



			while (true) {
				// try to find a file in the folder
				bool needToFind = true;

				foreach (var file in IOWarehouse.Get<IStudioDirectory> ().GetFiles (fullpath)) {
					if (file.Name == newstring) {
						needToFind = false;
					}
				}

				if (needToFind) {
					break;
				}
				ruller++;
				newstring = $"{rootname}-{ruller}.{extension.Replace (".", string.Empty)}";
			}
			return newstring;
		}

		/// <summary>
		/// Drops as many leading characters as basepath has, without checking that it is a prefix.
		/// For example, "C:\a\b" with base "C:\a" gives "\b", keeping the leading separator.
		/// </summary>
		public static string RelativePath (string fullpath, string basepath)
		{
			return fullpath.Substring (basepath.Length);
		}

		public static void OpenInExplorer (string path, string selectedFile)
		{
			throw new NotImplementedException ("Please use OpenInExplorer(string path) instead.");
		}

		/// <summary>
		/// Appends each piece followed by a separator, then trims the last separator: ("a","b")
		/// gives "a&lt;sep&gt;b". With no pieces, the length would become -1, which throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static string Path (params string[] path)
		{
			StringBuilder sb = new StringBuilder ();

			foreach (var item in path) {

				sb.Append (item).Append (pathSeperator);

			}

			sb.Length -= 1;
			return sb.ToString ();
		}

		public static string[] SplitPath (string fullpath)
		{
			return fullpath.Split (pathSeperator);
		}

		/// <summary>
		/// The Unity folder always comes first, so calling this with no pieces returns that folder
		/// itself.
		/// </summary>
		public static string PathPersistentData (params string[] path)
		{
			string[] a = new string[(path.Length + 1)];
			a [0] = UnityEngine.Application.persistentDataPath.Replace ('/', pathSeperator);
			Array.Copy (path, 0, a, 1, path.Length);
			return Path (a);
		}

		public static string PathData (params string[] path)
		{
			string[] a = new string[(path.Length + 1)];
			a [0] = UnityEngine.Application.dataPath.Replace ('/', pathSeperator);
			Array.Copy (path, 0, a, 1, path.Length);
			return Path (a);
		}

		public static string PathTemp (params string[] path)
		{
			string[] a = new string[(path.Length + 1)];
			a [0] = UnityEngine.Application.temporaryCachePath.Replace ('/', pathSeperator);
			Array.Copy (path, 0, a, 1, path.Length);
			return Path (a);
		}

		public static string PathStreaming (params string[] path)
		{
			string[] a = new string[(path.Length + 1)];
			a [0] = UnityEngine.Application.streamingAssetsPath.Replace ('/', pathSeperator);
			Array.Copy (path, 0, a, 1, path.Length);
			return Path (a);
		}

		public static string ParentFolder (string path)
		{
			// Rebuilds every segment except the last: "a<sep>b<sep>c" gives "a<sep>b", and a
			// trailing separator only removes the empty last segment. A path without any separator
			// leaves the builder empty, and the trim then throws.
			string[] splitter = path.Split (new char[] { pathSeperator });
			StringBuilder sb = new StringBuilder ();
			for (int i = 0; i < splitter.Length - 1; i++) {
				sb.Append (splitter [i]).Append (pathSeperator);
			}
			sb.Length -= 1;
			return sb.ToString ();
		}

		public static string ParentFolderWithFix (string path)
		{
			path = path.Replace ('/', pathSeperator);
			return ParentFolder (path);
		}

		public static string Filename (string obj)
		{
			// Takes the last segment; a path ending in a separator yields an empty string.
			string[] split = obj.Split (pathSeperator);
			return split [split.Length - 1];
		}


		public static string Purename (string path)
		{
			string name = Filename (path);
			// Cuts at the last dot only: "take.v2.fbx" gives "take.v2", and ".hidden" gives an
			// empty string.
			if (name.Contains (".")) {
				int index = name.LastIndexOf ('.');
				return name.Substring (0, index);
			} else {
				return name;
			}
		}

	}
}
