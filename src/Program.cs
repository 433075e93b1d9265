/*
 * Builds in code the objects a scene would hold, then runs PlayerLoop on commands read from
 * standard input. Build first makes the managers that need scene data. It then makes an inactive
 * canvas with one child per screen, each holding its state component, its labels and buttons, and
 * the references the state reads. Only then is the canvas turned on and every screen hidden again.
 * The small helpers make tagged children, localized labels and buttons and wire click listeners;
 * their Component overloads forward to the GameObject ones.
 */
using System;
using System.Collections.Generic;
using Game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

/// <summary>
/// The start: builds what the scene would hold, one object per screen on a canvas, and runs the
/// player loop. Art and sound are placeholders: named fonts and clips with no data.
/// </summary>
public static class Program {
	/// <summary>
	/// Parent of every screen; it stays inactive while Build fills it, so no screen wakes before
	/// its fields are set.
	/// </summary>
	private static GameObject _canvas;
	/// <summary>
	/// Each object made by Screen, in order of creation; the last step of Build hides all of them.
	/// </summary>
	private static List<GameObject> _screens;

	public static void Main (string[] args) {
		// The first argument names the folder handed to PlayerLoop.Open; with no arguments it is
		// "phone".
		Build (args.Length > 0 ? args [0] : "phone");
		PlayerLoop.Run (Console.In);
	}

