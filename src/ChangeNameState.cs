/*
 * Name entry screen. Continue makes sure a username exists, then goes to the tutorial on first run
 * or to the menu afterwards; Escape does nothing here.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeNameState : BaseState {
	public static ChangeNameState Instance;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}

	public void Continue () {
		if (!Profile.UsernameEdited ())
			Profile.username = Profile.username;	// Force generation of name
		
		if (Profile.tutorialShown)
			StateManager.Instance.ChangeState (MenuState.Instance);
		else
			StateManager.Instance.ChangeState (TutorialState.Instance);
	}

	public override void Back () {
		// Don't back up
	}
}
