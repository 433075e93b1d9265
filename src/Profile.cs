using UnityEngine;

/// <summary>
/// The player's name and whether the tutorial was shown, saved in PlayerPrefs.
/// </summary>
public static class Profile {
	private const string USERNAME_KEY = "username";
	private const string TUTORIAL_KEY = "tutorial_shown";

	public delegate void OnUsernameChanged (string username);
	public static OnUsernameChanged onUsernameChanged;

	private static string _generatedName;

	/// <summary>
	/// A generated name until one is saved.
	/// </summary>
	public static string username {
		get {
			if (UsernameEdited ())
				return PlayerPrefs.GetString (USERNAME_KEY);
			if (_generatedName == null)
				_generatedName = "Gunslinger" + Random.Range (100, 1000);
			return _generatedName;
		}
		set {
			PlayerPrefs.SetString (USERNAME_KEY, value);
			PlayerPrefs.Save ();
			if (onUsernameChanged != null)
				onUsernameChanged (value);
		}
	}

	public static bool UsernameEdited () {
		return PlayerPrefs.HasKey (USERNAME_KEY);
	}

	public static bool tutorialShown {
		get { return PlayerPrefs.GetInt (TUTORIAL_KEY, 0) == 1; }
		set {
			PlayerPrefs.SetInt (TUTORIAL_KEY, value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}
}
