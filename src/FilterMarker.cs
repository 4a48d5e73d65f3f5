using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Placeholder behaviour with no logic.
/// </summary>
public class FilterMarker : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
