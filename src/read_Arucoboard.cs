/*
 * Loads a board description (marker ids, each with four 3D corners) from text together with its
 * image, shows each marker as its own textured quad child, and can write the current, possibly
 * moved, quads back out. ReadBoard parses the text into Markers and the bounds used for UVs, and
 * buildObjects turns Markers into child objects, replacing any earlier ones. Through OnGUI, Write
 * board serializes the children, frames them with the child camera, and a coroutine grabs the
 * screen at the end of the frame into outBoardImg. Save board writes both results to disk, and
 * Apply board reloads from them.
 */
using UnityEngine;

public partial class read_Arucoboard : MonoBehaviour
{
    public TextAsset Board_yml;
    public Texture2D Board_img;
    public bool DrawLabels;
    public Texture2D outBoardImg;
    /// <summary>
    /// Stays empty until writeBoard sets it; Apply board checks its length.
    /// </summary>
    string outfile = string.Empty;
    private Bounds bound;
    Bounds outbound;

    //get number of markers, create marker
    private static char[] markersplitter = { ' ', ']', '[', ',', ':', '{', '}', '\n', '\r' };
    Camera myCamera;
    Transform[] objectMarkers;
    public ArucoMarker[] Markers;
    public partial struct ArucoMarker { public int id; public Vector3[] corners; }
    bool skipgui;
    void Awake()
    {
        // Without both assets the component is disabled, so Start and OnGUI never run.
        if (Board_yml == null || Board_img == null)
        {
            this.enabled = false;
            return;
        }
    }

    // Use this for initialization
    void Start()
    {
        // ReadBoard must come first, as buildObjects reads the Markers and bound it sets.
        ReadBoard();
        buildObjects();
    }

    void DrawMarker()
    {
        if (Markers != null && Markers.Length > 0)
        {
            foreach (var marker in Markers) DrawMarker(marker);
        }
    }

    void DrawMarker(ArucoMarker marker)
    {
        for (int i = 0; i < 4; i++)
        {
            // Repeat(i + 1, 4) wraps corner 3 back to corner 0, closing the outline.
            Debug.DrawLine(marker.corners[i] / 100, marker.corners[(int)Mathf.Repeat(i + 1, 4)] / 100, Color.red);
        }
    }


    /// <summary>
    /// Maps each axis to 0..1 between min and max: with min x 200 and max x 300, x 250 gives 0.5;
    /// InverseLerp clamps, and an axis where min equals max gives 0.
    /// </summary>
    Vector3 mCornerToUV(Vector3 corner, Vector3 min, Vector3 max)
    {
        Vector3 ret = Vector3.zero;
        for (int i = 0; i < 3; i++)
        {
            ret[i] = Mathf.InverseLerp(min[i], max[i], corner[i]);
             
        }
        return ret;
    }
    void buildObjects()
    {
        int len = Markers.Length;
        Vector3 min = bound.min;
        Vector3 max = bound.max;
        int[] tris = { 0, 1, 2, 2, 3, 0 };
        // Destroys the children from an earlier build so Apply board replaces them instead of
        // adding a second set.
        if (objectMarkers!=null && objectMarkers.Length > 0)
        {
            for(int i=0; i<objectMarkers.Length; i++)
            {
                if (objectMarkers[i] != null)
                    Object.DestroyImmediate(objectMarkers[i].gameObject);
            }

        }

        Transform[] newObjectMarkers = new Transform[len];
        for (int i = 0; i < len; i++)
        {
            GameObject go = new GameObject("Marker:" + Markers[i].id);
            go.transform.SetParent(this.transform, false);
            // The object sits at corner 0 in this object's frame and its vertices are relative to
            // it, so each marker can be moved on its own. writeBoard maps them back through the
            // transform.
            go.transform.localPosition = Markers[i].corners[0];
            Mesh mesh = new Mesh();
            mesh.name = "marker:" + Markers[i].id;
            int[] newtriangles = new int[6];
            //Mesh 
            Vector3[] verts = new Vector3[4];
            Vector2[] uvs = new Vector2[4];
            Vector3[] normals = new Vector3[4];
            for (int j = 0; j < 4; j++)
            {
                verts[j] = Markers[i].corners[j] - Markers[i].corners[0];
                normals[j] = Vector3.back;
                uvs[j] = mCornerToUV(Markers[i].corners[j],min, max);
                // v is flipped, so the largest y in the bounds gets v 0.
                uvs[j].y = 1 - uvs[j].y;
            }
            for (int j = 0; j < 6; j++)
            {
                newtriangles[j] = tris[j];
            }
            mesh.vertices = verts;
            mesh.triangles = newtriangles;
            mesh.uv = uvs;
            MeshFilter mf = go.AddComponent<MeshFilter>();
            MeshRenderer mr = go.AddComponent<MeshRenderer>();
            mf.mesh = mesh;
            // Takes this object's material, whose texture ReadBoard set to Board_img.
            mr.material = GetComponent<Renderer>().material;
            newObjectMarkers[i] = go.transform;

        }
        objectMarkers = newObjectMarkers;
    }

