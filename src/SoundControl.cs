/*
 * Mute toggle button: after each press it reads SoundManager.muted again so exactly one of the two
 * icons is visible, then vibrates.
 */
using UnityEngine;
using Utils;

public class SoundControl : MonoBehaviour {

	public GameObject muteIcon;
	public GameObject unmuteIcon;

	public void Start() {
		UpdateIcons();
	}

	private void UpdateIcons() {
		muteIcon.SetActive(SoundManager.Instance.muted);
		unmuteIcon.SetActive(!SoundManager.Instance.muted);
	}

	public void OnPress() {
		SoundManager.Instance.ToggleSound();
		UpdateIcons();
		Vibration.Vibrate(TextButtonControl.VIBRATION_TIME);
	}

}
