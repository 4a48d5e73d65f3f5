/*
 * Example button that only logs its object's name when clicked; the other buttons here override
 * OnClick the same way.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Button))]
    public class BtnTemplate : StudioButton
    {
        public override void OnClick(Button clicker)
        {
            Debug.Log(name + " button pressed, please use this class as reference only");
        }
    }
}
