/*
 * Edits the profile username in an input field capped at 20 characters. It saves only names of 3
 * to 20 characters and otherwise shows the error message. While _changing is set, UpdateUsername
 * and OnUsernameChanged return at once, which covers the field fill in Awake and the Profile write
 * in UpdateUsername.
 */
using UnityEngine;
using UnityEngine.UI;


public class UsernameControl : MonoBehaviour {

	const int MIN_NAME_LENGTH= 3;
	const int MAX_NAME_LENGTH= 20;

	public GameObject errorMessage;

	private InputField _inputField;
	private bool _changing;

	void Awake() {
		_changing = true;
		_inputField = this.GetComponentInChildren<InputField>();
		_inputField.text = Profile.username;
		_inputField.characterLimit = MAX_NAME_LENGTH;
		_changing = false;
	}

	void Start() {
		errorMessage.SetActive(false);
		Profile.onUsernameChanged += OnUsernameChanged;
	}

	void OnDestroy() {
		Profile.onUsernameChanged -= OnUsernameChanged;
	}

	void OnUsernameChanged(string value) {
		if (_changing) return;
		_inputField.text = Profile.username;
	}

	bool ValidUsername() {
		return (_inputField.text.Length >= MIN_NAME_LENGTH) && (_inputField.text.Length <= MAX_NAME_LENGTH);
	}

	public void UpdateUsername() {
		if (_changing) return;

		if (ValidUsername()) {
			_changing = true;
			errorMessage.SetActive(false);
			Profile.username = _inputField.text;
			_changing = false;
		} else {
			errorMessage.SetActive(true);
		}
	}

}
