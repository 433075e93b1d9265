/*
 * The duel screen runs the match manager set by the screen before it: the manager is started on
 * immediate entry and disabled on exit, and exiting also closes the nearby connection. Awake
 * routes ScoreManager and PlayManager events to the score texts and to the ready, missed and
 * outcome labels.
 */
using Game;
using Networking;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The duel: runs the match manager while in front and shows what the managers report.
/// </summary>
public class PlayState : BaseState {
	/// <summary>
	/// Set by ExploreMatchsState or WaitForPlayerState just before this screen comes in;
	/// OnImmediateEnter and OnExit both use it.
	/// </summary>
	public MatchManager matchManager;

	public AudioSource bangAudio;
	public AudioSource ricochetAudio;

	public Text opponentName;
	public Text playerScore;
	public Text opponentScore;
	public GameObject playerReady;
	public GameObject opponentReady;
	public GameObject shotMissed;
	public OutcomeDisable playerScored;
	public OutcomeDisable opponentScored;
	public OutcomeDisable noneScored;

	public static PlayState Instance;

	void Awake () {
		if (Instance != null && Instance != this) {
			Destroy (gameObject);
			return;
		}
		Instance = this;

		// One ShowScore serves both sides, given that side's score text and outcome label.
		ScoreManager.Instance.onPlayerScoreChanged += (score, change) => ShowScore (playerScore, playerScored, score, change);
		ScoreManager.Instance.onOpponentScoreChanged += (score, change) => ShowScore (opponentScore, opponentScored, score, change);
		ScoreManager.Instance.onNoneScored += () => noneScored.gameObject.SetActive (true);
		PlayManager.Instance.onPlayerReady += (ready) => playerReady.SetActive (ready);
		PlayManager.Instance.onOpponentReady += (ready) => opponentReady.SetActive (ready);
		PlayManager.Instance.onShotMissed += (angle) => shotMissed.SetActive (true);
		PlayManager.Instance.onReadyReset += HideOutcome;
	}

	public override void OnImmediateEnter () {
		// Started at once, so no message of the host is missed.
		ScoreManager.Instance.ResetScores ();
		HideOutcome ();
		playerReady.SetActive (false);
		opponentReady.SetActive (false);
		// Read here, so matchManager must be set before PlayState is entered.
		opponentName.text = matchManager.opponent.name;
		matchManager.Start ();
	}

	public override YieldInstruction OnExit () {
		matchManager.Disable ();
		NearbyManager.Instance.Close ();
		return base.OnExit ();
	}

	private void ShowScore (Text text, OutcomeDisable outcome, int score, int? change) {
		text.text = score.ToString ();
		// A reset has no change.
		if (change != null)
			outcome.gameObject.SetActive (true);
	}

	private void HideOutcome () {
		playerScored.Disable ();
		opponentScored.Disable ();
		noneScored.Disable ();
	}
}
