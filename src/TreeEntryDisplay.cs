/*
 * Behaviour that holds the ITreeEntry given to Init in a private field.
 */
using UnityEngine.UI;
using UnityEngine;

public class TreeEntryDisplay : MonoBehaviour {
	ITreeEntry entry;

	public void Init(ITreeEntry entry) {
		this.entry = entry;
	}

	void LateUpdate() {
	}
}
