/*
 * Shows the file extension for the export panel's current format in a UI Text, rechecked every
 * frame.
 */
namespace Jalvorix.Smartsuit.Studio {

using UnityEngine;
using UnityEngine.UI;

public class ExporterExtension : MonoBehaviour
{
    private Text text;

    private void Start ()
    {
        text = GetComponent<Text>();
    }

    private void Update()
    {
        switch (ExportPanel.I.format)
        {
            case ExportPanel.ExportFormat.EF_FBX:
                text.text = ".fbx";
                break;
            case ExportPanel.ExportFormat.EF_BVH:
                text.text = ".bvh";
                break;
            case ExportPanel.ExportFormat.EF_CSV:
                text.text = ".csv";
                break;
            // Any other format leaves the last shown extension in place instead of clearing it.
            default:
                break;
        }
    }
}

}
