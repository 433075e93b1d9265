/*
 * Results screen that plays a drum roll on entry and shows both scores and the opponent's name. It
 * turns on exactly one of the win, draw or lose titles.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndGameState : BaseState {
	public static EndGameState Instance;

	public GameObject winnerTitle;
	public GameObject drawTitle;
	public GameObject looserTitle;
	public Text playerScore;
	public Text opponentScore;
	public Text opponentName;

	public AudioSource drumRoll;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;
	}

	// State methods
	public override YieldInstruction OnEnter () {
		base.OnEnter ();

		drumRoll.Play ();

		Game.ScoreManager sm = Game.ScoreManager.Instance;
		playerScore.text = sm.playerScore.ToString ();
		opponentScore.text = sm.opponentScore.ToString ();
		opponentName.text = PlayState.Instance.matchManager.opponent.name;

		winnerTitle.SetActive (false);
		drawTitle.SetActive (false);
		looserTitle.SetActive (false);
		// Example: 3 to 1 shows the winner title, 2 to 2 shows the draw title, and 1 to 3 shows
		// the loser title. All three are hidden first, so only one stays on.
		if (sm.playerScore > sm.opponentScore) {
			winnerTitle.SetActive (true);
		} else if (sm.playerScore == sm.opponentScore) {
			drawTitle.SetActive (true);
		} else {
			looserTitle.SetActive (true);
		}

		return null;
	}

	/// <summary>
	/// Exits without the base JumpOut trigger or its delay.
	/// </summary>
	public override YieldInstruction OnExit () {
		if (drumRoll.isPlaying)
			drumRoll.Stop ();

		return null;
	}
}
