using UnityEngine;

namespace Utils {
	/// <summary>
	/// The saved mute setting; while muted nothing is heard.
	/// </summary>
	public class SoundManager: Singleton<SoundManager> {
		private const string MUTED_KEY = "muted";

		public bool muted;

		public void Load () {
			muted = PlayerPrefs.GetInt (MUTED_KEY, 0) == 1;
			Apply ();
		}

		public void ToggleSound () {
			muted = !muted;
			PlayerPrefs.SetInt (MUTED_KEY, muted ? 1 : 0);
			PlayerPrefs.Save ();
			Apply ();
		}

		private void Apply () {
			AudioListener.volume = muted ? 0f : 1f;
		}
	}
}