	public static void Build (string folder) {
		PlayerLoop.Open (folder);

		// Managers that need scene data, then Startup, which wakes before any screen.
		GameObject background = new GameObject ("Background");
		background.AddComponent<Image> ();
		background.AddComponent<Background> ();
		// Set before any screen exists, since ExploreMatchsState gives every match button
		// TextStyle.Instance.textFont.
		new GameObject ("TextStyle").AddComponent<TextStyle> ().textFont = new Font ("Western");
		GameObject music = new GameObject ("MusicManager");
		music.AddComponent<AudioSource> ();
		MusicManager musicManager = music.AddComponent<MusicManager> ();
		musicManager.menuClip = new AudioClip ("menu");
		musicManager.heartClip = new AudioClip ("heartbeat");
		new GameObject ("Startup").AddComponent<Startup> ();

		_canvas = new GameObject ("Canvas");
		_canvas.SetActive (false);
		_screens = new List<GameObject> ();

		IntroState intro = Screen<IntroState> ("Intro");
		Label (intro, "Title", "intro_title", "EmphasisText");

		ChangeNameState changeName = Screen<ChangeNameState> ("ChangeName");
		Label (changeName, "Title", "name_title", "EmphasisText");
		GameObject user = Child (changeName, "Username");
		InputField field = Child (user, "Name").AddComponent<InputField> ();
		UsernameControl usernameControl = user.AddComponent<UsernameControl> ();
		usernameControl.errorMessage = Label (user, "Error", "name_error", "ErrorText").gameObject;
		// Runs when editing ends, not on each change; the typed text is dropped, as UpdateUsername
		// takes no argument.
		field.onEndEdit.AddListener ((text) => usernameControl.UpdateUsername ());
		TextButton (changeName, "Continue", "continue", changeName.Continue);

		TutorialState tutorial = Screen<TutorialState> ("Tutorial");
		Label (tutorial, "Text", "tutorial_text");
		TextButton (tutorial, "Continue", "continue", tutorial.Continue);

		MenuState menu = Screen<MenuState> ("Menu");
		// The menu reuses the intro's title key.
		Label (menu, "Title", "intro_title", "EmphasisText");
		// MenuState.OnEnter writes the current name into this text.
		menu.username = Child (menu, "Username", "LightText").AddComponent<Text> ();
		// Play, Settings and Credits are pushed over the menu, so PopState brings the menu back;
		// the Name button replaces the menu with ChangeNameState instead.
		TextButton (menu, "Play", "menu_play", () => StateManager.Instance.PushState (ExploreMatchsState.Instance));
		TextButton (menu, "Settings", "menu_settings", () => StateManager.Instance.PushState (ConfigState.Instance));
		TextButton (menu, "Credits", "menu_credits", () => StateManager.Instance.PushState (CreditsState.Instance));
		TextButton (menu, "Name", "menu_name", () => StateManager.Instance.ChangeState (ChangeNameState.Instance));
		Button share = Button (menu, "Share", "share_action");
		// ShareControl is added and its OnPress bound in one step; this button has no vibration,
		// unlike those made by TextButton.
		share.onClick.AddListener (share.gameObject.AddComponent<ShareControl> ().OnPress);

		ConfigState config = Screen<ConfigState> ("Settings");
		Label (config, "Title", "menu_settings", "EmphasisText");
		Button sound = Button (config, "Sound", "settings_sound");
		SoundControl soundControl = sound.gameObject.AddComponent<SoundControl> ();
		// The two state icons are labels inside the sound button, and SoundControl gets both
		// objects.
		soundControl.muteIcon = Label (sound, "Muted", "settings_off").gameObject;
		soundControl.unmuteIcon = Label (sound, "Unmuted", "settings_on").gameObject;
		sound.onClick.AddListener (soundControl.OnPress);
		TextButton (config, "Sensor", "settings_sensor", config.ToggleSensor);
		// Unlike the sound icons, the sensor icons are children of the screen, not of the Sensor
		// button.
		config.sensorOnIcon = Label (config, "SensorOn", "settings_on").gameObject;
		config.sensorOffIcon = Label (config, "SensorOff", "settings_off").gameObject;

		CreditsState credits = Screen<CreditsState> ("Credits");
		Label (credits, "Title", "menu_credits", "EmphasisText");
		UrlButton (credits, "Engine", "credits_engine", "https://unity.com");
		UrlButton (credits, "Nearby", "credits_nearby", "https://developers.google.com/games/services");
		Button logo = Button (credits, "Logo", "intro_title");
		// The bark clip sits on the logo button itself, next to EasterEggControl.
		logo.gameObject.AddComponent<AudioSource> ().clip = new AudioClip ("bark");
		EasterEggControl egg = logo.gameObject.AddComponent<EasterEggControl> ();
		// The image is a child of the credits screen, not of the logo.
		egg.doggo = Image (credits, "Doggo");
		logo.onClick.AddListener (egg.OnPressed);

		ExploreMatchsState explore = Screen<ExploreMatchsState> ("Matches");
		Label (explore, "Title", "menu_play", "EmphasisText");
		explore.matchList = Child (explore, "List").transform;
		// All three messages start hidden; ExploreMatchsState turns them on and off.
		explore.errorMessage = Hidden (Label (explore, "Error", "matches_error", "ErrorText"));
		explore.rejectedMessage = Hidden (Label (explore, "Rejected", "matches_rejected", "ErrorText"));
		explore.waitingMessage = Hidden (Label (explore, "Waiting", "matches_waiting"));
		explore.waitingMessage.AddComponent<AnimatedEllipsisControl> ();
		// CreateMatch is pushed over the match list.
		TextButton (explore, "Create", "matches_create", () => StateManager.Instance.PushState (CreateMatchState.Instance));

		CreateMatchState create = Screen<CreateMatchState> ("CreateMatch");
		Label (create, "Title", "create_rounds", "EmphasisText");
		GameObject rounds = Child (create, "Rounds");
		RoundsCounterControl roundsControl = rounds.AddComponent<RoundsCounterControl> ();
		roundsControl.text = Child (rounds, "Count", "LightText").AddComponent<Text> ();
		roundsControl.text.gameObject.AddComponent<Animator> ();
		// Button adds its actions in the order given, so a press changes the count and then
		// vibrates.
		Button (rounds, "More", "create_more", roundsControl.Increment, roundsControl.Vibrate);
		Button (rounds, "Less", "create_less", roundsControl.Decrement, roundsControl.Vibrate);
		TextButton (create, "Host", "create_host", create.Host);

		WaitForPlayerState wait = Screen<WaitForPlayerState> ("WaitForPlayer");
		Label (wait, "Title", "create_host", "EmphasisText");
		// Unlike the failure message and the request panel, the waiting message starts visible;
		// WaitForPlayerState.OnEnter sets all three anyway.
		wait.waitingMessage = Label (wait, "Waiting", "wait_waiting").gameObject;
		wait.waitingMessage.AddComponent<AnimatedEllipsisControl> ();
		wait.failureMessage = Hidden (Label (wait, "Failure", "wait_failed", "ErrorText"));
		wait.requestPanel = Hidden (Child (wait, "Request"));
		// The requester's name has no LocalizedText, so its text is only what WaitForPlayerState
		// writes.
		wait.requesterName = Child (wait.requestPanel, "Requester", "EmphasisText").AddComponent<Text> ();
		Label (wait.requestPanel, "Wants", "wait_request");
		// The panel is passed as its transform because TextButton takes only a Component.
		TextButton (wait.requestPanel.transform, "Accept", "wait_accept", wait.Accept);
		TextButton (wait.requestPanel.transform, "Reject", "wait_reject", wait.Reject);

		PlayState play = Screen<PlayState> ("Play");
		// The opponent name and the scores are plain Texts with no localization key, filled by
		// PlayState.
		play.opponentName = Child (play, "Opponent", "EmphasisText").AddComponent<Text> ();
		play.playerScore = Child (play, "PlayerScore", "LightText").AddComponent<Text> ();
		play.opponentScore = Child (play, "OpponentScore", "LightText").AddComponent<Text> ();
		play.playerReady = Hidden (Label (play, "PlayerReady", "play_player_ready"));
		play.opponentReady = Hidden (Label (play, "OpponentReady", "play_opponent_ready"));
		Text steady = Label (play, "Steady", "play_steady", "EmphasisText");
		steady.gameObject.AddComponent<Animator> ();
		steady.gameObject.AddComponent<SteadyControl> ();
		Label (play, "Time", "play_time").gameObject.AddComponent<SpeedTimeControl> ();
		// Built by hand, so it has a Text but no LocalizedText key, unlike Label.
		play.shotMissed = Child (play, "Missed", "ErrorText");
		play.shotMissed.AddComponent<Text> ();
		play.shotMissed.AddComponent<ShotMissedControl> ();
		// Three hidden outcome labels; PlayState turns one on when a score changes and disables
		// all of them on a ready reset.
		play.playerScored = Outcome (play, "PlayerScored", "play_player_scored");
		play.opponentScored = Outcome (play, "OpponentScored", "play_opponent_scored");
		play.noneScored = Outcome (play, "NoneScored", "play_none_scored");
		// Both sources sit on the play screen object itself, one clip each.
		play.bangAudio = Sound (play, "bang");
		play.ricochetAudio = Sound (play, "ricochet");

		EndGameState end = Screen<EndGameState> ("EndGame");
		end.winnerTitle = Label (end, "Winner", "end_winner", "EmphasisText").gameObject;
		end.drawTitle = Label (end, "Draw", "end_draw", "EmphasisText").gameObject;
		end.looserTitle = Label (end, "Loser", "end_loser", "EmphasisText").gameObject;
		end.opponentName = Child (end, "Opponent", "LightText").AddComponent<Text> ();
		end.playerScore = Child (end, "PlayerScore", "LightText").AddComponent<Text> ();
		end.opponentScore = Child (end, "OpponentScore", "LightText").AddComponent<Text> ();
		end.drumRoll = Sound (end, "drumroll");

		// Every screen wakes, then waits hidden until StateManager brings it in front.
		_canvas.SetActive (true);
		_screens.ForEach ((screen) => screen.SetActive (false));
	}

