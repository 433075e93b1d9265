/*
 * Animates a trailing ellipsis on the Text component on this object. It adds one dot every 0.35
 * seconds up to three, then shows the bare text for one step and repeats, so a cycle takes 1.4
 * seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AnimatedEllipsisControl : MonoBehaviour
{
    private const int MAX_STEPS = 3;
    private const float STEP_TIME = 0.35f;

    private Text _text;
    private string _originalText;

    // Called when the script instance is being loaded
    private void Awake()
    {
        _text = GetComponent<Text>();
    }

    // Called when the object becomes enabled and active
    private void OnEnable()
    {
        StartCoroutine(AnimatedText());
    }
    
    IEnumerator AnimatedText()
    {
        // Capturing only once means dots left from being disabled mid-cycle never become part of
        // the base text after re-enabling.
        if (_originalText == null)
        {
            _originalText = _text.text;
        }

        while (true)
        {
            _text.text = _originalText;
            for (int i = 0; i < MAX_STEPS; i++)
            {
                _text.text += '.';
                yield return new WaitForSeconds(STEP_TIME);
            }

            _text.text = _originalText;
            yield return new WaitForSeconds(STEP_TIME);
        }
    }
}
