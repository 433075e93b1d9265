/*
 * Runs the host side of a match: the host drives each round's steps, judges both shots and sends
 * the outcome to the client. NewGameCoroutine runs NewRoundCoroutine once per configured round,
 * then moves to Finish. Each round cycles between Ready and Steady until both phones have stayed
 * down without a tap for a random time. It then opens Fire, collects both quick-tap times and
 * scores them. A fire time of positive infinity means that side has not fired.
 */
using Networking;
using Utils;
using UnityEngine;
using System;

namespace Game {

	public class HostMatchManager: MatchManager {

		private const float MIN_STEADY_TIME= 2f;
		private const float MAX_STEADY_TIME= 7f;
		private const float OUTCOME_TIME= 4.5f;
		private const float STEADY_CANCELLED_TIME= 1f;
		private const float MIN_READY_TIME= 1f;
		private const float WAIT_FOR_FIRE_TIMEOUT= 1.5f;
		private const float WAIT_FOR_FIRE_IF_SOMEONE_FIRED_TIMEOUT= 1f;

		private float _lastFireTime;
		private bool _playerSteadyCancelled = false;
		private bool _opponentSteadyCancelled = false;
		private float _playerFireTime= float.PositiveInfinity;
		private float _opponentFireTime= float.PositiveInfinity;

		public HostMatchManager(PlayState state, Peer peer) : base(state, peer) {}

		public override void Start() {
			base.Start();

			// Seeded from the current reading because OnDeviceDirectionChange fires only on
			// changes; the opponent counts as not ready until its first device_direction message
			// arrives.
			_playerDeviceDirection = DeviceDirection.Instance.state;
			_opponentDeviceDirection = DeviceDirection.State.Other;
			_state.StartCoroutine(NewGameCoroutine());
		}

		protected override void OnMessage(Peer peer, Message message) {
			if (peer.id != _opponent.id) {
				Debug.LogWarning("Invalid message received from " + peer.id);
				return;
			}

			switch (message.action) {
				case "steady_cancelled":
					_opponentSteadyCancelled= true;
					break;
				case "device_direction":
					_opponentDeviceDirection= (DeviceDirection.State)Enum.Parse(typeof(DeviceDirection.State), message.body);
					if (PlayManager.Instance.onOpponentReady != null) {
						PlayManager.Instance.onOpponentReady(OpponentReady());
					}
					break;
				case "fire":
					// The opponent's direction at the moment its fire message arrives decides
					// whether its shot counts.
					_opponentFireDeviceDirection= _opponentDeviceDirection;
					_lastFireTime= Time.time;
					// The body is the opponent's own quick-tap time, compared directly with
					// _playerFireTime when scoring.
					_opponentFireTime= float.Parse(message.body);
					break;
			}
		}

		protected override void OnTap() {
			_playerSteadyCancelled= true;
		}

		protected override void OnQuickTap(float time) {
			Debug.Log("Quick tapped (" + time + " seconds)");
			_lastFireTime= Time.time;
			_playerFireTime= time;
			// With the gyroscope disabled, the shot is always treated as aimed forward.
			if (DeviceDirection.Instance.active) {
				_playerFireDeviceDirection= _playerDeviceDirection;
			} else {
				_playerFireDeviceDirection= DeviceDirection.State.Forward;
			}
				
			if (PlayerAccurateShot()) {
				_state.bangAudio.Play();
			} else {
				_state.ricochetAudio.Play();
				if (PlayManager.Instance.onShotMissed != null) {
					PlayManager.Instance.onShotMissed(DeviceDirection.Instance.AngleRespectForward());
				}
			}
		}

		private bool SomeoneFired() {
			return PlayerFired() || OpponentFired();
		}

		private bool BothFired() {
			return PlayerFired() && OpponentFired();
		}

		private bool PlayerFired() {
			return !float.IsPositiveInfinity(_playerFireTime);
		}

		private bool OpponentFired() {
			return !float.IsPositiveInfinity(_opponentFireTime);
		}

		private bool BothSteady() {
			return _playerDeviceDirection == DeviceDirection.State.Down &&
			_opponentDeviceDirection == DeviceDirection.State.Down &&
			!_playerSteadyCancelled &&
			!_opponentSteadyCancelled;
		}

		private bool OpponentReady() {
			return _opponentDeviceDirection == DeviceDirection.State.Down;
		}

		private bool PlayerReady() {
			return _playerDeviceDirection == DeviceDirection.State.Down;
		}

		private System.Collections.IEnumerator NewGameCoroutine() {
			// send game rounds
			SendMessage("round_count", RoundCounter.Instance.rounds.ToString());

			// for each round
			for (int i= 0; i < RoundCounter.Instance.rounds; ++i) {
				yield return _state.StartCoroutine(NewRoundCoroutine());
			}

			PlayManager.Instance.Transition(PlayManager.Step.Finish);
		}

