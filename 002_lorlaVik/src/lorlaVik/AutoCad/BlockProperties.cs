using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Properties read from a block reference or a block table record when it is created. A
    /// record, which has no scale, gets a scale of 1.
    /// </summary>
    public class BlockProperties
    {
        public Scale3d Scale { get; }

        /// <summary>
        /// The object is opened in db, or in the database of id when db is null.
        /// </summary>
        public BlockProperties(ObjectId id, Database db = null)
        {
            Scale = new Scale3d(1);
            using (var tr = (db ?? id.Database).TransactionManager.StartTransaction())
            {
                if (tr.GetObject(id, OpenMode.ForRead) is BlockReference br)
                    Scale = br.ScaleFactors;
                tr.Commit();
            }
        }
    }
}
