/*
 * Watches the list of connected serial ports and, when a new one appears, plays the hub-connected
 * sound and shows a notification that opens the USB setup panel when clicked. SetNewComs runs on
 * data change and only raises a flag, which Update acts on. Update also keeps the notification's
 * loading state in step with hubProcessing. When all ports vanish, the notification is cancelled
 * along with the disconnect sound.
 */
using Jalvorix.Smartsuit.Usb;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalvorix.Smartsuit.Studio {
    public class UsbConnectedNotifCaller : MonoBehaviour {
        public StringVariable comName;
        public StudioStringData coms;
        public BoolVariable hubProcessing;
        Notification notif;
        Notification versionNotif;

        bool newComs;

        public List<string> oldComs = new List<string>();

        void Start() {
            coms.OnDataChange += SetNewComs;
        }

        void Update() {
            if(notif) {
                notif.Loading = hubProcessing.Value;
                // Once processing ends, the text switches to the setup prompt.
                if(!notif.Loading) {
                    notif.Text = "A Smartsuit has been connected to the computer.\n" +
                        "Click here to set it up.";
                }

            }
            if(newComs) {
                newComs = false;
                Debug.Log("Playing hub connected sound...");
                AudioManager.PlayHubConnected();
                // No notification if the setup panel is already open or one is already showing.
                if(!UsbInterfacePanel.I.gameObject.activeSelf && !notif) {
                    notif = NotificationManager.I
                        .ShowNotification(new NotificationOptions("Connecting Smartsuit",
                            () => UsbInterfacePanel.I.ShowPanel(), true));
                }
            } else {
                if(coms.Count == 0) {
                    if(notif) {
                        if(!notif.Closing) {
                            // The sound plays only if the notification was not already closing.
                            AudioManager.PlayHubDisconnected();
                        }
                        notif.Cancel();
                    }
                    if(versionNotif) {
                        versionNotif.Cancel();
                    }
                } else {
                    // An open setup panel takes the place of the notification.
                    if(UsbInterfacePanel.I.gameObject.activeSelf && notif) {
                        if(notif)
                            notif.Cancel();
                    }
                }
            }
        }

        void SetNewComs() {
            foreach(var com in coms) {
                // Any port missing from the previous snapshot counts as new; removals alone set
                // nothing. The snapshot is then replaced by the current list.
                if(!oldComs.Contains(com.AsValue())) {
                    newComs = true;
                    break;
                }
            }

            oldComs.Clear();

            foreach(var com in coms) {
                oldComs.Add(com.value);
            }
        }

        void OnDestroy() {
            coms.OnDataChange -= SetNewComs;
        }
    }
}
