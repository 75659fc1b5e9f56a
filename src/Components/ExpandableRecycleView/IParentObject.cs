/*
 * A parent row that carries its untyped child objects as a list.
 */
using System.Collections.Generic;

namespace BusArrivals.Components.ExpandableRecycleView
{
    public interface IParentObject
    {
        List<object> ChildObjectList { get; set; }
    }
}
