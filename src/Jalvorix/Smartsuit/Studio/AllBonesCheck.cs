/*
 * Mirrors the static CloneExportOptions.onlyBones flag onto a UI toggle each frame; ToggleBones
 * writes user changes back.
 */
namespace Jalvorix.Smartsuit.Studio {

using UnityEngine;
using UnityEngine.UI;

public class AllBonesCheck : MonoBehaviour
{
    private Toggle toggle;

    private void Start ()
    {
        toggle = GetComponent<Toggle>();
    }

    private void Update()
    {
        // Interactable only for BVH or FBX; other formats still show the stored state.
        toggle.interactable = ExportPanel.I.format == ExportPanel.ExportFormat.EF_BVH || ExportPanel.I.format == ExportPanel.ExportFormat.EF_FBX;
        toggle.isOn         = CloneExportOptions.onlyBones;
    }

    public void ToggleBones(bool val)
    {
        CloneExportOptions.onlyBones = val;
    }
}
}
