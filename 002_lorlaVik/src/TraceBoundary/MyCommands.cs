/*
 * Registers CAD commands that trace closed boundaries from selected curves or from picked points,
 * smooth broken polylines, edit the trace settings and mark open curve ends. The tracing and
 * smoothing commands stop unless Lics.CheckOnline returns true. TB and TJ share
 * TraceBoundary_By_Topology, which hands the selection to TraceSelectionWithMivelia when the
 * stored engine is Mivelia and otherwise traces with the selection-collection extensions. TBP,
 * TBHO and the Mivelia path get a BoundaryTracer through GetTracer, which asks TracerCache for one
 * built from the database, object ids, options and a purpose tag before constructing a new one.
 * Options live in TbTraceOptions: each command loads them at its start, and the command-line
 * editor saves them after every change.
 */
using MIVELIA.TraceBoundary;
using MIVELIA.TraceBoundary.Acad;
using lorlaVik;
using lordeTro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using lorlaVik.AutoCad;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;

namespace TraceBoundary
{
    /// <summary>
    /// Binds command names to instance methods through CommandMethod attributes; the methods
    /// without that attribute run only when other code calls them.
    /// </summary>
    public class MyCommands
    {
        /// <summary>
        /// Has no CommandMethod attribute; it runs the same smoothing routine as LTA.
        /// </summary>
        public void cmd_LamTronArc()
        {
            LamTronArc();
        }

