/*
 * Variable asset that holds StudioSettings, created from the Studio/Variables/Studio settings
 * menu.
 */
using Jalvorix.Studio;
using UnityEngine;


[CreateAssetMenu(fileName = "StudioSettingsVariable.Asset", menuName = "Studio/Variables/Studio settings", order = 0)]
public class StudioSettingsVariable : Variable<StudioSettings>{}