		private System.Collections.IEnumerator NewRoundCoroutine() {
			PlayManager.Instance.Reset();
			CheckAndNotifyAboutOpponentReady();

			while(PlayManager.Instance.step != PlayManager.Step.Fire) {
				// reset device state
				ResetFlags();

				// if we are in waiting step, should wait for both players to be steady for a minimal time 
				if (PlayManager.Instance.step == PlayManager.Step.Ready) {
					// wait for both steady; a cancel that arrives late, after the step has gone
					// back to Ready, is cleared too
					while (!BothSteady()) {
						ResetFlags();
						yield return null;
					}

					// we want to be sure that both are ready at least for readyTime
					float readyStart= Time.time;
					// If either side lifts the phone or taps during this second, the loop ends
					// early and the step stays Ready, so the outer loop starts the wait again.
					while (BothSteady() && Time.time < readyStart + MIN_READY_TIME) {
						yield return null;
					}

					if (BothSteady()) {
						PlayManager.Instance.Transition(PlayManager.Step.Steady);
					}

				// wait for both steady for a random amount of time
				} else {
					float steadyStart= Time.time;
					float steadyDuration= RandomSteadyTime();
					while (BothSteady() && Time.time < steadyStart + steadyDuration) {
						yield return null;
					}
					
					if (!BothSteady()) {
						// Breaking steadiness before the random time is up falls back to Ready,
						// drops any shots taken too early and pauses one second before the next
						// cycle.
						PlayManager.Instance.Transition(PlayManager.Step.Ready);
						_playerFireTime= _opponentFireTime= float.PositiveInfinity;
						yield return new WaitForSeconds(STEADY_CANCELLED_TIME);
					} else {
						PlayManager.Instance.Transition(PlayManager.Step.Fire);
					}
				}
				
			}

			// both devices pointing forward, allow some delay to detect the shots
			float fireStartTime= Time.time;
			// Stops when both have fired, after 1.5 seconds in total, or 1 second after the latest
			// shot once anyone has fired. For example, a single shot 0.3 seconds in ends the wait
			// at 1.3 seconds.
			while (!BothFired() && Time.time < fireStartTime + WAIT_FOR_FIRE_TIMEOUT && !(SomeoneFired() && Time.time >= _lastFireTime + WAIT_FOR_FIRE_IF_SOMEONE_FIRED_TIMEOUT)) {
				yield return null;
			}

			PlayManager.Instance.Transition(PlayManager.Step.Outcome);
			CalculateScore();
			yield return new WaitForSeconds(OUTCOME_TIME);
		}

		private void CalculateScore() {

			// if both fired, calculate who fired first
			if (PlayerFired() && PlayerFiredFirst()) {
				ScoreManager.Instance.IncrementPlayerScore(1);
				SendMessage("outcome", "host");
			} else if (OpponentFired() && OpponentFiredFirst()) {
				ScoreManager.Instance.IncrementOpponentScore(1);
				SendMessage("outcome", "client");
			} else {
				ScoreManager.Instance.NoneScored();
				SendMessage("outcome", "none");
			}
		}

		/// <summary>
		/// An opponent who has not fired keeps an infinite time, so the time comparison alone
		/// favours the player. For example, a player at 0.31 aimed forward beats an opponent at
		/// 0.28 aimed Other.
		/// </summary>
		private bool PlayerFiredFirst() {
			return (_playerFireDeviceDirection == DeviceDirection.State.Forward) &&
			(_playerFireTime < _opponentFireTime || _opponentFireDeviceDirection != DeviceDirection.State.Forward || !OpponentFired());
		}

		private bool OpponentFiredFirst() {
			return (_opponentFireDeviceDirection == DeviceDirection.State.Forward) &&
			(_opponentFireTime < _playerFireTime || _playerFireDeviceDirection != DeviceDirection.State.Forward || !PlayerFired());
		}

		private void ResetFlags() {
			_playerSteadyCancelled= false;
			_opponentSteadyCancelled= false;
			_playerFireTime= _opponentFireTime= float.PositiveInfinity;
		}

		/// <summary>
		/// Spans 2 to 7 seconds; x = 0.5 gives 2 + 5 * 0.5 = 4.5 seconds.
		/// </summary>
		private float RandomSteadyTime() {
			return MIN_STEADY_TIME + (MAX_STEADY_TIME - MIN_STEADY_TIME) * RandomInUnit();
		}

		/// <summary>
		/// Passes a uniform x in [0, 1] through two Gaussian terms. 0 maps near 0, 1 near 1 and 0.5
		/// to exactly 0.5. 0.1 gives about 0.1, while 0.3 already gives about 0.43, so results
		/// bunch near the middle.
		/// </summary>
		private float RandomInUnit() {

			float x= UnityEngine.Random.Range(0f, 1f);
			return 0.5f + -0.5f * Mathf.Exp(-(x*x)/0.045f) + 0.5f * Mathf.Exp(-(x-1)*(x-1)/0.045f);
		}

		protected override void OnStepChange(PlayManager.Step from, PlayManager.Step to) {
			// Every step change is sent to the opponent by name.
			SendMessage("change_state", to.ToString());
			if (to == PlayManager.Step.Finish) {
				StateManager.Instance.ChangeState(EndGameState.Instance);
			}
		}

		protected override void OnDeviceDirectionChange(DeviceDirection.State state) {
			_playerDeviceDirection= state;
			CheckAndNotifyAboutOpponentReady();
		}

		private void CheckAndNotifyAboutOpponentReady() {
			// Sends the local direction on every call, including at round start, then reports
			// local readiness to onPlayerReady.
			SendMessage("opponent_device_direction", _playerDeviceDirection.ToString());

			if (PlayManager.Instance.onPlayerReady != null) {
				PlayManager.Instance.onPlayerReady(PlayerReady());
			}
		}
	}
}
