/*
 * Raises the shared static noTip flag while the pointer is over this element; on disable it clears
 * the flag only if this instance raised it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NoTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public static bool noTip = false;
    private bool iSaidNo = false;

    public void OnPointerEnter(PointerEventData eventData)
    {
        noTip = true;
        iSaidNo = true;
        
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        noTip = false;
        iSaidNo = false;
    }

    private void OnDisable()
    {
        if (iSaidNo)
        {
            noTip = false;
            iSaidNo = false;
        }
    }
}
