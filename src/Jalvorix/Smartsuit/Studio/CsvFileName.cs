/*
 * Lets the user pick an export folder with the native folder browser. When the folder lies inside
 * the solution path, it is saved on the current project file relative to that path; otherwise it
 * is saved as given. It then stores the project and publishes the folder as the shared export
 * filename. Because Update copies the shared filename into the text field each frame, the "Export"
 * text set in Start is overwritten at once.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public class CsvFileName : MonoBehaviour 
	{
		public SolutionReference currentSolution;
		public ProjectFileReference currentProjectFile;
		public InputField field;

		void Start () {
			field.text = "Export";
		}
		
		public void ChangeFileName()
		{
			// The browser opens at the project's current full export folder. A null or empty
			// result changes nothing, whatever the success flag says.
			NativeFileBrowser.I.SelectFolder((success,folder)=>{
                if(!string.IsNullOrEmpty(folder))
                {
                    if (folder.StartsWith(currentSolution.Value.path))
                    {
                        // For example, solution path /a/sol and folder /a/sol/out give /out, with
                        // the leading separator kept.
                        currentProjectFile.Value.exportFolder = folder.Substring(currentSolution.Value.path.Length);
                    }
                    else
                    {
                        currentProjectFile.Value.exportFolder = folder;
                    }
                    StoreWarehouse.Get<StoreSolutionProject>().Store(currentSolution.Value,currentProjectFile.Value);
                    CloneExportOptions.filename = folder;
                }
				
			}, SolutionUtils.FullExportFolder(currentSolution.Value, currentProjectFile.Value));
		}
        void Update()
        {
            // The field only mirrors the shared value; typing into it is replaced on the next
            // frame.
            field.text = CloneExportOptions.filename;
        }
    }
}
