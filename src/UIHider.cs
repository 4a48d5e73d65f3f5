using UnityEngine;

public class UIHider : MonoBehaviour
{
    public Behaviour component;
    public KeyCode toggleKC;
    // Start is called before the first frame update

    void Start()
    {
        // The toggled component should sit on this same GameObject; a mismatch is only logged.
        if(component.gameObject != this.gameObject)
        {
            Debug.LogError("Bad ref", this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(toggleKC))
        {
            // Flips the component's enabled state on each key press.
            component.enabled = !component.enabled;
        }
    }
}
