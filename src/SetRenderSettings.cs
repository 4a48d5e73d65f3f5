/*
 * Stores a copy of the scene's fog, ambient light, skybox, halo and flare settings plus the main
 * camera background. It writes them back to RenderSettings whenever the component is enabled, and
 * both copying and applying are also on the component's context menu.
 */
using UnityEngine;

public partial class SetRenderSettings : MonoBehaviour {
    public bool fog;
	/// <summary>
	/// This field is private and not marked SerializeField, so Unity does not save it; until
	/// CopySettings runs it holds default(Color), and PasteSettings applies that.
	/// </summary>
	Color cameraBackground;
    public Color32 fogColor;
    public FogMode fogMode;
    public float fogDensity;
    public float fogStartDistance;
    public float fogEndDistance;

	public Color32 ambientLight;

	public Material skybox;

	public float haloStrength;
	public float flareStrength;

	void OnEnable() {
		PasteSettings();
	}

    [ContextMenu("Save Current Settings")]
    public void CopySettings() {
        fog = RenderSettings.fog;
        fogColor = RenderSettings.fogColor;
        fogMode = RenderSettings.fogMode;
        fogDensity = RenderSettings.fogDensity;
        fogStartDistance = RenderSettings.fogStartDistance;
        fogEndDistance = RenderSettings.fogEndDistance;

		ambientLight = RenderSettings.ambientLight;

		skybox = RenderSettings.skybox;

		haloStrength = RenderSettings.haloStrength;
		flareStrength = RenderSettings.flareStrength;

		// Needs a camera tagged MainCamera; otherwise Camera.main is null and this line throws.
		cameraBackground = Camera.main.backgroundColor;

	}

	[ContextMenu("Apply These Settings")]
	public void PasteSettings() {
		print("Rendersettings from " + transform.name);
        RenderSettings.fog = fog;
        RenderSettings.fogColor = fogColor;
        RenderSettings.fogMode = fogMode;
        RenderSettings.fogDensity = fogDensity;
        RenderSettings.fogStartDistance = fogStartDistance;
        RenderSettings.fogEndDistance = fogEndDistance;

		RenderSettings.ambientLight = ambientLight;

		RenderSettings.skybox = skybox;

		RenderSettings.haloStrength = haloStrength;
		RenderSettings.flareStrength = flareStrength;

		Camera.main.backgroundColor = cameraBackground;
	}
}
