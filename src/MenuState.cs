/*
 * The main menu screen; each time it comes to the front it shows the current name from Profile,
 * which is a generated one if none is saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuState : BaseState {
	public Text username;

	public static MenuState Instance;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}

	public override YieldInstruction OnEnter () {
		username.text = Profile.username;
		return base.OnEnter ();
	}
}
