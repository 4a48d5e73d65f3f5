/*
 * Offers a firmware update notification while a hub is connected and idle and the update modal is
 * closed; clicking it opens the modal.
 */
using Jalvorix.Smartsuit.Usb;
using System;
using UnityEngine;

public class UsbUpgradeNotifCaller : MonoBehaviour {
    public Sprite sprite;
    public StringVariable comName;
    public Jalvorix.Smartsuit.Studio.StudioStringData coms;
    public BoolVariable hubConnecting;

    Notification notif;
    void Update() {
        if(!FirmwareUpdateModal.I.gameObject.activeSelf && !string.IsNullOrEmpty(comName.Value) && coms.Count > 0 && !hubConnecting.Value) {
            // Shown only when the firmware differs from the bundled version and the bootloader
            // version is neither UInt32.MaxValue nor 0.
            if(!notif && HubInterface.I.firmwareVersion != Jalvorix.Studio.SmartsuitStudioVersion.firmwareVesion
                && HubInterface.I.bootloaderVersion != UInt32.MaxValue && HubInterface.I.bootloaderVersion != 0) {
                notif = NotificationManager.I
                    .ShowNotification(new NotificationOptions("New firmware is available for the Smartsuit. Click here to update.",
                    () => FirmwareUpdateModal.I.ShowPanel(), false, sprite));
            }
        } else {
            // When any of those conditions fails, an open notification is cancelled.
            if(notif && !notif.Closing) {
                notif.Cancel();
            }
        }
    }
}
