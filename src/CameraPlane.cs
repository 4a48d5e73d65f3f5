/*
 * When doit is on, keeps this object one unit above pivot and turned toward targetCam every frame;
 * P flips doit unless KeyState.KeyEdit is set.
 */
using UnityEngine;

public class CameraPlane : MonoBehaviour
{
    [SerializeField] Camera targetCam;
    [SerializeField] Transform pivot;
    public bool doit;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (doit)
        {
            this.transform.position = pivot.position + Vector3.up;

            this.transform.LookAt(targetCam.transform.position);
        }

        if (!Jalvorix.KeyState.KeyEdit && Input.GetKeyDown(KeyCode.P))
        {
            doit = !doit;
        }
    }
}
