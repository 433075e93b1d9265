/*
 * Keeps the list of discovered nearby peers in step with NearbyManager events and passes each
 * addition, removal and reset to listeners; stopping discovery clears the list.
 */
using Networking;
using System.Collections.Generic;
using Utils;

namespace Game {
	
	public class NearMatches: Singleton<NearMatches> {
		
		public delegate void OnMatchesChange(Peer peer);
		public delegate void OnReset();

		public OnMatchesChange onMatchAdded;
		public OnMatchesChange onMatchRemoved;
		public OnReset onReset;

		private List<Peer> matches;

		void Awake() {
			Reset();
			NearbyManager.Instance.onStopDiscovering += Reset;
			NearbyManager.Instance.onEndpointFound += RegisterMatch;
			NearbyManager.Instance.onEndpointLost += RemoveMatch;
		}

		public void Reset() {
			matches= new List<Peer>();
			if (onReset != null) {
				onReset();
			}
		}

		public void RegisterMatch(Peer peer) {
			matches.Add(peer);
			if (onMatchAdded != null) {
				onMatchAdded(peer);
			}
		}

		public void RemoveMatch(Peer peer) {
			// Matches by id rather than by reference. If no entry has that id, p is null, nothing
			// is removed and listeners receive null.
			Peer p = matches.Find(m => m.id == peer.id);

			matches.Remove(p);
			if (onMatchRemoved != null) {
				onMatchRemoved(p);
			}
		}
	}
}
