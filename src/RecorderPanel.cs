using Jalvorix;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Space toggles playback unless a key is being edited, the project view is open or the USB panel
/// is showing.
/// </summary>
public class RecorderPanel : MonoBehaviour
{
    public static RecorderPanel I;

    void Awake()
    {
        I = this;
    }

    void Update()
    {
        if (KeyState.KeyEdit == false)
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                // Space is ignored when no recording is loaded.
                if (RawPlayback.currentRecording != null && ProjectView.I.ActivePanel == false && UsbInterfacePanel.I.gameObject.activeSelf == false)
                {
                    if (RawPlayback.PlayingS)
                    {
                        RawPlayback.PauseS();
                    }
                    else
                    {
                        RawPlayback.PlayS();
                    }
                }
            }
        }
    }
}
