/*
 * Shows the round count and forwards the increment and decrement buttons to RoundCounter. Start
 * writes the current value, and each onRoundChanged update rewrites the text and fires the Bounce
 * trigger.
 */
using UnityEngine;
using UnityEngine.UI;
using Game;
using Utils;

public class RoundsCounterControl : MonoBehaviour
{

    public Text text;
    private Animator _animator;

    void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        RoundCounter.Instance.onRoundChanged += UpdateText;
    }

    void Start()
    {
        text.text = RoundCounter.Instance.rounds.ToString();
    }

    private void UpdateText(int rounds) {
        text.text = rounds.ToString();
        _animator.SetTrigger("Bounce");
    }

    public void Increment()
    {
        RoundCounter.Instance.Increment();
    }

    public void Decrement()
    {
        RoundCounter.Instance.Decrement();
    }

    public void Vibrate()
    {
        Vibration.Vibrate(TextButtonControl.VIBRATION_TIME);
    }
}