	/// <summary>
	/// Makes a screen under the canvas with an Animator, records it for hiding, and returns its
	/// added state component; the constraint requires T to be a BaseState with a parameterless
	/// constructor.
	/// </summary>
	private static T Screen<T> (string name) where T: BaseState, new() {
		GameObject screen = Child (_canvas, name);
		screen.AddComponent<Animator> ();
		_screens.Add (screen);
		return screen.AddComponent<T> ();
	}

	private static GameObject Child (Component parent, string name, string tag = "Untagged") {
		return Child (parent.gameObject, name, tag);
	}

	/// <summary>
	/// Makes a named child of parent and sets its tag, "Untagged" when none is given.
	/// </summary>
	private static GameObject Child (GameObject parent, string name, string tag = "Untagged") {
		GameObject child = new GameObject (name);
		child.transform.SetParent (parent.transform);
		child.tag = tag;
		return child;
	}

	private static GameObject Hidden (Component component) {
		return Hidden (component.gameObject);
	}

	/// <summary>
	/// Deactivates the object and returns it, so a hidden object can be assigned in one expression.
	/// </summary>
	private static GameObject Hidden (GameObject gameObject) {
		gameObject.SetActive (false);
		return gameObject;
	}

	private static Text Label (Component parent, string name, string key, string tag = "LightText") {
		return Label (parent.gameObject, name, key, tag);
	}

