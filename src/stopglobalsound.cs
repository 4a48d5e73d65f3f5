using UnityEngine;

public class stopglobalsound : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // Stops the global audio once when this object starts.
        globalAudio.StopSound();
    }
}
