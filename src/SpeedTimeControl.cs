/*
 * Shows the quick-tap time by filling a template taken from the text's initial content, and blanks
 * the text when quick tap is enabled.
 */
using Game;
using UnityEngine;
using UnityEngine.UI;

public class SpeedTimeControl : MonoBehaviour
{
    const string NUMBER_PLACEHOLDER = "_time_";
    Text _text;
    string _template;

    void Awake()
    {
        QuickTapManager.Instance.onEnable  += OnQuickTapEnabled;
        QuickTapManager.Instance.onResolve += OnQuickTap;

        _text = GetComponent<Text>();
        // The text as authored becomes the template, and "_time_" marks where the time goes.
        _template = _text.text;
    }

    void OnQuickTapEnabled()
    {
        _text.text = string.Empty;
    }

    void OnQuickTap(float time)
    {
        // Formats with three decimals, so 0.25 becomes "0.250".
        _text.text = _template.Replace(NUMBER_PLACEHOLDER, time.ToString("F3"));
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
