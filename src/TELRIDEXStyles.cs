/*
 * A MonoBehaviour whose constructor, Start and Update all do nothing.
 */
using UnityEngine;

public class TELRIDEXStyles : MonoBehaviour {
    public TELRIDEXStyles()
    {
    }

	void Start () {
	
	}
	
	void Update () {
	
	}
}
