using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.CompilerServices;

namespace caltevia.Common.Core
{
    /// <summary>
    /// Binary min-heap stored in a list: the item at index i has children at 2i+1 and 2i+2, and no
    /// child ever compares less than its parent. "Most important" therefore means the smallest by
    /// CompareTo.
    /// </summary>
    public class PriorityQueue<T> where T : IComparable<T>
    {
        private readonly List<T> items;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PriorityQueue()
        {
            items = new List<T>();
        }

        // insert an item and sort it into place (most important items at
        // the start of the queue)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Enqueue(T item)
        {
            items.Add(item);
            int i = items.Count - 1;
            // Sift the new item up. For example, with Count 6 the new item sits at index 5, its
            // parent is (5-1)/2 = 2, then index 0. It stops as soon as the parent is not greater.
            while (i > 0)
            {
                int j = (i - 1) / 2;
                if (items[i].CompareTo(items[j]) < 0)
                {
                    T tmp = items[i];
                    items[i] = items[j];
                    items[j] = tmp;
                }
                else
                    break;
                i = j;
            }
        }

        // get the most important item from the queue (and remove the item)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Dequeue()
        {
            // assumes pq is not empty; up to calling code
            int lastItemIndex = items.Count - 1;

            // grab the front item
            T frontItem = items[0];

            // move the last item to the front
            items[0] = items[lastItemIndex];
            // With a single item, index 0 is the last index, so that slot is removed and the loop
            // below ends at once because lastItemIndex becomes -1.
            items.RemoveAt(lastItemIndex);
            lastItemIndex--;

            int i = 0;
            while (true)
            {
                // Sift down: pick the smaller child. A right child equal to the left one leaves
                // the left one chosen.
                int lft = i * 2 + 1;
                if (lft > lastItemIndex)
                    break; //no kids(children), done!

                int rgt = lft + 1;
                if (rgt <= lastItemIndex && items[rgt].CompareTo(items[lft]) < 0 )
                    lft = rgt;
                // Equal items are not swapped, so the order among equal items is not kept.
                if (items[i].CompareTo(items[lft]) > 0)
                {
                    T tmp = items[i];
                    items[i] = items[lft];
                    items[lft] = tmp;
                    i = lft;
                }
                else
                    break;
            }
            return frontItem;
        }

        // get the most important item from the queue (but do not remove the item)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Peek()
        {
            // Throws ArgumentOutOfRangeException from the list when the queue is empty, as Dequeue
            // does.
            return items[0];
        }

        // returns the number of outstanding items (PriorityQueue is not thread-safe; use a lock in calling code if thread safety is required)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Count()
        {
            return items.Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            var sb = new StringBuilder();
            // Prints the items in heap-array order, not in sorted order.
            for (int i = 0; i < items.Count; i++)
                sb.AppendFormat(" {0}", items[i]);
            sb.Append(" count = " + items.Count);
            return sb.ToString();
        }

        // method to clear the queue
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            items.Clear();
        }
    }
}
