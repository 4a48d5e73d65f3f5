/*
 * Fills a grid of short random vectors sized by Ressolution and draws each one every frame as a
 * debug ray from its evenly spaced point inside bound. The vectors sit in one flat array with x
 * varying fastest and z slowest; singlePosition and pOut convert between grid coordinates and that
 * index. Update relies on the arrays that Start creates.
 */
using UnityEngine;

public partial class VectorField : MonoBehaviour
{
    public Bounds bound;
    public Vector3 Ressolution = new Vector3(10, 10, 10);
    Vector3[] vectors;
    Vector3[,,] field;
    private int size_x;
    private int size_y;
    private int size_z;
    private int xyplane;

    // Use this for initialization
    void Start()
    {
        // Each axis is rounded to a whole sample count; for example, 10.4 gives 10.
        size_x = Mathf.RoundToInt(Ressolution.x);
        size_y = Mathf.RoundToInt(Ressolution.y);
        size_z = Mathf.RoundToInt(Ressolution.z);

        vectors = new Vector3[size_x * size_y * size_z];
        field = new Vector3[size_x, size_y, size_z];
        xyplane = size_x * size_y;

        for (int i = 0; i < vectors.Length; i++)
        {
            // Each vector gets a random direction with length 0.1.
            vectors[i] = Random.onUnitSphere * 0.1f;
        }
        
    }

    Vector3 sample(Vector3 position)
    {
        Vector3 max = bound.max;
        Vector3 min = bound.min;

        Debug.DrawLine(min, max, Color.red);

        return Vector3.zero;

    }

    //Function to get the position of each vector
    Vector3 VectorPosition(int x, int y, int z)
    {
        Vector3 max = bound.max;
        Vector3 min = bound.min;

        // On each axis, index 0 maps to bound.min and size-1 to bound.max; with 10 samples on x,
        // x=9 lands on max.x.
        Vector3 vecPos = new Vector3(Mathf.Lerp(min.x, max.x, Mathf.InverseLerp(0, size_x - 1, x)), Mathf.Lerp(min.y, max.y, Mathf.InverseLerp(0, size_y - 1, y)), Mathf.Lerp(min.z, max.z, Mathf.InverseLerp(0, size_z - 1, z)));
        return vecPos;
    }

    //Function to condense 3 values into one (x,y,z)
    int singlePosition(int x, int y, int z)
    {
        // With size_x=10 and size_y=10, (3,2,1) gives 1*100+2*10+3=123.
        int index = z * xyplane + y * size_x + x;
        return index;
    }

    //Function to extract the 3 field positions from a single value
    void pOut(int index, out int x, out int y, out int z)
    {
        
        // This reverses singlePosition: 123 gives z=1, y=23/10=2 and x=3.
        z = index / xyplane;
        y = (index % xyplane) / size_x;
        x = index % size_x;
    }

    // Update is called once per frame
    void Update()
    {
        for (int z = 0; z < size_z; z++)
        {
            for (int y = 0; y < size_y; y++)
            {
                for (int x = 0; x < size_x; x++)
                {
                    int index = singlePosition(x, y, z);
                    Debug.DrawRay(VectorPosition(x, y, z), vectors[index]);
                }
            }
        }
    }

    void SaveField()
    {

    }

    void LoadField()
    {

    }
}
