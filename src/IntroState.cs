/*
 * Shows the intro for INTRO_TIME seconds, then replaces itself on the stack with the menu, or with
 * the name screen when no name is saved. OnEnter starts this in a coroutine and returns null.
 */
using System.Collections;
using UnityEngine;

public class IntroState : BaseState {
	private const float INTRO_TIME = 2f;

	public static IntroState Instance;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}

	public override YieldInstruction OnEnter () {
		base.OnEnter ();
		StartCoroutine (LeadOn ());
		return null;
	}

	private IEnumerator LeadOn () {
		yield return new WaitForSeconds (INTRO_TIME);

		// A player with no saved name chooses one first.
		if (Profile.UsernameEdited ())
			StateManager.Instance.ChangeState (MenuState.Instance);
		else
			StateManager.Instance.ChangeState (ChangeNameState.Instance);
	}
}
