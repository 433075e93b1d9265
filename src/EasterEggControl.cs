using UnityEngine;

public class EasterEggControl : MonoBehaviour
{
    private const int TAPS_TO_SHOW = 15;
    
    public GameObject doggo;

    private int _tapCount;
    private AudioSource _audioSource;

    // Called when the script instance is being loaded
    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    // Called when the object becomes enabled and active
    private void OnEnable()
    {
        doggo.SetActive(false);
        _tapCount = 0;
    }

    public void OnPressed()
    {
        _tapCount += 1;
        // Equality fires once, on the fifteenth tap; later taps do nothing until OnEnable resets
        // the count.
        if (_tapCount == TAPS_TO_SHOW)
        {
            doggo.SetActive(true);
            _audioSource.Play();
        }
    }
}
