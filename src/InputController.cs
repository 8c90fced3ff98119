/*
 * Turns polling of the primary mouse button into drag and release callbacks. Each held frame
 * reports the world-space movement since the previous frame, and release reports the raw screen
 * position.
 */
using System;
using UnityEngine;

public class InputController : MonoBehaviour
{
    public Action<Vector3> OnTouchMove;
    public Action<Vector3> OnTouchEnd;

    private Vector3 m_PrevPos;
    
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            HandleOnTouchBegan(Input.mousePosition);
        }

        if (Input.GetMouseButton(0))
        {
            HandleOnTouchMove(Input.mousePosition);          
        }

        if(Input.GetMouseButtonUp(0))
        {
            HandleOnTouchEnd(Input.mousePosition);
        }
    } 

    private void HandleOnTouchBegan(Vector3 pos)
    {
        m_PrevPos = pos;
    }

    private void HandleOnTouchMove(Vector3 pos)
    {
        // On the press frame the began handler runs first, so the first delta is zero.
        var a = Camera.main.ScreenToWorldPoint(m_PrevPos);
        var b = Camera.main.ScreenToWorldPoint(pos);
        var deltaPos = b - a;
        m_PrevPos = pos;

        if (OnTouchMove != null)
        {
            OnTouchMove(deltaPos);
        }
    }

    private void HandleOnTouchEnd(Vector3 pos)
    {
        if(OnTouchEnd != null)
        {
            OnTouchEnd(pos);
        }
    }
} 
