/*
 * Boots the app. Awake loads sounds and the English string table and keeps the screen from
 * sleeping. Start, which runs after Awake, sets the background colour and pushes the intro state.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class Startup : MonoBehaviour {
    void Awake () {
        SoundManager.Instance.Load();
        // Loaded before any LocalizedText wakes.
        LocalizationManager.Instance.LoadLocalizedText("localizedText_en.json");
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}

    void Start () {
		Background.Instance.SetColor (ColorPalette.background);
		StateManager.Instance.PushState (IntroState.Instance);
	}
}
