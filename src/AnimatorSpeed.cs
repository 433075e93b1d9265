using System.Collections;
using UnityEngine;

public class AnimatorSpeed : MonoBehaviour
{
    public float speed = 1.0f;
    public float offset;
    private Animator _animator;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    void OnEnable()
    {
        _animator.speed = speed;
        // This is needed to reset the animation of the UI element. Without this the UI element does not revert from
        // its state on the last frame of the animation to the starting state.
        _animator.Rebind();


        // A zero offset lets the animation start at once.
        if (offset == 0f)
        {
            return;
        }
        // Disabling the animator holds it on the rebound start pose until the delay ends.
        _animator.enabled = false;
        StartCoroutine(StartOffsetAnimation());
    }

    IEnumerator StartOffsetAnimation()
    {
        // Waits in scaled game time.
        yield return new WaitForSeconds(offset);
        _animator.enabled = true;
    }
    
}
