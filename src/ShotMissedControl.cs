/*
 * Shows an aim hint after a missed shot, then clears and hides it when readiness resets. It
 * subscribes in Awake, so PlayManager.Instance must be usable then.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

public class ShotMissedControl : MonoBehaviour
{
    Text _text;

    void Awake()
    {
        PlayManager.Instance.onShotMissed += OnShotMissed;
        PlayManager.Instance.onReadyReset += OnReset;

        _text = GetComponent<Text>();
    }

    void OnShotMissed(float angle)
    {
        // A positive angle asks to aim lower; zero or negative asks to aim higher.
        if (angle > 0.0f)
        {
            _text.text = LocalizationManager.Instance.GetLocalizedValue("play_aim_lower");
        }
        else
        {
            _text.text = LocalizationManager.Instance.GetLocalizedValue("play_aim_higher");
        }
    }

    void OnReset()
    {
        gameObject.SetActive(false);
        _text.text = string.Empty;
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