    /// <summary>
    /// Builds one mesh holding every marker: marker k uses vertices 4k to 4k+3, so marker 2's
    /// triangles are 8, 9, 10 and 10, 11, 8.
    /// </summary>
    Mesh buildMesh()
    {
        int len = Markers.Length;
        Vector3 min = bound.min;
        Vector3 max = bound.max;


        Mesh mesh = new Mesh();
        //all the triangles of ids, 6 per.
        int[] tris = new int[len * 6];
        Vector3[] verts = new Vector3[len * 4];
        Vector2[] uvs = new Vector2[len * 4];
        Vector3[] normals = new Vector3[len * 4];
        //first tri: 0 1 2
        //second tri:2 3 0 
        int[] patternquad = { 0, 1, 2, 2, 3, 0 };
        for (int iMarker = 0; iMarker < len; iMarker++)
        {
            for (int iCorner = 0; iCorner < 4; iCorner++)
            {
                verts[iMarker * 4 + iCorner] = Markers[iMarker].corners[iCorner];
                normals[iMarker * 4 + iCorner] = Vector3.back;
                uvs[iMarker * 4 + iCorner] = mCornerToUV(Markers[iMarker].corners[iCorner],min, max);
                uvs[iMarker * 4 + iCorner].y = 1- uvs[iMarker * 4 + iCorner].y;
            }

            for(int iPattern=0;iPattern<6;iPattern++)
            {
                tris[iMarker * 6 + iPattern] = iMarker * 4 + patternquad[iPattern];
            }
        }

        mesh.vertices = verts;
        mesh.triangles = tris;
        mesh.uv = uvs;

        return mesh;

    }
    //first param of string must match
    /*
    %YAML:1.0
    aruco_bc_nmarkers: 60
    aruco_bc_mInfoType: 0
    aruco_bc_markers:
      - { id:128, corners:[ [ 2.1142138671875e+02, 2.2444166564941406e+02, 2.4930975341796875e+02 ], [ 2.1370335388183594e+02, 2.2741110229492188e+02, 2.4803895568847656e+02 ], [ 2.1531782531738281e+02, 2.2646665954589844e+02, 2.4767623901367188e+02 ], [ 2.1306175231933594e+02, 2.2346383666992188e+02, 2.4893533325195312e+02] ] }
     */
    void Update()
    {
    }
    void OnGUI()
    {
        if (skipgui)
        {
            return;
        }
        if (GUILayout.Button("Write board"))
        {
            writeBoard();
        }
        if (GUILayout.Button("Save board"))
        {
            SaveBoard();
        }
        // Loads the text and image from the last Write board, replacing the current markers;
        // before any Write board there is nothing to load.
        if (GUILayout.Button("Apply board") && outfile.Length > 0)
        {
            Board_img = outBoardImg;
            ReadBoard(outfile);
            buildObjects();
        }

        if (!DrawLabels)
        {
            return;
        }
        GUI.color = Color.green;
        // The id is the text after ':' in the child name "Marker:<id>" given by buildObjects.
        foreach (Transform xform in objectMarkers)
        {
            Vector3 p = Camera.main.WorldToViewportPoint(xform.GetComponent<Renderer>().bounds.center);
            string id = xform.name.Split(':')[1];
            // Viewport y is flipped because GUI y runs downward; the -15 offsets move the label
            // box toward the point.
            GUI.Label(new Rect(p.x * Screen.width - 15, (1 - p.y) * Screen.height - 15, 50, 50), id);
        }
    }
    void ReadBoard()
    {
        ReadBoard(Board_yml.text);
    }
    void ReadBoard(string text)
    {
        GetComponent<Renderer>().material.mainTexture = Board_img;
        string[] lines = text.Split('\n');
        if (lines[0][0] == '%')
        {
            int numMarkers;
            if (int.TryParse(lines[1].Split(':')[1], out numMarkers))
            {
                // Sized from the declared count, which must therefore match the number of entries
                // that parse.
                ArucoMarker[] newMarkers = new ArucoMarker[numMarkers];
                int iMarker = 0;

                if (lines[3].Split(':')[0] == "aruco_bc_markers")
                {
                    // new Bounds() is a zero-size box at the origin, so the origin always stays
                    // inside the bounds the UVs are measured against.
                    bound = new Bounds();
                    //two lines per marker, starting at line 4.
                    for (int iy = 4; iy < lines.Length - 1; iy += 2)
                    {
                        string line = lines[iy] + lines[iy + 1];
                        //string will be split into 16 values. 
                        string[] splitLine = line.Split(markersplitter, System.StringSplitOptions.RemoveEmptyEntries);
                        // Any other pair of lines is logged token by token and skipped without
                        // using up a marker slot.
                        if (splitLine.Length == 16 && splitLine[0] == "-")
                        {
                            newMarkers[iMarker].id = int.Parse(splitLine[2]);
                            float[] nums = new float[12];
                            for (int i = 0; i < 12; i++)
                            {
                                float num;
                                // A coordinate that does not parse stays 0 and is only logged.
                                if (float.TryParse(splitLine[i + 4], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out num))
                                    nums[i] = num;
                                else
                                    Debug.Log(splitLine[i + 4] + " does not float");
                            }

                            Vector3 v0 = new Vector3(nums[0], nums[1], nums[2]);
                            Vector3 v1 = new Vector3(nums[3], nums[4], nums[5]);
                            Vector3 v2 = new Vector3(nums[6], nums[7], nums[8]);
                            Vector3 v3 = new Vector3(nums[9], nums[10], nums[11]);
                            bound.Encapsulate(v0);
                            bound.Encapsulate(v1);
                            bound.Encapsulate(v2);
                            bound.Encapsulate(v3);

                            newMarkers[iMarker++].set(v0, v1, v2, v3);

                        }
                        else
                        {
                            Debug.Log("Marker unrecognized :" + splitLine.Length + '!' + (splitLine.Length > 16 ? splitLine[16] : string.Empty));
                            string item = string.Empty;
                            for (int i = 0; i < splitLine.Length; i++)
                            {
                                item += i + ":(" + splitLine[i] + ") ";
                            }
                            Debug.Log(item);
                        }
                    }
                    // Markers is replaced only after a recognized header; on a format error the
                    // earlier markers stay.
                    Markers = newMarkers;
                }
                else
                {
                    Debug.Log("format not recognized @ beginning of markes");
                }
            }
            else
            {
                Debug.Log("format not recognized @ count of markers");
            }
        }
        else
        {
            Debug.Log("format not recognized @ first line.");
        }
    }

