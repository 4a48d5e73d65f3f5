/*
 * Plays the RawImage's texture, which must be a MovieTexture.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayTutorial : MonoBehaviour
{
    public void PlayTutorialVideo()
    {
        ((MovieTexture)GetComponent<RawImage>().texture).Play();
    }
}
