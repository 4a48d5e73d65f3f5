/*
 * Moves this object by keyboard and mouse. Held keys slide it along its own axes at speed units
 * per second, a mouse drag places it relative to where the drag began, and the noise and wave keys
 * add jitter and a sideways swing. The reset key returns it to its Start position, and an
 * on-screen panel tunes the rates. Every key is ignored while KeyState.KeyEdit is set.
 */
using Jalvorix;
using UnityEngine;

public partial class moveInput : MonoBehaviour
{
    public float speed = 1;
    Vector3 start, curstart, posstart;
    public float wavelength = 1;
    public float wavetime = 1;
    public float noisesize = 1;
    public KeyCode reset;
    public KeyCode left;        
    public KeyCode right;
    public KeyCode forward;
    public KeyCode back;
    public KeyCode up;
    public KeyCode down;
    public KeyCode mousekey;
    public KeyCode doNoise;
    public KeyCode doWave;

    /// <summary>
    /// True while the mouse key was held on the previous frame, so a drag's starting points are
    /// taken only on its first frame.
    /// </summary>
    bool cur;
    // Start is called before the first frame update
    void Start()
    {
        start = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        if (!KeyState.KeyEdit && Input.GetKeyDown(reset))
        {
            transform.position = start;
        }

        if (!KeyState.KeyEdit && Input.GetKey(left))
        {
            transform.position -= transform.right*Time.deltaTime*speed;
        }
        if (!KeyState.KeyEdit && Input.GetKey(right))
        {
            transform.position += transform.right * Time.deltaTime * speed;
        }

        if (!KeyState.KeyEdit && Input.GetKey(up))
        {
            transform.position += transform.up * Time.deltaTime * speed;
        }
        if (!KeyState.KeyEdit && Input.GetKey(down))
        {
            transform.position -= transform.up * Time.deltaTime * speed;
        }
        if (!KeyState.KeyEdit && Input.GetKey(forward))
        {
            transform.position += transform.forward * Time.deltaTime * speed;
        }
        if (!KeyState.KeyEdit && Input.GetKey(back))
        {
            transform.position -= transform.forward * Time.deltaTime * speed;
        }
        if (!KeyState.KeyEdit && Input.GetKey(mousekey))
        {
            if (!cur)
            {
                curstart = Input.mousePosition;
                posstart = transform.position;
            }
            // The offset is in world axes at 0.1 units per pixel: dragging 50 pixels up moves the
            // object 5 units up, dragging right moves it toward -x, and Shift keeps only the
            // horizontal part.
            var v = curstart - Input.mousePosition;
            if (!KeyState.KeyEdit && Input.GetKey(KeyCode.LeftShift))
            {
                v.y = 0;
            }
            else {
                v.y = -v.y;
            }
            // This assigns an absolute position, so key movement from this frame is overwritten
            // while dragging; the noise and wave below still apply on top.
            transform.position = posstart + (v*0.1f);

            cur = true;
        }
        else {
            cur = false;
        }

        if (!KeyState.KeyEdit && Input.GetKey(doNoise))
        {
            // Added to the current position each frame, so this jitter and the wave offset below
            // accumulate rather than returning to a base position.
            transform.position = transform.position + Random.insideUnitSphere* noisesize;
            
        }

        if (!KeyState.KeyEdit && Input.GetKey(doWave))
        {
            transform.position = transform.position + transform.right * Mathf.Sin(Time.time* wavetime)* wavelength;
            
        }
    }

    private void OnGUI()
    {
        GUILayout.BeginArea(new Rect(10, 10, 200, 500));
        GUILayout.Label("Speed");
        speed = GUILayout.HorizontalSlider(speed,0.01f,5);
        GUILayout.Label("Noise "+doNoise.ToString());
        noisesize = GUILayout.HorizontalSlider(noisesize, 0.01f, 0.5f);
        GUILayout.Label("Wave " + doWave.ToString());
        wavelength = GUILayout.HorizontalSlider(wavelength, 0.01f, 1f);
        wavetime = GUILayout.HorizontalSlider(wavetime, 1f, 50f);
        GUILayout.EndArea();
    }
}
