/*
 * Drives the record button's look from the shared isRecording flag and the active recording.
 * Update enables the button while recording or while any live actor is recordable, and colours it
 * for disabled, idle or recording. The indicator panel and the elapsed-time label are shown only
 * while recording. When animate is set, a coroutine started in Start pulses animatedObject with
 * iTween during recording; pulsing tells Update when that tween must be stopped.
 */
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public partial class RecBtn : MonoBehaviour
{
    public BoolReference isRecording;
    public RecInfoReference activeRecording;
    public Image btnBg;
    public iTween.EaseType easeType;
    public Text timeIndicator;
    public float maxPulsateScale = 1.2f;
    public float minPulsateScale = .8f;
    public Canvas recCanvas;
    public float pulseTime = 0.3f;
    private bool pulsing;
    public bool animate;

    public GameObject recIndicatorPanel;

    Button btn;
    public GameObject animatedObject;
    public Color disabled = Color.gray, colorOff = Color.white, colorOn = Color.red;


    // Use this for initialization
    void Start()
    {
        btn = GetComponent<Button>();
        if (timeIndicator)
        {
            timeIndicator.gameObject.SetActive(false);
        }
        if (animate)
        {
            StartCoroutine(Pulse());
        }
    }

    IEnumerator Pulse()
    {
        // Every branch yields, so this endless loop gives up control at least once per frame.
        while (true)
        {
            if (isRecording.Value)
            {
                // Pixel-perfect snapping is off during the pulse and is restored in the idle
                // branch.
                recCanvas.pixelPerfect = false;
                pulsing = true;
                // The first tween grows to maxPulsateScale and the later ones target
                // minPulsateScale. All share one name, so StopByName in Update can cancel
                // whichever is running.
                iTween.ScaleTo(animatedObject, iTween.Hash("name", "rec_pulse_btn", "x", maxPulsateScale, "y", maxPulsateScale, "time", pulseTime, "easetype", easeType));
                // Waits slightly longer than the tween, so each tween ends before the next one
                // starts.
                yield return new WaitForSeconds(pulseTime + .01f);
                while (isRecording.Value)
                {
                    pulsing = true;
                    iTween.ScaleTo(animatedObject, iTween.Hash("name", "rec_pulse_btn", "x", minPulsateScale, "y", minPulsateScale, "time", pulseTime, "easetype", easeType));
                    yield return new WaitForSeconds(pulseTime + .01f);
                }
                pulsing = false;
                animatedObject.transform.localScale = Vector3.one;
                yield return new WaitForEndOfFrame();
            }
            else
            {
                pulsing = false;
                recCanvas.pixelPerfect = true;
                animatedObject.transform.localScale = Vector3.one;
                yield return new WaitForEndOfFrame();
            }
        }

    }

    // Update is called once per frame
    void Update()
    {
        bool anyRecordable = false;
        // Stops at the first recordable live actor; with none, only an ongoing recording keeps the
        // button enabled.
        foreach (SmartsuitStudioActor a in ActorsManager.I.liveActors)
        {
            if (a.Recordable)
            {
                anyRecordable = true;
                break;
            }
        }

        if (btn)
        {
            // Recording alone keeps the button enabled, whatever the actors' state.
            btn.interactable = isRecording.Value || anyRecordable;
        }

        // The disabled colour takes precedence over the idle and recording colours.
        if (btn.interactable == false)
        {
            btnBg.color = disabled;
        }
        else
        {
            btnBg.color = (!isRecording.Value) ? colorOff : colorOn;
        }

        // Cancels the named tween as soon as recording ends, rather than waiting for the
        // coroutine's next wake-up.
        if (!isRecording.Value && pulsing && animate)
        {
            pulsing = false;
            iTween.StopByName("rec_pulse_btn");
            transform.localScale = Vector3.one;
        }

        if (recIndicatorPanel)
        {
            recIndicatorPanel.SetActive(isRecording.Value);
        }

        if (timeIndicator)
        {
            timeIndicator.gameObject.SetActive(isRecording.Value);
            if (isRecording.Value == true)
            {
                // Reads the active recording only while recording; 4.25 s elapsed shows "4.25 s".
                timeIndicator.text = activeRecording.Value.Duration.ToString("0.00") + " s";
            }
        }

        if (!isRecording.Value)
        {
            if (animatedObject)
            {
                animatedObject.transform.localScale = Vector3.one;
            }
        }
    }
}
