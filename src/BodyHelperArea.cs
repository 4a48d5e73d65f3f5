using UnityEngine;

public class BodyHelperArea : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Needs a collider on this object to get mouse clicks.
	/// </summary>
	void OnMouseDown ()
	{
		Debug.Log ("Clicked!!!" + name);
	}
}
