/*
 * While auto is on and the audio plays, shows go once playback passes atTime and hides it once
 * playback passes atTime2, with Invert swapping shown and hidden; toggleKey flips auto.
 */
using UnityEngine;

public class EventOnAudioTime : MonoBehaviour
{
    public AudioSource _audio;

    public float atTime=1;
    public float atTime2 = 2;

    public bool happen;
    public bool happen2;

    public GameObject go;
    public bool auto;

    public KeyCode toggleKey;
    public bool Invert;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (!Jalvorix.KeyState.KeyEdit && Input.GetKeyDown(toggleKey))
        {
            auto = !auto;
        }

        if ( auto && _audio.isPlaying)
        {
            // happen and happen2 record which side of each time playback is on, so go changes only
            // when a threshold is crossed, including backwards when the clip is scrubbed or loops.
            if (!happen) {
                {
                    if (_audio.time > atTime)
                    {
                        happen = true;
                        go.SetActive(!Invert?happen:!happen);
                    }
                }
            }
            else
            {
                if (_audio.time < atTime)
                {
                    happen = false;
                    go.SetActive(!Invert?happen: !happen);
                }

            }


            if (!happen2)
            {
                if (_audio.time > atTime2)
                {
                    happen2 = true;
                    go.SetActive(Invert?happen2:!happen2);
                }
            }
            else
            {
                // Dropping back below atTime2 only clears the flag, so go stays as it is until
                // playback crosses atTime or atTime2 again.
                if (_audio.time < atTime2)
                {
                    happen2 = false;
                }
            }
        }

    }
}
