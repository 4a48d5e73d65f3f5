using UnityEngine;
using UnityEngine.UI;

public class TestColor : MonoBehaviour {

	private Image img;

	// Use this for initialization
	void Start () {
		img = GetComponent<Image>();
		// Random point within the screen's pixel width and height.
		transform.position = new Vector2(Random.Range(0,Screen.width),Random.Range(0,Screen.height));
	}
	
	// Update is called once per frame
	void Update () {
		img.fillAmount = 0.5f;
		// Scaling the color also halves alpha, giving a darker, half-transparent yellow.
		img.color = Color.yellow*0.5f;
	}
}
