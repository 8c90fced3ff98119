/*
 * At start, shifts up to three optional UI sections to fit the safe area. The top and body move
 * down by the inset above the safe area, and the bottom moves up by the inset below it. Both
 * insets are converted from pixels to canvas units. Subclasses may override Start.
 */
using UnityEngine;

public class ViewController : MonoBehaviour
{
    [SerializeField] private GameObject m_Top;
    [SerializeField] private GameObject m_Body;
    [SerializeField] private GameObject m_Bottom;

    protected virtual void Start()
    {
        // Nothing moves unless the safe area starts above the bottom edge; a device with a
        // top-only inset and yMin 0 is left untouched.
        if (Screen.safeArea.y > 0)
        {
            // Canvas units per pixel: a canvas 1920 units high on a 2400-pixel screen gives 0.8,
            // so a 100-pixel inset becomes 80 units.
            var scale =
                FindObjectOfType<World>().uiCanvas.GetComponent<RectTransform>().rect.size.y /
                Screen.height;
            
            if (m_Top != null)
            {
                // Moves down by the inset above the safe area in canvas units.
                m_Top.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, (Screen.height - Screen.safeArea.yMax) * scale);
            }

            if (m_Body != null)
            {
                m_Body.GetComponent<RectTransform>().anchoredPosition -= new Vector2(0, (Screen.height - Screen.safeArea.yMax) * scale);
                // Zeroing offsetMin puts the body's lower-left corner back on its anchors while
                // the shifted top edge stays, so the body shrinks rather than sliding off the
                // bottom.
                m_Body.GetComponent<RectTransform>().offsetMin = Vector2.zero;
            }

            if (m_Bottom != null)
            {
                // Moves up by the lower safe inset.
                m_Bottom.GetComponent<RectTransform>().anchoredPosition +=
                    new Vector2(0, Screen.safeArea.yMin * scale);
            }
        }
    }
}
