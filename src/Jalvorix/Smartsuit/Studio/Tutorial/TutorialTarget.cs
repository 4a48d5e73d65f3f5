/*
 * Marks a UI object as a tutorial step. Trigger runs its pre actions and TriggerFinish its post
 * actions, each running its GenericAction list first and its UnityEvent after. While
 * UI_Loader.FullyLoaded and TutorialPanel's current step equals tutorialStep, it asks TutorialMask
 * each frame to highlight its position plus targetOffset with radius.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Jalvorix.Smartsuit.Studio.Tutorial
{
    public class TutorialTarget : Threadable
    {
        private Vector3 V3Offset { get { return new Vector3(targetOffset.x, targetOffset.y, 0); } }
        /// <summary>
        /// TutorialPanel picks targets by their index after sorting on this value, while LateUpdate
        /// compares the value itself, so the two agree only when steps run 0, 1, 2 with no gaps or
        /// repeats.
        /// </summary>
        [Tooltip("The tutorial step that this should be trigered")]
        public int tutorialStep;
        public GenericAction[] preActions;
        public GenericAction[] postActions;
        public UnityEvent preUnityActions;
        public UnityEvent postUnityActions;
        public Vector2 targetOffset = Vector2.zero;
        public float radius = 100;
        public Vector2 panelOffset = new Vector2(200, 0);

        void Start()
        {
        }

        [ContextMenu("Execute pre actions")]
        public void ExecutePreActions()
        {
            foreach (var item in preActions)
            {
                item.Execute();
            }
            preUnityActions.Invoke();
        }

        [ContextMenu("Execute post actions")]
        public void ExecutePostActions()
        {
            foreach (var item in postActions)
            {
                item.Execute();
            }
            postUnityActions.Invoke();
        }

        public void Trigger()
        {
            ExecutePreActions();
        }

        public void TriggerFinish()
        {
            ExecutePostActions();
        }

        void LateUpdate()
        {
            if (UI_Loader.FullyLoaded && TutorialPanel.I.Step == tutorialStep)
                TutorialMask.I.Highlight(transform.position + V3Offset, radius);
        }
    }
}
