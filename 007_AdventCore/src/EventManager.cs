using System;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Core
{
    /// <summary>
    /// App-wide string-keyed event bus. Listeners of one name are called synchronously in the order
    /// they were added; a listener may add, remove or dispatch while a dispatch is running.
    /// </summary>
    public class EventManager
    {
        private static EventManager eventManager;

        /// <summary>
        /// Created on first use, so it exists from the first frame without any scene object.
        /// </summary>
        public static EventManager instance
        {
            get
            {
                if (eventManager == null)
                {
                    eventManager = new EventManager();
                }
                return eventManager;
            }
        }

        private readonly Dictionary<string, List<Action<object>>> listeners = new Dictionary<string, List<Action<object>>>();

        public void AddEventListener(string eventName, Action<object> listener)
        {
            if (listener == null)
            {
                return;
            }

            if (!listeners.TryGetValue(eventName, out List<Action<object>> eventListeners))
            {
                eventListeners = new List<Action<object>>();
                listeners.Add(eventName, eventListeners);
            }

            eventListeners.Add(listener);
        }

        /// <summary>
        /// Removes the first listener equal to the given one (method groups compare by target and
        /// method); unknown names or listeners are ignored.
        /// </summary>
        public void RemoveEventListener(string eventName, Action<object> listener)
        {
            if (listeners.TryGetValue(eventName, out List<Action<object>> eventListeners))
            {
                eventListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Calls every listener of the name with data. It walks a copy of the list, and skips a
        /// listener removed earlier in the same dispatch. A listener whose target object has been
        /// destroyed (a lambda its owner never removed) is dropped instead of called.
        /// </summary>
        public void DispatchEvent(string eventName, object data = null)
        {
            if (!listeners.TryGetValue(eventName, out List<Action<object>> eventListeners) || eventListeners.Count == 0)
            {
                return;
            }

            Action<object>[] listenersCopy = eventListeners.ToArray();

            foreach (Action<object> listener in listenersCopy)
            {
                if (!eventListeners.Contains(listener))
                {
                    continue;
                }

                if (listener.Target is UnityEngine.Object owner && owner == null)
                {
                    eventListeners.Remove(listener);
                    continue;
                }

                listener(data);
            }
        }
    }
}
