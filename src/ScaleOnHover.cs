/*
 * Only logs messages: from OnHandleEnter, and from Unity's OnMouseDown on this object's collider.
 * No scaling happens in this code.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScaleOnHover : MonoBehaviour
{
    public float MinSize;
    public Renderer rend;

    public void OnHandleEnter()
    {
        Debug.Log("enter heyyyy");
    }

    private void OnMouseDown()
    {
        Debug.Log("heyyyy");
    }

}
