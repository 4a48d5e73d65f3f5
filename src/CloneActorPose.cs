using UnityEngine;

/// <summary>
/// This has no behaviour.
/// </summary>
public class CloneActorPose : MonoBehaviour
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
