using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Component with empty Start and Update methods.
/// </summary>
public class TreeEntry : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
