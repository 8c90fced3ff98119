/*
 * Clicking this object's collider asks the native side to open a reward prompt.
 */
using UnityEngine;

public class RedEnvelope : MonoBehaviour
{
    private void OnMouseUp()
    {
        NativeMethods.OpenRedEnvelope("game");
    }
}
