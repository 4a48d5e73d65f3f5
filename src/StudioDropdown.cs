/*
 * Extends the UI Dropdown so that its blocker takes its sorting order from a chosen canvas and
 * sits beside the dropdown, and so that after a click the opened list scrolls toward the selected
 * item.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Jalvorix.Smartsuit.Studio.Data.UI;

public class StudioDropdown: Dropdown
{

    [HideInInspector]
    public bool isFocused;

    public Canvas blockerOrderSource;


    public StudioDropdown() : base()
    {

    }

    /// <summary>
    /// Because this hides Show with new, isFocused is set only when Show is called through a
    /// StudioDropdown reference, not from calls made inside the base Dropdown.
    /// </summary>
    new public void Show()
    {
        base.Show();
        isFocused = true;
        Debug.LogError("show:Found rect? " + (GetComponentInChildren<ScrollRect>() != null));
    }

    protected override GameObject CreateBlocker(Canvas rootCanvas)
    {
        GameObject dropdownBlocker = base.CreateBlocker(rootCanvas);
        if (blockerOrderSource)
        {
            dropdownBlocker.GetComponent<Canvas>().sortingOrder = blockerOrderSource.sortingOrder;
        }
        dropdownBlocker.transform.parent = base.transform.parent;
        dropdownBlocker.AddComponent<BlockScreen>();

        dropdownBlocker.AddComponent<CanvasOrderUp>();

        return dropdownBlocker;
    }

    new public void Hide()
    {
        base.Hide();
        Debug.LogError("hide:Found rect? " + (GetComponentInChildren<ScrollRect>() != null));
        isFocused = false;
    }

    override public void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);
        StartCoroutine(CheckOpen());
    }
    IEnumerator CheckOpen()
    {
        yield return null;

        ScrollRect scroller = GetComponentInChildren<ScrollRect>();
        if (scroller)
        {
            // With 20 options, a value of 12 is past the half (20/2 = 10) and gives 1 - 15/20 =
            // 0.25, while a value of 4 gives 1 - 4/20 = 0.8; a normalized position of 1 is the top
            // of the list.
            if (value > options.Count / 2)
            {
                scroller.verticalNormalizedPosition= 1f - (value + 3) * 1.0f / options.Count;
                
            }
            else
            {
                scroller.verticalNormalizedPosition = 1f - value *1.0f / options.Count;
            }
        }
    }
}
