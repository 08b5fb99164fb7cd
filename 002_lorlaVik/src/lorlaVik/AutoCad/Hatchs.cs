/*
 * Builds ZwCAD hatch entities from boundary object ids, and stores hatch settings as extended data
 * so that hatches can be rebuilt from them later. Most creators follow one sequence: create the
 * Hatch, set its pattern, color, scale and angle (degrees converted to radians), add it to a block
 * table record and a transaction, then append one loop per boundary id and evaluate it. The
 * overloads differ in where the settings come from (kpath settings or arguments), in loop types,
 * in who owns the transaction, and in whether they return the Hatch or its ObjectId. HatchInform
 * holds one hatch's layer, color, pattern, scale and angle, writes them as XData and parses them
 * back. NewHatchFromHatchInform uses it to group boundaries with equal settings and make one
 * associative hatch per group.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;

using ZrxApp = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace lorlaVik.AutoCad
{
    using DbException = ZwSoft.ZwCAD.Runtime.Exception;
    public static class HatchExtensions
    {
        /// <summary>
        /// Any exception thrown while reading Area is swallowed, so a result of 0 can mean either
        /// an empty area or an area that could not be read.
        /// </summary>
        public static double TryGetArea(this Hatch h)
        {
            double area = 0;
            try
            {
                area = h.Area;
            }
            catch { }
            return area;
        }
    }
    public static class Hatchs
    {



        /// <summary>
        /// The collection needs at least one id: i[0] becomes the external loop and every later id
        /// is appended as a Default loop.
        /// </summary>
        public static Hatch New(this ObjectIdCollection i, Transaction tr, BlockTableRecord btr, string kpath)
        {
            Hatch hatch = new Hatch();
            // Each setting is read under kpath with its fallback: pattern "Solid", color 256
            // (ByLayer), scale 1 and rotation 0 degrees.
            hatch.SetHatchPattern(HatchPatternType.PreDefined, Regs.Get<string>(kpath, "HatchPattern", "Solid", RegTFType.YesNo));
            hatch.ColorIndex = Regs.Get<int>(kpath, "HatchColor", 256, RegTFType.YesNo);
            hatch.PatternScale = Regs.Get<double>(kpath, "HatchScale", 1, RegTFType.YesNo);
            // The stored rotation is in degrees and is converted to radians, so 90 becomes about
            // 1.5708.
            hatch.PatternAngle = Regs.Get<double>(kpath, "HatchRotate", 0, RegTFType.YesNo) * Math.PI / 180;
            // The hatch is added to the block table record and the transaction before any loop is
            // appended by id, and before the layer is set.
            btr.AppendEntity(hatch);
            tr.AddNewlyCreatedDBObject(hatch, true);
            hatch.SetLayer(kpath, "HatchLayer");

            hatch.AppendLoop(HatchLoopTypes.External, new ObjectIdCollection { i[0] });
            if (i.Count > 1)
            {
                for (int j = 1; j < i.Count; j++)
                {
                    hatch.AppendLoop(HatchLoopTypes.Default, new ObjectIdCollection { i[j] });
                }
            }
            hatch.EvaluateHatch(true);
            return hatch;
        }

        /// <summary>
        /// Applies the same kpath settings as New, but with a single boundary used as the external
        /// loop.
        /// </summary>
        public static Hatch NewFromReg(ObjectId i, Transaction tr, BlockTableRecord btr,string kpath)
        {

            Hatch hatch = new Hatch();
            hatch.SetHatchPattern(HatchPatternType.PreDefined, Regs.Get<string>(kpath, "HatchPattern", "Solid", RegTFType.YesNo));
            hatch.ColorIndex = Regs.Get<int>(kpath, "HatchColor", 256, RegTFType.YesNo);
            hatch.PatternScale = Regs.Get<double>(kpath, "HatchScale", 1, RegTFType.YesNo);
            hatch.PatternAngle = Regs.Get<double>(kpath, "HatchRotate", 0, RegTFType.YesNo) * Math.PI / 180;
            btr.AppendEntity(hatch);
            tr.AddNewlyCreatedDBObject(hatch, true);
            hatch.SetLayer(kpath, "HatchLayer");
            hatch.AppendLoop(HatchLoopTypes.External, new ObjectIdCollection { i });
            hatch.EvaluateHatch(true);
            return hatch;
        }

        /// <summary>
        /// Takes its settings from the arguments, sets no layer, and uses one boundary with a
        /// caller-chosen loop type (Default unless given).
        /// </summary>
        public static Hatch NewHatch( this ObjectId i, Transaction tr, BlockTableRecord btr,
            string pattern, int color, double scale = 1, double angle = 0,
            HatchLoopTypes external = HatchLoopTypes.Default)
        {
            {
                Hatch hatch = new Hatch();
                hatch.SetHatchPattern(HatchPatternType.PreDefined, pattern);
                hatch.ColorIndex = color;
                hatch.PatternScale = scale;
                hatch.PatternAngle = angle * Math.PI / 180;
                btr.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);
                hatch.AppendLoop( external, new ObjectIdCollection { i });

                hatch.EvaluateHatch( true);
                return hatch;
            }
        }

        /// <summary>
        /// Every id becomes its own loop of type hl; the method returns the ObjectId that
        /// AppendEntity assigned, not the Hatch.
        /// </summary>
        public static ObjectId NewHatch( this ObjectIdCollection ids, Transaction tr, BlockTableRecord btr,
            string pattern, int color, double scale = 1, double angle = 0,
            HatchLoopTypes hl = HatchLoopTypes.Default)
        {
            {
                Hatch hatch = new Hatch();
                hatch.SetHatchPattern(HatchPatternType.PreDefined, pattern);
                hatch.ColorIndex = color;
                hatch.PatternScale = scale;
                hatch.PatternAngle = angle * Math.PI / 180;
                var id= btr.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);

                foreach (ObjectId item in ids)
                {
                    hatch.AppendLoop(hl, new ObjectIdCollection { item });
                }

                hatch.EvaluateHatch(true);
                return id;
            }
        }

        /// <summary>
        /// Opens and commits its own transaction on the working database and draws into its current
        /// space.
        /// </summary>
        public static ObjectId NewHatch( this ObjectIdCollection ids,
            string pattern, int color, double scale = 1, double angle = 0
            )
        {
            var hdbid = ObjectId.Null;
            var db = HostApplicationServices.WorkingDatabase;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                // No loop type is passed here, so C# overload resolution prefers the overload
                // without optional leftovers: the one that makes every loop External.
                hdbid = ids.NewHatch(tr,btr,pattern,color, scale,  angle );
                    tr.Commit();
            }
            return hdbid;
        }

        /// <summary>
        /// Same as the overload above, except that every boundary is appended as an External loop.
        /// </summary>
        public static ObjectId NewHatch(this ObjectIdCollection ids, Transaction tr, BlockTableRecord btr,
            string pattern, int color, double scale = 1, double angle = 0 )
        {
            var hdbid = ObjectId.Null;
            Hatch hatch = new Hatch();
            hatch.SetHatchPattern(HatchPatternType.PreDefined, pattern);
            hatch.ColorIndex = color;
            hatch.PatternScale = scale;
            hatch.PatternAngle = angle * Math.PI / 180;
            hdbid = btr.AppendEntity(hatch);
            tr.AddNewlyCreatedDBObject(hatch, true);
            foreach (ObjectId item in ids)
            {
                hatch.AppendLoop(HatchLoopTypes.External, new ObjectIdCollection { item });
            }


            hatch.EvaluateHatch(true);
            return hdbid;
        }

        /// <summary>
        /// 1.不带关联填充并返回Hatch对象
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public static Hatch NewHatchObject(this ObjectIdCollection ids, string pattern, int color, double scale = 1, double angle = 0)
        {
            // The hatch is never added to a block table record or transaction; the caller takes
            // ownership of it.
            Hatch hatch = new Hatch();
            hatch.SetHatchPattern(HatchPatternType.PreDefined, pattern);
            hatch.ColorIndex = color;
            hatch.PatternScale = scale;
            hatch.PatternAngle = angle * Math.PI / 180;
            foreach (ObjectId item in ids)
            {
                hatch.AppendLoop(HatchLoopTypes.External, new ObjectIdCollection { item });
            }
            hatch.EvaluateHatch(true);
            return hatch;
        }

        /// <summary>
        /// 2.带关联的填充 
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="layer">图层要与之匹配</param>
        /// <returns></returns>
        public static ObjectId NewHatchAssociative(this ObjectIdCollection ids, string layer, string pattern, int color, double scale =1, double angle_degree = 0)
        {
            // Owns its transaction and returns the ObjectId that the hatch received when it was
            // appended, read after the commit.
            var db = HostApplicationServices.WorkingDatabase;
            Hatch hatch = new Hatch();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // If the requested pattern cannot be set, for example an unknown name, the hatch
                // falls back to SOLID instead of failing.
                try
                {
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, pattern);
                }
                catch
                {
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
                }
                hatch.ColorIndex = color;
                // A scale of 0.00001 or less, including 0 or a negative value, leaves the hatch's
                // default scale in place.
                if (scale> 0.00001)
                {
                    hatch.PatternScale = scale;
                }
                hatch.PatternAngle = angle_degree * Math.PI / 180;
                BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                btr.AppendEntity(hatch);
                tr.AddNewlyCreatedDBObject(hatch, true);
                // Associative is set after the hatch is in the database and before the loops are
                // appended, so the loops are linked to their boundary objects.
                hatch.Associative = true;

                foreach (ObjectId item in ids)
                {
                    hatch.AppendLoop(HatchLoopTypes.External, new ObjectIdCollection { item });
                }
                hatch.SetLayer(layer);
                hatch.EvaluateHatch(true);
                
                tr.Commit();
            }
            return hatch.ObjectId;
        }
        /// <summary>
        /// 尝试设置一个
        /// </summary>
        /// <param name="hatid"></param>
        /// <param name="pattern"></param>
        /// <param name="patternIf"></param>
        public static void TryToSetPatternIf(this ObjectId hatid, string pattern, string patternIf = "SOLID",
            double newscale = -1,double newangle_degree = -1.28030)
        {
            // Changes the hatch only when its current pattern matches patternIf. The scale and
            // angle arguments are optional overrides.
            var db = hatid.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                if (hatid != ObjectId.Null)
                {
                    var hat = tr.GetObject(hatid, OpenMode.ForWrite) as Hatch;
                    if (hat != null)
                    {
                        // An empty patternIf matches any hatch; the default "SOLID" limits the
                        // change to solid hatches.
                        if (patternIf == "" || hat.PatternName == patternIf)
                        {
                            // The default newscale of -1, or any value up to 0.00001, keeps the
                            // current scale.
                            if (newscale > 0.00001)
                            {
                                hat.PatternScale = newscale;
                            }
                            // The default newangle_degree rounds to -1.2803 and keeps the current
                            // angle; any other value, such as 0, is applied in degrees.
                            if (DoubleExtensions.Round( newangle_degree , 4)!= -1.2803)
                            {
                                hat.PatternAngle = (newangle_degree * Math.PI / 180);
                            }
                            hat.SetHatchPattern(HatchPatternType.PreDefined, pattern);
                            hat.EvaluateHatch(true);
                        }
                    }

                }
                // The transaction is committed even when the id is Null or the pattern did not
                // match, in which case nothing has changed.
                tr.Commit();
            }
        }

        /// <summary>
        /// Reads HatchInform from each id's XData, groups ids whose settings compare equal, and
        /// builds one associative hatch per group. Returns the resulting ids.
        /// </summary>
        public static ObjectIdCollection NewHatchFromHatchInform(this ObjectIdCollection ids, string appname="")
        {
            ObjectIdCollection hs = new ObjectIdCollection();
            var db = HostApplicationServices.WorkingDatabase;
            Hatch hatch = new Hatch();
            using (var tr = db.TransactionManager.StartTransaction())
            {
                List<HatchInform> informs = new List<HatchInform>();
                foreach (ObjectId item in ids)
                {
                    var xobj = tr.GetObject( item, OpenMode.ForRead);
                    // With an empty appname the whole XData is read, so its first six values must
                    // follow the layout that ToXData writes.
                    var rb = appname==""?xobj.XData: xobj.GetXDataForApplication(appname);
                    if (rb!=null)
                    {
                        var hi = new HatchInform(rb);
                        if (hi.HasInform)
                        {
                            // A new group is added only when no existing inform matches; the
                            // lookup below then finds that group, or the earlier equal one, and
                            // adds the id to it.
                            if (informs.Count == 0|| !informs.Any(x => x.CompareTo(hi)))
                            {
                                informs.Add(hi);
                            }
                            informs.FirstOrDefault(x => x.CompareTo(hi)).IDS.AddIfs(item);
                        }
                    }
                }
                foreach (var item in informs)
                {
                    // Each group's hatch is made in its own transaction inside
                    // NewHatchAssociative, while the transaction opened here is still active.
                    hs.AddIfs( item.NewHatchAssociative());
                }
                tr.Commit();
            }
            return hs;
        }

    }

    /// <summary>
    /// The values that define one hatch's look: layer, color, pattern, scale and angle. IDS
    /// collects the boundaries that share them.
    /// </summary>
    public class HatchInform
    {
        /// <summary>
        /// Stays false until a constructor fills the values; readers check it before trusting them.
        /// </summary>
        public bool HasInform = false;
        /// <summary>
        /// 不用序列化的对象，生成字符串，然后解析出来
        /// </summary>
        public String Layer { get; set; }

        public int ColorIndex { get; set; }

        public String PatternName { get; set; }

        public double PatternScale { get; set; }

        public double PatternAngle { get; set; }

        /// <summary>
        /// Not written to XData, so every hatch rebuilt from XData is associative.
        /// </summary>
        public bool Associative = true;

        public ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection IDS = new ObjectIdCollection();

        public HatchInform(Hatch hat)
        {
            // Reads the values straight from an existing hatch, so PatternAngle here is the
            // hatch's own angle value, not degrees.
            Utils.CopyPropertiesTo(hat, this, false);
            this.HasInform = true;
        }

        /// <summary>
        /// The layout is: index 0 the app name, then layer, color as a 16-bit integer, pattern
        /// name, scale and angle. The parsing constructor reads the same indexes.
        /// </summary>
        public ResultBuffer ToXData(string appname)
        {
            ResultBuffer rb = new ResultBuffer();
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appname));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, this.Layer));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataInteger16, (short)this.ColorIndex));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, this.PatternName));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, this.PatternScale));
            rb.Add(new TypedValue((int)DxfCode.ExtendedDataReal, this.PatternAngle));
            return rb;
        }


        public HatchInform(ResultBuffer rb)
        {
            TypedValue[] vs = rb.AsArray();
            // Fewer than six values leave HasInform false, and the buffer is ignored by
            // NewHatchFromHatchInform.
            if (vs.Length >= 6)
            {
                try
                {
                    this.Layer = vs[1].Value.ToString();
                    // Color, scale and angle are parsed from their text form, with fallbacks of 0,
                    // 1 and 0.
                    this.ColorIndex = Maths.ToInt(vs[2].Value.ToString(), 0);
                    this.PatternName = vs[3].Value.ToString();
                    this.PatternScale = Maths.ToDouble(vs[4].Value.ToString(), 1);
                    this.PatternAngle = Maths.ToDouble(vs[5].Value.ToString(), 0);
                    this.HasInform = true;
                }
                catch (Exception ex)
                {
                    // When parsing throws, the fields read so far stay set but HasInform stays
                    // false; the error and the buffer are printed.
                    EDs.Princ("new HatchInform error: " + ex.Message );
                    EDs.Princ(rb);
                }
            }
        }

        public bool CompareTo( HatchInform h2)
        {
            // All five values must be exactly equal, doubles included, so scales that differ only
            // by rounding fall into different groups.
            return this.Layer == h2.Layer &
                this.ColorIndex == h2.ColorIndex &
                this.PatternName == h2.PatternName &
                this.PatternScale == h2.PatternScale &
                this.PatternAngle == h2.PatternAngle;
        }

        /// <summary>
        /// 2.带关联的填充 
        /// </summary>
        /// <returns></returns>
        public ObjectId NewHatchAssociative()
        {
            // A group with no boundaries creates nothing and returns Null.
            if (this.IDS.Count==0)
            {
                return ObjectId.Null;
            }
            var db = HostApplicationServices.WorkingDatabase;
            ObjectId id = ObjectId.Null;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    Hatch hatch = new Hatch();
                    hatch.SetHatchPattern(HatchPatternType.PreDefined, this.PatternName);
                    hatch.ColorIndex = this.ColorIndex;
                    hatch.PatternScale = this.PatternScale;
                    // The angle is applied as stored, with no conversion from degrees.
                    hatch.PatternAngle = this.PatternAngle;
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    id = btr.AppendEntity(hatch);
                    tr.AddNewlyCreatedDBObject(hatch, true);
                    hatch.Associative = this.Associative;
                    
                    foreach (ObjectId item in IDS)
                    {
                        hatch.AppendLoop(HatchLoopTypes.External, new ObjectIdCollection { item });
                    }
                    hatch.SetLayer(this.Layer);
                    hatch.EvaluateHatch(true);

                }
                catch (Exception ex)
                {
                    // After an error the transaction is aborted. Nothing appended before the
                    // failure stays, and Null is returned.
                    EDs.Princ("NewHatchAssociative error : "+ex);
                    EDs.ClassPrinc(this);
                    tr.Abort();
                    return ObjectId.Null;
                }
                tr.Commit();
            }
            return id;
        }

    }
}
