/*
 * The host screen: entering resets the messages and starts advertising, and leaving stops
 * advertising. NearbyManager events show the requester's panel, hide it when that same peer
 * cancels, or show the failure message. Accept accepts the stored requester, gives PlayState a
 * HostMatchManager and replaces this screen with PlayState; Reject declines the requester and
 * hides the panel.
 */
using Game;
using Networking;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Hosts a match: advertises under the player's name until a request is accepted.
/// </summary>
public class WaitForPlayerState : BaseState {
	public GameObject waitingMessage;
	public GameObject failureMessage;
	public GameObject requestPanel;
	public Text requesterName;

	/// <summary>
	/// The latest requester; a new request replaces it, so Accept and Reject act on the peer whose
	/// name is shown.
	/// </summary>
	private Peer _requester;

	public static WaitForPlayerState Instance;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;

		NearbyManager.Instance.onConnectionRequest += OnRequest;
		NearbyManager.Instance.onRequestCancelled += OnRequestCancelled;
		NearbyManager.Instance.onAdvertiseFailure += OnAdvertiseFailure;
	}

	public override YieldInstruction OnEnter () {
		failureMessage.SetActive (false);
		requestPanel.SetActive (false);
		waitingMessage.SetActive (true);
		NearbyManager.Instance.Advertise ();
		return base.OnEnter ();
	}

	public override YieldInstruction OnExit () {
		NearbyManager.Instance.StopAdvertising ();
		return base.OnExit ();
	}

	private void OnRequest (Peer peer) {
		_requester = peer;
		requesterName.text = peer.name;
		requestPanel.SetActive (true);
	}

	private void OnRequestCancelled (Peer peer) {
		if (peer.Equals (_requester))
			requestPanel.SetActive (false);
	}

	private void OnAdvertiseFailure (string status) {
		waitingMessage.SetActive (false);
		failureMessage.SetActive (true);
	}

	public void Accept () {
		NearbyManager.Instance.AcceptRequest (_requester);
		// Set before ChangeState because PlayState.OnImmediateEnter, run at once by the change,
		// starts this manager.
		PlayState.Instance.matchManager = new HostMatchManager (PlayState.Instance, _requester);
		StateManager.Instance.ChangeState (PlayState.Instance);
	}

	public void Reject () {
		NearbyManager.Instance.RejectRequest (_requester);
		requestPanel.SetActive (false);
	}
}
