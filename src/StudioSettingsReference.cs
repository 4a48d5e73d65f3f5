/*
 * Serializable VariableReference subclass that pairs StudioSettings values with
 * StudioSettingsVariable assets.
 */
using Jalvorix.Studio;

[System.Serializable]
public class StudioSettingsReference : VariableReference<StudioSettings, StudioSettingsVariable>{}
