/*
 * A linked list used as a capped stack: pushes go to the front, and entries beyond the cap are
 * dropped from the back.
 */
using System.Collections.Generic;

namespace BusArrivals.Components
{
     public class LimitedSizeStack<T> 
         : LinkedList<T>
     {
         private readonly int _maxSize;

         public LimitedSizeStack(int maxSize)
         {
             if (maxSize < 0)
                 maxSize = 0;
             _maxSize = maxSize;
         }

         public void Push(T item)
         {
             // Removing an equal item first moves a repeated push to the front instead of
             // duplicating it; e.g. with cap 3 and [C,B,A], pushing A gives [A,C,B].
             Remove (item);
             base.AddFirst(item);

             while (base.Count > _maxSize)
             {
                 base.RemoveLast();
             }
         }
     }
}
