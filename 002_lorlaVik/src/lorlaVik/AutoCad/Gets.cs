/*
 * Provides interactive helpers over the ZwCAD editor: prompting for points and rectangles, picking
 * single entities to read text, block, layer, color, line weight, line type or text height, making
 * keyword-aware and window selections, filtering by distance, and trimming object sets to a
 * polyline. Several prompt methods store the prompt status in the shared static GetResult, read
 * back through LastResult, so a caller must check it right after the call and before another
 * prompt overwrites it. Many selection methods first collect the ids of layers that are off,
 * reading the layer table in a read-only transaction, then drop entities whose LayerId is in that
 * list. Keyword replies during GetSelection are carried out of the prompt by an event handler that
 * throws, and the Select methods catch that exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace lorlaVik.AutoCad {
  public static class Gets {
    /// <summary>
    /// 
    /// </summary>
    public static ZwSoft.ZwCAD.EditorInput.PromptStatus GetResult = ZwSoft.ZwCAD.EditorInput.PromptStatus.None;

    /// <summary>
    /// 
    /// 
    /// </summary>
    public static ZwSoft.ZwCAD.EditorInput.PromptStatus LastResult => GetResult;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ed"></param>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="mes1"></param>
    /// <param name="mes2"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.EditorInput.PromptStatus GetRectangle(this ZwSoft.ZwCAD.EditorInput.Editor ed,
      ref ZwSoft.ZwCAD.Geometry.Point3d p1, ref ZwSoft.ZwCAD.Geometry.Point3d p2,
      string mes1 = "\nSpecify first corner", string mes2 = "\nSecond corner") {
      // Prompts for the first corner. On any non-OK status the method returns at once, leaving p1,
      // p2 and GetResult as they were.
      var p1r1 = ed.GetPoint(mes1);
      if ((p1r1.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)) return p1r1.Status;
      p1 = p1r1.Value.ToWCS();
      // The unconverted prompt value is passed as the corner base, so the rubber-band box is drawn
      // in the same coordinates the point prompt returned.
      p1r1 = ed.GetCorner(mes2, p1r1.Value);
      // If the corner prompt fails, p1 has already been overwritten but p2 has not.
      if ((p1r1.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)) return p1r1.Status;
      p2 = p1r1.Value.ToWCS();
      // This overload writes GetResult only on full success, so after a failure LastResult still
      // holds an earlier call's status.
      GetResult = p1r1.Status;
      return p1r1.Status;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ed"></param>
    /// <param name="mes1"></param>
    /// <param name="mes2"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.Extents3d GetRectangle(this ZwSoft.ZwCAD.EditorInput.Editor ed,
      string mes1 = "\nSpecify first corner", string mes2 = "\nSecond corner") {
      // The default Extents3d is returned on every failure, so callers tell success from cancel
      // through LastResult. With AllowNone, pressing Enter gives a None status rather than an
      // error.
      var ext3d = new ZwSoft.ZwCAD.DatabaseServices.Extents3d();
      ZwSoft.ZwCAD.Geometry.Point3d p1_wcs, p2_wcs;
      var ppo1 = new ZwSoft.ZwCAD.EditorInput.PromptPointOptions(mes1) {AllowNone = true};

      var p1r1 = ed.GetPoint(ppo1);
      if (p1r1.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
        // Status is recorded before the early return so LastResult reflects the cancelled first
        // prompt.
        GetResult = p1r1.Status;
        return ext3d;
      }

      p1_wcs = p1r1.Value.ToWCS();

      p1r1 = ed.GetCorner(mes2, p1r1.Value);
      GetResult = p1r1.Status;
      if (p1r1.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return ext3d;
      p2_wcs = p1r1.Value.ToWCS();
      // Adding both corners puts min and max in order whatever the pick order. For example, picks
      // (10,5) then (2,8) give MinPoint (2,5) and MaxPoint (10,8).
      ext3d.AddPoint(p1_wcs);
      ext3d.AddPoint(p2_wcs);
      return ext3d;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ed"></param>
    /// <param name="kws"></param>
    /// <param name="kw"></param>
    /// <param name="mes1"></param>
    /// <param name="mes2"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.Extents3d GetRectangle(this ZwSoft.ZwCAD.EditorInput.Editor ed,
      string kws, ref string kw, string mes1 = "\nSpecify first corner", string mes2 = "\nSecond corner") {
      // kw is cleared first, so it stays empty unless the first prompt ends on a keyword.
      kw = "";
      var ext3d = new ZwSoft.ZwCAD.DatabaseServices.Extents3d();
      ZwSoft.ZwCAD.Geometry.Point3d p1_wcs, p2_wcs;
      var ppo1 = new ZwSoft.ZwCAD.EditorInput.PromptPointOptions(mes1) {AllowNone = true};
      // The keywords in kws are attached to the first prompt only. The corner prompt accepts no
      // keywords.
      ppo1.AddKword(kws);

      var p1r1 = ed.GetPoint(ppo1);
      if (p1r1.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
        GetResult = p1r1.Status;
        // On a keyword reply the chosen keyword comes from StringResult, and the returned extents
        // stay empty.
        if (p1r1.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.Keyword) kw = p1r1.StringResult;
        return ext3d;
      }

      p1_wcs = p1r1.Value.ToWCS();

      p1r1 = ed.GetCorner(mes2, p1r1.Value);
      GetResult = p1r1.Status;
      if (p1r1.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return ext3d;
      p2_wcs = p1r1.Value.ToWCS();
      ext3d.AddPoint(p1_wcs);
      ext3d.AddPoint(p2_wcs);
      return ext3d;
    }


    /// <summary>
    /// 
    /// </summary>
    /// <param name="ed"></param>
    /// <param name="msg"></param>
    /// <param name="allowNone"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.Geometry.Point3d GetPointWCS(this ZwSoft.ZwCAD.EditorInput.Editor ed, string msg,
      bool allowNone = true) {
      // Origin is returned for every non-OK status, so an origin pick and a cancel are told apart
      // only through LastResult.
      var ppo = new ZwSoft.ZwCAD.EditorInput.PromptPointOptions(msg) {AllowNone = allowNone};
      var rs = ed.GetPoint(ppo);
      GetResult = rs.Status;
      if (rs.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
        return ZwSoft.ZwCAD.Geometry.Point3d.Origin;
      return rs.Value.ToWCS();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ed"></param>
    /// <param name="msg"></param>
    /// <param name="wcsp1"></param>
    /// <param name="allowNone"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.Geometry.Point3d GetPointWCS(this ZwSoft.ZwCAD.EditorInput.Editor ed, string msg,
      ZwSoft.ZwCAD.Geometry.Point3d wcsp1, bool allowNone = true) {
      // wcsp1 is passed unchanged as the base point, and UseBasePoint makes the prompt draw a
      // rubber-band line from it.
      var ppo = new ZwSoft.ZwCAD.EditorInput.PromptPointOptions(msg)
        {BasePoint = wcsp1, AllowNone = allowNone, UseBasePoint = true};
      var rs = ed.GetPoint(ppo);
      GetResult = rs.Status;
      if (rs.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
        return ZwSoft.ZwCAD.Geometry.Point3d.Origin;
      return rs.Value.ToWCS();
    }

    /// <summary>
    /// Get Attribute from Text/Attribute/MText/TableCell/Dimension
    /// </summary>
    /// <returns></returns>
    public static string GetAttribute(bool vie = false) {
      // Returns the Tag of the picked attribute, not its text value. A nested pick lets the user
      // choose an attribute inside a block reference.
      var rs = "";
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;
      var pneo = new ZwSoft.ZwCAD.EditorInput.PromptNestedEntityOptions(vie
        ? "\nLựa chọn đối tượng"
        : "\nSelect an entity:");
      // Repeats until an attribute with a non-empty tag is picked. Picking any other entity
      // prompts again, and a cancel ends the loop with "".
      do {
        var per = ed.GetNestedEntity(pneo);
        if (per.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) break;
        // Each pick opens its own read-only transaction, which is committed once the tag has been
        // read.
        using (var tr = db.TransactionManager.StartTransaction()) {
          var attr = tr.GetObject(per.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as
            ZwSoft.ZwCAD.DatabaseServices.AttributeReference;
          if (attr != null) rs = attr.Tag;
          tr.Commit();
        }
      } while (rs == "");

      return rs;
    }

    /// <summary>
    /// Lấy Text từ Text chỉ định
    /// </summary>
    /// <param name="message"></param>
    /// <param name="reject"></param>
    /// <returns></returns>
    public static string GetText(string message, string reject) {
      var ed = Curs.Editor;
      var peo = new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions(message);
      // The reject message is set before AddAllowedClass, which the editor requires. With
      // exactMatch false, classes derived from DBText are accepted as well.
      peo.SetRejectMessage(reject);
      peo.AddAllowedClass(typeof(ZwSoft.ZwCAD.DatabaseServices.DBText), false);
      var res = ed.GetEntity(peo);
      // Text extraction is delegated to Ents.GetText. Any non-OK status yields "".
      if (res.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return Ents.GetText(res.ObjectId);

      return "";
    }

    /// <summary>
    /// Lấy text từ DBText và MText
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static string GetText(bool vie = false) {
      var ed = Curs.Editor;
      var peo = new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions(
        vie ? "\nLựa chọn đối tượng" : "\nSelect an entity:");
      peo.SetRejectMessage(vie ? "Chỉ sử dụng Text" : "Using Text only");
      // Both DBText and MText pass the pick filter. As in the other overload, derived classes are
      // allowed because exactMatch is false.
      peo.AddAllowedClass(typeof(ZwSoft.ZwCAD.DatabaseServices.DBText), false);
      peo.AddAllowedClass(typeof(ZwSoft.ZwCAD.DatabaseServices.MText), false);
      var res = ed.GetEntity(peo);
      if (res.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return Ents.GetText(res.ObjectId);

      return "";
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static string GetBlock(bool vie = false) {
      var ed = Curs.Editor;
      var peo = new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions(
        vie ? "\nLựa chọn đối tượng" : "\nSelect an entity:");
      peo.SetRejectMessage(vie ? "Chỉ sử dụng block" : "Using Block only");
      // exactMatch true admits BlockReference itself only, not classes derived from it.
      peo.AddAllowedClass(typeof(ZwSoft.ZwCAD.DatabaseServices.BlockReference), true);
      var res = ed.GetEntity(peo);
      // The name comes from RealName on the picked id, and "" is returned on cancel.
      if (res.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return res.ObjectId.RealName();

      return "";
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static double GetBlockSacle(bool vie = false) {
      var ed = Curs.Editor;
      var peo = new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions(
        vie ? "\nLựa chọn đối tượng" : "\nSelect an entity:");
      peo.SetRejectMessage(vie ? "Chỉ sử dụng block" : "Using Block only");
      peo.AddAllowedClass(typeof(ZwSoft.ZwCAD.DatabaseServices.BlockReference), true);
      var res = ed.GetEntity(peo);
      if (res.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
        // Only the X component of the scale is returned, so a non-uniform scale such as (2,3,1)
        // reports 2. A cancel returns 0.0.
        var properties = new BlockProperties(res.ObjectId, null);
        return properties.Scale.X;
      }

      return 0.0;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection PolylineAndHatch(bool vie = false) {
      var res = new ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection();
      var dwg = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = dwg.Database;
      var ed = dwg.Editor;
      // DXF code 0 filters by entity type. The wildcard "*LINE" matches every type name ending in
      // LINE, and the commas add ARC and HATCH as alternatives.
      var tvs = new[] {new ZwSoft.ZwCAD.DatabaseServices.TypedValue(0, "*LINE,ARC,HATCH")};
      var sf = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(tvs);
      var psr = ed.GetSelection(sf);
      if (psr.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return res;
      using (var tr = db.TransactionManager.StartTransaction()) {
        foreach (ZwSoft.ZwCAD.EditorInput.SelectedObject id in psr.Value) {
          var dbo = tr.GetObject(id.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
          // Curves are cloned, so the returned objects are not database-resident and belong to the
          // caller. Curves without Bounds are skipped.
          var curve = dbo as ZwSoft.ZwCAD.DatabaseServices.Curve;
          if (curve != null) {
            if (curve.Bounds.HasValue)
              res.Add(dbo.Clone() as ZwSoft.ZwCAD.DatabaseServices.DBObject);
          }
          else {
            // Entities that are neither curves nor hatches are dropped without notice.
            var hatch = dbo as ZwSoft.ZwCAD.DatabaseServices.Hatch;
            if (hatch != null)
              res.Add(hatch.GetBoundaries());
          }
        }

        tr.Commit();
      }

      return res;
    }

    /// <summary>
    /// Select objects to get their layer names
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static List<string> GetMultiLayerName(bool vie, string kpath, string kname) {
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;
      var pneo = new ZwSoft.ZwCAD.EditorInput.PromptNestedEntityOptions(vie
        ? "\nChọn đối tượng để lấy layer"
        : "\nSelect object to get Layer");

      // get last layer name
      var lastLayerName = Regs.Get<string>(kpath, kname, "", RegTFType.YesNo);
      if (lastLayerName != "") {
        // The stored list is shown with spaces in place of "@". Offering "Last" as the default
        // keyword with AllowNone lets the user reuse it.
        EDs.WriteLine("Last=" + lastLayerName.Replace("@", " "));
        pneo.Keywords.Add("Last");
        pneo.Keywords.Default = "Last";
        pneo.AllowNone = true;
      }

      var per = ed.GetNestedEntity(pneo);
      // A keyword reply returns the stored list split on "@" without rewriting the registry. For
      // example, "0@WALL" gives ["0", "WALL"].
      if (per.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.Keyword)
        return lastLayerName.Split('@').ToList();

      var layss = new List<string>();
      // Each successful pick adds the entity's layer, and duplicates are kept. Later prompts use a
      // plain message with no "Last" keyword.
      while (per.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
        var layerName = "";
        using (var tr = db.TransactionManager.StartTransaction()) {
          var ent = tr.GetObject(per.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as
            ZwSoft.ZwCAD.DatabaseServices.Entity;
          if (ent != null) layerName = ent.Layer;
          tr.Commit();
        }

        // An empty layer name, meaning the picked object was not an Entity, also ends the loop.
        if (layerName == "") break;
        EDs.WriteLine((vie ? "Layer được chọn: " : "Selected Layer: ") + layerName);
        layss.Add(layerName);
        per = ed.GetNestedEntity(vie ? "\nChọn đối tượng tiếp theo" : "\nSelect next entity");
      }

      // The list is saved only when at least one layer was collected, so an immediate cancel keeps
      // the previous stored value.
      if (layss.Count > 0) Regs.Set<string>(kpath, kname, string.Join("@", layss), RegTFType.YesNo);
      return layss;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static string GetLayerName(bool vie = false) {
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;
      var layerName = "";
      var per = ed.GetNestedEntity(vie
        ? "\nChọn đối tượng để lấy layer"
        : "\nSelect object to get Layer");
      // Returns "" on cancel. Because the pick is nested, an entity inside a block reports its own
      // layer, not the block's.
      if (per.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return layerName;
      using (var tr = db.TransactionManager.StartTransaction()) {
        var ent = tr.GetObject(per.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as
          ZwSoft.ZwCAD.DatabaseServices.Entity;
        if (ent != null) layerName = ent.Layer;
        tr.Commit();
      }

      return layerName;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.Colors.Color GetColor(bool vie = false) {
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;
      ZwSoft.ZwCAD.Colors.Color rs = null;
      var per = ed.GetNestedEntity(vie
        ? "\nChọn đối tượng để lấy color"
        : "\nSelect object to get Color");
      // null is returned on cancel or when the picked object is not an Entity.
      if (per.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return rs;
      using (var tr = db.TransactionManager.StartTransaction()) {
        var ent = tr.GetObject(per.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as
          ZwSoft.ZwCAD.DatabaseServices.Entity;
        if (ent != null) rs = ent.Color;
        tr.Commit();
      }

      return rs;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static string GetLineWeight(bool vie = false) {
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;
      var lw = "";
      var per = ed.GetNestedEntity(vie
        ? "\nChọn đối tượng để lấy LineWeight"
        : "\nSelect object to get LineWeight");
      if (per.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return lw;
      using (var tr = db.TransactionManager.StartTransaction()) {
        var ent = tr.GetObject(per.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as
          ZwSoft.ZwCAD.DatabaseServices.Entity;
        // LineWeight is an enum, so the result is its member name, or "" on cancel.
        if (ent != null) lw = ent.LineWeight.ToString();
        tr.Commit();
      }

      return lw;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static string GetLineType(bool vie = false) {
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;
      var lt = "";
      var per = ed.GetNestedEntity(vie
        ? "\nChọn đối tượng để lấy LineWeight"
        : "\nSelect object to get LineWeight");
      if (per.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) return lt;
      using (var tr = db.TransactionManager.StartTransaction()) {
        var ent = tr.GetObject(per.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as
          ZwSoft.ZwCAD.DatabaseServices.Entity;
        // The line type comes from RealLineType on the entity, converted with ToString.
        if (ent != null) lt = ent.RealLineType().ToString();
        tr.Commit();
      }

      return lt;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="vie"></param>
    /// <returns></returns>
    public static double GetTextHeight(bool vie) {
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;

      // h starts at 0 and serves both as the result and as the "nothing useful picked" marker.
      var h = 0.0;
      var per = ed.GetNestedEntity(vie
        ? "\nChọn đối tượng để lấy chiều cao"
        : "\nSelect object to get height");
      // Keeps prompting while picks succeed and no positive height has been read. A cancel returns
      // the last h, which is 0.
      while (per.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
        using (var tr = db.TransactionManager.StartTransaction()) {
          var ent = tr.GetObject(per.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
          var dBText = ent as ZwSoft.ZwCAD.DatabaseServices.DBText;
          // AttributeReference derives from DBText, so this first cast already accepts attributes.
          if (dBText != null) h = dBText.Height;
          else {
            var attref = ent as ZwSoft.ZwCAD.DatabaseServices.AttributeReference;
            if (attref != null) h = attref.Height;
            else {
              var mText = ent as ZwSoft.ZwCAD.DatabaseServices.MText;
              if (mText != null) h = mText.Height;
            }
          }

          tr.Commit();
        }

        EDs.WriteLine(vie
          ? "Vui lòng chọn đối tượng khác (Text, Attribute, MText)"
          : "Using Text/Attribute/MText only");
        // The first positive height ends the method.
        if (h > 0) return h;
        per = ed.GetNestedEntity(vie
          ? "\nChọn đối tượng để lấy chiều cao"
          : "\nSelect object to get height");
      }

      return h;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection RejectOnOffLayer(
      this List<ZwSoft.ZwCAD.DatabaseServices.ObjectId> ids) {
      // Converts the list with ToCollection and reuses the collection overload.
      return ids.ToCollection().RejectOnOffLayer();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ids"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection RejectOnOffLayer(
      this ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection ids) {
      var res = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
      // An empty input returns at once without opening a transaction.
      if (ids.Count == 0) return res;
      var db = ZwSoft.ZwCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;

      using (var tr = db.TransactionManager.StartTransaction()) {
        var listIdsOff = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();

        // Only IsOff is tested, so entities on frozen layers that are still on are kept.
        var lt = (ZwSoft.ZwCAD.DatabaseServices.LayerTable)tr.GetObject(db.LayerTableId,
          ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
        foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId id in lt)
          if (((ZwSoft.ZwCAD.DatabaseServices.LayerTableRecord)tr.GetObject(id,
                ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead)).IsOff)
            listIdsOff.Add(id);

        foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId id in ids) {
          // Every id is expected to open as an Entity, since its LayerId is read without a null
          // check.
          var ent = tr.GetObject(id, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as
            ZwSoft.ZwCAD.DatabaseServices.Entity;
          // Contains is a linear scan of the off-layer list, repeated for each entity.
          if (!listIdsOff.Contains(ent.LayerId))
            res.Add(id);
        }

        tr.Commit();
      }

      return res;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="blks">List block name</param>
    /// <param name="sf">custom SelectionFilter</param>
    /// <param name="ejectOffLayer">co loai bo bock tren layer OFF</param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection SelectBlocks(
      List<string> blks,
      ZwSoft.ZwCAD.EditorInput.SelectionFilter sf = null, bool ejectOffLayer = true) {
      var res = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
      var db = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
      // Selects all entities through CadHost.SelectAll. With no filter an INSERT type filter is
      // used; a custom sf replaces it entirely, and non-block results are then dropped by the
      // BlockReference cast below.
      var psr = MIVELIA.CadHost.CadHost.SelectAll(Curs.Editor, sf == null
        ? new ZwSoft.ZwCAD.EditorInput.SelectionFilter(new[] {
          new ZwSoft.ZwCAD.DatabaseServices.TypedValue(0, "INSERT")
        })
        : sf);
      if (psr.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
        using (var tr = db.TransactionManager.StartTransaction()) {
          var listIdsOff = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
          // When ejectOffLayer is false the list stays empty, so the Contains test never excludes
          // anything.
          if (ejectOffLayer) {
            var lt = (ZwSoft.ZwCAD.DatabaseServices.LayerTable)
              tr.GetObject(db.LayerTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
            foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId id in lt)
              if (((ZwSoft.ZwCAD.DatabaseServices.LayerTableRecord)tr.GetObject(id,
                    ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead)).IsOff)
                listIdsOff.Add(id);
          }

          foreach (ZwSoft.ZwCAD.EditorInput.SelectedObject som in psr.Value)
          {
                var br = tr.GetObject(som.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead)
                    as ZwSoft.ZwCAD.DatabaseServices.BlockReference;
                // A block is kept when its layer is on and any name in blks matches its REALNAME
                // under Eq.
                if (br != null
                && !listIdsOff.Contains(br.LayerId)
                && blks.Any(x => x.Eq(br.REALNAME()))) res.Add(som.ObjectId);
          }
        }

      return res;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="blkname"></param>
    /// <param name="sf"></param>
    /// <param name="ejectOffLayer"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection SelectBlocks(string blkname,
      ZwSoft.ZwCAD.EditorInput.SelectionFilter sf = null, bool ejectOffLayer = true) {
      // Wraps the single name in a one-item list and delegates.
      return SelectBlocks(new List<string> {blkname}, sf, ejectOffLayer);
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="sf"></param>
    /// <param name="ejectOffLayer"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection SelectAll(
      ZwSoft.ZwCAD.EditorInput.SelectionFilter sf, bool ejectOffLayer = true) {
      var res = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
      var rs = MIVELIA.CadHost.CadHost.SelectAll(Curs.Editor, sf);
      if (rs.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
        // IDS turns the selection into an id collection, and RejectOnOffLayer then removes
        // entities on layers that are off.
        res = rs.Value.IDS();
        if (ejectOffLayer) res = res.RejectOnOffLayer();
      }

      return res;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="ed"></param>
    /// <param name="types"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection SelectOld(this ZwSoft.ZwCAD.EditorInput.Editor ed,
      params Type[] types) {
      // Echoes the short type names being filtered.
      EDs.Princ("Select with filter: " + string.Join(",", types.Select(x => x.Name)));
      // The DXF name of each type's runtime class is used in the type filter, joined with commas.
      var tvs = new[] {new ZwSoft.ZwCAD.DatabaseServices.TypedValue(0, string.Join(",", types.Select(x => ZwSoft.ZwCAD.Runtime.RXClass.GetClass(x).DxfName)))};
      // For example, typeof(Line) and typeof(Circle) give the type filter "LINE,CIRCLE".
      var sf = new ZwSoft.ZwCAD.EditorInput.SelectionFilter(tvs);
      var psr = ed.GetSelection(sf);
      var res = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
      // On cancel or error an empty collection is returned.
      if (psr.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) res = psr.Value.IDS();
      return res;
    }

    /// <summary>
    /// Throws a runtime exception with ErrorStatus.OK and the typed keyword as its message. This
    /// aborts GetSelection, and Select reads the keyword back from e.Message.
    /// </summary>
    private static void pso_KeywordInput(object sender, ZwSoft.ZwCAD.EditorInput.SelectionTextInputEventArgs e) {
      throw new ZwSoft.ZwCAD.Runtime.Exception(ZwSoft.ZwCAD.Runtime.ErrorStatus.OK, e.Input);
    }

    /// <summary>
    /// Dùng GetSelection đặc biệt để lấy result trả về khi dùng Keywords
    /// </summary>
    /// <param name="pso"></param> customize muc tieu chon
    /// <param name="ids"></param> doi tuong va muc tieu khi chon
    /// <param name="kw"></param> ket qua tra ve neu chon keyword
    /// <returns></returns>
    public static ZwSoft.ZwCAD.EditorInput.PromptStatus Select(ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions pso,
      ZwSoft.ZwCAD.EditorInput.SelectionFilter sf,
      ref ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection ids, ref string kw) {
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;
      // rt starts as Error, so a cancelled or failed selection returns Error and leaves ids and kw
      // unchanged.
      var rt = ZwSoft.ZwCAD.EditorInput.PromptStatus.Error;
      try {
        // Attaching the handler is what turns keyword input into the exception caught below. Any
        // failure to attach is ignored.
        pso.KeywordInput += pso_KeywordInput;
      }
      catch {
      }

      try {
        var v = ed.GetSelection(pso, sf);
        if (v.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
          ids = v.Value.IDS();
          rt = ZwSoft.ZwCAD.EditorInput.PromptStatus.OK;
        }
      }
      catch (Exception e) {
        // Only exceptions with ErrorStatus.OK are treated as keyword replies. Any other exception
        // is swallowed, and Error is returned.
        if (e is ZwSoft.ZwCAD.Runtime.Exception &&
            (e as ZwSoft.ZwCAD.Runtime.Exception).ErrorStatus ==
            ZwSoft.ZwCAD.Runtime.ErrorStatus.OK) {
          kw = e.Message;
          rt = ZwSoft.ZwCAD.EditorInput.PromptStatus.Keyword;
        }
      }

      return rt;
    }

    /// <summary>
    /// Dùng GetSelection đặc biệt để lấy result trả về khi dùng Keywords
    /// 
    /// Các phương thức Dùng help string để thêm thông tin về keywords được thêm thể hiện phần thêm bớt
    /// 
    /// </summary>
    /// <param name="pso"></param> customize muc tieu chon
    /// <param name="ids"></param> doi tuong va muc tieu khi chon
    /// <param name="kw"></param> ket qua tra ve neu chon keyword
    /// <param name="vie">Language</param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.EditorInput.PromptStatus Select(ZwSoft.ZwCAD.EditorInput.PromptSelectionOptions pso,
      ZwSoft.ZwCAD.EditorInput.SelectionFilter sf,
      ref ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection ids, ref string kw, bool vie) {
      var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      var db = doc.Database;
      var ed = doc.Editor;
      var rt = ZwSoft.ZwCAD.EditorInput.PromptStatus.Error;

      try {
        pso.KeywordInput += pso_KeywordInput;
        // The keyword display string is appended to both the add and the remove prompts, so the
        // user sees the keywords in either selection mode.
        var keywords = pso.Keywords.GetDisplayString(true);
        pso.MessageForAdding = (vie ? "\nLựa chọn đối tượng hoặc " : "\nAdd objects or ") +
                               keywords;
        pso.MessageForRemoval = (vie
                                  ? "\nBỏ chọn đối tượng hoặc "
                                  : "\nRemove objects from selection or ") + keywords;
      }
      catch {
      }

      try {
        // Once the handler is attached, a keyword reply surfaces here as the exception caught
        // below, not as a status.
        var v = ed.GetSelection(pso, sf);
        if (v.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
          ids = v.Value.IDS();
          rt = ZwSoft.ZwCAD.EditorInput.PromptStatus.OK;
        }
      }
      catch (Exception e) {
        if (e is ZwSoft.ZwCAD.Runtime.Exception &&
            (e as ZwSoft.ZwCAD.Runtime.Exception).ErrorStatus ==
            ZwSoft.ZwCAD.Runtime.ErrorStatus.OK) {
          // The keyword text travels as the exception message.
          kw = e.Message;
          rt = ZwSoft.ZwCAD.EditorInput.PromptStatus.Keyword;
        }
      }

      return rt;
    }

    /// <summary>
    /// Lựa chọn đối tượng trong vùng Screen
    /// </summary>
    /// <param name="cross">cắt hay toàn màn hình</param>
    /// <param name="sf">Selection Filter</param>
    /// <param name="pt">Điểm trung tâm</param>
    /// <param name="dx">Bán kính x</param>
    /// <param name="dy">Bán kính y</param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection OnScreen(bool cross, ZwSoft.ZwCAD.EditorInput.SelectionFilter sf,
      ZwSoft.ZwCAD.Geometry.Point3d pt, double dx, double dy) {
      // A zero dx becomes 4 × VIEWSIZE, and a zero dy then becomes half of dx. With VIEWSIZE 100
      // and pt (0,0), the window runs from (-400,-200) to (400,200).
      if (dx == 0) dx = 4 * Sysvar.Double("VIEWSIZE");
      if (dy == 0) dy = 0.5 * dx;
      var wcsCenterP = pt;
      // Both corners are placed at Z 0, whatever Z pt has.
      var leftbot = new ZwSoft.ZwCAD.Geometry.Point3d(wcsCenterP.X - dx, wcsCenterP.Y - dy, 0);
      var righttop = new ZwSoft.ZwCAD.Geometry.Point3d(wcsCenterP.X + dx, wcsCenterP.Y + dy, 0);
      var ed = Curs.Editor;
      // A crossing selection also takes objects that only touch the box, while a window selection
      // takes only objects fully inside it.
      var psr = cross ? ed.SelectCrossingWindow(leftbot, righttop, sf) : ed.SelectWindow(leftbot, righttop, sf);
      return psr.Value.IDS();
    }


    /// <summary>
    /// 
    /// </summary>
    /// <param name="ed"></param>
    /// <returns></returns>  
    public static ZwSoft.ZwCAD.DatabaseServices.Extents3d ScreenExtents(this ZwSoft.ZwCAD.EditorInput.Editor ed) {
      // The half-width is 2 × VIEWSIZE and the half-height is half of that. With VIEWSIZE 100, the
      // extents span 400 by 200 around VIEWCTR.
      var dx = 2 * Sysvar.Double("VIEWSIZE");
      var dy = 0.5 * dx;
      var wcsCenterP = Sysvar.VIEWCTR;
      var leftbot = new ZwSoft.ZwCAD.Geometry.Point3d(wcsCenterP.X - dx, wcsCenterP.Y - dy, 0);
      var righttop = new ZwSoft.ZwCAD.Geometry.Point3d(wcsCenterP.X + dx, wcsCenterP.Y + dy, 0);
      return new ZwSoft.ZwCAD.DatabaseServices.Extents3d(leftbot, righttop);
    }


    /// <summary>
    /// 
    /// </summary>
    /// <param name="cross"></param>
    /// <param name="sf"></param>
    /// <param name="dx"></param>
    /// <param name="dy"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection OnScreen(bool cross = true,
      ZwSoft.ZwCAD.EditorInput.SelectionFilter sf = null,
      double dx = 0.0, double dy = 0.0) {
      // Unlike the point overload, if either dx or dy is zero, both are replaced by the view-size
      // defaults.
      if (dx == 0 || dy == 0) {
        dx = 4 * Sysvar.Double("VIEWSIZE");
        dy = 0.5 * dx;
      }

      // The window is centred on the current view centre read from VIEWCTR.
      var wcsCenterP = Sysvar.Point3d("VIEWCTR");
      var leftbot = new ZwSoft.ZwCAD.Geometry.Point3d(wcsCenterP.X - dx, wcsCenterP.Y - dy, 0);
      var righttop = new ZwSoft.ZwCAD.Geometry.Point3d(wcsCenterP.X + dx, wcsCenterP.Y + dy, 0);
      var ed = Curs.Editor;
      var psr = cross ? ed.SelectCrossingWindow(leftbot, righttop, sf) : ed.SelectWindow(leftbot, righttop, sf);
      return psr.Value.IDS();
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="p1"></param>
    /// <param name="p2"></param>
    /// <param name="sf"></param>
    /// <param name="cross"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection OnScreen(ZwSoft.ZwCAD.Geometry.Point3d p1, ZwSoft.ZwCAD.Geometry.Point3d p2, bool cross = true,
      ZwSoft.ZwCAD.EditorInput.SelectionFilter sf = null) {
      var ed = Curs.Editor;
      // The given corners are used as they are, with no defaults applied.
      var psr = cross ? ed.SelectCrossingWindow(p1, p2, sf) : ed.SelectWindow(p1, p2, sf);
      return psr.Value.IDS();
    }

    /// <summary>
    /// Hàm lựa chọn đối tượng gần 1 điểm hơn một khoảng cách
    /// </summary>
    /// <param name="wcs_pt">Điểm tham chiếu - WCS</param>
    /// <param name="dist"> khoảng cách</param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection NearThan(ZwSoft.ZwCAD.Geometry.Point3d wcs_pt, double dist,
      ZwSoft.ZwCAD.EditorInput.SelectionFilter sf = null) {
      var res = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
      var db = ZwSoft.ZwCAD.DatabaseServices.HostApplicationServices.WorkingDatabase;
      // All entities passing sf are taken, those on layers that are off are dropped, and the rest
      // are filtered by distance.
      var psr = MIVELIA.CadHost.CadHost.SelectAll(Curs.Editor, sf);
      if (psr.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) {
        var ids = psr.Value.IDS();
        using (var tr = db.TransactionManager.StartTransaction()) {
          var listIdsOff = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();
          var lt = (ZwSoft.ZwCAD.DatabaseServices.LayerTable)tr.GetObject(db.LayerTableId,
            ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
          foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId id in lt)
            if (((ZwSoft.ZwCAD.DatabaseServices.LayerTableRecord)tr.GetObject(id,
                  ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead)).IsOff)
              listIdsOff.Add(id);

          foreach (ZwSoft.ZwCAD.DatabaseServices.ObjectId id in ids)
          {
                var ent = tr.GetObject(id, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead)
                    as ZwSoft.ZwCAD.DatabaseServices.Entity;
                // DistToPoint must be strictly less than dist. An entity exactly dist away is
                // excluded.
                if (!listIdsOff.Contains(ent.LayerId) && ent.DistToPoint(wcs_pt) < dist) res.Add(id);
          }

          tr.Commit();
        }
      }

      return res;
    }

    public static ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection NearThan(ZwSoft.ZwCAD.Geometry.Point3d wcs_pt, double dist,
      ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection dbs) {
      var res = new ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection();
      // No layer check is done here. Every item must be an Entity, and the same objects are
      // returned, not clones.
      foreach (ZwSoft.ZwCAD.DatabaseServices.DBObject dbo in dbs) {
        var ent = dbo as ZwSoft.ZwCAD.DatabaseServices.Entity;
        if (ent.DistToPoint(wcs_pt) < dist)
          res.Add(ent);
      }
      return res;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="pl"></param>
    /// <param name="indbs"></param>
    /// <returns></returns>
    public static ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection TrimOutside(ZwSoft.ZwCAD.DatabaseServices.Polyline pl,
      ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection indbs) {
      var rsl = new ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection();
      var hats = new ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection();
      // Types are compared by exact runtime type, so a subclass of a listed type is not handled by
      // this branch.
      var lsSpType = new List<Type> {
        typeof(ZwSoft.ZwCAD.DatabaseServices.DBText), typeof(ZwSoft.ZwCAD.DatabaseServices.MText), typeof(ZwSoft.ZwCAD.DatabaseServices.Circle),
        typeof(ZwSoft.ZwCAD.DatabaseServices.Leader),
        typeof(ZwSoft.ZwCAD.DatabaseServices.BlockReference)
      };
      // The polyline's vertices from Coords.Get are used later for the inside test of curves that
      // do not cross it.
      var vs = Coords.Get(pl);
      pl.Centroid();
      // The fit test below uses the polyline's bounding box, not its true outline.
      var plbound = pl.Bounds.Value;
      foreach (ZwSoft.ZwCAD.DatabaseServices.DBObject dbo in indbs)
        if (lsSpType.Contains(dbo.GetType())) {
          var ent = dbo as ZwSoft.ZwCAD.DatabaseServices.Entity;
          if (ent == null) continue;
          // Listed types are cloned and kept when the MidPoint of their bounds lies strictly
          // inside the polyline's box. For example, with box (0,0)-(10,10), a midpoint of (11,
          // 8.5) fails the X test and is dropped.
          if (ent.Bounds.HasValue) {
            var entbound = ent.Bounds.Value;
            var cent = entbound.MidPoint();
            if (cent.X < plbound.MaxPoint.X && cent.Y < plbound.MaxPoint.Y
                                            && cent.X > plbound.MinPoint.X && cent.Y > plbound.MinPoint.Y)
              rsl.Add(dbo.Clone() as ZwSoft.ZwCAD.DatabaseServices.DBObject);
          }
        }
        else if (dbo.GetType() == typeof(ZwSoft.ZwCAD.DatabaseServices.Hatch)) {
          var hat = dbo as ZwSoft.ZwCAD.DatabaseServices.Hatch;
          // A hatch is clipped by turning it into a region and intersecting it with a region built
          // from the polyline. BooleanOperation changes plregion in place.
          var hreg = hat.ToRegion();
          if (hreg != null)
          {
            var plregion = pl.ToRegion();
            plregion.BooleanOperation(ZwSoft.ZwCAD.DatabaseServices.BooleanOperationType.BoolIntersect, hreg);
            try {
              // Each polyline of the intersection becomes one loop of a new hatch. Properties are
              // copied from the source before EvaluateHatch, and any runtime exception drops that
              // hatch silently.
              var redpls = plregion.GetPolylines();
              var newhat = new ZwSoft.ZwCAD.DatabaseServices.Hatch();
              for (var i = 0; i < redpls.Count; i++) {
                var aPolyline = redpls[i] as ZwSoft.ZwCAD.DatabaseServices.Polyline;
                var vs2 = new ZwSoft.ZwCAD.Geometry.Point2dCollection();
                var vs3 = new ZwSoft.ZwCAD.Geometry.DoubleCollection();
                // One vertex and its bulge are read per index, so arc segments of the loop are
                // kept.
                for (var j = 0; j < aPolyline.NumberOfVertices; j++)
                {
                        vs2.Add(aPolyline.GetPoint2dAt(j));
                        vs3.Add(aPolyline.GetBulgeAt(j));
                }
                newhat.AppendLoop(ZwSoft.ZwCAD.DatabaseServices.HatchLoopTypes.Default, vs2, vs3);
              }

              Utils.CopyProperties(hat, newhat);
              newhat.EvaluateHatch(true);
              hats.Add(newhat);
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception) {
            }
          }
        }
        else {
          // A 0.1 offset of the boundary is used to judge the broken pieces of each curve.
          var offs = pl.GetFirstOffsetCurve(0.1); // offset
          var cur = dbo as ZwSoft.ZwCAD.DatabaseServices.Curve;
          if (cur != null) {
            var its = new ZwSoft.ZwCAD.Geometry.Point3dCollection();
            pl.IntersectWith(cur, ZwSoft.ZwCAD.DatabaseServices.Intersect.OnBothOperands, new ZwSoft.ZwCAD.Geometry.Plane(), its, IntPtr.Zero, IntPtr.Zero);
            // A curve that does not cross the polyline is kept whole when its start point lies
            // inside the vertex outline. Unlike the clone branch, the original object is added.
            if (its.Count == 0) {
              if (cur.StartPoint.InsideP(vs))
                rsl.Add(cur);
            }
            else {
              // A crossing curve is broken at the intersection points, and each piece is kept only
              // when it does not meet the offset curve. Objects that are not curves are dropped.
              foreach (ZwSoft.ZwCAD.DatabaseServices.DBObject curBroken in cur.BreakByPoints(its)) {
                var its2 = new ZwSoft.ZwCAD.Geometry.Point3dCollection();
                (curBroken as ZwSoft.ZwCAD.DatabaseServices.Entity).IntersectWith(offs, ZwSoft.ZwCAD.DatabaseServices.Intersect.OnBothOperands, new ZwSoft.ZwCAD.Geometry.Plane(),
                  its2, IntPtr.Zero, IntPtr.Zero);
                if (its2.Count <= 0) rsl.Add(curBroken);
              }
            }
          }
        }

      // Each clipped hatch is inserted at index 0, so hatches come first in reverse order. For
      // example, hats [H1,H2] with rsl [A] give [H2,H1,A].
      foreach (ZwSoft.ZwCAD.DatabaseServices.DBObject hat in hats)
        if (rsl.Count > 0)
          rsl.Insert(0, hat);
        else
          rsl.Add(hat);
      return rsl;
    }
  }
}
