/*
 * Moves by 2 on x, ping-ponging forever after a 0.1 s delay.
 */
using UnityEngine;

public class MoveSample : MonoBehaviour 
{
	
	void Start()
	{
		iTween.MoveBy(gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong", "delay", .1));
	}
}
