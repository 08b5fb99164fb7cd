/*
 * Turns one object or a set of objects into a rectangular associative array in the active
 * document. The single-id overload wraps the id in a collection and passes it to the collection
 * overload. The new array is found by comparing the editor's last entity before and after
 * creation.
 */
using System;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Windows.Data;
using System.Windows;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using AcadApp = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace lorlaVik.AutoCad
{
    public static class Arrays
    {

        #region Array
        public static ObjectId CreateArray(this ObjectId id, Database db,
                                          Point3d bspt, int NumberCol, int NumberRow, double unitWidth, double unitHeight)
        {
            // Wrapping the single id lets both overloads share the same creation and cleanup path.
            ObjectIdCollection ids = new ObjectIdCollection();
            ids.Add(id);
            return CreateArray(ids, db, bspt, NumberCol, NumberRow, unitWidth, unitHeight);

        }

        public static ObjectId CreateArray(this ObjectIdCollection ids, Database db,
                                           Point3d bspt, int NumberCol, int NumberRow, double unitWidth, double unitHeight)
        {

            // putting array of components

            AssocArrayRectangularParameters pars = new AssocArrayRectangularParameters(unitWidth, unitHeight, 0.0, NumberCol, NumberRow, 1, 0.0, 0.0);

            // Base point and axis directions come from bspt and the current UCS, so rows and
            // columns follow the user's axes and not always world X and Y.
            pars.BasePoint = new VertexRef(bspt);
            var ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;
            // The last entity is recorded before creation so the code can tell afterwards whether
            // CreateArray added anything.
            var idend = ed.EntLast();
            var UCss = ed.CurrentUserCoordinateSystem;
            pars.XAxisDirection = UCss.CoordinateSystem3d.Xaxis;
            pars.YAxisDirection = UCss.CoordinateSystem3d.Yaxis;

            AssocArray.CreateArray(ids, new VertexRef(bspt), pars);


            var nwarr = ed.EntLast();
            // A changed last entity is taken as the new array. The source ids are then passed to
            // Delete, and the top-level associative network is evaluated so the array is brought
            // up to date before its id is returned. If no entity was added, ObjectId.Null is
            // returned.
            if (nwarr != idend)
            {
                ids.Delete();
                AssocManager.EvaluateTopLevelNetwork(db, null, 0);
                return nwarr;
            }
            return ObjectId.Null;
        }



        #endregion


    }

}
