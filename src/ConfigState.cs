using UnityEngine;
using UnityEngine.UI;

public class ConfigState : BaseState {
	public static ConfigState Instance;

	void Awake () {
		// Keeps the first instance and destroys later duplicates.
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}
}
