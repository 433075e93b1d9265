/*
 * Runs the duel's step machine. Transition checks each move against the allowed table, and SetStep
 * broadcasts it through onStateChange. The LocalStateChange handler is subscribed in Awake before
 * Reset forces Ready. It enables only the input the new step needs: taps in Steady and Finish, and
 * the timed quick tap in Fire. It also switches the music track.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game;

namespace Game {
	public class PlayManager: Utils.Singleton<PlayManager> {
		// Delegates
		public OnStateChange onStateChange;

		// Step enum
		public enum Step {
			Ready,
			Steady,
			Fire,
			Outcome,
			Finish
		};
			
		// Internal members
		private Step  _step;
		/// <summary>
		/// Maps each step to the steps Transition may move to; Finish leads to the next match's
		/// Ready.
		/// </summary>
		private readonly Dictionary <Step, List <Step>> _stepTransitions;

		public delegate void OnReady(bool steady);
		public OnReady onPlayerReady;
		public OnReady onOpponentReady;

		public delegate void OnReset();
		public OnReset onReadyReset;

		public delegate void OnShotMissed(float angle);
		public OnShotMissed onShotMissed;

		public delegate void OnStateChange(Step from, Step to);

		// Constructors
		public PlayManager ()
		{
			_stepTransitions = new Dictionary<Step, List<Step>> ();
			_stepTransitions.Add (Step.Ready,   new List<Step> (new Step[]{ Step.Steady }));
			_stepTransitions.Add (Step.Steady,  new List<Step> (new Step[]{ Step.Ready, Step.Fire }));
			_stepTransitions.Add (Step.Fire,    new List<Step> (new Step[]{ Step.Outcome }));
			_stepTransitions.Add (Step.Outcome, new List<Step> (new Step[]{ Step.Ready, Step.Finish }));
			_stepTransitions.Add (Step.Finish,  new List<Step> (new Step[]{ Step.Ready }));
		}

		// Properties
		public Step step { get { return _step; } }

		// Methods overrides
		new void Awake ()
		{
			onStateChange += LocalStateChange;
			Reset ();
		}



		// Public methods
		private void SetStep (Step step, bool force = false) {
			// The same step is ignored unless forced, so Reset always re-broadcasts Ready.
			// onStateChange is called without a null check; Awake subscribes before the first
			// call.
			if (!force && _step == step)
				return;

			Step previous = _step;
			_step = step;

			onStateChange (previous, step);
		}

		private void LocalStateChange (Step from, Step to) {
			// Both input managers are switched off first, so a step never inherits the previous
			// step's input.
			TapManager.Instance.SetEnabled (false);
			QuickTapManager.Instance.SetEnabled (false);

			if (to == Step.Ready) MusicManager.Instance.ChangeTrack (MusicManager.Track.Menu);

			if (to == Step.Steady || to == Step.Finish) TapManager.Instance.SetEnabled (true);
			else if (to == Step.Fire) {
				QuickTapManager.Instance.SetEnabled (true);
				// Enabling the quick tap starts its reaction timer at the moment Fire begins.
				Vibration.Vibrate (200);
			}

			// Ready keeps the menu track chosen above.
			if (to == Step.Steady) MusicManager.Instance.ChangeTrack (MusicManager.Track.Heart);
			else if (to != Step.Ready) MusicManager.Instance.ChangeTrack (MusicManager.Track.None);
		}

		public void Transition (Step next, bool force = false) {
			// Example: from Fire, Transition(Outcome) passes, and Transition(Ready) throws
			// NotSupportedException. Transition(Ready, true) only logs a warning and moves anyway.
			if (!_stepTransitions [_step].Contains (next)) {
				if (force) Debug.LogWarning ("Force transitioning to " + next);
				else throw new NotSupportedException ("Could not transit from " + _step + " to " + next);
			}

			SetStep (next, force);
		}

		public void Reset () {
			// Forced, so listeners hear Ready even when the step is already Ready.
			SetStep (Step.Ready, true);

			if (onReadyReset != null)
				onReadyReset ();
		}
	}
}
