/*
 * Holds scene references used by Game and turns the hammer and floating ball on and off.
 */
using UnityEngine;
using UnityEngine.UI;

public class World : MonoBehaviour
{
    public Canvas uiCanvas;
    public GameObject combineEffect;
    public Transform goalPoint;
    public Transform deathLine;
    public GameObject floatBall;
    public Sprite colorBallSprite;
    public GameObject hammer;

    /// <summary>
    /// The hammer's starting spot, taken in Awake and restored by each EnableHammer so the hammer
    /// reappears there.
    /// </summary>
    private Vector3 m_OriginHammerPosition;

    private void Awake()
    {
        m_OriginHammerPosition = hammer.transform.position;
    }

    public void EnableFloatBall()
    {
        this.floatBall.SetActive(true);
        NativeMethods.RedBoxEvent("onBubbleShown");
    }

    public void EnableHammer()
    {
        hammer.SetActive(true);
        hammer.transform.position = this.m_OriginHammerPosition;
    }

    public void DisableHammer()
    {
        hammer.SetActive(false);
    }
}
