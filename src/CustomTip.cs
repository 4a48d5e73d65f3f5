/*
 * Shows the tip object while the pointer is over this element and hides it on exit; lockOn forces
 * it visible every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public bool lockOn = false;
    public GameObject tip;

    private bool hovering;
    
    void Update()
    {
        if (lockOn)
        {
            tip.SetActive(true);
            return;
        }
        else if (tip.activeSelf && !hovering)
        {
            // Hides a tip that is still active without hover, such as one left on after lockOn was
            // turned off.
            tip.SetActive(false);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        hovering = true;
        tip.SetActive(true);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        hovering = false;
        tip.SetActive(false);
    }
}
