/*
 * Static helpers: a UI hit test for the first touch, a random ID name, and a 200 ms vibration
 * gated by the settings flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Utils : MonoBehaviour
{
    /// <summary>
    /// A shared buffer that is cleared before each raycast.
    /// </summary>
    private static List<RaycastResult> m_RaycastResults = new List<RaycastResult>();
    
    /// <summary>
    /// Raycasts the first touch against the first GraphicRaycaster found and ignores hits named
    /// Exclude; it needs at least one active touch.
    /// </summary>
    public static bool IsPointerClickOnUI()
    {
        var pointerEventData = new PointerEventData(EventSystem.current);
        pointerEventData.position = Input.GetTouch(0).position;
        m_RaycastResults.Clear();
        FindObjectOfType<GraphicRaycaster>().Raycast(pointerEventData, m_RaycastResults);
        m_RaycastResults.RemoveAll((RaycastResult obj) => obj.gameObject.name == "Exclude");
        return m_RaycastResults.Count > 0;
    }

    public static string GetRandomUserName()
    {
        // The int overload of Random.Range excludes its max, so the number runs from 10000000 to
        // 99999998 and always has eight digits.
        var num = Random.Range(10000000, 99999999);
        return "ID" + num;
    }

    public static void Vibrate()
    {
        if(GameManager.VibrateOn){
            Vibration.Vibrate(200);
        }
    }
}
