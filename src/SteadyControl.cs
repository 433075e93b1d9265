/*
 * Shows its object with the Show trigger only while the play step is Steady; any other step fires
 * Off and hides it, and it starts hidden.
 */
using UnityEngine;
using Game;
using Utils;

public class SteadyControl : MonoBehaviour {
	
	private Animator _animator;

	void Awake() {
		_animator = GetComponent<Animator>();
		gameObject.SetActive(false);
		PlayManager.Instance.onStateChange += OnStateChanged;
	}

	void OnStateChanged(PlayManager.Step from, PlayManager.Step to) {
		if (to == PlayManager.Step.Steady) {
			gameObject.SetActive(true);
			_animator.SetTrigger("Show");
		} else {
			_animator.SetTrigger("Off");
			gameObject.SetActive(false);
		}
	}
}
