using UnityEngine;

/// <summary>
/// The sound of the whole studio: StopSound silences every audio source in the scene.
/// </summary>
public static class globalAudio
{
    public static void StopSound()
    {
        foreach (var source in Object.FindObjectsOfType<AudioSource>())
            source.Stop();
    }
}
