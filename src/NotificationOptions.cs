/*
 * Holds the settings a Notification reads at start: text, lifetime, click action, type colour,
 * loading spinner, image and question buttons. The four constructors differ only in whether ttl
 * and action are passed. An omitted ttl is 0, which Notification treats as no timeout, and an
 * omitted action is null. Because this is a struct, each Init gets its own copy.
 */
using System;
using UnityEngine;

public struct NotificationOptions {
	public float ttl;
	public string text;
	public Action action;
	public NotificationType type;
	public bool loading;
	public Sprite img;

	public bool isQuestion;

	public NotificationOptions(
		string notifText, bool loading = false, Sprite img = null, NotificationType type = NotificationType.INFO, bool isQuestion = false) {
		this.ttl = 0;
		this.text = notifText;
		this.action = null;
		this.type = type;
		this.loading = loading;
		this.img = img;
		this.isQuestion = isQuestion;
	}
    
	public NotificationOptions(
		string notifText, Action action, bool loading = false, Sprite img = null, NotificationType type = NotificationType.INFO, bool isQuestion = false) {
		this.ttl = 0;
		this.text = notifText;
		this.action = action;
		this.type = type;
		this.loading = loading;
		this.img = img;
		this.isQuestion = isQuestion;
	}

	/// <summary>
	/// Picked by a float second argument, for example NotificationOptions(text, 6f), which gives a
	/// timed notification.
	/// </summary>
	public NotificationOptions(
		string notifText, float ttl, bool loading = false, Sprite img = null, NotificationType type = NotificationType.INFO, bool isQuestion = false) {
		this.ttl = ttl;
		this.text = notifText;
		this.action = null;
		this.type = type;
		this.loading = loading;
		this.img = img;
		this.isQuestion = isQuestion;
	}

	public NotificationOptions(string notifText, float ttl, Action action, bool loading = false, Sprite img = null, NotificationType type = NotificationType.INFO, bool isQuestion = false) {
        this.ttl = ttl;
        this.text = notifText;
        this.action = action;
        this.type = type;
		this.loading = loading;
		this.img = img;
		this.isQuestion = isQuestion;
    }
}
