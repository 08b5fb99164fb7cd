/*
 * Extension helpers that run Editor.Drag on the active document with different jigs: a grid
 * preview, table placement, copy, copy-and-rotate, rotation, a plain dragged point and a
 * move-and-extend line. Most follow one pattern: build point or angle prompt options, construct
 * the jig, drag it, copy the jig's point or angle into a ref argument on OK, copy the typed
 * keyword into a ref string on Keyword, and return the status. The table helpers build their
 * entities twice, once at the origin for the preview and again at the accepted point. That second
 * copy is appended to the current space inside a transaction. Simpler overloads fill in empty
 * keywords or convert id lists into a DBObjectCollection and delegate to the fuller versions.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;


namespace lorlaVik.AutoCad
{
    public static class Jigs
    {


        /// <summary>
        /// The grid jig is built from basePoint and the grid settings; retPoint is written only on
        /// OK and retkword only on Keyword, so for other statuses both ref arguments keep their
        /// incoming values.
        /// </summary>
        public static PromptStatus GetJigRowColumn(this DBObjectCollection source, Point3d basePoint
     , ref Point3d retPoint
     , ref string retkword, bool usebasepoint, int Count, int row, int col, double distance_row, double distance_col, double blocky)
        {
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            PromptPointOptions ppo = new PromptPointOptions("\nSpecify insertion point: ");
            if (usebasepoint)
            {
                ppo.BasePoint = basePoint;
                ppo.UseBasePoint = true;
            }
            JigRowColumn jig = new JigRowColumn(source, basePoint, ppo.ToJPPO(), Count, row, col, distance_row, distance_col, blocky);
            var result = ed.Drag(jig);
            if (result.Status == PromptStatus.OK)
            {
                // dragPoint holds the last point the jig sampled, which is the accepted point when
                // the drag ends with OK.
                retPoint = jig.dragPoint;

                return result.Status;
            }
            else if (result.Status == PromptStatus.Keyword)
            {
                retkword = result.StringResult;
            }
            return result.Status;
        }


        #region 表格操作
        //表格添加点
        public static PromptStatus InsertTableGetPoint(PromptPointOptions ppo, string contents, ref string retcontents, string header,ref int sort, ref string kw, double textsize,bool stt=true)
        {
            var drawdb = HostApplicationServices.WorkingDatabase;
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The preview table is built at the origin and handed to the jig, which moves it with
            // the cursor; retcontents is passed by ref and may be rewritten by this call and again
            // by the rebuild below.
            var coll = JigTables.CreateTable(new Point3d(0, 0, 0), contents, ref retcontents, header,sort, textsize,stt);
            InsertTalbeJig jig = new InsertTalbeJig(ppo.ToJPPO(), coll); ;
            var result = ed.Drag(jig);
            var status = result.Status;
            if (status == (PromptStatus.OK))
            {
                using (Transaction Trans = drawdb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord curBTR = Trans.GetObject(drawdb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    // Rather than moving the preview entities, the table is rebuilt at the
                    // accepted point, so only this second collection is appended to the drawing.
                    coll = JigTables.CreateTable(jig.DragPoint, contents, ref retcontents, header, sort, textsize,stt);
                    foreach (DBObject dbo in coll)
                    {
                        Entity childEnt = dbo as Entity;
                        // Each entity goes into whichever space CurrentSpaceId names (model or
                        // paper) and is then registered with the transaction so Commit stores it.
                        curBTR.AppendEntity(childEnt);
                        Trans.AddNewlyCreatedDBObject(childEnt, true);
                    }
                    Trans.Commit();
                }
            }
            else if (status == PromptStatus.Keyword)
            {
                kw = result.StringResult;
            }

            return status;
        }
        /// <summary>
        /// Same preview-then-rebuild flow as the overload above, with the table built from a title
        /// and KeyPath instead of retcontents and sort.
        /// </summary>
        public static PromptStatus InsertTableGetPoint(PromptPointOptions ppo, string contents, string header, string title,ref string kw,string KeyPath, bool stt = true)
        {
            var drawdb = HostApplicationServices.WorkingDatabase;
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            var coll = JigTables.CreateTable(new Point3d(0, 0, 0), contents, header, title, KeyPath, stt);
            InsertTalbeJig jig = new InsertTalbeJig(ppo.ToJPPO(), coll); ;
            var result = ed.Drag(jig);
            var status = result.Status;
            if (status == (PromptStatus.OK))
            {
                using (Transaction Trans = drawdb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord curBTR = Trans.GetObject(drawdb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    coll = JigTables.CreateTable(jig.DragPoint, contents, header, title, KeyPath, stt);
                    foreach (DBObject dbo in coll)
                    {
                        Entity childEnt = dbo as Entity;
                        
                             curBTR.AppendEntity(childEnt);
                        
                        Trans.AddNewlyCreatedDBObject(childEnt, true);
                    }
                    Trans.Commit();
                }
            }
            else if (status == PromptStatus.Keyword)
            {
                kw = result.StringResult;
            }

            return status;
        }
        //插入真实表格
        public static PromptStatus InsertRealTableGetPoint(PromptPointOptions ppo, string contents, string header, string title, ref string kw, string KeyPath, bool stt = true)
        {
            var drawdb = HostApplicationServices.WorkingDatabase;
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // The single table object is wrapped in a collection so the same InsertTalbeJig used
            // for loose entities can preview it.
            var realtable = JigTables.CreateRealTable(new Point3d(0, 0, 0), contents, header, title, KeyPath, stt);
            var coll = new DBObjectCollection();
            coll.Add(realtable);
            InsertTalbeJig jig = new InsertTalbeJig(ppo.ToJPPO(), coll); 
            var result = ed.Drag(jig);
            var status = result.Status;
            if (status == (PromptStatus.OK))
            {
                using (Transaction Trans = drawdb.TransactionManager.StartTransaction())
                {
                    BlockTableRecord curBTR = Trans.GetObject(drawdb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    // A fresh table is created at the accepted point and appended; the preview
                    // table from the origin is not added to the database.
                    realtable = JigTables.CreateRealTable(jig.DragPoint, contents, header, title, KeyPath, stt);
                    curBTR.AppendEntity(realtable);
                    Trans.AddNewlyCreatedDBObject(realtable, true);                    
                    Trans.Commit();
                }
            }
            else if (status == PromptStatus.Keyword)
            {
                kw = result.StringResult;
            }
            return status;
        }
        #endregion
        /// <summary>
        /// Captured once during type initialization from the document active at that moment, so
        /// later UCS or document changes are not reflected in this field.
        /// </summary>
        public static Matrix3d UCS = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.CurrentUserCoordinateSystem;


        //拖动并旋转CAD实体
        public static PromptStatus JigTranslationAndRotate(DBObjectCollection source1, ref Point3d basePoint
            , PromptPointOptions ppo, ref string retkword)
        {

            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            // basePoint seeds the jig, and on OK it is overwritten with the jig's dragPoint, so
            // the caller's variable ends at the chosen location.
            CopyAndRotateJig jig = new CopyAndRotateJig(source1, basePoint, ppo.ToJPPO());
            var result = ed.Drag(jig);
            if (result.Status == PromptStatus.OK)
            {
                basePoint = jig.dragPoint;
            }
            else if (result.Status == PromptStatus.Keyword)
            {
                retkword = result.StringResult;
            }
            return result.Status;
        }

        //拖动CAD
        #region


        public static PromptStatus JigTranslation(this List<ObjectId> source, ref Point3d basePoint, string kword, ref string retkword, string mes = "")
        {
            // Converts the id list with ToCollection and delegates to the keyword-aware
            // DBObjectCollection overload.
            return JigTranslation(source.ToCollection(), ref basePoint, kword, ref retkword, mes);

        }
        public static PromptStatus JigTranslation(this ObjectIdCollection source, ref Point3d basePoint, string kword, ref string retkword, string mes = "")
        {
            return JigTranslation(source.Clone(), ref basePoint, kword, ref retkword, mes);
        }
        /// <summary>
        /// 相对位移
        /// </summary>
        public static PromptStatus JigTranslation(this List<ObjectId> source, ref Point3d basePoint, string mes = "")
        {


            string retkword = "";

            // Uses an empty keyword list, and the local retkword is discarded, so callers only see
            // the status and the updated basePoint.
            return source.ToCollection().JigTranslation(ref basePoint, "", ref retkword, mes);
        }
        /// <summary>
        /// Unlike the overload that takes a keyword string, this one returns the drag status
        /// unchanged for every outcome, including Keyword and Cancel.
        /// </summary>
        public static PromptStatus JigTranslation(this DBObjectCollection source, ref Point3d basePoint
            , PromptPointOptions ppo
            , ref string retkword)
        {

            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            CopyJig jig = new CopyJig(source, basePoint, ppo.ToJPPO());
            var result = ed.Drag(jig);
            var rst = result.Status;
            if (result.Status == PromptStatus.OK)
            {
                basePoint = jig.dragPoint;
                return rst;
            }
            else if (result.Status == PromptStatus.Keyword)
            {
                retkword = result.StringResult;
            }

            return rst;
        }
        public static PromptStatus JigTranslation(this DBObjectCollection source, Point3d basePoint, ref Point3d retPoint, string mes = "")
        {
            string retkword = "";
            // retPoint is seeded with basePoint so it serves both as the rubber-band anchor and as
            // the output of the delegated call.
            retPoint = basePoint;
            return source.JigTranslation(ref retPoint, "", ref retkword, mes);
        }
        public static PromptStatus JigTranslation(this DBObjectCollection source, ref Point3d basePoint, string kword, ref string retkword, string mes = "")
        {
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // rst stays None unless the drag returns OK, so this overload returns None for
            // keyword, cancel and other results, and a keyword is reported only through retkword.
            PromptStatus rst = PromptStatus.None;
            JigPromptPointOptions ppo = new JigPromptPointOptions(mes == "" ? "\nSpecify a point" : mes);
            ppo.BasePoint = basePoint;
            ppo.UseBasePoint = true;
            // The rubber band is drawn from basePoint; NullResponseAccepted lets Enter end the
            // prompt without a point.
            ppo.Cursor = CursorType.RubberBand;
            ppo.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
            // Keywords are taken from the kword string through Vars.AddKword.
            Vars.AddKword(ppo.Keywords, kword);

            CopyJig jig = new CopyJig(source, basePoint, ppo);
            var result = ed.Drag(jig);
            if (result.Status == PromptStatus.OK)
            {
                basePoint = jig.dragPoint;
                rst = result.Status;
            }
            else if (result.Status == PromptStatus.Keyword)
            {
                retkword = result.StringResult;
            }
            return rst;
        }


        public static PromptStatus JigRotation(this DBObjectCollection source, Point3d basePoint, ref double angle, string mes = "")
        {
            string retkword = "";

            // Delegates with no keywords and discards the local retkword.
            return source.JigRotation(basePoint, ref angle, "", ref retkword, mes);
        }
        public static PromptStatus JigRotation<T>(this List<T> source, Point3d basePoint, ref double angle, string mes = "") where T : Entity
        {
            string retkword = "";

            // The typed entity list is converted with ToCollection before delegating.
            return source.ToCollection().JigRotation(basePoint, ref angle, "", ref retkword, mes);
        }
        public static PromptStatus JigRotation<T>(this List<T> source, Point3d basePoint, ref double angle, string kword, ref string retkword, string mes = "") where T : Entity
        {
            return source.ToCollection().JigRotation(basePoint, ref angle, kword, ref retkword, mes);

        }

        public static PromptStatus JigRotation(this DBObjectCollection source, Point3d basePoint, ref double angle
            , string kword, ref string retkword, string mes = ""
            )
        {

            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;
            JigPromptAngleOptions ppo = new JigPromptAngleOptions(mes == "" ? "\nSpecify rotate angle" : mes);
            ppo.BasePoint = basePoint;
            ppo.UseBasePoint = true;
            ppo.Cursor = CursorType.Crosshair;
            // The angle is measured from basePoint at its elevation, and NoZeroResponseAccepted
            // makes the prompt reject a zero angle.
            ppo.UserInputControls = UserInputControls.UseBasePointElevation | UserInputControls.NoZeroResponseAccepted;
            // Keywords are attached only when kword is non-empty.
            if (kword != "")
            {
                Vars.AddKword(ppo, kword);
            }
            RotateJig jig = new RotateJig(source, basePoint, ppo);
            var result = ed.Drag(jig);
            var rst = result.Status;
            if (result.Status == PromptStatus.OK)
            {
                // On OK the angle is read from the jig's Result rather than from the drag result.
                angle = jig.Result.Value;
                return rst;
            }
            else if (result.Status == PromptStatus.Keyword)
            {
                retkword = result.StringResult;
            }

            return rst;
        }
        #endregion

        public static PromptStatus JigTranslationWithoutBasePoint(this DBObjectCollection source, ref Point3d basePoint, string mes = "")
        {
            string retkword = "";

            // Delegates with no keywords and discards the local retkword.
            return source.JigTranslationWithoutBasePoint(ref basePoint, "", ref retkword, mes);
        }
        public static PromptStatus JigTranslationWithoutBasePoint(this DBObjectCollection source, ref Point3d basePoint, string kword
            , ref string retkword, string mes = "")
        {
            var ed = Core.Application.DocumentManager.MdiActiveDocument.Editor;

            // No base point is set on these options, so there is no rubber band; basePoint is only
            // handed to CopyJig as its starting position.
            JigPromptPointOptions ppo = new JigPromptPointOptions(mes == "" ? "\nSpecify a point" : mes);


            ppo.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted;
            CopyJig jig;
            if (kword != "")
            {
                // Keywords are taken from kword split on single spaces and appended to the prompt
                // message.
                foreach (var k in kword.Split(' '))
                {
                    ppo.Keywords.Add(k);
                }
                ppo.AppendKeywordsToMessage = true;
            }
            jig = new CopyJig(source, basePoint, ppo);
            // Any exception thrown during the drag is caught and reported as Error, leaving
            // basePoint and retkword as they were.
            try
            {
                var result = ed.Drag(jig);
                var rst = result.Status;
                if (result.Status == PromptStatus.OK)
                {
                    basePoint = jig.dragPoint;
                }
                else if (result.Status == PromptStatus.Keyword)
                {
                    retkword = result.StringResult;
                }
                return rst;
            }
            catch { }
            return PromptStatus.Error;
        }
        //获得拖动点2023.12.08
        public static PromptStatus JigGetPoint(this DBObject jigdb, PromptPointOptions ppo, ref Point3d out_bspt, ref string stringresult)
        {
            // Wraps the single object in a collection and uses the collection overload.
            return new DBObjectCollection { jigdb }.JigGetPoint(ppo, ref out_bspt, ref stringresult);
        }
        public static PromptStatus JigGetPoint(this DBObjectCollection jigdbs, PromptPointOptions ppo, ref Point3d out_bspt, ref string stringresult)
        {
            var db = HostApplicationServices.WorkingDatabase;
            var rst = PromptStatus.None;
            // The drag runs inside a transaction that is committed whatever status the drag
            // returns.
            using (Transaction Trans = db.TransactionManager.StartTransaction())
            {

                // Rebuilds jig options from the plain prompt options: message, keywords with their
                // global, local and display names, and the keyword-append flag.
                var option = new JigPromptPointOptions(ppo.Message);
                if (ppo.Keywords.Count > 0)
                {
                    foreach (Keyword k in ppo.Keywords)
                    {
                        option.Keywords.Add(k.GlobalName, k.LocalName, k.DisplayName);

                    }
                    option.AppendKeywordsToMessage = ppo.AppendKeywordsToMessage;
                }
                if (ppo.UseBasePoint)
                {
                    // A rubber band from the base point is shown only when the caller asked for a
                    // base point.
                    option.Cursor = CursorType.RubberBand;
                    option.BasePoint = ppo.BasePoint;
                    option.UseBasePoint = true;
                }


                option.UserInputControls = UserInputControls.Accept3dCoordinates;

                // AllowNone on the incoming options maps to NullResponseAccepted.
                if (ppo.AllowNone)
                {
                    option.UserInputControls = UserInputControls.NullResponseAccepted;

                }

                // The jig always receives ppo.BasePoint as its start, even when UseBasePoint is
                // off.
                var jig = new JigGetPoint(jigdbs, ppo.BasePoint, option);

                var pr = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
                rst = pr.Status;
                if (pr.Status == PromptStatus.OK)
                {
                    out_bspt = jig.dragPoint;

                }
                else if (pr.Status == PromptStatus.Keyword)
                {
                    stringresult = pr.StringResult;
                }

                Trans.Commit();
            }
            return rst;
        }
        #region 2024.03.04测试写线


        public static PromptStatus MoveAndExtendGetPoint(this Entity Bound_ent, Entity inc_ent, ref Point3d out_bspt, string kword, ref string retkword)
        {


            var db = HostApplicationServices.WorkingDatabase;
            var rst = PromptStatus.None;
            using (Transaction Trans = db.TransactionManager.StartTransaction())
            {

                // Keywords from kword are added only when the string is non-empty.
                var option = new JigPromptPointOptions("\nSpecify point on side to offset");
                if (kword != "")
                {
                    Vars.AddKword(option, kword);
                    option.AppendKeywordsToMessage = true;
                }
                // out_bspt is both the rubber-band anchor and the reference point for the move
                // vector computed after the drag.
                option.BasePoint = out_bspt;
                option.UseBasePoint = true;
                option.Cursor = CursorType.RubberBand;
                option.UserInputControls = UserInputControls.Accept3dCoordinates;


                option.UserInputControls = UserInputControls.NullResponseAccepted;


                // The jig previews inc_ent being moved and extended against Bound_ent as the
                // cursor moves.
                var jig = new MoveAndExtendJig(Bound_ent, inc_ent, out_bspt, option);

                var pr = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor.Drag(jig);
                rst = pr.Status;
                if (pr.Status == PromptStatus.OK)
                {
                    // On OK, a clone of inc_ent cast to Line is moved by the vector from out_bspt
                    // to the accepted point and extended to Bound_ent as a Curve; only the clone
                    // is changed here.
                    var new_ent = inc_ent.Clone() as Line;

                    if (Ents.MoveAndExtend(new_ent, Bound_ent as Curve, out_bspt.GetVectorTo(jig.dragPoint),       Intersect.ExtendThis))
                    {
                        // On success out_bspt becomes the midpoint of the moved line, converted to
                        // UCS; returning inside the using block skips Commit, so the transaction
                        // is disposed uncommitted.
                        out_bspt = Coords.ToUCS( Coords.MidPoint(new_ent.StartPoint, new_ent.EndPoint));
                        return rst;
                    }
                    // When MoveAndExtend reports failure, the method returns Error and out_bspt
                    // keeps its incoming value.
                    return PromptStatus.Error;
                }
                else if (pr.Status == PromptStatus.Keyword)
                {
                    retkword = pr.StringResult;
                }


                Trans.Commit();
            }


            return rst;
        }

        #endregion
    }
}
