/*
 * Logs mouse down, drag and up on this object, tagged with the axis it is set to.
 */
using JalvorixEditor;
using UnityEngine;

public class MoveTool : MonoBehaviour
{
    public enum MoveAxis
    {
        AXIS_X,
        AXIS_Y,
        AXIS_Z
    }

    public MoveAxis axis;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Unity calls OnMouseDown only when the press lands on this object's collider. OnMouseDrag
    /// then repeats every frame while the button stays held, and OnMouseUp follows on release.
    /// </summary>
    private void OnMouseDown()
    {
        if (Physics.Raycast(CameraNavigation.I.navCamera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
        {
            Transform hitObject = hit.transform;
            if (hit.transform.gameObject == gameObject)
            {
            }
        }

        Debug.Log("Down : " + axis);
    }

    private void OnMouseDrag()
    {
        Debug.Log("Drag : " + axis);
        if (Physics.Raycast(CameraNavigation.I.navCamera.ScreenPointToRay(Input.mousePosition), out RaycastHit hit))
        {
            Transform hitObject = hit.transform;
            if (hit.transform.gameObject == gameObject)
            {
            }
        }
    }

    private void OnMouseUp()
    {
        Debug.Log("Up : " + axis);
    }

}
