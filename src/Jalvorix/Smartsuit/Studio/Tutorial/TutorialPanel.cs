/*
 * Singleton step-by-step tutorial panel. Start collects all TutorialTarget objects sorted by
 * tutorialStep and, if the first-time walkthrough setting is false, starts the wizard at once or
 * waits until the local-settings flag turns true. Each move between steps runs the post actions of
 * the step being left. ShowStep then runs the new target's pre actions, shows the matching child
 * of panelContainer and its dot, and places the panel at the target plus panelOffset, where
 * LateUpdate keeps it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Tutorial
{
    [StudioGenericComponent]
    public class TutorialPanel : StudioBehavior
    {
        public static TutorialPanel I;
        /// <summary>
        /// A value of -1 means no step is showing; each path that sets -1 also deactivates the
        /// object, so LateUpdate never indexes targets with it.
        /// </summary>
        public int Step { get; private set; }
        TutorialTarget[] targets;
        public Transform panelContainer;
        public Transform dotsContainer;
        public Text title;

        /// <summary>
        /// Set when the tutorial should run but the local-settings flag was still false at Start.
        /// </summary>
        private bool waitForLocalSettings = false;

        void Awake()
        {
            I = this;
        }

        // Use this for initialization
        void Start()
        {
            base.Start();
            Step = -1;
            targets = Resources.FindObjectsOfTypeAll<TutorialTarget>();
            targets = targets.OrderBy(x => x.tutorialStep).ToArray();
            Debug.LogError("Found targets: " + targets.Length);

            gameObject.SetActive(false);

            if (!GetSetting<bool>(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_bool_first_time_walkthrough))
            {
                if (GetSetting<bool>(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_first_time_local_settings))
                {
                    StartWizard();
                }
                else
                {
                    waitForLocalSettings = true;
                }
            }
        }

        protected override void OnSettingChange(Jalvorix.Studio.SolutionSettingsManager.Setting setting, object value)
        {
            if (waitForLocalSettings && setting == Jalvorix.Studio.SolutionSettingsManager.Setting.studio_first_time_local_settings)
            {
                if (GetSetting<bool>(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_first_time_local_settings))
                    StartWizard();
            }
        }

        [StudioGenericMethod]
        public void StartWizard()
        {
            gameObject.SetActive(true);
            Step = 0;

            ShowStep(Step);

            // Stores the walkthrough flag as true, so later Start calls do not open the wizard by
            // themselves.
            SetSetting(Jalvorix.Studio.SolutionSettingsManager.Setting.studio_bool_first_time_walkthrough, true);
        }

        [StudioGenericMethod]
        public void NextStep()
        {
            NotifyOldStep(Step);
            gameObject.SetActive(true);
            Step++;

            // Wraps around: with 3 panel children, going next from step 2 gives 3, which becomes
            // 0.
            if (Step >= panelContainer.childCount)
            {
                Step = 0;
            }
            ShowStep(Step);
        }

        [StudioGenericMethod]
        public void PreviousStep()
        {
            NotifyOldStep(Step);
            gameObject.SetActive(true);
            Step--;

            // From step 0 this wraps to the last child; called while hidden at -1, it gives -2 and
            // also lands on the last child.
            if (Step < 0)
            {
                Step = panelContainer.childCount - 1;
            }

            ShowStep(Step);
        }

        private void NotifyOldStep(int step)
        {
            if (step == -1)
                return;
            targets[step].TriggerFinish();

        }

        void ShowStep(int step)
        {
            Step = step;
            // step indexes both targets and panelContainer's children, so both must hold an entry
            // for it, in the same order.
            targets[step].Trigger();
            title.text = "Step - " + step;

            for (int i = 0; i < panelContainer.childCount; i++)
            {
                panelContainer.GetChild(i).gameObject.SetActive(i == step);
                if (i == step)
                {
                    string par = panelContainer.GetChild(i).name;
                    // A child named "3-Intro" gives the title "Intro", the text after the first
                    // dash; one named "Intro" at step 3 gives "3 - Intro".
                    if (par.Contains("-"))
                    {
                        par = par.Substring(par.IndexOf('-') + 1);
                        title.text = par;
                    }
                    else
                        title.text = step + " - " + par;
                }
            }

            for (int i = 0; i < dotsContainer.childCount; i++)
            {
                // Color.white * 0.5f also halves alpha, so the other dots are grey at half
                // opacity.
                dotsContainer.GetChild(i).GetComponent<Image>().color = i == step ? Color.white : Color.white * 0.5f;
            }

            Vector3 offSet = targets[step].panelOffset;
            transform.position = targets[step].transform.position + offSet;
        }

        void LateUpdate()
        {
            Vector3 offSet = targets[Step].panelOffset;
            transform.position = targets[Step].transform.position + offSet;
        }

        [StudioGenericMethod]
        public void HideWizard()
        {
            NotifyOldStep(Step);
            Step = -1;
            TutorialMask.I.Hide();
            gameObject.SetActive(false);
        }
    }
}
