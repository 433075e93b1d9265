/*
 * Credits screen with only the base state behaviour and a singleton instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsState : BaseState {
	public static CreditsState Instance;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}
}
