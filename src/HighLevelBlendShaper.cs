using UnityEngine;

// Sets a face's blend shapes by name: shapeNames[i] names blend shape i of the face mesh; a weight of 1 is full (100).
[ExecuteInEditMode]
public class HighLevelBlendShaper : MonoBehaviour
{
    public SkinnedMeshRenderer face;
    public string[] shapeNames = new string[0];
    public float[] weights = new float[0];

    public void setShape(string name, float weight)
    {
        int i = System.Array.IndexOf(shapeNames, name);
        if (i < 0) return;
        if (weights.Length != shapeNames.Length) System.Array.Resize(ref weights, shapeNames.Length);
        weights[i] = weight * 100f;
        if (face != null) face.SetBlendShapeWeight(i, weights[i]);
    }
}
