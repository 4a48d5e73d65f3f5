/*
 * Panel that edits Unity's QualitySettings through dropdown, text and toggle controls. Showing the
 * panel and every Set method start InitEnum, which waits for the end of the frame and then copies
 * each current setting back into its control. The controls therefore show the value the engine
 * actually holds after a change. Each Set method reads one control, converts it to the setting's
 * type and writes it. Numeric text goes through int.Parse or float.Parse in the current culture.
 * Text that is not a number makes these throw, so the setting keeps its old value and no refresh
 * starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvorix;
using Jalvorix.Studio;
using UnityEngine.UI;

public class QualitySettingsPanel : StudioPanel
{
    /// <summary>
    /// Set in Awake; if several panels exist, it holds the last one to wake.
    /// </summary>
    public static QualitySettingsPanel I;
    
    public SelectInput vsyncInput;
    public SelectInput shadowsInput;
    public SelectInput shadowResInput;
    public SelectInput shadowProjInput;
    public SelectInput anisotropicFilteringInput;
    public SelectInput blendWeightsInput;
    public InputField shadowDistInput;
    public InputField shadowNearPlaneOffsetInput;
    public SelectInput shadowCascInput;
    public SelectInput antiAlizingInput;
    public InputField asyncUploadBufferSizeInput;
    public InputField asyncUploadTimeSliceInput;
    public InputField loadBiasInput;
    public InputField masterTextureLimitInput;
    public InputField maximumLODLevelInput;
    public InputField maxQueuedFramesInput;
    public InputField particleRaycastBudgetInput;
    public InputField pixelLightCountInput;
    public Toggle billboardsFaceCameraPositionInput;
    public Toggle realtimeReflectionProbesInput;
    public Toggle softParticlesInput;
    public Toggle softVegetationInput;

    private void Awake()
    {
        I = this;
    }

    private void Start()
    {
        // Starts hidden; ShowPanel brings it back and fills the controls.
        base.Start();

        HidePanel();
    }

    /// <summary>
    /// Re-reads every QualitySettings value into its control and logs each value it reads.
    /// </summary>
    IEnumerator InitEnum()
    {
        // The read-back runs at the end of the current frame, after the caller's change has been
        // written.
        yield return new WaitForEndOfFrame();
        
        Debug.Log($"VSyncInput {QualitySettings.vSyncCount}");
        // vSyncCount is used directly as the index, so index 0 means no sync and index 1 means one
        // sync per frame.
        vsyncInput.index = QualitySettings.vSyncCount;

        Debug.Log($"shadows {QualitySettings.shadows}");
        // Enum values map straight to indices, so the dropdown options must follow the enum's
        // order; the same holds for resolution, projection and anisotropic filtering.
        shadowsInput.index = (int)QualitySettings.shadows;

        Debug.Log($"shadowRes {QualitySettings.shadowResolution}");
        shadowResInput.index = (int)QualitySettings.shadowResolution;

        Debug.Log($"shadowProjInput {QualitySettings.shadowProjection}");
        shadowProjInput.index = (int)QualitySettings.shadowProjection;

        Debug.Log($"shadowDistnput {QualitySettings.shadowDistance}");
        // Numbers are written with ToString in the current culture, which matches the Parse calls
        // that read them back.
        shadowDistInput.text = QualitySettings.shadowDistance.ToString();

        Debug.Log($"shadowNearPlaneOffset {QualitySettings.shadowNearPlaneOffset}");
        shadowNearPlaneOffsetInput.text = QualitySettings.shadowNearPlaneOffset.ToString();

        Debug.Log($"shadowCascadesInput {QualitySettings.shadowCascades}");
        // Cascade counts 0, 2 and 4 become indices 0, 1 and 2; SetShadowCascades multiplies by 2
        // to go back.
        shadowCascInput.index = ((int)QualitySettings.shadowCascades) / 2;

        Debug.Log($"anisotropicInput {QualitySettings.anisotropicFiltering}");
        anisotropicFilteringInput.index = (int)QualitySettings.anisotropicFiltering;

        Debug.Log($"antialiasingInput {QualitySettings.antiAliasing}");
        // Sample counts 0, 2 and 4 become indices 0, 1 and 2, and 8 becomes index 4;
        // SetAntiAliasing doubles the index back.
        antiAlizingInput.index = QualitySettings.antiAliasing / 2;

        Debug.Log($"asyncuploadbufferInput {QualitySettings.asyncUploadBufferSize}");
        asyncUploadBufferSizeInput.text = QualitySettings.asyncUploadBufferSize.ToString();

        Debug.Log($"asyncuploadtimeInput {QualitySettings.asyncUploadTimeSlice}");
        asyncUploadTimeSliceInput.text = QualitySettings.asyncUploadTimeSlice.ToString();

        Debug.Log($"billboardsInput {QualitySettings.billboardsFaceCameraPosition}");
        billboardsFaceCameraPositionInput.isOn = QualitySettings.billboardsFaceCameraPosition;

        Debug.Log($"blendweightsInput {QualitySettings.blendWeights}");
        // The cast happens before the halving: OneBone (1) gives 0 by integer division, TwoBones
        // (2) gives 1 and FourBones (4) gives 2.
        blendWeightsInput.index = (int)QualitySettings.blendWeights / 2;

        Debug.Log($"lodBiasInput {QualitySettings.lodBias}");
        loadBiasInput.text = QualitySettings.lodBias.ToString();

        Debug.Log($"masterTextureLimitInput {QualitySettings.masterTextureLimit}");
        masterTextureLimitInput.text = QualitySettings.masterTextureLimit.ToString();

        Debug.Log($"maximumLODLevelInput {QualitySettings.maximumLODLevel}");
        maximumLODLevelInput.text = QualitySettings.maximumLODLevel.ToString();

        Debug.Log($"maxQueuedFramesInput {QualitySettings.maxQueuedFrames}");
        maxQueuedFramesInput.text = QualitySettings.maxQueuedFrames.ToString();

        Debug.Log($"particleRaycastBudgetInput {QualitySettings.particleRaycastBudget}");
        particleRaycastBudgetInput.text = QualitySettings.particleRaycastBudget.ToString();

        Debug.Log($"pixelLightCountInput {QualitySettings.pixelLightCount}");
        pixelLightCountInput.text = QualitySettings.pixelLightCount.ToString();

        Debug.Log($"realtimeReflectionProbesInput {QualitySettings.realtimeReflectionProbes}");
        realtimeReflectionProbesInput.isOn = QualitySettings.realtimeReflectionProbes;

        Debug.Log($"softParticlesInput {QualitySettings.softParticles}");
        softParticlesInput.isOn = QualitySettings.softParticles;

        Debug.Log($"softVegetationInput {QualitySettings.softVegetation}");
        softVegetationInput.isOn = QualitySettings.softVegetation;
    }

    public override void ShowPanel()
    {
        base.ShowPanel();
        
        // Moves the panel to its parent's origin before refreshing the controls.
        gameObject.GetComponent<RectTransform>().localPosition = Vector2.zero;
        StartCoroutine(InitEnum());
    }
    public void SetVSync()
    {
        // Writes the index unchanged; InitEnum then re-reads the value, so the control shows what
        // the engine kept.
        QualitySettings.vSyncCount = vsyncInput.index;
        
        StartCoroutine(InitEnum());
    }

    public void SetShadows()
    {
        // The index is cast straight to the enum; InitEnum maps it back the same way.
        QualitySettings.shadows = (ShadowQuality)shadowsInput.index;
        StartCoroutine(InitEnum());
    }

    public void SetShadowResolution()
    {
        QualitySettings.shadowResolution = (ShadowResolution)shadowResInput.index;
        StartCoroutine(InitEnum());
    }

    public void SetShadowProjection()
    {
        QualitySettings.shadowProjection = (ShadowProjection)shadowProjInput.index;
        StartCoroutine(InitEnum());
    }

    public void SetShadowDistance()
    {
        // If the text is not a number, float.Parse throws before the assignment, so the shadow
        // distance keeps its value.
        QualitySettings.shadowDistance = float.Parse(shadowDistInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetShadowNearPlaneOffset()
    {
        QualitySettings.shadowNearPlaneOffset = float.Parse(shadowNearPlaneOffsetInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetShadowCascades()
    {
        // Index 1 writes 2 cascades and index 2 writes 4.
        QualitySettings.shadowCascades = shadowCascInput.index * 2;
        StartCoroutine(InitEnum());
    }

    public void SetAnisotropicFiltering()
    {
        QualitySettings.anisotropicFiltering = (AnisotropicFiltering)anisotropicFilteringInput.index;
        StartCoroutine(InitEnum());
    }

    public void SetAntiAliasing()
    {
        // Index k writes 2k samples; for example, index 2 gives 4 and index 4 gives 8.
        QualitySettings.antiAliasing = antiAlizingInput.index * 2;
        StartCoroutine(InitEnum());
    }

    public void SetAsyncUploadBufferSize()
    {
        // int.Parse also rejects decimal text such as "2.5" and throws before the assignment.
        QualitySettings.asyncUploadBufferSize = int.Parse(asyncUploadBufferSizeInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetAsyncUploadSliceInput()
    {
        QualitySettings.asyncUploadTimeSlice = int.Parse(asyncUploadTimeSliceInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetBillboardsFaceCameraPositionInput()
    {
        // Toggle values pass straight through, so no parsing can fail here.
        QualitySettings.billboardsFaceCameraPosition = billboardsFaceCameraPositionInput.isOn;
        StartCoroutine(InitEnum());
    }

    public void SetBlendWeights()
    {
        // Indices 0, 1 and 2 give OneBone, TwoBones and FourBones, the inverse of the halving in
        // InitEnum.
        QualitySettings.blendWeights = (BlendWeights)(1 << blendWeightsInput.index);
        StartCoroutine(InitEnum());
    }

    public void SetLoadBias()
    {
        // lodBias takes fractions, so it uses float parsing, unlike the integer fields that
        // follow.
        QualitySettings.lodBias = float.Parse(loadBiasInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetMasterTextureLimit()
    {
        QualitySettings.masterTextureLimit = int.Parse(masterTextureLimitInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetMaximumLODLevelInput()
    {
        QualitySettings.maximumLODLevel = int.Parse(maximumLODLevelInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetMaxQueuedFrames()
    {
        QualitySettings.maxQueuedFrames = int.Parse(maxQueuedFramesInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetParticleRaycastBudget()
    {
        QualitySettings.particleRaycastBudget = int.Parse(particleRaycastBudgetInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetPixelLightCount()
    {
        QualitySettings.pixelLightCount = int.Parse(pixelLightCountInput.text);
        StartCoroutine(InitEnum());
    }

    public void SetRealtimeReflectionProbes()
    {
        QualitySettings.realtimeReflectionProbes = realtimeReflectionProbesInput.isOn;
        StartCoroutine(InitEnum());
    }

    public void SetSoftParticles()
    {
        QualitySettings.softParticles = softParticlesInput.isOn;
        StartCoroutine(InitEnum());
    }

    public void SetSoftVegetation()
    {
        QualitySettings.softVegetation = softVegetationInput.isOn;
        StartCoroutine(InitEnum());
    }
}
