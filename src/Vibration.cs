/*
 * Gets the current activity from UnityPlayer, asks it for the system service named "vibrator", and
 * calls vibrate with the duration as a Java long.
 */
using UnityEngine;

/// <summary>
/// Vibrates the phone through Android's vibrator service.
/// </summary>
public static class Vibration {
	public static void Vibrate (long milliseconds) {
		AndroidJavaClass unity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject vibrator = currentActivity.Call<AndroidJavaObject> ("getSystemService", "vibrator");
		vibrator.Call ("vibrate", milliseconds);
	}
}
