/*
 * Base for tutorial behaviours that keeps one tutorial step shared by all instances and a cached
 * list of every TutorialTarget sorted by tutorialStep. Start subscribes the instance's
 * OnStepChange to its step event when StudioObjectExtensions.StudioBehaviorAcceptMethod accepts
 * that method, and OnDestroy removes it under the same check.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio.Tutorial
{
    public class TutorialBehavior : StudioBehavior
    {
        protected delegate void OnStepChangeDel();
        protected event OnStepChangeDel OnStepChangeEvent;

        private static TutorialTarget[] _Targets;
        protected static TutorialTarget[] Targets
        {
            get
            {
                // Filled on the first read only, so TutorialTarget objects created later are not
                // in the list; the query also returns inactive objects.
                if (_Targets == null)
                {
                    _Targets = Resources.FindObjectsOfTypeAll<TutorialTarget>();
                    _Targets = _Targets.OrderBy(x => x.tutorialStep).ToArray();
                }
                return _Targets;
            }
        }
        private static int _Step = 0;
        protected int Step
        {
            get
            {
                return _Step;
            }
            set
            {
                // _Step is static, but only this instance's event fires, so other instances see
                // the new value without a callback.
                _Step = value;
                if (OnStepChangeEvent != null)
                    OnStepChangeEvent();
            }
        }

        protected void Start()
        {
            base.Start();
            if (StudioObjectExtensions.StudioBehaviorAcceptMethod(this, "OnStepChange"))
                OnStepChangeEvent += OnStepChange;
        }
        private void OnDestroy()
        {
            base.OnDestroy();
            if (StudioObjectExtensions.StudioBehaviorAcceptMethod(this, "OnStepChange"))
                OnStepChangeEvent -= OnStepChange;
        }

        protected virtual void OnStepChange()
        {

        }
    }
}
