/*
 * Match creation screen whose Host action switches to the wait-for-player state.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateMatchState : BaseState {
	public static CreateMatchState Instance;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}

	public void Host () {
		StateManager.Instance.ChangeState (WaitForPlayerState.Instance);
	}
}
