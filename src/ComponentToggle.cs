/*
 * Flips the linked MonoBehaviour's enabled flag when toggleKey is pressed outside
 * KeyState.KeyEdit, and frees and shows the cursor on every flip.
 */
using Jalvorix;
using UnityEngine;

public class ComponentToggle : MonoBehaviour
{
    public MonoBehaviour monobehaviour;
    public KeyCode toggleKey;
    // Update is called once per frame

    void Update()
    {
        if (!KeyState.KeyEdit && Input.GetKeyDown(toggleKey))
        {
            monobehaviour.enabled = !monobehaviour.enabled;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
    }
}
