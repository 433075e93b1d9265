using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// A stack of screens: only the one on top is active, in front of the others.
/// </summary>
public class StateManager: Singleton<StateManager> {
	private List<BaseState> _states = new List<BaseState> ();

	public BaseState CurrentState () {
		return _states.Count > 0 ? _states [_states.Count - 1] : null;
	}

	public void PushState (BaseState state) {
		BaseState previous = CurrentState ();
		_states.Add (state);
		Enter (previous, state);
	}

	public void PopState () {
		// The first screen stays.
		if (_states.Count < 2)
			return;

		BaseState previous = CurrentState ();
		_states.RemoveAt (_states.Count - 1);
		Enter (previous, CurrentState ());
	}

	public void ChangeState (BaseState state) {
		BaseState previous = CurrentState ();
		_states [_states.Count - 1] = state;
		Enter (previous, state);
	}

	private void Enter (BaseState previous, BaseState next) {
		next.OnImmediateEnter ();
		StartCoroutine (Switch (previous, next));
	}

	private IEnumerator Switch (BaseState previous, BaseState next) {
		if (previous != null) {
			yield return previous.OnExit ();
			// A screen entered again in the meantime stays on.
			if (previous != CurrentState ())
				previous.gameObject.SetActive (false);
		}

		// A later change has taken over.
		if (next != CurrentState ())
			yield break;

		next.gameObject.SetActive (true);
		next.MoveForeground ();
		next.OnEnter ();
	}
}
