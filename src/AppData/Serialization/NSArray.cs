using System.Collections.Generic;

namespace ZALRELIN.AppData.Serialization
{
    /// <summary>
    /// A property-list array; its items stay in file order.
    /// </summary>
    public class NSArray : List<object>
    {
    }
}
