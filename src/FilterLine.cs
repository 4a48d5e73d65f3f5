/*
 * Logs diagnostic details of right-clicks on a UI element: the pointer's screen position, the
 * raycast world position, the element's rect and its world x position.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FilterLine : MonoBehaviour, IPointerClickHandler
{
    RectTransform rectTrans;

    public void OnPointerClick(PointerEventData eventData)
    {
        // Only right-button clicks log anything; left and middle clicks are ignored.
        if (eventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
        {
            Debug.Log("Right clicked");
            Debug.Log(eventData.position);
            Debug.Log(eventData.pointerCurrentRaycast.worldPosition);
            Debug.Log(rectTrans.rect);
            Debug.Log(transform.position.x);
        }
    }


    // Use this for initialization
    void Start()
    {
        rectTrans = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {

    }
}
