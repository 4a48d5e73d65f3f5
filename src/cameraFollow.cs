/*
 * With toggleKey, switches between holding the camera at its start position and smoothly trailing
 * toFollow on X and Z. The trailing keeps the offset captured in Start and the camera's own
 * height.
 */
using UnityEngine;

public partial class CameraFollow : MonoBehaviour
{
	public Transform toFollow;
	public float followSpeed = 0.5f;
	public float maxSpeed = 10;
    public KeyCode toggleKey = KeyCode.T;
    private bool following = false;
	Vector3 originalPosition, posOffset, velocity;

	void Start () 
	{
		originalPosition = transform.position;
		posOffset = transform.position - toFollow.position;
        velocity = Vector3.zero;
	}
	void Update ()
	{
        // The toggle key is ignored while KeyState.KeyEdit is true.
        if(Jalvorix.KeyState.KeyEdit == false)
        {
            if (Input.GetKeyDown(toggleKey))
            {
                following = !following;
            }
        }

        if(following)
        {
            // followSpeed is SmoothDamp's smooth time in seconds and maxSpeed caps the speed.
            // velocity carries over between frames and is not reset on toggle.
            transform.position = Vector3.SmoothDamp(transform.position, new Vector3(toFollow.position.x + posOffset.x, transform.position.y, toFollow.position.z + posOffset.z), ref velocity, followSpeed, maxSpeed);
        }
        else
        {
            // Turning following off snaps back immediately.
            transform.position = originalPosition;
        }
    }
}
