/*
 * An empty behaviour; Start and Update do nothing.
 */
using UnityEngine;

public class Test : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
