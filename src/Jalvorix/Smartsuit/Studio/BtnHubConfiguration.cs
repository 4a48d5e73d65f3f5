/*
 * Button that opens the USB interface panel; ShowUsbPanel does the same and can also be called
 * directly.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalvorix.Smartsuit.Studio
{
    public class BtnHubConfiguration : StudioButton
    {
        public override void OnClick(Button clicker)
        {
            ShowUsbPanel();
        }
        public void ShowUsbPanel()
        {
            UsbInterfacePanel.I.ShowPanel();
        }
    }
}    
