/*
 * NotificationManager variant registered as IL, declaring an empty LateUpdate.
 */
using UnityEngine;

public class NotificationManagerLeft : NotificationManager {
	public static NotificationManagerLeft IL;
	protected new void LateUpdate() { }
	protected new void Awake() {
		IL = this;
	}
}
