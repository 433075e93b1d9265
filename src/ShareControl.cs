/*
 * Opens the Android share sheet with a localized subject and text, after a short vibration.
 */
using UnityEngine;
using Utils;

public class ShareControl : MonoBehaviour {
	
	public void OnPress() {
		Vibration.Vibrate(TextButtonControl.VIBRATION_TIME);
		string title = LocalizationManager.Instance.GetLocalizedValue("share_action");
		string subject = LocalizationManager.Instance.GetLocalizedValue("share_subject");
		string text = LocalizationManager.Instance.GetLocalizedValue("share_text");

		// Builds an ACTION_SEND intent of type text/plain through the Java bridge, using the
		// Intent class's static constants for the action and extra keys. It then wraps the intent
		// in a chooser titled with share_action and starts it from Unity's current activity.
		AndroidJavaClass intentClass= new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject= new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject );
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), text );
		AndroidJavaClass unity= new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, title);
		currentActivity.Call("startActivity", jChooser);
	}
	
}
