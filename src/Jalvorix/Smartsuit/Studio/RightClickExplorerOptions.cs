/*
 * Context menu for explorer rows: Show stores the clicked row, sets which buttons are clickable
 * for the given mode and places the panel at the mouse; each button handler forwards to that row
 * and then hides the panel, and any mouse click outside the panel hides it. A single instance is
 * reached through the static I.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
	public partial class RightClickExplorerOptions : MonoBehaviour
	{
		public enum Mode { RootDirectory, Directory, Recording, Multiselect };

		public static RightClickExplorerOptions I;
		[HideInInspector]
		public ExplorerRow row;
		private RectTransform trans;

		public Button exportButton;
		public Button loadRecordingButton;
		public Button unloadRecordingButton;
		public Button newSceneButton;
		public Text newSceneText;
		public string newScene = "New scene", newGroup = "New group";
		public Button renameButton, deleteButton, openFolderButton;
		public Vector3 mouseOffset;

		bool firstTime = true;

		public bool isOpen {
			get {
				return gameObject.activeSelf;
			}
		}
		void Awake()
		{
			// Last Awake wins if several instances exist.
			I = this;
		}
		void Start()
		{
			trans = GetComponent<RectTransform>();
			// Starts hidden, so row is null until Show.
			Hide();
		}
		public void Show(ExplorerRow row, Mode mode)
		{ 
			this.row = row;
			gameObject.SetActive(true);
			switch(mode) {
			case Mode.RootDirectory:
				newSceneText.text = newScene;
				deleteButton.interactable = false;
				newSceneButton.interactable = true;
				renameButton.interactable = true;
				openFolderButton.interactable = true;
				loadRecordingButton.interactable = false;
				unloadRecordingButton.interactable = false;
					break;
			case Mode.Directory:
				newSceneText.text = newGroup;
				deleteButton.interactable = true;
				newSceneButton.interactable = true;
				renameButton.interactable = true;
				openFolderButton.interactable = true;
				loadRecordingButton.interactable = false;
				unloadRecordingButton.interactable = false;
				break;
			case Mode.Recording:
				deleteButton.interactable = true;
				// A recording directly under a project offers a new scene; deeper ones offer a new
				// group.
				newSceneText.text = row.parent.IsProject ? newScene : newGroup;
				unloadRecordingButton.interactable = RawPlayback.currentRecording != null && RawPlayback.currentRecording.fullpath == row.fullpath;

				newSceneButton.interactable = true;
				renameButton.interactable = true;
				openFolderButton.interactable = true;
				loadRecordingButton.interactable = true;
				unloadRecordingButton.interactable = true;
				break;
			case Mode.Multiselect:
			default:
				deleteButton.interactable = true;
				renameButton.interactable = false;

				newSceneButton.interactable = false;
				openFolderButton.interactable = false;
				loadRecordingButton.interactable = false;
				unloadRecordingButton.interactable = false;
				break;
			}

			StartCoroutine(ShowEnum());
		}
		IEnumerator ShowEnum()
		{
			// On the first show the panel is parked far off-screen for one frame before it is
			// placed, so its rect has been through a frame before its height is read.
			if (firstTime)
			{
				firstTime = false;
				trans.position = new Vector3(-10000, -10000, 0);
				yield return null;
			}
			// Figure out the right direction to anchor in!
			transform.position = Input.mousePosition + mouseOffset;
			// Flips the panel above the cursor when its bottom would fall below the screen, e.g. y
			// 120 and height 300 gives -180, so it moves up to 420.
			if (transform.position.y - this.trans.rect.height < 0)
			{
				trans.position += new Vector3(0, trans.rect.height, 0);
			}
		}
		void LateUpdate()
		{
			// A left or right click outside the open panel closes it.
			if (Input.GetMouseButtonDown((int)MouseButton.Left) || Input.GetMouseButtonDown((int)MouseButton.Right))
			{
				if (isOpen && !RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition))
				{
					Hide();
				}
			}
		}
		public void Hide()
		{
			// The handlers below use row, so they work only between Show and Hide.
			row = null;
			gameObject.SetActive(false);
		}
		public void Rename()
		{
			row.Rename();
			Hide();
		}
		public void Delete()
		{
			row.Delete();
			Hide();
		}
		public void NewFolder()
		{
			row.NewFolder();
			Hide();
		}
		public void ShowInExplorer()
		{
			row.ShowInExplorer();
			Hide();
		}
		public void LoadRecording()
		{
			row.LoadRecording(false);
			Hide();
		}
		public void Export()
		{
			row.Export();
			Hide();
		}
		public void UnloadRecording()
		{
			row.UnloadRecording();
			Hide();
		}
	}
}
