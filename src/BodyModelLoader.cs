using UnityEngine;

/// <summary>
/// Empty behaviour with no logic in Start or Update.
/// </summary>
public class BodyModelLoader : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
