/*
 * Each frame, drains every pending notification: while a subclass reports one, its options are
 * shown through NotificationManager.I and then passed back to UserNotification.
 */
using UnityEngine;

public abstract class ANotificationCaller : MonoBehaviour {

    public float ttl;
    public string text;

    private void Update()
    {
        // The loop ends only once HasNotification returns false, so a subclass must consume the
        // pending item in one of its other hooks.
        while (HasNotification())
        {
            var option = GetNotificationOptions();
            NotificationManager.I.ShowNotification(option);
            UserNotification(option);
        }
    }

    protected abstract NotificationOptions GetNotificationOptions();
    protected abstract bool HasNotification();
    protected abstract void UserNotification(NotificationOptions option);


}
