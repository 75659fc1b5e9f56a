using System.Collections.Generic;

namespace BusArrivals.ViewModel
{
    /// <summary>
    /// One group of a grouped list: its key and the elements under it.
    /// </summary>
    public class Groupped<TKey, TValue>
    {
        public TKey Key { get; set; }
        public List<TValue> Elements { get; set; }
    }
}
