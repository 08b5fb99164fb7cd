/*
 * Offsets and converts NetTopologySuite polygon geometry. GetOffset buffers a MultiPolygon with
 * round caps and joins and returns a MultiPolygon or throws. The ToMultiPolygon overloads turn a
 * Geometry or Polygon into a MultiPolygon. ToPolygons lazily lists a MultiPolygon's Polygon
 * children.
 */
using lorlaVik.DataStructure;
using lorlaVik;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Buffer;
using System.Collections.Generic;

namespace TraceBoundary
{
    public static class MultiPolygonExtensions
    {
        /// <summary>
        /// (offset>0) out-buffer (<0) in-buffer
        /// </summary>
        public static MultiPolygon GetOffset(this MultiPolygon pol, double offset)
        {
            // If Eq treats the offset as 0 within 1e-5, for example 0.000004, BufferOp is skipped
            // and a copy of the input is returned.
            if (DoubleExtensions.Eq(offset, 0, 1e-5))
                return pol.Copy() as MultiPolygon;

            BufferParameters bufferParameters = new BufferParameters()
            {
                EndCapStyle = EndCapStyle.Round,
                JoinStyle = JoinStyle.Round
            };

            var geo = BufferOp.Buffer(pol, offset, bufferParameters);

            // A positive offset grows the shape and a negative one shrinks it, so the result type
            // can differ from the input's.
            if (geo is MultiPolygon) return geo as MultiPolygon;
            // A buffer that comes out as a single Polygon, for example when outward growth merges
            // parts, is wrapped in a MultiPolygon through ConvertToArray.
            if (geo is Polygon && geo is Polygon p) return new MultiPolygon(p.ConvertToArray());

           // Any other result type throws an exception that names that type.
           throw new System.Exception ($"Cannot Get Buffer here: geo.GetType()={geo.GetType()}");
        }

        public static MultiPolygon ToMultiPolygon(this Geometry mpl)
        {
            if (mpl is MultiPolygon mp1) return mp1;
            if (mpl is Polygon p) return p.ToMultiPolygon();
            // Any other Geometry type gives null, so callers must check for it.
            return null;
        }
        public static MultiPolygon ToMultiPolygon(this Polygon mpl)
        {           
            return new MultiPolygon(mpl.ConvertToArray());
        }
        public static IEnumerable<Polygon> ToPolygons(this MultiPolygon mpl)
        {
            foreach (var child in mpl)
            {
                // Children that are not Polygon are skipped.
                if(child is Polygon pol) yield return pol;
            }            
        }
    }
}
