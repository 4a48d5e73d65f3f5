/*
 * Drives a hub update screen. Each frame it shows exactly one panel for the current state and
 * refreshes the suit and bundled bootloader version labels. Until an upgrade starts, it also picks
 * the first listed port and moves between the no-suit, connecting and review states.
 * PerformUpgrade starts a coroutine that sends up to three update files to the hub in order.
 * Before each next file it waits for the callback, a five-second pause and the hub's processing
 * flag. The coroutine ends in the done or fail state, and the progress bar follows elapsed time,
 * not hub feedback.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Jalvorix.Smartsuit.Usb;
using UnityEngine;
using UnityEngine.UI;

using Version = System.Version;

namespace Jalvorix.Smartsuit.Studio
{
    public class BootloaderUpdatePanel : MonoBehaviour
    {
        /// <summary>
        /// Declaration order matters: Update compares with UPGRADING_SUIT using &lt;, so only the
        /// states declared before it are recomputed each frame.
        /// </summary>
        private enum State
        {
            NO_SUIT, CONNECTING_SUIT, REVIEW_SUIT, UPGRADING_SUIT, DONE_SUIT, FAIL_SUIT
        }

        private State state = State.NO_SUIT;

        public GameObject noSuitPanel;
        public GameObject connectingPanel;
        public GameObject reviewPanel;
        public GameObject upgradePanel;
        public GameObject donePanel;
        public GameObject failPanel;

        public StringVariable comName;
        public BoolVariable hubProcessing;
        public BoolVariable hubConnecting;
        public StudioStringData coms;

        public float timeToUpgrade = 85f;
        public float timeForFirstStep = 25f;

        public Button upgradeButton;
        public Image upgradeFiller;
        public Text suitBootloader;
        public Text availableBootloader;

        /// <summary>
        /// These hold the countdown and total seconds for the progress bar, plus the port name
        /// captured when the upgrade starts, which is written back to comName before each step.
        /// </summary>
        float currTimeToUpgrade;
        float maxTime;
        string comname;
        /// <summary>
        /// Update file paths under streaming assets: two bootloader images in the Bootloader folder
        /// and the hub firmware. The second file also supplies the available version shown in the
        /// UI.
        /// </summary>
        private string file1Path { get => CrossPlatform.PathStreaming("Studio", "Bootloader", "Smartsuitpro_hub_upgrade_bootloader_v0.0.2-custom.sfh"); }
        private string file2Path { get => CrossPlatform.PathStreaming("Studio", "Bootloader", "Smartsuitpro_hub_bootloader_v1_0_2-release.sbh"); }
        private string file3Path { get => CrossPlatform.PathStreaming("Studio", "hub_firmware.sfh"); }

        // Start is called before the first frame update
        void Start()
        {
            state = State.NO_SUIT;
        }

        // Update is called once per frame
        void Update()
        {
            noSuitPanel.SetActive(state == State.NO_SUIT);
            connectingPanel.SetActive(state == State.CONNECTING_SUIT);
            reviewPanel.SetActive(state == State.REVIEW_SUIT);
            upgradePanel.SetActive(state == State.UPGRADING_SUIT);
            donePanel.SetActive(state == State.DONE_SUIT);
            failPanel.SetActive(state == State.FAIL_SUIT);

            upgradeButton.interactable = coms.Count > 0;

            // Each label keeps its first line as the caption and replaces whatever follows with
            // the current version, so repeated frames do not keep appending.
            suitBootloader.text = suitBootloader.text.Split('\n')[0] + '\n' + HubInterface.I.bootloaderVersion.ToVersion();
            availableBootloader.text = availableBootloader.text.Split('\n')[0] + '\n' + HubConfiguration.GetFirmwareVersion(file2Path).ToVersion();

            // In the upgrading, done and fail states the state is not recomputed here; only the
            // coroutine or Retry changes it.
            if (state < State.UPGRADING_SUIT)
            {
                if (coms.Count == 0)
                {
                    state = State.NO_SUIT;
                    return;
                }

                // With no port chosen yet, the first listed port is selected,
                // HubInterface.I.TryGet is called with a callback that does nothing, and the panel
                // shows connecting.
                if (string.IsNullOrEmpty(comName.Value))
                {
                    comName.Value = coms.Data[0].AsValue();
                    HubInterface.I.TryGet((d, u) => { });

                    state = State.CONNECTING_SUIT;
                }
                // This check also runs right after the selection above, so if hubConnecting is
                // still false the state moves straight on to review in the same frame.
                if (hubConnecting.Value)
                {
                    state = State.CONNECTING_SUIT;
                    return;
                }
                state = State.REVIEW_SUIT;
            }
            else if (state == State.UPGRADING_SUIT)
            {
                currTimeToUpgrade -= Time.deltaTime;
                // Example: with 85 s total and 25 s for step one, maxTime is 110; after 55 s the
                // countdown is 55 and the bar is half full. The computed fraction goes past 1 if
                // the upgrade runs longer than estimated.
                upgradeFiller.fillAmount = 1 - (currTimeToUpgrade / maxTime);
            }
        }

        /// <summary>
        /// Returns from the done or fail panel to review, after which Update recomputes the
        /// pre-upgrade state on the next frame.
        /// </summary>
        public void Retry()
        {
            state = State.REVIEW_SUIT;
        }

        /// <summary>
        /// The first file is skipped only when the hub's firmware version string equals "243".
        /// </summary>
        public void PerformUpgrade()
        {
            if(coms.Count == 0) return;

            comname = coms.Data[0].AsValue();
            Debug.Log(HubInterface.I.firmwareVersion);
            StartCoroutine(UpgradeBootloaderAndHub(HubInterface.I.FirmwareVersionStr != "243"));
        }

        private IEnumerator UpgradeBootloaderAndHub(bool performFirstStep)
        {
            state = State.UPGRADING_SUIT;

            currTimeToUpgrade = timeToUpgrade;
            maxTime = timeToUpgrade;

            Debug.Log("Will perform first step : " + performFirstStep);

            if (performFirstStep)
            {
                currTimeToUpgrade += timeForFirstStep;
                maxTime += timeForFirstStep;

                Debug.Log("Will wait : " + currTimeToUpgrade + " seconds");

                Debug.Log("Performing long upgrade step 1");

                bool readyForStep2 = false;
                bool step1Failed = false;
                if (File.Exists(file1Path))
                {
                    Debug.Log("1.Status: Doing it");
                    comName.Value = comname;
                    HubInterface.I.TryHubUpgrade(
                        file1Path,
                        (success, status) =>
                        {
                            Debug.Log("1. Status: " + status.error);
                            if (status.error == 0)
                            {
                                readyForStep2 = true;
                            }
                            else
                            {
                                step1Failed = true;
                            }
                        }
                    );
                }
                else
                {
                    Debug.Log("1.no file found");
                    step1Failed = true;
                }

                // Polls once per frame until the step's callback reports success, and leaves for
                // the fail state if it reports an error or the file was missing.
                while (!readyForStep2)
                {
                    if (step1Failed)
                    {
                        state = State.FAIL_SUIT;
                        yield break;
                    }
                    yield return null;
                }

                // After a successful step the coroutine pauses five seconds, then waits until the
                // hub stops processing before sending the next file.
                yield return new WaitForSeconds(5);

                while (hubProcessing.Value)
                {
                    yield return null;
                }
            }

            Debug.Log("Performing long upgrade step 2");
            bool readyForStep3 = false;
            bool step2Failed = false;
            if (File.Exists(file2Path))
            {
                Debug.Log("2.Status: Doing it");
                // Each step restores comName to the port captured in PerformUpgrade before sending
                // its file.
                comName.Value = comname;
                HubInterface.I.TryHubUpgrade(
                    file2Path,
                    (success, status) =>
                    {
                        Debug.Log("2.Status: " + status.error);
                        // This step also accepts error code 2 as success, unlike the first and
                        // third steps.
                        if (status.error == 0 || status.error == 2)
                        {
                            readyForStep3 = true;
                        }
                        else
                        {
                            step2Failed = true;
                        }
                    }
                );
            }
            else
            {
                Debug.Log("2.no file found");
                step2Failed = true;
            }

            while (!readyForStep3)
            {
                if (step2Failed)
                {
                    state = State.FAIL_SUIT;
                    yield break;
                }
                yield return null;
            }

            yield return new WaitForSeconds(5);

            while (hubProcessing.Value)
            {
                yield return null;
            }

            Debug.Log("Performing long upgrade step 3");

            bool step3Succeed = false;
            bool step3Failed = false;
            if (File.Exists(file3Path))
            {
                comName.Value = comname;
                Debug.Log("3.Status: Doing it " + file3Path);
                HubInterface.I.TryHubUpgrade(
                    file3Path,
                    (success, status) =>
                    {
                        Debug.Log("3.Status: " + status.error);
                        if (status.error == 0)
                        {
                            step3Succeed = true;
                        }
                        else
                        {
                            step3Failed = true;
                        }
                    }
                );
            }
            else
            {
                Debug.Log("3.no file found");
                step3Failed = true;
            }

            while (!step3Succeed)
            {
                if (step3Failed)
                {
                    state = State.FAIL_SUIT;
                    yield break;
                }
                yield return null;
            }

            Debug.Log("Success? " + step3Succeed);

            // Clearing the port name makes Update select a port again once Retry returns the state
            // to review.
            comName.Value = string.Empty;

            // The loop above exits only on success, so the state becomes done here; every failure
            // has already left with the fail state.
            state = step3Succeed ? State.DONE_SUIT : State.FAIL_SUIT;
        }
    }
}
