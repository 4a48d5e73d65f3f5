using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Placeholder behaviour with no logic.
/// </summary>
public class OpenFilterPanel : MonoBehaviour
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
