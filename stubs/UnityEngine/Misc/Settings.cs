// Stand-in for the Unity engine: Screen, Cursor and QualitySettings; there is no window, they hold what is set.
namespace UnityEngine
{
    /// <summary>
    /// Screen, Cursor and QualitySettings only store values: the screen size starts at 1920x1080
    /// whatever the display is, and setting a resolution or a quality level changes nothing else.
    /// </summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        static bool fullScreen = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum CursorLockMode { None, Locked, Confined }
    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
        // The cursor image last set (null: the system arrow), kept and not drawn.
        public static Texture2D texture { get; private set; }
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { Cursor.texture = texture; }
    }

    public enum ShadowQuality { Disable, HardOnly, All }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }
    public enum ShadowProjection { CloseFit, StableFit }
    public enum AnisotropicFiltering { Disable, Enable, ForceEnable }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

    // Starts at the values of Unity's highest default level.
    public static class QualitySettings
    {
        const int levels = 6; // Very Low, Low, Medium, High, Very High, Ultra
        static int level = levels - 1;

        /// <summary>
        /// Only the clamped index is kept: in Unity a new level also applies that level's settings,
        /// but here every property below keeps its value.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, levels - 1); }

        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; } = 2;
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.ForceEnable;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static float shadowDistance { get; set; } = 150f;
        public static float shadowNearPlaneOffset { get; set; } = 3f;
        public static int shadowCascades { get; set; } = 4;
        public static int pixelLightCount { get; set; } = 4;
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        public static float lodBias { get; set; } = 2f;
        public static int maximumLODLevel { get; set; }
        public static int masterTextureLimit { get; set; }
        public static int maxQueuedFrames { get; set; } = 2;
        public static int particleRaycastBudget { get; set; } = 4096;
        public static int asyncUploadTimeSlice { get; set; } = 2;
        public static int asyncUploadBufferSize { get; set; } = 16;
        public static bool billboardsFaceCameraPosition { get; set; } = true;
        public static bool realtimeReflectionProbes { get; set; } = true;
        public static bool softParticles { get; set; } = true;
        public static bool softVegetation { get; set; } = true;
    }
}
