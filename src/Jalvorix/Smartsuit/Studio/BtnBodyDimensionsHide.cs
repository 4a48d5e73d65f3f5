/*
 * Button that hides the body-dimensions panel, finding it in the scene by type on every click.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class BtnBodyDimensionsHide : StudioButton
    {
        public override void OnClick(Button clicker)
        {
            FindObjectOfType<BodyDimensionsPanel>().HidePanel();
        }
    }
}