        /// <summary>
        /// UsePickSet lets LTA act on objects that were already selected before the command
        /// started.
        /// </summary>
        [CommandMethod("LTA", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void cmd_LTA()
        {
            LamTronArc();
        }

        /// <summary>
        /// Joins the selected curves into longer ones: it clones them, explodes the clones into
        /// segments, turns splines into polylines, combines pieces within a tolerance, writes the
        /// result and then erases the originals.
        /// </summary>
        public void cmd_LTA_Join()
        {
            EDs.WriteLine(Defs.T("Nối trơn đường Polyline.", "Smooth-join polylines."));

            if (!Lics.CheckOnline())
                return;

            // The filter "*LINE,ARC" matches every entity type whose DXF name ends in LINE, such
            // as LINE, LWPOLYLINE and SPLINE, as well as ARC.
            List<ObjectId> ids = Selects.Select(EDs.Editor, 0, "*LINE,ARC");
            if (ids.Count == 0)
                return;

            // Works on clones, so the selected objects stay untouched until the erase at the end.
            List<Curve> curves = ids.Clone<Curve>(null);
            double max = curves.Min(x => x.Length());

            List<Curve> objs = curves.Explode();

            // Every exploded piece that is a Spline is replaced in place by a polyline before the
            // pieces are combined.
            for (int i=0; i < objs.Count; i++)
                if (objs[i] is Spline spline)
                    objs[i] = spline.ToPolyline();

            // The join tolerance is 20% of the shortest selected curve, with a floor of 0.00001.
            // For example, a shortest length of 3.0 gives 0.6, and a zero-length curve gives
            // 0.00001.
            objs = objs.TryCombine(false,
                Math.Max(0.2 * curves.Min(x => x.Length()),
                0.00001));

            // The combined curves are written before the originals are erased, so the drawing
            // never lacks both.
            objs.ToDatabase();

            ids.Delete();
        }

        /// <summary>
        /// Smooths each selected curve with FitCurveExts.FitCurve, optionally erases the originals
        /// and leaves the smoothed objects selected.
        /// </summary>
        public void LamTronArc()
        {
            EDs.Princ("From the Store");
            EDs.WriteLine(Defs.T("Làm trơn đường Polyline đứt đoạn.", "Smooth broken polylines."));

            if (!Lics.CheckOnline())
                return;

            // Prompts for the maximum deviation, with a default of 0.8, and stores it under the
            // MIVELIA\LTARC\ key. Any result other than OK ends the command before selection.
            if (Vars.Get("MIVELIA\\LTARC\\", "DoLechMax", Defs.T("\nXác định độ lệch tối đa", "\nMaximum deviation"), 0.8, true, false, false) != PromptStatus.OK)
                return;

            List<ObjectId> ids = Selects.Select(EDs.Editor, 0, "*LINE,ARC");
            if (ids.Count == 0)
                return;

            // Calls FitCurve once for each selected id, with the flag false, and collects every
            // returned id for the final selection.
            var idsSmoth = new List<ObjectId>();
            foreach (var idd in ids)
            {
                var t = FitCurveExts.FitCurve(false, idd);
                idsSmoth.Add(t);
            }

            // The yes/no answer is stored by Vars.Kword and then read back through Regs.Get. The
            // originals are erased only when the prompt returns OK and the stored value equals
            // "Yes".
            if (Vars.Kword("MIVELIA\\LTARC\\", "DeleteOld", "Yes No", "No", Defs.T("\nBạn có muốn xóa đối tượng cũ hay không?", "\nDelete the original objects?")) == PromptStatus.OK)
            {
                if (Regs.Get<string>("MIVELIA\\LTARC\\", "DeleteOld", "No", RegTFType.YesNo).Equals("Yes"))
                    ids.Delete();
            }

            // Makes the smoothed objects the current selection, and only does so when at least one
            // exists.
            if (idsSmoth.Count > 0)
                idsSmoth.SetImpiled(false);
        }

        /// <summary>
        /// Calls FitCurve with the flag true and a null id, unlike LamTronArc, which passes false
        /// and each selected id.
        /// </summary>
        [CommandMethod("FitC")]
        public void FitCurve_Test()
        {
            if (!Lics.CheckOnline())
                return;

            FitCurveExts.FitCurve(true, ObjectId.Null);
        }

        /// <summary>
        /// Shows an information box about the licence. The online check result is only stored in
        /// MSG.HasLics, so the box appears even when the check fails.
        /// </summary>
        [CommandMethod("TBCheck", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void LDT_TANKHANH_CHeck()
        {
            MSG.HasLics = Lics.CheckOnline();

            List<string> txt = new List<string>();
            txt.Add("Application: ");
            txt.Add("AppName: " + Defs.AppName);
            txt.Add("Caption: Quick Trace Boundary | Sample CAD Tools");
            txt.Add(string.Format("DOP: {0}", Build.Date.ToString("HH:mm dd/MM/yyyy")));
            txt.Add("");

            txt.Add(string.Format("Registered: {0}", Lics.UserName));
            // The remaining days are the truncated TimeSpan.Days between expiry and now. For
            // example, 2.7 days ahead prints 2, and half a day past expiry prints 0.
            txt.Add(string.Format("EXP: {0} ({1} day(s) left)",
                Lics.EXP.ToString("HH:mm dd/MM/yyyy"),
                (Lics.EXP - DateTime.Now).Days.ToString()
                ));

            txt.Add(string.Format("Type: {0}", Lics.Licstype));
            txt.Add("");

            txt.Add("Contacts: ");
            txt.Add("Hotline: +00 000.00.00.00");
            txt.Add("Website: www.samplecadtools.example");
            txt.Add("Email: admin@samplecadtools.example");

            MSG.Show(string.Join("\n", txt),
                "Quick Trace Boundary | Sample CAD Tools",
                MessageBoxButton.OK, MessageBoxImage.None);
        }

        /// <summary>
        /// Opens a file through the operating-system shell, so the registered handler for that file
        /// type starts it. Disposing the Process object releases only the handle; it does not stop
        /// the started program.
        /// </summary>
        public static void Start(string filename)
        {
            using (Process p = new Process())
            {
                p.StartInfo = new ProcessStartInfo() { UseShellExecute = true, FileName = filename };
                p.Start();
            }
        }

        /// <summary>
        /// To trace the boundary of enclosed areas composed of lines, polylines, arcs, circles, or groups of them in the Drawing Editor. 
        /// Display the selection dialog box to allow you select the target objects model space. 
        /// Then tells you information of the inner boundary of the closed area you selected.
        /// </summary>
        [CommandMethod("TB", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void TraceBoundary_By_Topology()
        {
            // TB traces closed areas inside the selection; TJ below calls the same method with
            // outside set to true.
            EDs.Princ("From the Store");
            EDs.WriteLine(Defs.T("Dò nhanh đường bao từ các đối tượng chọn.",
                "Quick Trace Boundary: closed areas from the selected objects."));
            if (!Lics.CheckOnline())
                return;
            TraceBoundary_By_Topology(false);
        }

        /// <summary>
        /// Stores the maximum gap under the MIVELIA\SYVAREX\ key as TBDistance, with a default of
        /// 0.01.
        /// </summary>
        [CommandMethod("TBDistance", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void TBDistance_Settings()
        {
            EDs.Princ("From the Store");
            EDs.WriteLine(Defs.T("Khoảng hở tối đa khi dò đường bao.",
                "Maximum gap for boundary tracing."));
            Vars.Distance("MIVELIA\\SYVAREX\\", "TBDistance",
                Defs.T("\nNhập khoảng hở tối đa", "\nEnter maximum gap"), null, 0.01, true, false, false);
        }

        [CommandMethod("TJ", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void TraceOutsideBoundary_By_Topology()
        {
            EDs.Princ("From the Store");
            EDs.WriteLine(Defs.T("Dò đường bao ngoài của các đối tượng chọn.",
                "Quick Trace Boundary: outside boundary of the selected objects."));
            if (!Lics.CheckOnline())
                return;
            TraceBoundary_By_Topology(true);
        }

        /// <summary>
        /// TO is an alias of TJ and goes through the same licence check.
        /// </summary>
        [CommandMethod("TO", CommandFlags.UsePickSet | CommandFlags.Redraw)]
        public void TraceOutsideBoundary_TO()
        {
            TraceOutsideBoundary_By_Topology();
        }

        public void TestTB()
        {
            EDs.Princ("From the Store");
            EDs.WriteLine("Quickly Trace boundary from selected object(s). HN 08/2021");

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor edit = doc.Editor;

            #region Chọn đối tượng
            SelectionFilter acFilter = new SelectionFilter(
                new TypedValue[] { new TypedValue((int)DxfCode.Start, "*LINE,ARC,REGION,CIRCLE") }
                );

            var ss = edit.GetSelection(acFilter);
            if (ss.Status != PromptStatus.OK)
                return;
            #endregion
        }

        /// <summary>
        /// Traces either the inner closed areas or the outer boundaries (when outside is true) of a
        /// selection. It adds the results to the current space, reports the loop count and total
        /// area, and selects the new objects. Any exception ends in a message box instead of
        /// reaching CAD.
        /// </summary>
        public void TraceBoundary_By_Topology(bool outside)
        {
            try
            {
                #region Thiết lập ban đầu
                // The database comes from the working database, while the editor comes from the
                // active document.
                Database db = HostApplicationServices.WorkingDatabase;
                Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

                bool vie = Defs.Vie();

                // 1. Chọn đối tượng
                bool miveliaEngine = TbTraceOptions.Load().Engine == TraceEngineKind.Mivelia;
                // ELLIPSE and INSERT are accepted only when the MIVELIA engine is chosen. The
                // Editor path below gets the narrower set of types.
                SelectionFilter acFilter = new SelectionFilter(
                    new TypedValue[] { new TypedValue((int)DxfCode.Start,
                miveliaEngine ? "*LINE,ARC,REGION,CIRCLE,ELLIPSE,INSERT" : "*LINE,ARC,REGION,CIRCLE") }
                );

                {
                    var ss = ed.GetSelection(acFilter);
                    if (ss.Status != PromptStatus.OK)
                        return;

                    // A true result means the MIVELIA engine handled the selection, even when it
                    // found no loops. Only a false result falls through to the Editor-based
                    // tracing below.
                    if (TraceSelectionWithMivelia(ss.Value.GetObjectIds(), outside, ed, db))
                        return;

                    // Gathers the ids of every appended entity so they can be selected after the
                    // commit.
                    var allCurves = new ObjectIdCollection();

                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // 5. Thêm đường dò vào
                        BlockTableRecord btr = (BlockTableRecord)trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);

                        // The selection is cloned into a DBObjectCollection, and the tracing
                        // extensions work on that collection.
                        DBObjectCollection collection = ss.Value.Clone();

                        //4.Get Result DBObjects from TraceBoundary
                        double Area = 0;
                        int iLoop = 0;

                        var objs = outside
                            ? collection.TraceOutsideBoundary(5)
                            : collection.TraceBoundary(5);

                        // Each result counts as one loop. Its area comes from Curve.Area or
                        // Region.Area, and any other entity type adds 0 but is still counted and
                        // appended.
                        foreach (Entity obj in objs)
                        {
                            iLoop++;

                            double dArea = 0;
                            Curve curve = obj as Curve;
                            if (curve != null)
                                dArea = curve.Area;

                            Region region = obj as Region;
                            if (region != null)
                                dArea = region.Area;


                            Area += dArea;
                            // AppendEntity must come before AddNewlyCreatedDBObject, because the
                            // transaction can only track an object that already belongs to the
                            // database.
                            allCurves.Add(btr.AppendEntity(obj));
                            trans.AddNewlyCreatedDBObject(obj, true);
                        }
                        
                        //------------------------------------------------
                        // 8. Report Area info
                        EDs.WriteLine((vie ? "Tổng cộng: " : "Total: ")
                            + iLoop.ToString()
                            + (vie ? " ô đất. Tổng diện tích: " : " plots. Total area: ") + Area.ToString());
                        // Commits after the report. Leaving the block without a commit, for
                        // example through an exception, disposes the transaction and discards the
                        // appended entities.
                        trans.Commit();
                    }

                    // Selection happens after the commit, so it refers to entities that now exist
                    // in the drawing.
                    allCurves.SetImpiled(false);
                }
                #endregion
            }
            catch (System.Exception ex)
            {
                // Exceptions from the selection, the tracing or the transaction all end up here.
                MessageBox.Show("Error: " + ex.Message);
            }
        }

        [CommandMethod("TBTP", CommandFlags.Modal)]
        public void TBTP_Main()
        {
            // TBTP opens the window on page 0, and TBSET opens it on page 1.
            ShowMain(0);
        }

        [CommandMethod("TBSET", CommandFlags.Modal)]
        public void TB_Settings()
        {
            ShowMain(1);
        }

        /// <summary>Phiên bản -TBSET: hỏi từng mục trên dòng lệnh.</summary>
        [CommandMethod("-TBSET", CommandFlags.Modal)]
        public void TB_SettingsCli()
        {
            // The dash-prefixed command edits the same options as the window, using prompts only.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            AskTraceSettings(ed, TbTraceOptions.Load());
        }

        /// <summary>Mở cửa sổ TBTP ngay trong CAD.</summary>
        private static void ShowMain(int page)
        {
            // With no active document there is no editor to report to, so the method returns at
            // once.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            string run = null;
            try
            {
                // After ShowInAcad returns, the window may name a command in CommandToRun, which
                // is queued below.
                TbtpMainWPF w = new TbtpMainWPF(page);
                w.ShowInAcad();
                run = w.CommandToRun;
            }
            catch (System.Exception ex)
            {
                // If the window cannot be created and the settings page was asked for, the
                // command-line settings prompt runs instead.
                doc.Editor.WriteMessage(Defs.T("\nKhông mở được cửa sổ TBTP: ", "\nCannot open the TBTP window: ") + ex.Message);
                if (page == 1)
                    AskTraceSettings(doc.Editor, TbTraceOptions.Load());
                return;
            }
            // The queued string gets a leading underscore so the global command name is used, and
            // a trailing space so it is submitted.
            if (!string.IsNullOrEmpty(run))
                doc.SendStringToExecute("_" + run + " ", true, false, false);
        }

        /// <summary>
        /// Loops until Exit, Enter or cancel. Each pass prints the current options, offers one
        /// keyword per option, flips a boolean or prompts for a distance, and then saves all
        /// options.
        /// </summary>
        private static void AskTraceSettings(Editor ed, TbTraceOptions o)
        {
            while (true)
            {
                // The language is checked again on every pass, so both the keyword names and the
                // messages follow the current setting.
                bool vie = Defs.Vie();
                ed.WriteMessage(vie
                    ? "\nThiết lập dò đường bao: " + o +
                      "\n  Đầy đủ các tuỳ chọn: lệnh TBTP → Cài đặt."
                    : "\nBoundary trace settings: " + o +
                      "\n  All options: command TBTP > Settings.");

                PromptKeywordOptions pko = new PromptKeywordOptions(vie ? "\nĐổi thiết lập" : "\nChange setting");
                AddKw(pko.Keywords, vie, "Engine", "Bodo", "Bộdò");
                AddKw(pko.Keywords, vie, "Islands", "Dao", "Đảo");
                AddKw(pko.Keywords, vie, "Nested", "Duongbaocon", "Đườngbaocon");
                AddKw(pko.Keywords, vie, "Gap", "Khe", "Khehở");
                AddKw(pko.Keywords, vie, "Auto", "Tudong", "Tựđộng");
                AddKw(pko.Keywords, vie, "Bridge", "Noidaumut", "Nốiđầumút");
                AddKw(pko.Keywords, vie, "Extend", "Keodai", "Kéodài");
                AddKw(pko.Keywords, vie, "Sliver", "Locmanh", "Lọcmảnh");
                AddKw(pko.Keywords, vie, "Hatch", "Hatch", "Hatch");
                AddKw(pko.Keywords, vie, "Label", "Nhan", "Nhãn");
                AddKw(pko.Keywords, vie, "Exit", "Thoat", "Thoát");
                pko.Keywords.Default = "Exit";
                pko.AllowNone = true;

                PromptResult rs = ed.GetKeywords(pko);
                // Pressing Enter gives status None, because AllowNone is set, and cancel gives
                // another non-OK status; both leave the loop, as does choosing Exit.
                if (rs.Status != PromptStatus.OK || rs.StringResult == "Exit")
                    break;

                switch (rs.StringResult)
                {
                    // Any engine value other than Editor switches to Editor, and Editor switches
                    // to Mivelia.
                    case "Engine":
                        // Engine toggles between Editor and Mivelia only.
                        o.Engine = o.Engine == TraceEngineKind.Editor ? TraceEngineKind.Mivelia : TraceEngineKind.Editor;
                        break;
                    case "Islands":
                        o.Islands = !o.Islands;
                        break;
                    case "Nested":
                        o.Nested = !o.Nested;
                        break;
                    case "Gap":
                        // Negative gaps are refused. A cancelled distance prompt keeps the old
                        // gap, but the options are still saved below.
                        PromptDistanceOptions pdo = new PromptDistanceOptions(vie
                            ? "\nKhe hở tối đa coi là liền" : "\nMaximum gap treated as closed");
                        pdo.AllowNegative = false;
                        pdo.DefaultValue = o.Gap;
                        pdo.UseDefaultValue = true;
                        PromptDoubleResult pdr = ed.GetDistance(pdo);
                        if (pdr.Status == PromptStatus.OK)
                            o.Gap = pdr.Value;
                        break;
                    case "Auto":
                        o.AutoGap = !o.AutoGap;
                        break;
                    case "Bridge":
                        o.BridgeEnds = !o.BridgeEnds;
                        break;
                    case "Extend":
                        // Zero is explicitly accepted here, and the prompt text describes 0 as
                        // turning extension off.
                        PromptDistanceOptions pdo2 = new PromptDistanceOptions(vie
                            ? "\nKéo dài đầu mút treo tối đa (0 = tắt)" : "\nMaximum extension of dangling ends (0 = off)");
                        pdo2.AllowNegative = false;
                        pdo2.AllowZero = true;
                        pdo2.DefaultValue = o.Extend;
                        pdo2.UseDefaultValue = true;
                        PromptDoubleResult pdr2 = ed.GetDistance(pdo2);
                        if (pdr2.Status == PromptStatus.OK)
                            o.Extend = pdr2.Value;
                        break;
                    case "Sliver":
                        o.SliverFilter = !o.SliverFilter;
                        break;
                    case "Hatch":
                        o.OutHatch = !o.OutHatch;
                        break;
                    case "Label":
                        o.OutLabel = !o.OutLabel;
                        break;
                }
                // Save runs after every keyword, even when nothing changed.
                o.Save();
            }
        }

        /// <summary>Từ khoá kèm tên tiếng Việt (Global,Local,Hiển thị).</summary>
        private static void AddKw(KeywordCollection kws, bool vie, string global, string local, string display)
        {
            if (vie)
                kws.Add(global, local, display);
            else
                kws.Add(global, global, global);
        }

        /// <summary>
        /// Returns a tracer for these ids and options. TracerCache.Get runs the factory only when
        /// it cannot reuse an existing tracer, and reports which case happened through reused. The
        /// ids may be null; TBP and TBHO pass null when nothing was selected.
        /// </summary>
        private static MIVELIA.TraceBoundary.Acad.BoundaryTracer GetTracer(Database db,
            System.Collections.Generic.ICollection<ObjectId> ids, TbTraceOptions opt, string purpose, Editor ed)
        {
            bool reused;
            var tr = TracerCache.Get(db, ids, opt, purpose,
                () => new MIVELIA.TraceBoundary.Acad.BoundaryTracer(db, ids, opt.ToSettings(), null, opt.AutoGap),
                out reused);
            // In Vietnamese mode both the reuse case and the fresh case are reported. In English
            // mode a message appears only for a fresh tracer that has auto-gap data.
            if (Defs.Vie())
            {
                if (reused)
                    ed.WriteMessage($"\nMIVELIA: dùng lại dữ liệu đã đọc ({tr.EdgeCount} cạnh, khe hở {tr.UsedGap:G4}).");
                else
                    ed.WriteMessage($"\nMIVELIA: đọc {tr.EdgeCount} cạnh trong {tr.CollectMs} ms" +
                        (opt.AutoGap && tr.Gaps != null ? $"; {tr.Gaps}; khe hở dùng {tr.UsedGap:G4}." : "."));
            }
            else if (!reused && opt.AutoGap && tr.Gaps != null)
                ed.WriteMessage($"\nAuto gap: {tr.UsedGap:G4} ({tr.Gaps}).");
            return tr;
        }

        [CommandMethod("TP", CommandFlags.Modal)]
        public void TraceBoundary_By_Point_TP()
        {
            TraceBoundary_By_Point();
        }

        /// <summary>
        /// Chọn điểm bên trong vùng kín → tạo polyline đường bao vòng ngoài (engine
        /// đa năng; Editor.TraceBoundary khi chọn bộ dò Editor trong TBTP → Cài đặt).
        /// </summary>
        [CommandMethod("TBP", CommandFlags.Modal)]
        public void TraceBoundary_By_Point()
        {
            // Traces the area around each picked point until Enter or cancel. It keeps one tracer
            // across picks, and drops it when the settings or the object set change.
            if (!Lics.CheckOnline())
                return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // Cấu hình đổi ngay trong lệnh: chọn "Thiết lập" lúc bắt điểm.
            TbTraceOptions opt = TbTraceOptions.Load();
            ed.WriteMessage("\n" + opt);
            MIVELIA.TraceBoundary.Acad.BoundaryTracer tracer = null;
            // A null ids array means the whole drawing, as the message at the Objects keyword
            // states.
            ObjectId[] ids = null;
            int total = 0;
            while (true)
            {
                bool vie = Defs.Vie();
                PromptPointOptions ppo = new PromptPointOptions(
                    total == 0 ? (vie ? "\nChọn điểm bên trong vùng kín" : "\nPick a point inside a closed area")
                               : (vie ? "\nChọn điểm tiếp theo" : "\nPick next point"));
                AddKw(ppo.Keywords, vie, "Objects", "Doituong", "Đốitượng");
                AddKw(ppo.Keywords, vie, "Settings", "Thietlap", "Thiếtlập");
                ppo.AppendKeywordsToMessage = true;
                ppo.AllowNone = true;
                PromptPointResult ppr = ed.GetPoint(ppo);
                // Settings reopens the window on its settings page and reloads the options. Any
                // other keyword asks for a new selection; a failed selection keeps the previous
                // ids and tracer.
                if (ppr.Status == PromptStatus.Keyword)
                {
                    if (ppr.StringResult == "Settings")
                    {
                        new TbtpMainWPF(1).ShowInAcad();
                        opt = TbTraceOptions.Load();
                        tracer = null;
                        continue;
                    }
                    PromptSelectionResult src = ed.GetSelection();
                    if (src.Status == PromptStatus.OK)
                    {
                        ids = src.Value.GetObjectIds();
                        tracer = null;
                    }
                    ed.WriteMessage(ids == null
                        ? Defs.T("\nDùng toàn bộ bản vẽ.", "\nUsing the whole drawing.")
                        : Defs.T($"\nDùng {ids.Length} đối tượng đã chọn.", $"\nUsing {ids.Length} selected object(s)."));
                    continue;
                }
                // Enter is allowed by AllowNone and cancel has its own status; both end the
                // picking loop.
                if (ppr.Status != PromptStatus.OK)
                    break;
                Stopwatch sw = Stopwatch.StartNew();
                List<Entity> batch = new List<Entity>();
                List<TraceRegion> batchReg = new List<TraceRegion>();
                if (opt.Engine == TraceEngineKind.Editor)
                {
                    // Bộ dò Editor.TraceBoundary.
                    DBObjectCollection eoc = null;
                    // Runtime exceptions from the editor trace are swallowed, so a failed trace is
                    // reported as no closed area.
                    try { eoc = ed.TraceBoundary(ppr.Value, opt.Islands); }
                    catch (ZwSoft.ZwCAD.Runtime.Exception) { }
                    if (eoc != null)
                        foreach (object o in eoc)
                            if (o is Entity epl)
                                batch.Add(epl);
                    if (batch.Count == 0)
                    {
                        ed.WriteMessage(Defs.T("\nEditor.TraceBoundary không tìm thấy vùng kín.",
                            "\nNo closed area found."));
                        continue;
                    }
                    // The net area is the largest absolute loop area minus all the others. For
                    // example, loops of 100, 20 and 5 give 75.
                    var areas = batch.OfType<Curve>().Select(c => Math.Abs(c.Area)).OrderByDescending(x => x).ToList();
                    double net = areas.Count > 0 ? areas[0] - areas.Skip(1).Sum() : 0;
                    ed.WriteMessage(Defs.T(
                        $"\nEditor: {batch.Count} vòng, diện tích {net:N3} ({sw.ElapsedMilliseconds} ms).",
                        $"\n{batch.Count} loop(s), area {net:N3}."));
                }
                else
                {
                    // The tracer is built on the first Mivelia pick after a reset, and later picks
                    // reuse it.
                    if (tracer == null)
                        tracer = GetTracer(db, ids, opt, "TP", ed);
                    // GetPoint returns UCS coordinates; the tracer is given the point transformed
                    // by the current UCS matrix.
                    var pt = ppr.Value.TransformBy(ed.CurrentUserCoordinateSystem);
                    var res = tracer.TraceAt(pt);
                    // A failed trace prints the reason and, when enabled, the open-end hint, and
                    // then waits for the next pick.
                    if (!res.Found)
                    {
                        ed.WriteMessage(Defs.T($"\nMIVELIA: {res.Reason} ({res.Stats.Ms} ms).",
                            "\n" + res.Reason + "."));
                        if (opt.HintOpenEnds)
                            HintOpenEnds(ed, tracer);
                        continue;
                    }
                    batch.AddRange(MIVELIA.TraceBoundary.Acad.BoundaryTracer.ToPolylines(res, opt.Nested));
                    // Only the Mivelia branch fills batchReg; the Editor branch appends its
                    // entities with an empty region list.
                    batchReg.Add(TraceOutput.FromResult(res));
                    ed.WriteMessage(Defs.Vie()
                        ? $"\nMIVELIA: vòng ngoài + {res.Islands.Count} đảo" +
                          (opt.Nested ? $" + {res.Children.Count} đường bao con" : "") +
                          $", diện tích {res.NetArea:N3} ({res.Stats.Ms} ms)."
                        : $"\nBoundary + {res.Islands.Count} island(s)" +
                          (opt.Nested ? $" + {res.Children.Count} nested boundary(ies)" : "") +
                          $", area {res.NetArea:N3}.");
                }
                // Adds the count of objects returned by Append to the running total shown at the
                // end.
                total += TraceOutput.Append(db, batch, batchReg, opt).Count;
            }
            if (total > 0)
                ed.WriteMessage(Defs.T($"\nĐã tạo {total} đối tượng.", $"\n{total} object(s) created."));
        }

        /// <summary>
        /// Dò nhanh bằng lõi MIVELIA (engine đa năng, TBTP → Cài đặt).
        /// Trả false (để chạy engine Editor) khi không chọn bộ dò MIVELIA.
        /// </summary>
        private static bool TraceSelectionWithMivelia(ObjectId[] ids, bool outside,
            Editor ed, Database db)
        {
            // Returns false only when the stored engine is not Mivelia. Otherwise it handles the
            // selection and returns true, even when no loop is found.
            TbTraceOptions opt = TbTraceOptions.Load();
            if (opt.Engine != TraceEngineKind.Mivelia)
                return false; // Editor.TraceBoundary
            Stopwatch sw = Stopwatch.StartNew();
            // The purpose tag passed to GetTracer is "TJ" for outside tracing and "TB" for inner
            // tracing.
            var tracer = GetTracer(db, ids, opt, outside ? "TJ" : "TB", ed);
            var all = tracer.TraceAll();
            var loops = outside ? all.Outers : all.Faces;
            // Islands are subtracted only in inner mode with the Islands option on, and outer
            // boundaries never subtract them. The reported total is the sum of each region's
            // NetArea.
            var regions = loops.Select(l => TraceOutput.FromFace(l, opt.Islands && !outside)).ToList();
            var created = TraceOutput.Append(db, TraceOutput.Polylines(loops), regions, opt);
            double area = regions.Sum(r => r.NetArea);
            ed.WriteMessage(Defs.Vie()
                ? $"\nMIVELIA: {loops.Count} {(outside ? "đường bao ngoài" : "vùng kín")}, tổng diện tích {area:N3}" +
                  (!outside && opt.Islands ? " (đã trừ đảo)" : "") + (!outside && all.Filtered > 0 ? $", bỏ {all.Filtered} mảnh vụn" : "") +
                  $" ({tracer.EdgeCount} cạnh, khe hở {tracer.UsedGap:G4}, {sw.ElapsedMilliseconds} ms)."
                : $"\n{loops.Count} {(outside ? "outside boundary(ies)" : "closed area(s)")}, total area {area:N3}" +
                  (!outside && opt.Islands ? " (islands subtracted)" : "") + (!outside && all.Filtered > 0 ? $", {all.Filtered} sliver(s) skipped" : "") + ".");
            if (opt.HintOpenEnds)
                HintOpenEnds(ed, tracer);
            // Only the created LWPOLYLINE objects, checked through their DXF class name, become
            // the implied selection.
            ObjectId[] polys = created.Where(id => id.ObjectClass.DxfName == "LWPOLYLINE").ToArray();
            if (polys.Length > 0)
                ed.SetImpliedSelection(polys);
            return true;
        }

        /// <summary>
        /// Signal open boundary ends (gaps wider than the used gap);
        /// the TBHO command marks them in the drawing.
        /// </summary>
        private static void HintOpenEnds(Editor ed, MIVELIA.TraceBoundary.Acad.BoundaryTracer tracer)
        {
            // Uses the gap report the tracer already holds, and runs AnalyzeGaps only when it has
            // none. Only ends farther away than the gap in use count as open.
            var report = tracer.Gaps ?? tracer.AnalyzeGaps();
            int left = report.Ends.Count(e => e.Distance > tracer.UsedGap);
            if (left == 0)
                return;
            // A larger gap is suggested only when Suggested exceeds the gap in use.
            if (Defs.Vie())
                ed.WriteMessage($"\n  Còn {left} đầu mút hở chưa nối với khe hở {tracer.UsedGap:G4}" +
                    (report.Suggested > tracer.UsedGap ? $"; gợi ý khe hở {report.Suggested:G3} (nối được {report.ClosedBySuggested}) – TBTP → Cài đặt → Khe hở" : "") +
                    ". Lệnh TBHO để đánh dấu.");
            else
                ed.WriteMessage($"\n  {left} open end(s) not closed with gap {tracer.UsedGap:G4}" +
                    (report.Suggested > tracer.UsedGap ? $"; suggested gap {report.Suggested:G3} (closes {report.ClosedBySuggested}) - TBTP > Settings > Gap" : "") +
                    ". Run TBHO to mark them.");
        }

        /// <summary>
        /// Đánh dấu các đầu mút hở của bản vẽ: đánh dấu tạm thời, hoặc vòng tròn
        /// tại điểm hở trên layer "MIVELIA-TB-HO" (xoá layer là hết).
        /// </summary>
        [CommandMethod("TBHO", CommandFlags.UsePickSet)]
        public void TraceBoundary_OpenEnds()
        {
            if (!Lics.CheckOnline())
                return;
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            TbTraceOptions opt = TbTraceOptions.Load();
            bool vie = Defs.Vie();
            PromptSelectionOptions pso = new PromptSelectionOptions
            {
                MessageForAdding = vie ? "\nChọn đối tượng cần kiểm tra <toàn bộ>" : "\nSelect objects to check <all>"
            };
            // Chọn đối tượng (như TB/TP); bấm Enter → kiểm tra toàn bộ bản vẽ.
            var sel = ed.GetSelection(pso, new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start,
                "*LINE,ARC,REGION,CIRCLE,ELLIPSE,INSERT") }));
            // OK uses the selected ids. Enter (None) or Error leaves ids null, so the whole
            // drawing is checked. Any other status, such as cancel, ends the command.
            var ids = sel.Status == PromptStatus.OK ? sel.Value.GetObjectIds() : null;
            if (sel.Status != PromptStatus.OK && sel.Status != PromptStatus.None
                && sel.Status != PromptStatus.Error)
                return; // ESC → huỷ
            MIVELIA.TraceBoundary.Acad.BoundaryTracer tracer = GetTracer(db, ids, opt, "HO", ed);
            var report = tracer.Gaps ?? tracer.AnalyzeGaps();
            // An end is open when its Distance is greater than the gap in use; these are the ends
            // that get marked.
            var open = report.Ends.Where(e => e.Distance > tracer.UsedGap).ToList();
            ed.WriteMessage(vie
                ? $"\nMIVELIA: {report}; khe hở đang dùng {tracer.UsedGap:G4} → còn {open.Count} đầu mút hở ({report.Ms} ms)."
                : $"\n{report}; current gap {tracer.UsedGap:G4}, {open.Count} open end(s) remain.");
            if (open.Count == 0)
                return;
            // The marker radius is the larger of 5% of the median length and twice the suggested
            // gap, and falls back to 1.0 when that is not positive. For example, a median of 40
            // and a suggestion of 0.5 give max(2, 1) = 2.
            double dotR = Math.Max(report.MedianLength * 0.05, report.Suggested * 2.0);
            if (dotR <= 0)
                dotR = 1.0;
            string hint = report.Suggested > tracer.UsedGap
                ? (vie ? $" Gợi ý: khe hở {report.Suggested:G3} (TBTP → Cài đặt)."
                       : $" Suggested gap: {report.Suggested:G3} (TBTP > Settings).") : "";
            // In transient mode the marks are only drawn and nothing is written to the drawing.
            // The third tuple item is false for an end whose Distance equals double.MaxValue.
            if (opt.MarkKind == OpenEndMarkKind.Transient)
            {
                // Đánh dấu tạm thời; Enter để xoá.
                OpenEndMarker.ShowAndWait(ed,
                    open.Select(e => (new Point3d(e.Point.X, e.Point.Y, 0),
                                      new Point3d(e.Nearest.X, e.Nearest.Y, 0), e.Distance < double.MaxValue)),
                    dotR,
                    vie ? $"\nĐang đánh dấu {open.Count} đầu mút hở (vòng đỏ; vạch vàng tới nét gần nhất).{hint} Nhấn Enter để xoá đánh dấu"
                        : $"\nMarking {open.Count} open end(s) (red circle; yellow line to the nearest curve).{hint} Press Enter to clear the marks");
                return;
            }
            // Layer + vòng tròn tĩnh.
            using (TracerCache.Suppress())
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // Reuses the layer if it exists. Otherwise it creates it red (ACI 1) and not
                // plottable, after UpgradeOpen, because the table was opened for read.
                LayerTable lt = (LayerTable)trans.GetObject(db.LayerTableId, OpenMode.ForRead);
                ObjectId layerId;
                if (lt.Has("MIVELIA-TB-HO"))
                    layerId = lt["MIVELIA-TB-HO"];
                else
                {
                    lt.UpgradeOpen();
                    LayerTableRecord ltr = new LayerTableRecord();
                    ltr.Name = "MIVELIA-TB-HO";
                    ltr.Color = Color.FromColorIndex(ColorMethod.ByAci, 1);
                    ltr.IsPlottable = false;
                    layerId = lt.Add(ltr);
                    trans.AddNewlyCreatedDBObject(ltr, true);
                }
                BlockTableRecord btr = (BlockTableRecord)trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                foreach (MIVELIA.TraceBoundary.GapEnd ge in open)
                {
                    // Each circle sits at the open end with z set to 0 and a world Z normal.
                    Circle c = new Circle(new Point3d(ge.Point.X, ge.Point.Y, 0), Vector3d.ZAxis, dotR);
                    // SetDatabaseDefaults runs before LayerId is assigned, so the defaults do not
                    // replace the marker layer.
                    c.SetDatabaseDefaults(db);
                    c.LayerId = layerId;
                    btr.AppendEntity(c);
                    trans.AddNewlyCreatedDBObject(c, true);
                }
                trans.Commit();
            }
            TracerCache.Invalidate(db);
            ed.WriteMessage(vie
                ? $"\nĐã đánh dấu {open.Count} đầu mút hở trên layer MIVELIA-TB-HO (xoá layer này khi sửa xong).{hint}"
                : $"\n{open.Count} open end(s) marked on layer MIVELIA-TB-HO (delete this layer when fixed).{hint}");
        }
    }
}
