using MIVELIA.TraceBoundary;
using System.Collections.Generic;
using System.Linq;

namespace TraceBoundary
{
    /// <summary>Vùng dò: 1 đường bao ngoài, có thể có holes.</summary>
    public sealed class TraceRegion
    {
        public Loop Outer;
        public List<Loop> Holes = new List<Loop>();
        /// <summary>
        /// Requires Outer to be set. For example, an outer area of 100 with holes of 10 and 5 gives
        /// 85.
        /// </summary>
        public double NetArea => Outer.Area - Holes.Sum(h => h.Area);
    }
}
