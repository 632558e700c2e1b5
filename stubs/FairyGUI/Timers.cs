// Stand-in for FairyGUI's Timers and TypingEffect: callbacks and coroutines driven by
// StageRuntime.Tick.
using System.Collections;
using System.Collections.Generic;

namespace FairyGUI
{
    public delegate void TimerCallback(object param);

    public class Timers
    {
        private class Item
        {
            public TimerCallback callback;
            public object param;
            public float interval, elapsed;
            public int repeat, count;
        }

        private static Timers _inst;
        private readonly List<Item> _items = new List<Item>();
        private readonly List<IEnumerator> _coroutines = new List<IEnumerator>();

        public static Timers inst { get { return _inst ?? (_inst = new Timers()); } }

        internal static void Reset() { _inst = null; }

        public void Add(float interval, int repeat, TimerCallback callback)
        {
            Add(interval, repeat, callback, null);
        }

        // repeat 0 = forever. Adding a callback that is already there restarts it.
        public void Add(float interval, int repeat, TimerCallback callback, object callbackParam)
        {
            var item = _items.Find(i => i.callback.Equals(callback));
            if (item == null) _items.Add(item = new Item { callback = callback });
            item.interval = interval;
            item.repeat = repeat;
            item.param = callbackParam;
            item.elapsed = 0;
            item.count = 0;
        }

        // Runs to the first yield now, then one step per Tick (yield return null = next Tick).
        public void StartCoroutine(IEnumerator routine)
        {
            if (Step(routine)) _coroutines.Add(routine);
        }

        private static bool Step(IEnumerator routine)
        {
            bool more = false;
            StageRuntime.Guard(() => more = routine.MoveNext());
            return more;
        }

        internal void Tick(float dt)
        {
            foreach (var item in _items.ToArray())
            {
                if (!_items.Contains(item)) continue;
                item.elapsed += dt;
                if (item.elapsed < item.interval - StageRuntime.Epsilon) continue;
                item.elapsed = item.elapsed >= 2 * item.interval ? 0 : item.elapsed - item.interval;
                if (item.repeat > 0 && ++item.count >= item.repeat) _items.Remove(item);
                StageRuntime.Guard(() => item.callback(item.param));
            }
            // Current is never read, so any yielded value, even a WaitForSeconds, resumes on the
            // next Tick. Unity's coroutines wait for such yield instructions.
            foreach (var routine in _coroutines.ToArray())
                if (!Step(routine)) _coroutines.Remove(routine);
        }
    }

    public class TypingEffect
    {
        private readonly GTextField _textField;
        private int _printed;

        // The text stays whole and readable; only the count of printed characters advances.
        public TypingEffect(GTextField textField)
        {
            _textField = textField;
        }

        public bool Start()
        {
            _printed = 0;
            return true;
        }

        public IEnumerator Print(float interval)
        {
            float elapsed = 0;
            while (_printed < (_textField.text ?? "").Length)
            {
                yield return null;
                elapsed += StageRuntime.deltaTime;
                for (; elapsed >= interval && _printed < (_textField.text ?? "").Length; elapsed -= interval) _printed++;
            }
        }
    }
}
