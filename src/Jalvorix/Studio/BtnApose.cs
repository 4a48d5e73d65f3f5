/*
 * Calibration button. With no actor, set directly or taken from the diagnostics panel, it starts a
 * global A-pose countdown, which is immediate when Left Shift is held. With an actor, it clears
 * that actor's A-pose when clearApose is set or Left Ctrl is held, and otherwise calibrates it.
 */
using Jalvorix.Smartsuit.Studio;
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Studio
{
    [RequireComponent(typeof(Button))]
    public class BtnApose : StudioButton
    {

        public SmartsuitStudioActor actor;
        public DiagnosticsPanel panel;

        public bool clearApose = false;

        public float timer = 1f;

        public override void OnClick(Button clicker)
        {
            if (panel && !actor)
            {
                actor = panel.getActor();
            }

            if (!actor)
            {
                ActorTPoser.I.StartAPose(Input.GetKey(KeyCode.LeftShift) ? 0 : timer);
            }
            else if (clearApose || Input.GetKey(KeyCode.LeftControl))
            {
                actor.ClearAPose();
            }
            else
            {
                actor.Calibrate();
            }
        }
    }
}
