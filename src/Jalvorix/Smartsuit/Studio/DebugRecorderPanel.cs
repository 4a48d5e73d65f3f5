/*
 * Runs a scripted debug capture for every live suit: a coroutine switches the suits' data modes,
 * records three roughly 10-second clips through SuitDataRecorder, lists their filenames and
 * remembers the folder of the first one. Update turns the shared state field into UI every frame:
 * IDLE shows the intro and start button, PROCESSING shows the intro and a countdown bar, and DONE
 * shows the file list and done button. The coroutine leaves state at DONE, and ShowPanel puts it
 * back to IDLE for the next run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalvorix.Studio;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class DebugRecorderPanel : Jalvorix.Studio.StudioPanel
    {
        /// <summary>
        /// Read after each clip's countdown and before StopCapture, so it still describes the clip
        /// just recorded.
        /// </summary>
        public RecInfoReference activeRecording;
        public BoolReference isRecording;
        /// <summary>
        /// Set in Awake, so the instance that woke last is the one reachable through I.
        /// </summary>
        public static DebugRecorderPanel I;
        ProgressState state;

        public Image progress;
        public GameObject progressContainer;
        public Button startProgressButton;
        public Button doneButton;
        public Text countDownTxt;

        public Text filesTxt;
        public GameObject filesContainer;
        public GameObject introContainer;
        public Button closeBtn;

        string folder = string.Empty;

        void Awake()
        {
            I = this;
        }

        void Start()
        {
            base.Start();
            HidePanel();
        }

        public override void ShowPanel()
        {
            base.ShowPanel();
            state = ProgressState.IDLE;
        }

        public void StartDebugRecording()
        {
            // A capture that is already running is stopped first, so the debug clips start their
            // own recordings.
            if (isRecording.Value)
            {
                SuitDataRecorder.I.StopCapture();
            }
            // totalTime defaults to 42 because the waits and clips in DebugProcess add up to about
            // 42 seconds.
            currTotalTime = totalTime;
            StartCoroutine(DebugProcess());
        }

        public void DoneClicked()
        {
            HidePanel();
        }

        enum ProgressState
        {
            IDLE,
            PROCESSING,
            DONE
        }

        public float totalTime = 42;
        float currTotalTime = 0;
        void Update()
        {
            progressContainer.gameObject.SetActive(state == ProgressState.PROCESSING);
            startProgressButton.gameObject.SetActive(state == ProgressState.IDLE);
            doneButton.gameObject.SetActive(state == ProgressState.DONE);
            filesContainer.SetActive(state == ProgressState.DONE);
            introContainer.SetActive(state == ProgressState.IDLE || state == ProgressState.PROCESSING);
            // The close button is disabled only while processing, so it cannot be used mid-run.
            closeBtn.interactable = state == ProgressState.IDLE || state == ProgressState.DONE;
            if (state == ProgressState.PROCESSING)
            {
                currTotalTime -= Time.deltaTime;
                progress.fillAmount = 1 - currTotalTime / totalTime;
                // Example: with totalTime 42 and currTotalTime 41.3 the bar is about 0.017 full
                // and the label reads 42 s; adding 1 after truncation keeps the label from showing
                // 0 s while time remains.
                countDownTxt.text = ((int)currTotalTime+1)+" s";
            }
        }

        public void OpenExportFolder()
        {
            CrossPlatform.OpenInExplorer(folder);
        }


        /// <summary>
        /// Timeline: 1 s settle, raw request, 1 s, no-body request, 1 s, 10 s clip, 1 s; then fused
        /// plus body and fused plus no-body clips in the same pattern, and a final fused plus body
        /// request with two 1 s waits.
        /// </summary>
        IEnumerator DebugProcess()
        {
            filesTxt.text = "Recorded files:\n";
            state = ProgressState.PROCESSING;
            yield return new WaitForSeconds(1);

            // Each mode request goes to the suits in LiveAliveSuits at that moment and is followed
            // by a 1 s wait before the next step.
            foreach (var suit in StudioBehavior.LiveAliveSuits)
            {
                suit.RequestRawData();
            }
            yield return new WaitForSeconds(1);
            foreach (var suit in StudioBehavior.LiveAliveSuits)
            {
                suit.RequestNoBodyData();
            }
            yield return new WaitForSeconds(1);
            SuitDataRecorder.I.StartCapture("debug-rec-rnb");
            float countDown = 10;
            // Counts down frame by frame and exits only once countDown drops below zero, so each
            // clip lasts slightly over 10 seconds.
            while (countDown >= 0)
            {
                countDown -= Time.deltaTime;
                yield return null;
            }
            filesTxt.text += activeRecording.Value.filename + "\n";
            // Only the first clip sets folder, so OpenExportFolder opens that recording's parent
            // folder.
            folder = CrossPlatform.ParentFolder(activeRecording.Value.fullpath);
            SuitDataRecorder.I.StopCapture();
            yield return new WaitForSeconds(1);

            foreach (var suit in StudioBehavior.LiveAliveSuits)
            {
                suit.RequestFusedData();
            }
            yield return new WaitForSeconds(1);
            foreach (var suit in StudioBehavior.LiveAliveSuits)
            {
                suit.RequestBodyData();
            }
            yield return new WaitForSeconds(1);
            SuitDataRecorder.I.StartCapture("debug-rec-fb");
            countDown = 10;
            while (countDown >= 0)
            {
                countDown -= Time.deltaTime;
                yield return null;
            }
            filesTxt.text += activeRecording.Value.filename + "\n";
            SuitDataRecorder.I.StopCapture();
            yield return new WaitForSeconds(1);

            foreach (var suit in StudioBehavior.LiveAliveSuits)
            {
                suit.RequestFusedData();
            }
            yield return new WaitForSeconds(1);
            foreach (var suit in StudioBehavior.LiveAliveSuits)
            {
                suit.RequestNoBodyData();
            }
            yield return new WaitForSeconds(1);
            SuitDataRecorder.I.StartCapture("debug-rec-fnb");
            countDown = 10;
            while (countDown >= 0)
            {
                countDown -= Time.deltaTime;
                yield return null;
            }
            filesTxt.text += activeRecording.Value.filename + "\n";
            SuitDataRecorder.I.StopCapture();
            yield return new WaitForSeconds(1);

            // The run ends by requesting fused and body data from every live suit, which is the
            // mode they are in when state becomes DONE.
            foreach (var suit in StudioBehavior.LiveAliveSuits)
            {
                suit.RequestFusedData();
            }
            yield return new WaitForSeconds(1);
            foreach (var suit in StudioBehavior.LiveAliveSuits)
            {
                suit.RequestBodyData();
            }
            yield return new WaitForSeconds(1);

            state = ProgressState.DONE;
        }

    }
}
