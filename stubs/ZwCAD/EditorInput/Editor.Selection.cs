// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): Editor, picking and selecting objects
// of the current space by typed answers (a handle in hex, a point for the nearest entity, ALL), the
// pickfirst set, and a plain stand-in of the CAD's boundary search.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class Editor
    {
        /// <summary>The pickfirst (implied) selection.</summary>
        private List<ObjectId> implied = new List<ObjectId>();

        /// <summary>Set by the host while a command flagged UsePickSet runs: its selection prompts take the pickfirst set.</summary>
        internal bool UsePickSet;

        internal void ClearImplied() => implied.Clear();

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) => GetSelection(options, null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);

        /// <summary>
        /// In a UsePickSet command a pickfirst set is taken without asking. Otherwise each answer
        /// adds objects: ALL (the current space), handles in hex or points (the nearest entity),
        /// separated by spaces, all through the filter; a keyword goes to KeywordInput; an empty
        /// line ends (Error when nothing was selected); *Cancel* cancels.
        /// </summary>
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter)
        {
            var picked = new List<ObjectId>();
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                if (UsePickSet && implied.Count > 0)
                {
                    picked.AddRange(implied.Where(id => Accepts(tr, id, filter)));
                    implied.Clear();
                    if (picked.Count > 0)
                    {
                        CommandLine.Write("\n" + picked.Count + " found (pickfirst)");
                        return Selection(picked);
                    }
                }
                string prompt = Prompt(options.MessageForAdding ?? "Select objects", null, null);
                while (true)
                {
                    string a = CommandLine.Ask(prompt);
                    if (a == null || a.Trim().Equals(CancelWord, StringComparison.OrdinalIgnoreCase))
                        return Cancel(new PromptSelectionResult());
                    a = a.Trim();
                    if (a.Length == 0) break;
                    Keyword k = options.Keywords.Match(a);
                    if (k != null)
                    {
                        options.OnKeyword(k.GlobalName);
                        continue;
                    }
                    List<Entity> found = a.Equals("ALL", StringComparison.OrdinalIgnoreCase)
                        ? Space(tr, filter)
                        : a.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(t => Find(tr, t, filter)).ToList();
                    int bad = found.Count(e => e == null);
                    found.RemoveAll(e => e == null);
                    picked.AddRange(found.Select(e => e.ObjectId).Where(id => !picked.Contains(id)).Distinct().ToList());
                    CommandLine.Write("\n" + found.Count + " found, " + picked.Count + " total" +
                        (bad > 0 ? ", " + bad + " not found or filtered out" : ""));
                    if (options.SingleOnly && picked.Count > 0) break;
                }
                tr.Commit();
            }
            return Selection(picked);
        }

        public PromptSelectionResult SelectAll() => SelectAll(null);

        /// <summary>Every entity of the current space that passes the filter.</summary>
        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                List<ObjectId> ids = Space(tr, filter).Select(e => e.ObjectId).ToList();
                tr.Commit();
                return Selection(ids);
            }
        }

        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter) { throw new NotImplementedException(); }
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) { throw new NotImplementedException(); }
        public PromptSelectionResult SelectImplied() => Selection(implied.Where(id => !id.IsErased).ToList());
        public PromptSelectionResult SelectLast() { throw new NotImplementedException(); }
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) { throw new NotImplementedException(); }
        public void SetImpliedSelection(ObjectId[] selectedObjects) { implied = (selectedObjects ?? new ObjectId[0]).ToList(); }

        /// <summary>
        /// The CAD's boundary search, plainly: the smallest closed curve of the current space
        /// around the point (a copy), and with detectIslands the outermost closed curves inside it
        /// that do not hold the point. Nothing found gives an empty collection.
        /// </summary>
        public DBObjectCollection TraceBoundary(Point3d seedPoint, bool detectIslands)
        {
            var result = new DBObjectCollection();
            Point3d seed = ucs is Matrix3d m ? seedPoint.TransformBy(m) : seedPoint;
            using (Transaction tr = Db.TransactionManager.StartTransaction())
            {
                var loops = Space(tr, null).OfType<Curve>().Where(c => c is Circle || c.Closed)
                    .Select(c => (Curve: c, Ring: Ring(c))).ToList();
                var outer = loops.Where(l => Inside(l.Ring, seed)).OrderBy(l => Math.Abs(RingArea(l.Ring))).FirstOrDefault();
                if (outer.Curve != null)
                {
                    result.Add((DBObject)outer.Curve.Clone());
                    if (detectIslands)
                    {
                        var inner = loops.Where(l => l.Curve != outer.Curve && !Inside(l.Ring, seed)
                            && l.Ring.All(p => Inside(outer.Ring, p))).ToList();
                        foreach (var l in inner)
                            if (!inner.Any(o => o.Curve != l.Curve && l.Ring.All(p => Inside(o.Ring, p))))
                                result.Add((DBObject)l.Curve.Clone());
                    }
                }
                tr.Commit();
            }
            return result;
        }

        private static PromptSelectionResult Selection(List<ObjectId> ids) => new PromptSelectionResult
        {
            Status = ids.Count > 0 ? PromptStatus.OK : PromptStatus.Error,
            Value = ids.Count > 0 ? SelectionSet.FromObjectIds(ids.ToArray()) : null
        };

        /// <summary>
        /// GetEntity / GetNestedEntity: a handle in hex or a point (the nearest entity); Enter gives
        /// None with AllowNone, else Error; a refused type shows the reject message and asks again.
        /// </summary>
        private PromptEntityResult Pick(PromptEntityResult r, string message, KeywordCollection kws, bool allowNone, PromptEntityOptions o)
        {
            ObjectId picked = ObjectId.Null;
            r.Status = Ask(Prompt(message ?? "Select object", kws, null), kws, a =>
            {
                if (a.Length == 0) return allowNone ? PromptStatus.None : PromptStatus.Error;
                using (Transaction tr = Db.TransactionManager.StartTransaction())
                {
                    Entity e = Find(tr, a, null);
                    if (e == null) return Refuse("Nothing found there.");
                    if (o != null && !o.Allows(e.GetType())) return Refuse(o.RejectMessage ?? "Invalid object type.");
                    picked = e.ObjectId;
                    tr.Commit();
                }
                return PromptStatus.OK;
            }, out string kw);
            r.StringResult = kw;
            r.ObjectId = picked;
            return r;
        }

        /// <summary>The entity an answer names: a handle in hex, or a point (the nearest entity of the current space).</summary>
        private Entity Find(Transaction tr, string a, SelectionFilter filter)
        {
            if (TryPoint(a, out Point3d p))
                return Space(tr, filter).OrderBy(e => Distance(e, p)).FirstOrDefault();
            if (!long.TryParse(a, System.Globalization.NumberStyles.HexNumber, null, out long h)
                || !Db.TryGetObjectId(new Handle(h), out ObjectId id) || !Accepts(tr, id, filter))
                return null;
            return (Entity)tr.GetObject(id, OpenMode.ForRead);
        }

        private static bool Accepts(Transaction tr, ObjectId id, SelectionFilter filter) =>
            !id.IsErased && tr.GetObject(id, OpenMode.ForRead) is Entity e && (filter == null || filter.Accepts(e, id.ObjectClass.DxfName));

        /// <summary>The entities of the current space that pass the filter, in drawing order.</summary>
        private List<Entity> Space(Transaction tr, SelectionFilter filter)
        {
            var list = new List<Entity>();
            foreach (ObjectId id in (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForRead))
                if (Accepts(tr, id, filter))
                    list.Add((Entity)tr.GetObject(id, OpenMode.ForRead));
            return list;
        }

        private static double Distance(Entity e, Point3d p)
        {
            if (e is Curve c)
                try { return c.GetClosestPointTo(p, false).DistanceTo(p); }
                catch (Runtime.Exception) { }
            if (!(e.Bounds is Extents3d b)) return double.MaxValue;
            double dx = Math.Max(0, Math.Max(b.MinPoint.X - p.X, p.X - b.MaxPoint.X));
            double dy = Math.Max(0, Math.Max(b.MinPoint.Y - p.Y, p.Y - b.MaxPoint.Y));
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>A closed curve as a ring of points (bulged polyline segments and circles sampled).</summary>
        private static List<Point3d> Ring(Curve c)
        {
            var pts = new List<Point3d>();
            if (c is Polyline pl)
            {
                for (int i = 0; i < pl.NumberOfVertices; i++)
                {
                    int steps = pl.GetBulgeAt(i) == 0 || i == pl.NumberOfVertices - 1 && !pl.Closed ? 1 : 16;
                    for (int k = 0; k < steps; k++)
                        pts.Add(k == 0 ? pl.GetPoint3dAt(i) : pl.GetPointAtParameter(i + (double)k / steps));
                }
                return pts;
            }
            double s = c.StartParam, e = c.EndParam;
            for (int k = 0; k < 64; k++)
                pts.Add(c.GetPointAtParameter(s + (e - s) * k / 64));
            return pts;
        }

        private static bool Inside(List<Point3d> ring, Point3d p)
        {
            bool inside = false;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                if ((ring[i].Y > p.Y) != (ring[j].Y > p.Y)
                    && p.X < (ring[j].X - ring[i].X) * (p.Y - ring[i].Y) / (ring[j].Y - ring[i].Y) + ring[i].X)
                    inside = !inside;
            return inside;
        }

        private static double RingArea(List<Point3d> ring)
        {
            double a = 0;
            for (int i = 0, j = ring.Count - 1; i < ring.Count; j = i++)
                a += (ring[j].X + ring[i].X) * (ring[j].Y - ring[i].Y);
            return a / 2;
        }
    }
}
