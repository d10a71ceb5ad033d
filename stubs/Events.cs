// Stand-in for Unity's event types (UnityEngine.Events: UnityAction, UnityEvent) and the
// UnityEngine.EventSystems namespace (imported by the game, nothing in it is used).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // A list of listeners called in the order they were added.
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call != null)
            {
                listeners.Add(call);
            }
        }

        public void Invoke()
        {
            // A copy, so a listener may add or remove listeners while the event runs.
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    // Placeholder: the game imports this namespace but uses none of its members.
    public class EventSystem : MonoBehaviour
    {
    }
}
