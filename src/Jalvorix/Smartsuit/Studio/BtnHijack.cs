/*
 * Button that, when clicked, asks the shared command sender to broadcast its suit command.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalvorix.Smartsuit.Networking;

namespace Jalvorix.Smartsuit.Studio
{
    [RequireComponent(typeof(Button))]
    public class BtnHijack : StudioButton
    {
        public override void OnClick(Button clicker)
        {
            CommandSender.I.CommandSuitsBroadcast();
        }
    }
}
