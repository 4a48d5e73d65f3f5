// Stand-in for the Unity engine: audio holds its settings and plays nothing; TextAsset holds its text.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get { return false; } }
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text ?? ""; }
        public string text { get; }
    }
}
