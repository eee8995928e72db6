/*
 * Starts the push service and registers the device for notifications. The enabled delegate and
 * flag keep their initial values here.
 */
using UnityEngine;

public static class PushNotifications
{
	public delegate void OnNotificationsEnabledF(bool enabled);
	public static OnNotificationsEnabledF onNotificationsEnabled;
	public static bool notificationsEnabled = false;

	public static void Init()
	{
		Debug.Log("Initialising Push Notifications...");
		Upsight.init();
		Upsight.registerForPushNotifications();
	}

	public static void Update() {}
}
