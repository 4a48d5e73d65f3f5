/*
 * Pops up a warning when suits report magnetic interference for long enough, then stays quiet
 * until readings have been good for a cool-down period. Its toggle shows the inverse of the
 * warning setting, so ticking it turns the warning off.
 */
using UnityEngine.UI;
using UnityEngine;
using Jalvorix.Studio;

namespace Jalvorix.Smartsuit.Studio {
    public class PoorDataPanel : StudioPanel {
        [Tooltip( "Time to pass with sensors in good state, until the panel can be shown again." )]
        public float coolDownTime = 15;
        bool canBeSheen = true;
        float continiousTime = 0;
        float continiousCoolDown = 0;
        public Toggle displayToggle;
        public int minSensorsWithMagnet = 1;
        public float minSecondsToAppear = 4;

        private void Start() {
            base.Start();
            HidePanel();
        }

        public override void ShowPanel() {
            base.ShowPanel();
            displayToggle.isOn = !GetSetting<bool>(SolutionSettingsManager.Setting.studio_bool_poor_data_warning);
        }

        public void SetPoorDataDisplayValue( bool val ) {
            SetSetting(SolutionSettingsManager.Setting.studio_bool_poor_data_warning, !val);
        }

        protected override void LateUpdateAnyway() {
            // While the panel object is active, both timers reset and nothing is counted.
            if(gameObject.activeSelf) {
                continiousCoolDown = 0;
                continiousTime = 0;
                return;
            }
            int count = 0;
            foreach(var suit in LiveAliveSuits) {
                foreach(var _module in suit.CurrentState.sensors) {
                    if(_module.MagneticInterference)
                        count++;
                }
            }

            // With the defaults, interference on at least one sensor for 4 continuous seconds
            // shows the panel; a single good frame restarts that count.
            if(count >= minSensorsWithMagnet) {
                continiousTime += Time.deltaTime;
                continiousCoolDown = 0;
            } else {
                continiousTime = 0;
                continiousCoolDown += Time.deltaTime;
            }

            if(canBeSheen && continiousTime >= minSecondsToAppear) {
                if(GetSetting<bool>( SolutionSettingsManager.Setting.studio_bool_poor_data_warning )) {
                    canBeSheen = false;
                    ShowPanel();
                }
            }
            // Re-arms only after coolDownTime (15 s by default) of good readings accumulated while
            // the panel is hidden.
            if(!canBeSheen && continiousCoolDown >= coolDownTime) {
                canBeSheen = true;
            }
        }
    }
}
