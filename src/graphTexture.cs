/*
 * Draws a scrolling line graph into a point-filtered texture: plot sets one pixel per value in the
 * current column, and advance moves to the next column, clears it and uploads the pixels. drawGUI
 * shifts the texture coordinates by the current column so the graph appears to scroll.
 */
using UnityEngine;

public partial class graphTexture {
    Texture2D _texture;
    int step;
    float min, max;
    public float val;
    Color[] clearline;
    Color background;

    private float tileX {
        // Column as a fraction of the width; for example, step 64 on width 256 gives 0.25.
        get { return 1.0f / _texture.width*step; }
    }
    public Vector3 textureOffset {
        get { return new Vector2(tileX, 0.0f); }
    }

    public graphTexture() {
        Init();
    }

    public graphTexture(int w, int h, float _min, float _max, Color bg) {
        Init(w, h, _min, _max, bg);
    }

    public void Init() {
        Init(256, 64, -1, 1, Color.clear);
    }

    public void Init(int w, int h, float _min, float _max, Color bg) {
        min = _min;
        max = _max;
        _texture = new Texture2D(w, h, TextureFormat.ARGB32, false);
        _texture.filterMode = FilterMode.Point;
        background = bg;
        // One background colour per row, so it fills exactly the 1-by-height column that advance
        // clears.
        clearline = new Color[_texture.height];
        for (int i = 0; i < clearline.Length; i++) {
            clearline[i] = background;
        }
        step = 0;
    }

    public Texture2D texture {
        get {
            return _texture;
        }
        set {
            _texture = value;
        }
    }

    public void plot(float value, Color color) {
        // InverseLerp clamps to 0–1, so rows run from 1 to height-1; for example, height 64 and
        // value 0 between -1 and 1 gives row 32.
        _texture.SetPixel(step, Mathf.FloorToInt(Mathf.InverseLerp(min, max, value)*(_texture.height-2) + 1), color);
    }

    public void advance() {
        // Wraps the column to 0 after width-1.
        step = Mathf.FloorToInt(Mathf.Repeat(step + 1, _texture.width));
        _texture.SetPixels(step, 0, 1, _texture.height, clearline);
        // Plotted pixels appear only after this upload.
        _texture.Apply();
    }

    public void setMinMax(float newMin, float newMax, bool scale = false) {
        if (scale) {
        }
        min = newMin;
        max = newMax;
    }

    void Start() {
        background = Color.white;
        background.a = 0.0f;
        Init(256, 128, -1, 1, Color.clear);
    }

    public void Kill() {
        Object.Destroy(_texture);
    }

    void Update() {
        plot(Mathf.Sin(Time.time), Color.red);
        plot(Mathf.Sin(Time.time+1), Color.green);
        plot(Mathf.Sin(Time.time+2), Color.blue);
    }

    void FixedUpdate() {
        advance();
    }

    Rect rectOffset {
        get { return new Rect(textureOffset, Vector2.one); }
    }

    public void drawGUI(Rect rect) {
        GUI.DrawTextureWithTexCoords(rect, _texture, rectOffset);
    }

    void OnGUI() {
        drawGUI(new Rect(10, 10, 256, 128));
    }
}
