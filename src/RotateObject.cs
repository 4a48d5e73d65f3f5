/*
 * Spins its object around its local Y axis at speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour {
    public float speed = 5;

    private void Update() {
        transform.Rotate(new Vector3(0, speed, 0) * Time.deltaTime);
    }
}
