/*
 * Opens the current space record of db, or of the working database when db is null, in the given
 * transaction, for write by default.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    public static class TransactionExtentsions
    {
        public static BlockTableRecord GetBlockTableRecord(this Transaction tr, OpenMode om = OpenMode.ForWrite, Database db = null)
        {
            if (db == null)
                db = HostApplicationServices.WorkingDatabase;
            return tr.GetObject(db.CurrentSpaceId, om) as BlockTableRecord;
        }
    }
}
