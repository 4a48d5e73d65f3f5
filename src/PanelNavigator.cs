using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Jalvorix.Studio;

// Use this to build up panel Navigation Logic
// Small set of commands to give pannels priority
// And navigate them
// Useful especially also for Dropdowns
public class PanelNavigator : MonoBehaviour
{

	// if a Top is set all other priority pannels are ignored
	private PanelNavigator previousPanel;
	/// <summary>
	/// Navigators form a stack through previousPanel; only the top one reacts to keys.
	/// </summary>
	public static PanelNavigator top;

	// Optional Panel Panelreference to allow Esc key to be picked up.
	public StudioPanel panel;
	public Selectable[] selectables;
	// keeps the index
	public int _index;
	public bool selectOnEnable;
	bool selectit = false;
	bool firstselect = false;

	void Update ()
	{

		if (!isCurrent) {
			return;
		}
		// A pending select on enable wins over the first tab press in the same frame.
		if (selectit) {
			select (0);
		} else if (firstselect && tab) {
			if (shift) {
				select (selectables.Length - 1);
			} else {
				select (0);
			}
			Debug.Log ("First");
			return;
		}

		if (shift && tab) {
			prevSelectable ();
		} else if (tab) {
			nextSelectable ();
		} else if (esc) {
			ClosePanel ();
		}
	}

	void OnEnable ()
	{
		// First store the previous navigator
		previousPanel = top;
		// Set me as new one
		top = this;
		// -1 marks that no selectable has been chosen since enabling.
		_index = -1;
		if (selectOnEnable) {
			selectit = true;
		}
		firstselect = true;
	}

	void OnDisable ()
	{
		// Only the top navigator restores its predecessor; disabling one lower in the stack leaves
		// top untouched.
		if (isCurrent) {
			// Reenable previous pannel navigtion
			top = previousPanel;
		}
	}

	public void ClosePanel ()
	{
		if (panel) {
			panel.HidePanel ();
		}
	}

	/// <summary>
	/// Go to next Selectable Element
	/// </summary>
	public void nextSelectable ()
	{
		// Check if its the same
		catchSelected ();

		// Added loop forward
		clampIndex (1);
		select (_index);
	}

	/// <summary>
	/// Go to previous Selectable Element
	/// </summary>
	public void prevSelectable ()
	{
		// Check if its the same
		catchSelected ();

		// Added loop backward
		clampIndex (-1);
		select (_index);
	}

	public void Deselect ()
	{
		EventSystem.current.SetSelectedGameObject (null);
		_index = 0;
	}

	public void select (int index)
	{
		selectit = false;
		firstselect = false;
		Debug.Log ("Select " + index);
		EventSystem.current.SetSelectedGameObject (selectables [index].gameObject);
		InputField inputField = selectables [index].GetComponent<InputField> ();
		if (inputField) {
			// Puts the caret near the end of the existing text; Max keeps it at 0 for empty
			// fields.
			inputField.selectionFocusPosition = Mathf.Max (0, inputField.text.Length - 1);
		}
	}

	/// <summary>
	/// Gets all selectables.
	/// Usefull for listing and Editor
	/// </summary>
	public void getSelectables ()
	{
		selectables = GetComponentsInChildren<Selectable> ();
	}

	bool shift {
		get { return Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift); }
	}

	bool tab {
		get { return Input.GetKeyDown (KeyCode.Tab); }

	}
	bool esc {
		get { return Input.GetKeyDown (KeyCode.Escape); }

	}

	/// <summary>
	/// Sets the current selected Element index
	/// </summary>
	void catchSelected ()
	{
		_index = currentSelected ();
	}

	bool checkSelected ()
	{
		return selectables [_index].gameObject == EventSystem.current.currentSelectedGameObject.gameObject;
	}

	int currentSelected ()
	{
		for (int i = 0; i < selectables.Length; i++) {
			// Returns 0 when no listed selectable is focused, so tabbing then starts from the top.
			if (selectables [i].gameObject == EventSystem.current.currentSelectedGameObject) {
				return i;
			}
		}
		// nothing is selected so start at the top
		return 0;

	}

	void clampIndex (int add = 0)
	{
		// Repeat wraps the index into 0..Length-1; e.g. -1 with 4 items becomes 3.
		_index = Mathf.FloorToInt (Mathf.Repeat (_index + add, selectables.Length));

		if (selectables [_index].gameObject.activeInHierarchy) {
			// selectable in index is active
			return;
		}
		// find next in forward or backwards from index
		while (_index >= 0 && _index < selectables.Length) {
			if (selectables [_index].gameObject.activeInHierarchy)
				break;
			_index += add;
		}

		_index = Mathf.FloorToInt (Mathf.Repeat (_index, selectables.Length));
	}

	public bool isCurrent { get { return this == top; } }

	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.green;
		for (int i = 0; i < selectables.Length; i++) {
			// Colours run white to green along the order; the yellow curve marks the wrap from
			// last back to first.
			Gizmos.color = Color.Lerp (Color.white, Color.green, 1f / ((float)selectables.Length - 1f) * i);
			Gizmos.DrawSphere (selectables [i].transform.position, 5f);
			if (i > 0) {
				CurveGizmo (selectables [i - 1].transform.position, selectables [i].transform.position);
			} else {
				Gizmos.color = Color.yellow;
				CurveGizmo (selectables [selectables.Length - 1].transform.position, selectables [i].transform.position);
			}
		}
	}

	internal void CurveGizmo (Vector3 position1, Vector3 position2)
	{
		Vector3 middle = (position1 + position2) / 2f;
		Vector3 direction = new Vector3 (5f, 5f, -10f);
		Gizmos.DrawLine (position1, middle + direction);
		Gizmos.DrawLine (middle + direction, position2);
	}

	void Reset ()
	{
		panel = GetComponent<StudioPanel> ();
		getSelectables ();
	}
}
