using UnityEngine;

/// <summary>
/// This has no behaviour yet; Start and Update are empty.
/// </summary>
public class PoseManagerHand : MonoBehaviour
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
