using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Button))]
    public class BtnAddBodyProfile : StudioButton
    {
        public bool openNewProfile = true;
        /// <summary>
        /// Opens the body-dimensions panel with null as the profile, that is on a new profile.
        /// </summary>
        public override void OnClick(Button clicker)
        {
            Debug.Log("Body profile button clicked! but guy did not finish this");
            BodyDimensionsPanel.I.ShowPanel(null, null);
        }
    }
}
