/*
 * Recolours every graphic under a button from the Selectable's colour block, so icons and labels
 * follow the normal, highlighted, pressed and disabled states. Start records each graphic together
 * with its starting colour. Update repaints only on the first frame or when interactable changes,
 * and the pointer handlers repaint on enter, down, up and exit. GetColor either keeps the base
 * colour and takes only the state's alpha, or multiplies the base colour, the state colour and the
 * multiplier.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public partial class MenuButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
	Selectable btn;
	/// <summary>
	/// The interactable value seen on the previous frame, used to detect changes.
	/// </summary>
	bool interactableDelay;
	bool firstTime;
	public bool onlyAlpha;
	public bool debug;
	List<MenuButtonItem> items;

	public MenuButton()
	{
		this.items = new List<MenuButtonItem>();
		this.firstTime = true;
	}

	void Start()
	{
		// This includes graphics on the button's own object. Base colours are captured only once,
		// so colours that other code sets later are overwritten at the next repaint.
		foreach(MaskableGraphic mg in this.GetComponentsInChildren<MaskableGraphic>())
		{
			this.items.Add(new MenuButtonItem(){ graphic = mg, baseColor = mg.color});
		}
		this.btn = this.gameObject.GetComponent<Selectable>();
		this.interactableDelay = this.btn.interactable;
	}

	void Update()
	{
		// firstTime forces one paint even though interactableDelay was set from the same value in
		// Start.
		if(this.btn.interactable != this.interactableDelay || this.firstTime)
		{
			this.firstTime = false;
			foreach(MenuButtonItem mbi in this.items)
			{
				if(this.btn.interactable) mbi.graphic.color = GetColor(mbi, btn.colors.normalColor, btn.colors.colorMultiplier);
				else mbi.graphic.color = GetColor(mbi, btn.colors.disabledColor, btn.colors.colorMultiplier);
			}
		}
		this.interactableDelay = this.btn.interactable;
	}

	public Color GetColor(MenuButtonItem item, Color effect, float multiplier)
	{
		if(this.onlyAlpha)
		{
			// For example, a red base with a state alpha of 0.5 gives half-transparent red; the
			// state's RGB is ignored.
			Color retColor = item.baseColor;
			retColor.a = effect.a;
			return retColor;
		}
		else
		{
			// Colours multiply channel by channel, alpha included. For example, a white base, a
			// grey (0.8, 0.8, 0.8, 1) state and multiplier 1 give (0.8, 0.8, 0.8, 1).
			return item.baseColor * effect * multiplier;
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		foreach(MenuButtonItem mbi in items)
		{
			if(this.btn.interactable) mbi.graphic.color = GetColor(mbi, btn.colors.highlightedColor, btn.colors.colorMultiplier);
			else mbi.graphic.color = GetColor(mbi, btn.colors.disabledColor, btn.colors.colorMultiplier);
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		foreach(MenuButtonItem mbi in items)
		{
			if(this.btn.interactable) mbi.graphic.color = GetColor(mbi, btn.colors.pressedColor, btn.colors.colorMultiplier);
			else mbi.graphic.color = GetColor(mbi, btn.colors.disabledColor, btn.colors.colorMultiplier);
		}
	}

	/// <summary>
	/// Releasing returns the graphics to highlighted; OnPointerExit is what restores normal.
	/// </summary>
	public void OnPointerUp(PointerEventData eventData)
	{
		foreach(MenuButtonItem mbi in items)
		{
			if(this.btn.interactable) mbi.graphic.color = GetColor(mbi, btn.colors.highlightedColor, btn.colors.colorMultiplier);
			else mbi.graphic.color = GetColor(mbi, btn.colors.disabledColor, btn.colors.colorMultiplier);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		foreach(MenuButtonItem mbi in items)
		{
			if(this.btn.interactable) mbi.graphic.color = GetColor(mbi, btn.colors.normalColor, btn.colors.colorMultiplier);
			else mbi.graphic.color = GetColor(mbi, btn.colors.disabledColor, btn.colors.colorMultiplier);
		}
	}

	public void ApplyColors(){
	}
}

/// <summary>
/// A child graphic of a MenuButton and the colour it started with.
/// </summary>
public class MenuButtonItem
{
	public MaskableGraphic graphic;
	public Color baseColor;
}
