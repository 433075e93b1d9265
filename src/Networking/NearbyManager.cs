/*
 * Wraps Google Play Games Nearby Connections for peer-to-peer matches. A Message carries an
 * action, a body and the sender's name as UTF-8 JSON; underscore actions are handshake control,
 * and all others go to onMessage. A host advertises and accepts the transport connection at once,
 * keeping the peer pending until AcceptRequest or RejectRequest sends _accept or _reject. A joiner
 * discovers hosts and calls Request. AsyncListener turns client callbacks into the manager's
 * delegates, and the client, listener and pending list exist only after the initialization
 * callback in Awake runs.
 */
using System.Collections.Generic;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Nearby;
using UnityEngine;

namespace Networking {
	[System.Serializable]
	public class Message {
		public const string PENDING_RESPONSE_ACTION = "_pending";
		public const string OK_ACTION               = "_ok";
		public const string ACCEPT_REQUEST_ACTION   = "_accept";
		public const string REJECT_REQUEST_ACTION   = "_reject";

		public string action;
		public string body = "";
		public string playerName;

		/// <summary>
		/// playerName is taken from Profile.username when the message is built, and receivers use
		/// it as the peer's name.
		/// </summary>
		public Message (string action, string body = "") {
			this.action = action;
			this.body   = body;
			this.playerName = Profile.username;
		}

		public byte[] Serialize () {
			// JsonUtility writes the public fields action, body and playerName.
			return Encoding.UTF8.GetBytes (JsonUtility.ToJson (this));
		}

		public static explicit operator byte[] (Message message) {
			return message.Serialize ();
		}
		public static Message Deserialize(byte[] data) {
			return JsonUtility.FromJson<Message> (Encoding.UTF8.GetString (data));
		}
	}

	public class NearbyManager: Utils.Singleton<NearbyManager> {
		public delegate void PeerCallback (Peer peer);
		public delegate void MessageCallback (Peer peer, Message message);
		public delegate void StringCallback (string info);
		public delegate void BasicCallback ();

		/// <summary>
		/// Receives discovery and message events for both roles and forwards them through the
		/// manager's delegates. It reads the manager's pending list and client directly.
		/// </summary>
		private class AsyncListener: IDiscoveryListener, IMessageListener {
			private NearbyManager _manager;

			public AsyncListener (NearbyManager manager) {
				this._manager = manager;
			}

			public void OnEndpointFound (EndpointDetails discoveredEndpoint) {
				Debug.Log ("Found Endpoint: " + discoveredEndpoint.EndpointId + " " + discoveredEndpoint.Name);
				// Endpoints without an id are dropped, so listeners never get a Peer that cannot
				// be addressed.
				if (discoveredEndpoint.EndpointId == null || discoveredEndpoint.EndpointId == string.Empty) {
					Debug.LogWarning ("Invalid endpoint found");
					return;
				}
				
				if (_manager.onEndpointFound != null)
					_manager.onEndpointFound (new Peer (discoveredEndpoint.EndpointId, discoveredEndpoint.Name));
			}

			public void OnEndpointLost (string lostEndpointId) {
				Debug.Log ("Endpoint lost: " + lostEndpointId);

				if (_manager.onEndpointLost != null)
					_manager.onEndpointLost (new Peer (lostEndpointId));
			}

			public void OnMessageReceived (string remoteEndpointId, byte[] data, bool isReliableMessage) {				
				Message message = Message.Deserialize (data);
				Debug.Log ("Message received from " + remoteEndpointId + " (" + message.action + ")");

				// The peer's name comes from the message sender, not from the endpoint details.
				Peer peer = new Peer (remoteEndpointId, message.playerName);
				switch (message.action) {
				// These are handshake payloads sent with the transport-level requests, so nothing
				// is forwarded.
				case Message.PENDING_RESPONSE_ACTION:
				case Message.OK_ACTION:
					break;
				
				case Message.ACCEPT_REQUEST_ACTION:
					Debug.Log ("Request accepted " + remoteEndpointId);
					if (_manager.onRequestAccepted != null)
						_manager.onRequestAccepted (peer);
					break;
				
				case Message.REJECT_REQUEST_ACTION:
					Debug.Log ("Request rejected " + remoteEndpointId);
					if (_manager.onRequestRejected != null)
						_manager.onRequestRejected (peer);

					// The requesting side hangs up after a rejection, so the host does not have
					// to.
					_manager._client.DisconnectFromEndpoint (peer.id);
					break;
				
				default:
					// Any action that is not handshake control, such as a game message, reaches
					// onMessage.
					if (_manager.onMessage != null)
						_manager.onMessage (peer, message);
					break;
				}
			}

