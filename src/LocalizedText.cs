/*
 * Replaces the content of its Text component with the localized string for key when the object
 * wakes.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class LocalizedText : MonoBehaviour {
	public string key;

	void Awake () {
		Text targetText = GetComponent<Text>();		
		targetText.text = LocalizationManager.Instance.GetLocalizedValue (key);
	}
}
