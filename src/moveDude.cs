/*
 * toggler flips go; t then slides toward 1 or 0 at speed per second and places this object between
 * pos1 and pos2, so a speed of 0.5 crosses in two seconds.
 */
using Jalvorix;
using UnityEngine;

public class moveDude : MonoBehaviour
{
    public Transform pos1;
    public Transform pos2;
    public float speed;

    public bool go;
    float t;

    public KeyCode toggler;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(!KeyState.KeyEdit && Input.GetKeyDown(toggler))
        {
            go =! go;
        }
        t = Mathf.Clamp01(t + (go?1:-1) * Time.deltaTime * speed);

        transform.position = Vector3.Lerp(pos1.position, pos2.position, t);
    }
}
