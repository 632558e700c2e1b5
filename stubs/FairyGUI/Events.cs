// Stand-in for FairyGUI's EventDispatcher, EventListener and EventContext: plain listener lists.
using System;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void EventCallback0();
    public delegate void EventCallback1(EventContext context);

    public class EventDispatcher
    {
    }

    public class EventContext
    {
        // The object owning the listener that runs.
        public EventDispatcher sender { get; internal set; }
    }

    public class EventListener
    {
        private readonly EventDispatcher _owner;
        private readonly List<Delegate> _callbacks = new List<Delegate>();

        internal EventListener(EventDispatcher owner)
        {
            _owner = owner;
        }

        public void Add(EventCallback0 callback) { _callbacks.Remove(callback); _callbacks.Add(callback); }
        public void Add(EventCallback1 callback) { _callbacks.Remove(callback); _callbacks.Add(callback); }
        public void Remove(EventCallback1 callback) { _callbacks.Remove(callback); }

        // Calls the listeners present when the call starts; one removed meanwhile is skipped.
        internal void Call()
        {
            if (_callbacks.Count == 0) return;
            var context = new EventContext { sender = _owner };
            foreach (var callback in _callbacks.ToArray())
            {
                if (!_callbacks.Contains(callback)) continue;
                StageRuntime.Guard(() =>
                {
                    if (callback is EventCallback1 c1) c1(context);
                    else ((EventCallback0)callback)();
                });
            }
        }
    }
}
