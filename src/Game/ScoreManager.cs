/*
 * Keeps both players' scores and notifies listeners on each change. The change argument is the
 * increment, or null after a reset, so listeners can tell the two apart.
 */
using UnityEngine;

namespace Game {
	public class ScoreManager: Utils.Singleton<ScoreManager> {
		public delegate void OnScoreChanged (int score, int? change);
		public delegate void Callback ();

		private int _playerScore;
		private int _opponentScore;

		public OnScoreChanged onPlayerScoreChanged;
		public OnScoreChanged onOpponentScoreChanged;
		public Callback onNoneScored;

		// Properties
		public int playerScore { get { return _playerScore; } }
		public int opponentScore { get { return _opponentScore; } }

		// Public methods
		public void NoneScored () {
			// Only signals a round in which nobody scored; no score changes.
			if (onNoneScored != null)
				onNoneScored ();
		}

		public void IncrementPlayerScore (int by=1) {
			_playerScore += by;
			// Example: at score 2, IncrementPlayerScore() sets 3 and calls onPlayerScoreChanged(3,
			// 1).
			if (onPlayerScoreChanged != null)
				onPlayerScoreChanged (_playerScore, by);
		}

		public void IncrementOpponentScore (int by=1) {
			_opponentScore += by;
			if (onOpponentScoreChanged != null)
				onOpponentScoreChanged (_opponentScore, by);
		}

		public void ResetScores () {
			_playerScore = _opponentScore = 0;
			if (onPlayerScoreChanged != null)
				onPlayerScoreChanged (_playerScore, null);

			if (onOpponentScoreChanged != null)
				onOpponentScoreChanged (_opponentScore, null);
		}
	}
}
