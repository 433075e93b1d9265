/*
 * Base button that tilts itself at start by a random angle in [-angleLimit, angleLimit] degrees
 * around Z, while counter-rotating its text so the text stays level. For example, a 1.5 degree
 * tilt gives the text a local -1.5. An angleLimit of 0 leaves the button straight.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextButtonControl : MonoBehaviour {

	public const long VIBRATION_TIME = 25;
	public float angleLimit = 2f;

	private Text _text;

	protected virtual void Awake() {
		_text = GetComponentInChildren<Text>();
	}

	protected virtual void Start() {
		if (angleLimit == 0) {
			return;
		}
		float angle = Random.Range(-angleLimit, angleLimit);
		Vector3 rotation = new Vector3(0, 0, angle);
		transform.rotation = Quaternion.Euler(rotation);
		_text.gameObject.transform.localRotation = Quaternion.Euler(-1 * rotation);
	}

	public virtual void OnPressed() {
		Debug.LogWarning("No button action set for " + gameObject);
	}

	public void Vibrate() {
		Vibration.Vibrate(VIBRATION_TIME);
	}

}