    void writeBoard()
    {
        // Bounds in this object's space, as the corners added below; the origin is the board's.
        outbound = new Bounds(Vector3.zero, Vector3.zero);
        // The header count covers every non-null child.
        int realcount = 0;
        foreach (Transform xform in objectMarkers)
        {
            if (xform != null) realcount++;
        }
        //assume count is okay:
        string text = "%YAML:1.0\n";
        text += "aruco_bc_nmarkers: " + realcount + "\n";
        text += "aruco_bc_mInfoType: 0\n";
        text += "aruco_bc_markers:\n";
        foreach (Transform xform in objectMarkers)
        {
            if (xform == null) continue;
            MeshFilter mf = xform.GetComponent<MeshFilter>();
            if (mf == null)
            {
                Debug.Log("Bad marker");
                continue;
            }
            Mesh mesh = mf.sharedMesh;
            if (mesh == null || mesh.vertexCount != 4)
            {
                Debug.Log("Bad Mesh");
                continue;
            }
            // transform vectors from wordl to local space.
            Vector3[] verts = mesh.vertices;
            // The id comes from the mesh name "marker:<id>" set in buildObjects.
            string id = mesh.name.Split(':')[1];
            text += "   - { id:" + id + ", corners:[ ";
            for (int i = 0; i < 4; i++)
            {

                // Each vertex goes through the child to world space and then into this object's
                // space, so moved or rotated children are written at their new place on the board.
                Vector3 word = xform.TransformPoint(verts[i]);
                Vector3 local = this.transform.InverseTransformPoint(word);
                outbound.Encapsulate(local);
                // A newline before corner 2 keeps each marker on exactly two lines, which is how
                // ReadBoard pairs them.
                if (i == 2) text += "[\n       ";
                else text += "[ ";
                for (int j = 0; j < 3; j++)
                {
                    float c = local[j];
                    // This ToString and float.TryParse in ReadBoard both use the invariant culture,
                    // as a decimal comma would split on markersplitter.
                    text += c.ToString(System.Globalization.CultureInfo.InvariantCulture);
                    if (j < 2) text += ", ";
                }
                text += " ]";

                if (i < 3) text += ", ";
            }
            text += " ] }\n";
        }
        myCamera = GetComponentInChildren<Camera>();

        // Centers the camera over the written bounds, with z set to half the far clip distance.
        Vector3 campos = this.transform.TransformPoint(outbound.center);
        campos.z = myCamera.farClipPlane * 0.5f;
        myCamera.transform.position = campos;
        // Orthographic size is half the view height, so the board's height fills the view.
        myCamera.orthographicSize = outbound.extents.y;
        float horizontalextent = outbound.extents.x;
        float horizverticalratioatdist = horizontalextent / outbound.extents.y;
        //screen ratio
        float screenratio = horizverticalratioatdist * Screen.height / Screen.width;
        myCamera.rect = new Rect(0.0f, 0.0f, screenratio, 1.0f);
        // snap
        outfile = text;
        outBoardImg = new Texture2D(Mathf.FloorToInt(Screen.width * screenratio), (int)Screen.height, TextureFormat.RGB24, false, true);
        outBoardImg.filterMode = FilterMode.Point;

        // The buttons stay hidden and the background white until snapshot has read the frame, so
        // neither appears in the image.
        skipgui = true;
        camcol = myCamera.backgroundColor;
        myCamera.backgroundColor = Color.white;
        // Started by name, so the coroutine method has to keep the name "snapshot".
        StartCoroutine("snapshot");
    }
    /// <summary>
    /// Keeps the camera's background color while the capture swaps it for white.
    /// </summary>
    public Color camcol = Color.white;
    private System.Collections.IEnumerator snapshot()
    {
        // Waiting for the end of the frame lets ReadPixels read the finished render.
        yield return new WaitForEndOfFrame();
        outBoardImg.ReadPixels(new Rect(0.0f, 0.0f, outBoardImg.width, outBoardImg.height), 0, 0, true);
        outBoardImg.Apply();
        myCamera.backgroundColor = camcol;
        skipgui = false;
    }

    void SaveBoard()
    {
        // outfile is filled by Write board; each save overwrites p.png and p.yml in
        // persistentDataPath.
        if (outBoardImg != null && outfile != null && outfile.Length > 30)
        {
            byte[] bytes = outBoardImg.EncodeToPNG();
            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/p.png", bytes);
            System.IO.File.WriteAllText(Application.persistentDataPath + "/p.yml", outfile, System.Text.Encoding.UTF8);
            UnityEngine.Debug.Log("New Board saved to: " + Application.persistentDataPath);
        }
        else
        {
            Debug.Log("no board data to save");
        }
    }
}
