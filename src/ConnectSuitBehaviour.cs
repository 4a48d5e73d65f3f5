/*
 * Each frame, gives a background image, a plus icon and a label the same tint: yesSuitsColor while
 * the coms collection holds any entries, otherwise noSuitsColor.
 */
using UnityEngine;
using Jalvorix.Smartsuit.Studio;
using UnityEngine.UI;

public partial class ConnectSuitBehaviour : MonoBehaviour
{
	public Image bgImg;
	public Image plusImg;
	public Color yesSuitsColor = Jalvorix.Colors.Green, noSuitsColor = Jalvorix.Colors.LightGrey;
	public Text txt;

	public StudioStringData coms;
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// coms and all three graphics must be assigned in the inspector, since Update reads them
		// every frame without null checks.
		bgImg.color = (coms.Count > 0) ? 
			yesSuitsColor : noSuitsColor;
		
		plusImg.color = (coms.Count > 0) ? 
			yesSuitsColor : noSuitsColor;
		
		txt.color =  (coms.Count > 0) ? 
			yesSuitsColor : noSuitsColor;
	}
}
