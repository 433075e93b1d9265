/*
 * Lets other code hide the object this is attached to.
 */
using UnityEngine;

public class SlideControl : MonoBehaviour
{
    public void Disable()
    {
        gameObject.SetActive(false);
    }
}
