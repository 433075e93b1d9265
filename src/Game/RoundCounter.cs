/*
 * Holds the match length in rounds, persisted in PlayerPrefs. Every set clamps the value to 1 to
 * 9, notifies listeners and saves.
 */
using UnityEngine;

namespace Game {
	public class RoundCounter: Utils.Singleton<RoundCounter> {
		private const string ROUNDS_KEY  = "Rounds";
		private const int DEFAULT_ROUNDS = 3;
		private const int MIN_ROUNDS     = 1;
		private const int MAX_ROUNDS     = 9;
		private const int STEP		     = 2;

		public delegate void Callback (int r);
		public Callback onRoundChanged;


		private int _rounds;
		public int rounds {
			get { return _rounds; }
			set {
				_rounds = Mathf.Clamp (value, MIN_ROUNDS, MAX_ROUNDS);

				if (onRoundChanged != null)
					onRoundChanged (_rounds);

				PlayerPrefs.SetInt(ROUNDS_KEY, _rounds);
				PlayerPrefs.Save ();
			}
		}

		new void Awake () {
			// Read without clamping or notifying, so a stored value is used as it is.
			_rounds = PlayerPrefs.GetInt (ROUNDS_KEY, DEFAULT_ROUNDS);
		}

		public void Increment () {
			// Steps of 2 keep an odd count from the default 3: 3, 5, 7, 9, then 11 clamps to 9.
			// Decrementing from 1 gives -1, which clamps to 1.
			rounds += STEP;
		}

		public void Decrement () {
			rounds -= STEP;
		}
	}
}
