/*
 * Mirrors the static CloneExportOptions.hierarchy flag onto a UI toggle each frame;
 * ToggleHierarchy writes user changes back.
 */
namespace Jalvorix.Smartsuit.Studio {

using UnityEngine;
using UnityEngine.UI;

public class HierarchyBtn : MonoBehaviour
{
    private Toggle toggle;

    private void Start ()
    {
        toggle = GetComponent<Toggle>();
    }

    private void Update()
    {
        // Enabled only for BVH, CSV or unknown formats; when locked the stored value still shows.
        toggle.interactable = ExportPanel.I.format == ExportPanel.ExportFormat.EF_BVH || ExportPanel.I.format == ExportPanel.ExportFormat.EF_UNKNOWN || ExportPanel.I.format == ExportPanel.ExportFormat.EF_CSV;
        toggle.isOn         = CloneExportOptions.hierarchy;
    }

    public void ToggleHierarchy(bool val)
    {
        CloneExportOptions.hierarchy = val;
    }
}

}
