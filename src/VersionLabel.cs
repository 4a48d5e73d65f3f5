/*
 * Fills the required Text component on start with the studio version string.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionLabel : MonoBehaviour
{
    void Start()
    {
        var text = GetComponent<Text>();
        text.text = Jalvorix.Studio.SmartsuitStudioVersion.Version;
    }
}
