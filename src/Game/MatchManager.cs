/*
 * Base class for a two-player match against one connected opponent. It hooks a subclass's handlers
 * onto the network, tap, quick-tap, play-step and device-direction singletons, and holds the
 * direction state that shots are judged with. Start subscribes the handlers and Disable removes
 * the same set, so the two calls must be paired, or the singletons keep calling into a finished
 * match.
 */
using Networking;
using UnityEngine;
using Utils;

namespace Game {

	public abstract class MatchManager {

		protected PlayState _state;
		protected Peer _opponent;

		protected DeviceDirection.State _playerDeviceDirection= DeviceDirection.State.Other;
		protected DeviceDirection.State _opponentDeviceDirection= DeviceDirection.State.Other;
		/// <summary>
		/// These stay at Down, the enum default, until a shot sets them, so PlayerAccurateShot is
		/// false before any fire.
		/// </summary>
		protected DeviceDirection.State _playerFireDeviceDirection;
		protected DeviceDirection.State _opponentFireDeviceDirection;

		protected abstract void OnMessage(Peer peer, Message message);
		protected abstract void OnTap();
		protected abstract void OnQuickTap(float time);
		protected abstract void OnStepChange(PlayManager.Step from, PlayManager.Step to);
		protected abstract void OnDeviceDirectionChange(DeviceDirection.State state);

		public MatchManager(PlayState state, Peer opponent) {
			_state= state;
			_opponent = opponent;
		}

		// properties
		public Peer opponent {
			get {
				return _opponent;
			}
		}

		// methods
		public virtual void Start() {
			NearbyManager.Instance.onEndpointDisconnected += OnDisconnected;
			NearbyManager.Instance.onMessage += OnMessage;
			TapManager.Instance.onTap += OnTap;
			QuickTapManager.Instance.onResolve += OnQuickTap;
			PlayManager.Instance.onStateChange += OnStepChange;
			DeviceDirection.Instance.onStateChange += OnDeviceDirectionChange;
		}

		public virtual void Disable() {
			NearbyManager.Instance.onEndpointDisconnected -= OnDisconnected;
			NearbyManager.Instance.onMessage -= OnMessage;
			TapManager.Instance.onTap -= OnTap;
			QuickTapManager.Instance.onResolve -= OnQuickTap;
			PlayManager.Instance.onStateChange -= OnStepChange;
			DeviceDirection.Instance.onStateChange -= OnDeviceDirectionChange;
		}

		protected virtual void OnDisconnected(Peer peer) {
			// Disconnects from any other endpoint are ignored. Losing the opponent shows the error
			// on the explore screen, leaves the match state and closes the connection.
			if (peer.id != _opponent.id) {
				Debug.LogWarning("Invalid disconnection from " + peer.id);
				return;
			}

			ExploreMatchsState.Instance.errorMessage.SetActive(true);
			StateManager.Instance.PopState();
			NearbyManager.Instance.Close();
		}

		protected void SendMessage(string action, string body= "") {
			NearbyManager.Instance.SendMessage(_opponent, new Message(action, body));
		}

		protected bool PlayerAccurateShot() {
			return _playerFireDeviceDirection == DeviceDirection.State.Forward;
		}
	}
}
