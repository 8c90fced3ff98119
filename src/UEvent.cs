/*
 * Re-raises an animation or other callback through a serialized UnityEvent, and selects or
 * unselects by setting its own GameObject active or inactive.
 */
using UnityEngine;
using UnityEngine.Events;

public class UEvent : MonoBehaviour
{
    public UnityEvent unityEvent;
    
    public void OnPlayFinished()
    {
        unityEvent.Invoke();
    }

    public void Unselect()
    {
        gameObject.SetActive(false);
    }

    public void Select()
    {
        gameObject.SetActive(true);
    }
}
