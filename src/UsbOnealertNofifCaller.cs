/*
 * Shows one alert while more than one suit port is listed and cancels it once at most one remains;
 * Cancel ignores repeat calls while the alert is closing.
 */
using Jalvorix.Smartsuit.Usb;
using UnityEngine;

public class UsbOnealertNofifCaller : MonoBehaviour {
    public Jalvorix.Smartsuit.Studio.StudioStringData coms;
    Notification notif;

    void Update() {
        if(!notif && coms.Count > 1) {
            notif = NotificationManager.I.ShowNotification(new NotificationOptions("You already have one suit connected. You can only setup one suit at a time.", false, null, NotificationType.ALERT));
        }
        if(coms.Count <= 1 && notif) {
            notif.Cancel();
        }
    }
}
