using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class DBObjectExtensions
    {
        /// <summary>
        /// The area of a curve, region or hatch; 0 for other objects.
        /// </summary>
        public static double Area(this DBObject db)
        {
            if (db is Curve cv) return cv.Area;
            if (db is Region r) return r.Area;
            if (db is Hatch h) return h.TryGetArea();
            return 0;
        }

        /// <summary>
        /// The id of the object that owns the object of id, e.g. the block table record of an
        /// entity.
        /// </summary>
        public static ObjectId OwnerId(this ObjectId id)
        {
            using (var tr = id.Database.TransactionManager.StartTransaction())
            {
                var owner = tr.GetObject(id, OpenMode.ForRead).OwnerId;
                tr.Commit();
                return owner;
            }
        }

        /// <summary>
        /// The vertices of the object of id, as Coords.Get gives them.
        /// </summary>
        public static Point3dCollection Get(this ObjectId id) => Coords.Get(id);

        /// <summary>
        /// The vertices of a multiline, in order.
        /// </summary>
        public static Point3dCollection Get(this Mline ml)
        {
            var pts = new Point3dCollection();
            for (int i = 0; i < ml.NumberOfVertices; i++) pts.Add(ml.VertexAt(i));
            return pts;
        }
    }
}
