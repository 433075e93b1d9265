/*
 * Vibrates briefly and opens the configured url when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class UrlButtonControl : MonoBehaviour {

	public string url;
	
	public virtual void OnPressed() {
		Vibration.Vibrate(TextButtonControl.VIBRATION_TIME);
		Application.OpenURL(url);
	}
}
