/*
 * Fades an image's alpha up while the pointer hovers over this object and back down after it
 * leaves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalvorix;

public class ButtonExtended : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public Image targetImage;
	bool hovering;
	public float speed = 1;

	void Start(){
		targetImage.color = Colors.WhiteA(0);
	}

	void LateUpdate () {
		float a = targetImage.color.a;
		if(hovering){
			// Each frame closes the fraction speed*deltaTime of the remaining gap, so the fade
			// slows near its target.
			a = Mathf.Lerp(a,1,speed*Time.deltaTime);
		}else{ 
			a = Mathf.Lerp(a,0,speed*Time.deltaTime);
		}
		targetImage.color = Colors.WhiteA((byte)(a*255));
	}

	public void OnPointerEnter(PointerEventData eventData){
		hovering = true;
	}
	public void OnPointerExit(PointerEventData eventData){
		hovering = false;
	}
}
