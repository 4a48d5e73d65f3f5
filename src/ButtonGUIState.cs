using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The pressed look of a control: its graphic takes pressedColor while the pointer is down.
/// </summary>
public class ButtonGUIState : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Graphic graphic;
    public Color normalColor = Color.white;
    public Color pressedColor = new Color(0.78f, 0.78f, 0.78f, 1f);
    public bool pressed;

    public void OnPointerDown(PointerEventData eventData)
    {
        pressed = true;
        if (graphic) graphic.color = pressedColor;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        pressed = false;
        if (graphic) graphic.color = normalColor;
    }
}