			public void OnRemoteEndpointDisconnected (string remoteEndpointId) {
				Peer peer = new Peer (remoteEndpointId);
				// Example: a joiner that leaves before AcceptRequest is still pending, so
				// listeners get onRequestCancelled. After acceptance it has been removed, so they
				// get onEndpointDisconnected instead. The id-only Peer matches because Peer
				// equality compares ids.
				if (_manager._pendingRequests.Contains(peer)) {
					Debug.Log ("Request cancelled (" + peer.id + ")");
					_manager._pendingRequests.Remove (peer);
					if (_manager.onRequestCancelled != null)
						_manager.onRequestCancelled (peer);
				} else {
					Debug.Log ("Endpoint disconnected (" + peer.id + ")");
					if (_manager.onEndpointDisconnected != null)
						_manager.onEndpointDisconnected (peer);
				}
			}
		}

		public BasicCallback onClosed;
		public BasicCallback onAdvertiseSuccess;
		public StringCallback onAdvertiseFailure;

		public PeerCallback onEndpointFound;
		public PeerCallback onEndpointLost;
		public BasicCallback onStopDiscovering;

		public PeerCallback onRequestAccepted;
		public PeerCallback onRequestRejected;
		public PeerCallback onRequestCancelled;
		public PeerCallback onRequest;

		public MessageCallback onMessage;
		public PeerCallback onEndpointDisconnected;

		public PeerCallback onConnectionRequest;

		private AsyncListener _listener;
		private bool _discovering = false;
		private INearbyConnectionClient _client;
		private List<Peer> _pendingRequests;

		void Awake () {
			// _client, _listener and _pendingRequests stay null until this callback runs, so the
			// public methods need it to have run first.
			PlayGamesPlatform.InitializeNearby ((client) => {
				this._client = client;
				Debug.Log ("Nearby connections initialized");

				this._listener = new AsyncListener (this);
				this._pendingRequests = new List<Peer> ();
			});
		}

		// Public methods
		public void Advertise () {
			List<string> appIdentifiers = new List<string>();
			// Advertises under the player's username, tagged with the app bundle id.
			appIdentifiers.Add (_client.GetAppBundleId ());
			_client.StartAdvertising(Profile.username, appIdentifiers, System.TimeSpan.FromSeconds(0.0f), (result) => {
				// handle result.
				if (result.Succeeded) {
					Debug.Log ("Nearby is now advertising");
					if (onAdvertiseSuccess != null)
						onAdvertiseSuccess ();

				} else {
					// Only these statuses are logged here, but every failure reaches
					// onAdvertiseFailure with the status name.
					switch (result.Status) {
					case ResponseStatus.InternalError:
						Debug.LogError ("Nearby could not advertise: InternalError");
						break;
					case ResponseStatus.LicenseCheckFailed:
						Debug.LogError ("Nearby could not advertise: LicenseCheckFailed");
						break;
					case ResponseStatus.NotAuthorized:
						Debug.LogError ("Nearby could not advertise: NotAuthorized");
						break;
					case ResponseStatus.Timeout:
						Debug.LogError ("Nearby could not advertise: Timeout");
						break;
					case ResponseStatus.VersionUpdateRequired:
						Debug.LogError ("Nearby could not advertise: VersionUpdateRequired");
						break;
					}

					if (onAdvertiseFailure != null)
						onAdvertiseFailure (result.Status.ToString () );

					// A failed advertise also tears down all connections.
					_client.StopAllConnections ();
				}
			}, (request) => {
				// on remote connection request:
				Peer peer = new Peer (request.RemoteEndpoint);
				// The peer stays pending until AcceptRequest or RejectRequest. The transport
				// connection is accepted at once with a _pending payload, which the listener
				// ignores.
				_pendingRequests.Add (peer);

				Debug.Log ("Received connection request: " + request.RemoteEndpoint.ServiceId + " " + request.RemoteEndpoint.EndpointId + " " + request.RemoteEndpoint.Name);
				// automatically accept for now
				_client.AcceptConnectionRequest(peer.id, (byte[])new Message(Message.PENDING_RESPONSE_ACTION), _listener);

				if (onConnectionRequest != null)
					onConnectionRequest (peer);
			});
		}

