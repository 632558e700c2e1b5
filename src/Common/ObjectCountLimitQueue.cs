/*
 * A queue that hands its oldest item to the callback whenever an Enqueue brings Count to exactly
 * maxCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Common
{
    public class ObjectCountLimitQueue : Queue
    {
        int maxCount;
        Action<object> onDequeueCallback;
        
        public ObjectCountLimitQueue(int maxCount, Action<object> onDequeueCallback)
        {
            this.maxCount = maxCount;
            this.onDequeueCallback = onDequeueCallback;
        }

        public override void Enqueue(object obj)
        {
            base.Enqueue(obj);
            // The check is equality, not >=: with maxCount 3, the third Enqueue evicts the first
            // item and leaves two held.
            if (Count == maxCount) {
                onDequeueCallback(Dequeue());
            }
        }
    }
}
