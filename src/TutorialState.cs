/*
 * The tutorial screen; Continue records in Profile that it was shown and replaces it with the
 * menu.
 */
using UnityEngine;

public class TutorialState : BaseState {
	public static TutorialState Instance;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}

	public void Continue () {
		Profile.tutorialShown = true;
		StateManager.Instance.ChangeState (MenuState.Instance);
	}
}