		public void SendMessage (Peer peer, Message message) {
			List<string> targets = new List<string>() { peer.id };
			// Reliable delivery to this one peer; the explicit cast serializes the message.
			_client.SendReliable(targets, (byte[])message);
		}

		public void Discover() {
			// Repeat calls while discovery is running do nothing.
			if (_discovering)
				return;

			Debug.Log ("Starting Nearby Discovery");

			_discovering = true;
			_client.StartDiscovery(_client.GetServiceId(), System.TimeSpan.FromSeconds(0.0f), _listener);
		}

		public void AcceptRequest (Peer peer) {
			if (!_pendingRequests.Contains (peer)) {
				Debug.LogWarning ("Trying to accept a non-pending request (" + peer.id + ")");
				return;
			}

			Debug.Log ("Accept request (" + peer.id + ")");
			SendMessage (peer, new Message (Message.ACCEPT_REQUEST_ACTION));
			// Once removed, a later disconnect is reported as onEndpointDisconnected instead of
			// onRequestCancelled.
			_pendingRequests.Remove (peer);
		}

		public void RejectRequest (Peer peer) {
			if (!_pendingRequests.Contains (peer)) {
				Debug.LogWarning ("Trying to reject a non-pending request (" + peer.id + ")");
				return;
			}

			Debug.Log ("Reject request (" + peer.id + ")");

			// On receipt, the requester fires onRequestRejected and disconnects.
			SendMessage (peer, new Message (Message.REJECT_REQUEST_ACTION));
			_pendingRequests.Remove (peer);
		}

		public void Request (Peer peer) {
			Debug.Log ("Seding request (" + peer.id + ")");
			if (onRequest != null)
				onRequest (peer);

			// Only a transport-level refusal is handled here. The host's app-level _accept or
			// _reject arrives later as a message through the listener, and onRequest has already
			// fired before sending.
			_client.SendConnectionRequest(Profile.username, peer.id, (byte[])new Message (Message.OK_ACTION), (response) => {
				if (response.ResponseStatus != ConnectionResponse.Status.Accepted) {
					Debug.Log ("Nearby (lowlevel) request rejected " + response.RemoteEndpointId);
					if (onRequestRejected != null)
						onRequestRejected (peer);
				}
			}, _listener);
		}

		/// <summary>
		/// Drops pending requests without firing onRequestCancelled. It then stops discovery,
		/// firing onStopDiscovering only if discovery was running, closes every connection and
		/// fires onClosed.
		/// </summary>
		public void Close () {
			// Consume pending requests
			_pendingRequests = new List<Peer> ();

			// Serious close, discovery included
			StopDiscovering ();
			Debug.Log ("Close NearbyManager connections");
			_client.StopAllConnections ();

			if (onClosed != null)
				onClosed ();
		}

		/// <summary>
		/// Drops pending requests silently but keeps established connections open.
		/// </summary>
		public void StopAdvertising () {
			// Consume pending requests
			_pendingRequests = new List<Peer> ();

			Debug.Log ("Stop Advertising");
			_client.StopAdvertising ();
		}

		public void StopDiscovering () {
			// Guarded like Discover, so onStopDiscovering fires only when discovery was running.
			if (!_discovering)
				return;

			_discovering = false;
			Debug.Log ("Stop Discovering");
			_client.StopDiscovery (_client.GetServiceId());

			if (onStopDiscovering != null)
				onStopDiscovering ();
		}
	}

	/// <summary>
	/// Peers compare by id alone, so Peer("a", "x") equals Peer("a"). This lets List.Contains and
	/// Remove match the id-only peers built from callbacks.
	/// </summary>
	public class Peer: System.IEquatable<Peer> {
		public string name;
		public string id;

		public Peer (string id) {
			this.name = string.Empty;
			this.id = id;
		}

		public Peer (string id, string name) {
			this.name = name;
			this.id = id;
		}

		public Peer (EndpointDetails endpoint) {
			this.name = endpoint.Name;
			this.id = endpoint.EndpointId;
		}

		public bool Equals (Peer obj) {
			if (obj == null) return false;
			return obj.id == this.id;
		}
	}
}
