// Stands in for UnityEngine.EventSystems: the EventSystem (current, selection), pointer event data,
// the click handler interface and ExecuteEvents, which sends an event to an object's components.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Enabled = new List<EventSystem>();
        GameObject m_Selected;

        // The most recently enabled EventSystem that is still enabled.
        public static EventSystem current
        {
            get
            {
                s_Enabled.RemoveAll(e => e == null || !e.isActiveAndEnabled);
                return s_Enabled.Count > 0 ? s_Enabled[s_Enabled.Count - 1] : null;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }
        public void SetSelectedGameObject(GameObject selected) { m_Selected = selected; }

        void OnEnable() { s_Enabled.Remove(this); s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }
    }

    public class BaseEventData
    {
        internal readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } =
            (h, d) => h.OnPointerClick(d as PointerEventData);

        // Calls the function on every component of the object that implements T and is active and
        // enabled (the object itself must be active); true when one was called.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool handled = false;
            foreach (var c in target.GetComponents<Component>())
            {
                if (!(c is T h) || c == null) continue;
                if (c is Behaviour b ? !b.isActiveAndEnabled : !target.activeInHierarchy) continue;
                functor(h, eventData);
                handled = true;
            }
            return handled;
        }
    }
}
