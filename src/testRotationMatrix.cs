/*
 * Replays rows of a text asset as debug lines and a transform pose. Update scans from count to the
 * next row fromstring2 accepts and draws each three-value group from the origin. It poses the
 * transform from the first groups with y and z swapped, shows the row in uiText, then advances
 * count by speed and wraps it to 0.
 */
using Jalvorix;
using System;
using UnityEngine;
using UnityEngine.UI;

public class testRotationMatrix : MonoBehaviour
{
    string[] lines;
    public TextAsset text;
    public int count = 0;
    public int speed = 1;
    public float scale = 0.01f;
    float[] lastfloats;
    public Text uiText;
    public int samples = 1;
    void Start()
    {
        lines = text.text.Split('\n');                                          // read all txt lines
    }
    Color color(int n)
    {
        switch(n)
        {
            case 0: return Color.red;
            case 1: return Color.green;
            case 2: return Color.blue;
        }
        return Color.white;
    }
    Vector3[] vectors(float[] f)
    {
        // Integer division drops leftover values: 15 floats give 5 vectors, 7 would give 2.
        int len = f.Length / 3;
        int c = 0;
        Vector3[] v = new Vector3[len];

        for (int j = 0; j < len; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                v[j][i] = f[c];
                c++;
            }
        }
        return v;
    }
    bool fromstring2(string str,out float[] n)
    {
        string[] frags = str.Split(new char[] { ';' });
        // The array length is the field count minus 2, clamped to 0..15. Only rows of exactly 17
        // fields whose second field is "0x13" are accepted, giving 15 values, which is five
        // vectors.
        n = new float[Mathf.Clamp(frags.Length-2,0,15)];
        if (frags.Length == 17)
        {
            if (frags[1] == "0x13")
            {
                // Fields 2..16 fill all 15 values; unparsable fields stay zero.
                for (int i = 2; i < n.Length + 2; i++)
                {
                    int r;
                    if (int.TryParse(frags[i], out r))
                    {
                        // Fields are integers divided by 1000, so "1500" becomes 1.5. A field like
                        // "1.5" fails int.TryParse and stays 0.
                        n[i - 2] = int.Parse(frags[i]) / 1000f;
                    }
                }
                return true;
            }
            else
                return false;
        }
        else
            return false;
    }
    float[] fromstring(string str)
    {
        string[] frags = str.Split(new char[] { ',' });
        float[] fs = new float[frags.Length];
        for (var i = 0; i < fs.Length; i++)
        {
            fs[i] = float.Parse(frags[i]);
        }
        return fs;

    }
    Vector3 convert(Vector3 v)
    {
        return new Vector3(v.x, v.z, v.y);
    }
    void Update()
    {

        Quaternion q = Quaternion.identity;
        Vector3 v = Vector3.zero;
        bool found = false;
        // Each rejected row advances count by one, so one frame can pass many rows. If none is
        // accepted, count reaches lines.Length and the wrap below resets it.
        while (!found && count < lines.Length)                                        // try to find proper line
        {
           
            if(fromstring2(lines[count], out float[] floats))
            {
                Vector3[] vectors = this.vectors(floats);

                for (int j = 0; j < vectors.Length; j++)                                           // draw all data in the row
                {
                    Debug.DrawLine(Vector3.zero, vectors[j], color(j));
                }
                if (vectors.Length >= 2)
                {
                    transform.rotation = Quaternion.LookRotation(convert(vectors[1]), convert(vectors[2]));
                    transform.position = convert(vectors[0]) * scale;
                }
                found = true;
                lastfloats = floats;
            }
            else
                count++;
        }
        if (uiText)
        {
            string s = "F " + count + "\n";
            for (int i = 0; i < lastfloats.Length; i++)
            {
                s += lastfloats[i] + "\n";
            }
            uiText.text = s;
        }

        count+=speed;
        if (count >= lines.Length)
            count = 0;
    }
}
