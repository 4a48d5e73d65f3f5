/*
 * Keeps the Image's starting color and swaps it for selectedColor while this object is selected in
 * the UI event system. Deselecting restores the color read in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public partial class ColorSelectedImage : MonoBehaviour, ISelectHandler, IDeselectHandler{
    private Image image;
    private Color deselectedColor;
    public Color selectedColor = Jalvorix.Colors.Green;

    void Start()
    {
        image = GetComponent<Image>();
        deselectedColor = image.color;
    }

    public void OnDeselect(BaseEventData eventData)
    {
        image.color = deselectedColor;
    }

    public void OnSelect(BaseEventData eventData)
    {
        image.color = selectedColor;
    }
}
