/*
 * ScreenShotTimer starts a countdown, and Update fades the renderer's colour while it runs. Once
 * it ends, OnPostRender reads the rendered frame, saves it as a JPG under persistentDataPath and
 * shows it on the renderer.
 */
using System.IO;
using UnityEngine;

public class TakeScreenShot : MonoBehaviour
{
    bool scr;
    public int pictureNumber;
    Texture2D image;
    public Renderer _renderer;
    public float time = 8;
    float timer = 8;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (timer > 0)
        {
            timer -= Time.deltaTime;
        }
        if (scr)
        {
            // t is timer/time, so the colour goes from red at 1 to yellow at 0. For example, time
            // 8 and timer 2 give t 0.25.
            _renderer.material.color = Color.Lerp(Color.yellow, Color.red, (1 / time) * timer);
        }
    }

    public void ScreenShotTimer()
    {
        timer = time;
        scr = true;
        _renderer.material.color = Color.Lerp(Color.white, Color.red, Random.value);
    }

    void OnPostRender()
    {
        // Clearing scr limits each ScreenShotTimer call to a single capture.
        if (scr && timer <= 0)
        {
            scr = false;
            string filename = "Jalvorix" + pictureNumber + ".png";
            filename = "jalvorix" + pictureNumber + ".JPG";

            // Each capture increments the number, so the next file gets a new name.
            pictureNumber++;

            // Builds a new texture per capture at the current screen size. ReadPixels then copies
            // the frame just rendered.
            image = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            image.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, false);
            image.Apply();

            byte[] bytes = image.EncodeToJPG();
            File.WriteAllBytes(Application.persistentDataPath + "/" + filename, bytes);
            _renderer.material.mainTextureScale = new Vector2(1, 1);
            _renderer.material.mainTexture = image;
            _renderer.material.color = Color.Lerp(Color.white, Color.green, Random.value);

            Debug.Log("Click " + Application.persistentDataPath);
        }
    }
}
