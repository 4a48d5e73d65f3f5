/*
 * Unity component that links the command history to the app. It clears the history whenever a
 * playback file loads or unloads, and each frame it maps Left Ctrl+Z to undo and Left Ctrl+Left
 * Shift+Z to redo.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;

public class CommandBehaviour : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        RawPlayback.OnFileLoaded += ClearHistory;
        RawPlayback.OnFileUnload += ClearHistory;
    }

    void OnDestroy()
    {
        RawPlayback.OnFileLoaded -= ClearHistory;
        RawPlayback.OnFileUnload -= ClearHistory;
    }

    private void ClearHistory()
    {
        CommandManager.Clear();
    }

    // Update is called once per frame
    void Update()
    {
        // The redo chord is tested first because Ctrl+Shift+Z also satisfies the plain Ctrl+Z test
        // below.
        if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Z))
        {
            CommandManager.Redo();
        }
        else if (Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Z))
        {
            CommandManager.Undo();
        }
    }
}
