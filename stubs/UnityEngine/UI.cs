// Stand-in for Unity's UI (UnityEngine.UI, EventSystems, Events), scene management and TextMesh Pro.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }

        public void Invoke()
        {
            foreach (var listener in m_Listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic { }

    public class Text : Graphic
    {
        public string text;
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class GraphicRaycaster : MonoBehaviour
    {
        /// <summary>Active graphics under this canvas whose rect holds the point, topmost first.</summary>
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var p = eventData.position;
            // The hit test here is an unrotated box of sizeDelta centred on the transform's
            // position, with no pivot, scale, raycastTarget or canvas sorting. Unity's
            // GraphicRaycaster takes all of those into account.
            resultAppendList.AddRange(Engine.Hierarchy(gameObject, false).Reverse()
                .SelectMany(g => g.m_Components.OfType<Graphic>())
                .Where(g => g.enabled && g.transform is RectTransform r
                    && System.Math.Abs(p.x - r.position.x) <= r.sizeDelta.x / 2 && System.Math.Abs(p.y - r.position.y) <= r.sizeDelta.y / 2)
                .Select(g => new RaycastResult { gameObject = g.gameObject }));
        }
    }
}

namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    public class PointerEventData
    {
        public Vector2 position;
        public PointerEventData(EventSystem eventSystem) { }
    }

    /// <summary>On release, clicks the button under the pointer if the press began on it.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        UI.Button m_Pressed;

        void OnEnable() { current = this; }

        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                m_Pressed = ButtonAt();
            }
            if (Input.GetMouseButtonUp(0))
            {
                var button = ButtonAt();
                if (button != null && button == m_Pressed)
                {
                    button.onClick.Invoke();
                }
            }
        }

        UI.Button ButtonAt()
        {
            var results = new List<RaycastResult>();
            // Only the first GraphicRaycaster found is asked. Unity's EventSystem gathers hits
            // from every active raycaster through its input module.
            FindObjectOfType<UI.GraphicRaycaster>()?.Raycast(new PointerEventData(this) { position = Input.mousePosition }, results);
            return results.Count > 0 ? results[0].gameObject.GetComponentInParent<UI.Button>() : null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) { Engine.Load(sceneBuildIndex); }

        /// <summary>Progress climbs per frame and holds at 0.9 until activation is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation(sceneBuildIndex);
            Engine.s_Loads.Add(operation);
            return operation;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
    }
}