	/// <summary>
	/// Makes a child with a Text and a LocalizedText holding key, tagged LightText by default.
	/// Returns the Text, so callers take .gameObject when they need the object.
	/// </summary>
	private static Text Label (GameObject parent, string name, string key, string tag = "LightText") {
		GameObject label = Child (parent, name, tag);
		Text text = label.AddComponent<Text> ();
		label.AddComponent<LocalizedText> ().key = key;
		return text;
	}

	/// <summary>
	/// Makes a child tagged LightImage with an Image and returns the object.
	/// </summary>
	private static GameObject Image (Component parent, string name) {
		GameObject image = Child (parent, name, "LightImage");
		image.AddComponent<Image> ();
		return image;
	}

	private static Button Button (Component parent, string name, string key, params UnityAction[] actions) {
		return Button (parent.gameObject, name, key, actions);
	}

	/// <summary>
	/// Makes a child tagged LightImage with an Image and a Button, and inside it a child "Label"
	/// tagged DarkText that shows key. Each action is added as a click listener in the order given.
	/// </summary>
	private static Button Button (GameObject parent, string name, string key, params UnityAction[] actions) {
		GameObject gameObject = Child (parent, name, "LightImage");
		gameObject.AddComponent<Image> ();
		Button button = gameObject.AddComponent<Button> ();
		Label (gameObject, "Label", key, "DarkText");
		foreach (UnityAction action in actions)
			button.onClick.AddListener (action);
		return button;
	}

	// A button of the screens' style: tilted, and it vibrates when pressed.
	private static Button TextButton (Component parent, string name, string key, UnityAction action) {
		// Vibrate is added before action, so it runs first when the button is pressed.
		Button button = Button (parent, name, key);
		button.onClick.AddListener (button.gameObject.AddComponent<TextButtonControl> ().Vibrate);
		button.onClick.AddListener (action);
		return button;
	}

	private static void UrlButton (Component parent, string name, string key, string url) {
		// The url is kept on the control, whose OnPressed runs on each press.
		Button button = Button (parent, name, key);
		UrlButtonControl control = button.gameObject.AddComponent<UrlButtonControl> ();
		control.url = url;
		button.onClick.AddListener (control.OnPressed);
	}

	private static OutcomeDisable Outcome (Component parent, string name, string key) {
		// Makes a hidden EmphasisText label carrying an OutcomeDisable and returns the
		// OutcomeDisable.
		return Hidden (Label (parent, name, key, "EmphasisText")).AddComponent<OutcomeDisable> ();
	}

	private static AudioSource Sound (Component parent, string clip) {
		// The source is added to the parent itself, so several sounds on one screen are several
		// sources on one object; each gets a new clip made from the name.
		AudioSource source = parent.gameObject.AddComponent<AudioSource> ();
		source.clip = new AudioClip (clip);
		return source;
	}
}
