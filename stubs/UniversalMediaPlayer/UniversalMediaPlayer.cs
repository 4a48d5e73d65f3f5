// Stands in for Universal Media Player: holds the path, play state and position set on it; decodes and shows nothing.
using UnityEngine;

public class UniversalMediaPlayer : MonoBehaviour
{
    public string Path { get; set; } = "";
    public bool IsPlaying { get; private set; }
    public float Position { get; set; }

    public void Play() { IsPlaying = !string.IsNullOrEmpty(Path); }
    public void Pause() { IsPlaying = false; }

    public void Stop()
    {
        IsPlaying = false;
        Position = 0f;
    }
}
