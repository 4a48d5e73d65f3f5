/*
 * In Start, spawns NumberOfNPC copies of a yellow, size-96 "@" at the world origin, all
 * overlapping, for comparing text renderers. SpawnType 0 uses TextMeshPro components; any other
 * value uses legacy TextMesh components drawing with TheFont.
 */
using UnityEngine;
using TMPro;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        public int SpawnType = 0;
        public int NumberOfNPC = 12;

        public Font TheFont;

        void Awake()
        { }


        // Use this for initialization
        void Start()
        {
            // A count of zero or less spawns nothing.
            for (int i = 0; i < NumberOfNPC; i++)
            {
                if (SpawnType == 0)
                {
                    // Create GameObject with a TextMeshPro component.
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro text = go.AddComponent<TextMeshPro>();
                    text.alignment = TextAlignmentOptions.Center;

                    text.fontSize = 96;
                    text.text = "@";
                    text.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    // Create UnityEngine.TextMesh component which is a sibling of the TextMeshComponent for comparison.
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh text = go.AddComponent<TextMesh>();
                    // TheFont must be assigned for any SpawnType other than 0, because its
                    // material is read here and given to the renderer so the glyphs draw with that
                    // font's texture.
                    text.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    text.font = TheFont;

                    text.anchor = TextAnchor.MiddleCenter;

                    text.fontSize = 96;
                    text.color = new Color32(255, 255, 0, 255);
                    text.text = "@";
                }
            }
        }
    }
}
