/*
 * Toggles the renderer's visibility on toggleKey, except while KeyState.KeyEdit is set.
 */
using Jalvorix;
using UnityEngine;

public class RendererToggle : MonoBehaviour
{
    public Renderer toggler;
    public KeyCode toggleKey;

    void Update()
    {
        if (!KeyState.KeyEdit && Input.GetKeyDown(toggleKey))
        {
            toggler.enabled = !toggler.enabled;
        }
    }
}
