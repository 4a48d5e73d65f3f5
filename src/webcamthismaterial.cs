/*
 * Prints the device list, then plays device 0's feed at the requested size and rate as this
 * object's main texture. At least one camera must exist.
 */
using UnityEngine;

public class webcamthismaterial : MonoBehaviour {
	WebCamTexture webbie;
	[SerializeField]
	public int camWidth = 320, camHeight = 240, camFPS = 30;

	// Use this for initialization
	void Start () {
		for (int x = 0; x < WebCamTexture.devices.Length; x++)
		{
			print(x + ":" + WebCamTexture.devices[x].name);
		}
		webbie = new WebCamTexture(WebCamTexture.devices[0].name, camWidth, camHeight, camFPS);
		GetComponent<Renderer>().material.SetTexture("_MainTex", webbie);
		webbie.Play();
	}
}
