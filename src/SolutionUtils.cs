using Jalvorix;
using Jalvorix.Studio;
using System.IO;

public class SolutionUtils {
	/// <summary>
	/// An export folder that starts with the path separator is taken relative to the solution:
	/// "/Export" becomes solution.path joined with "Export", unless it is an existing folder as
	/// written (one chosen outside the solution, where absolute paths start with the separator too).
	/// Any other value, including empty, is returned unchanged.
	/// </summary>
	public static string FullExportFolder(Solution solution, ProjectFile projectFile) {
        if (projectFile.exportFolder.Length > 0 && projectFile.exportFolder[0] == CrossPlatform.pathSeperator && !Directory.Exists(projectFile.exportFolder)) {
			string projectPath = projectFile.exportFolder.Substring(1);

			return CrossPlatform.Path(solution.path, projectPath);
		} else {
			return projectFile.exportFolder;
		}
	}

	public static void InitSolution(Solution solution) {
		if (!Directory.Exists(solution.path))
			Directory.CreateDirectory(solution.path);
	}

	public static string defaultProjectPath { 
		get { return CrossPlatform.Path(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments, System.Environment.SpecialFolderOption.Create), "SmartsuitStudioProjects"); }
	}
}
