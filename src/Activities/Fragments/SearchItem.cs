/*
 * Pairs a stop id with its display name; two items are equal only when both strings match exactly.
 */
using System;

namespace BusArrivals.Activities.Fragments
{
    public class SearchItem : IEquatable<SearchItem>
    {
        public string NaptanId { get; set; }

        public string Name { get; set; }

        public bool Equals(SearchItem other)
        {
            return other != null && other.NaptanId == NaptanId && other.Name == Name;
        }
    }
}
