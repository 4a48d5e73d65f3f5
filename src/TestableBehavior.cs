/*
 * Base behaviour whose subclasses report whether their serialized input checks out.
 */
using UnityEngine;

public abstract class TestableBehavior : MonoBehaviour {
	public abstract bool TestSerializedInput();
}
