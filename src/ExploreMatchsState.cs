/*
 * Lists nearby hosted matches as one text button each and sends a join request when a button is
 * pressed. Awake subscribes to NearMatches events, which add, remove or clear buttons keyed by
 * peer id, and to NearbyManager's answers to a request. OnEnter starts discovery and OnExit stops
 * it and hides the three messages. Pressing a button shows the waiting message. An accepted
 * request gives PlayState a ClientMatchManager for that peer and pushes PlayState; a rejected one
 * shows the rejected message.
 */
using System.Collections.Generic;
using Game;
using Networking;
using UnityEngine;
using UnityEngine.UI;
using Utils;

/// <summary>
/// The list of nearby matches: one button per host, found while this screen is in front.
/// </summary>
public class ExploreMatchsState : BaseState {
	public GameObject errorMessage;
	public GameObject rejectedMessage;
	public GameObject waitingMessage;
	public Transform matchList;

	private Dictionary<string, GameObject> _matchButtons = new Dictionary<string, GameObject> ();

	public static ExploreMatchsState Instance;

	void Awake () {
		// A second copy destroys itself before subscribing, so these events get only one set of
		// handlers from this screen.
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;

		NearMatches.Instance.onMatchAdded += AddMatch;
		NearMatches.Instance.onMatchRemoved += RemoveMatch;
		NearMatches.Instance.onReset += ClearMatches;
		NearbyManager.Instance.onRequestRejected += OnRequestRejected;
		NearbyManager.Instance.onRequestAccepted += OnRequestAccepted;
	}

	public override YieldInstruction OnEnter () {
		NearbyManager.Instance.Discover ();
		return base.OnEnter ();
	}

	public override YieldInstruction OnExit () {
		NearbyManager.Instance.StopDiscovering ();
		// A request still waiting is cancelled.
		if (waitingMessage.activeSelf)
			NearbyManager.Instance.Close ();

		errorMessage.SetActive (false);
		rejectedMessage.SetActive (false);
		waitingMessage.SetActive (false);
		return base.OnExit ();
	}

	private void AddMatch (Peer peer) {
		GameObject button = new GameObject (peer.name);
		button.transform.SetParent (matchList);
		// The listener keeps this peer, so a press requests the host the button was made for.
		button.AddComponent<Button> ().onClick.AddListener (() => Request (peer));
		Text text = button.AddComponent<Text> ();
		text.text = peer.name;
		text.font = TextStyle.Instance.textFont;
		text.color = ColorPalette.foreground;
		_matchButtons [peer.id] = button;
	}

	private void RemoveMatch (Peer peer) {
		// A null peer, or one that has no button, is ignored.
		if (peer != null && _matchButtons.ContainsKey (peer.id)) {
			Destroy (_matchButtons [peer.id]);
			_matchButtons.Remove (peer.id);
		}
	}

	private void ClearMatches () {
		foreach (GameObject button in _matchButtons.Values)
			Destroy (button);
		_matchButtons.Clear ();
	}

	private void Request (Peer peer) {
		errorMessage.SetActive (false);
		rejectedMessage.SetActive (false);
		waitingMessage.SetActive (true);
		NearbyManager.Instance.Request (peer);
	}

	private void OnRequestRejected (Peer peer) {
		waitingMessage.SetActive (false);
		rejectedMessage.SetActive (true);
	}

	private void OnRequestAccepted (Peer peer) {
		waitingMessage.SetActive (false);
		// matchManager is set before the push because PushState runs PlayState.OnImmediateEnter at
		// once, and that reads the manager's opponent and starts it.
		PlayState.Instance.matchManager = new ClientMatchManager (PlayState.Instance, peer);
		StateManager.Instance.PushState (PlayState.Instance);
	}
}
