/*
 * Fills an Image from empty to full over time, looping unless once is set, and starts again from
 * empty whenever the object is re-enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Loader : MonoBehaviour
{
    public bool once;
    Image filler;
    public float speed = 10;

    void Start()
    {
        filler = GetComponent<Image>();
        filler.fillAmount = 0;
    }
    private void OnEnable()
    {
        // On the first enable this runs before Start, so filler is still null and Start does the
        // reset.
        if (filler)
        {
            filler.fillAmount = 0;
        }
    }
    void Update()
    {
        // With speed 10 the image fills in a tenth of a second.
        filler.fillAmount += Time.deltaTime * speed;
        if (!once && filler.fillAmount >= 1)
        {
            // Once full, this sends the fill back to its start so the animation loops.
            filler.fillAmount = 1 - filler.fillAmount;
        }
    }
}
