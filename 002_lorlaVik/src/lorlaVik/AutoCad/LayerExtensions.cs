using ZwSoft.ZwCAD.DatabaseServices;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Properties of the layer an entity is on. The entity must be in a database.
    /// </summary>
    public static class LayerExtensions
    {
        public static LineWeight LayerLineWeight(this Entity e)
        {
            using (var tr = e.LayerId.Database.TransactionManager.StartTransaction())
            {
                var ltr = (LayerTableRecord)tr.GetObject(e.LayerId, OpenMode.ForRead);
                var lw = ltr.LineWeight;
                tr.Commit();
                return lw;
            }
        }

        /// <summary>
        /// The name of the layer's linetype.
        /// </summary>
        public static string LayerLineType(this Entity e)
        {
            using (var tr = e.LayerId.Database.TransactionManager.StartTransaction())
            {
                var ltr = (LayerTableRecord)tr.GetObject(e.LayerId, OpenMode.ForRead);
                var name = ((LinetypeTableRecord)tr.GetObject(ltr.LinetypeObjectId, OpenMode.ForRead)).Name;
                tr.Commit();
                return name;
            }
        }
    }
}
