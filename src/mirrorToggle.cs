/*
 * A single scene-wide toggle for the mirror image effect: the first instance claims Instance and
 * later ones disable themselves. The toggle key flips the static mirrored flag and the effect
 * together.
 */
using UnityStandardAssets.ImageEffects;
using UnityEngine;


public class mirrorToggle : MonoBehaviour
{

    MirrorImage image;
    static public bool mirrored = false;

    public static mirrorToggle Instance;
    public KeyCode toggleKey = KeyCode.Backspace;
    // Start is called before the first frame update
    void Start()
    {        
        if(Instance != null)
        {
            Debug.Log("Mirrorception!");
            enabled = false;
            return;
        }
        Instance = this;

        image = GetComponent<MirrorImage>();
        if (image == null)
        {
            // Added disabled so the view starts unmirrored, matching the initial false value of
            // mirrored.
            image = gameObject.AddComponent<MirrorImage>();
            image.shader = Shader.Find("Hidden/MirrorImage Effect");
            image.enabled = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Ignored while Jalvorix.KeyState.KeyEdit is true.
        if (!Jalvorix.KeyState.KeyEdit
            && Input.GetKeyDown(toggleKey))
            toggle();
    }

    public void toggle()
    {
        mirrored = !mirrored;
        image.enabled = mirrored;
    }

    public void set(bool enable)
    {
        mirrored = enable;
        image.enabled = enable;

    }
}
