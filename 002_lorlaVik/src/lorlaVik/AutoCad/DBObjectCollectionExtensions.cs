/*
 * Extension methods over ZwCAD object collections, entity lists and id lists: type filtering,
 * cloning, moving and transforming objects, mirroring them into database groups, text replacement,
 * extents and endpoint analysis. Filters and Skip return new lists or collections that hold the
 * same object references. The Clone methods return copies instead. Move, Rotate, TransformBy,
 * SetLayer and the Replace methods change the passed objects in place. The Mirror and group
 * helpers transform clones and originals, write them out through ToDatabase and Group, and return
 * the resulting ids. Methods that open ids either start their own transaction on the first id's
 * database or use a transaction passed in by the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
namespace lorlaVik.AutoCad {
    /// <summary>
    /// 表示具有泛型支持的强类型对象的集合。
    /// </summary>
    public static partial class DBObjectCollectionExtensions {

        /// <summary>
        /// 删除DBObjectCollection反回实体，可以用另单删除
        /// </summary>
        public static void Erase<T>(this IEnumerable<T> ss, Func<T, bool> predicate = null)
           where T : DBObject {
            // The predicate narrows the sequence lazily, so it is evaluated during the loop below
            // and not ahead of time.
            if (predicate != null) ss = ss.Where(predicate);

            foreach (var item in ss) {
                try {
                    // Objects with a null ObjectId are skipped. Copies made by Clone are one such
                    // case.
                    if (item.ObjectId != ObjectId.Null)
                        item.Erase(true);
                } catch (System.AccessViolationException ex) {
                    // An access violation on one item is only printed, and the loop goes on to the
                    // next item.
                    EDs.Princ("Erase: Eraseee=" + ex.Message);
                }
            }
        }

        /// <summary>
        /// 删除DBObjectCollection反回实体，可以用另单删除
        /// DBObjectCollection不可以和列表一起删除
        /// </summary>
        public static void Erase(this DBObjectCollection dbs) {
            // The foreach casts every item to DBObject. As in the generic overload, objects with a
            // null ObjectId are left alone.
            foreach (DBObject item in dbs)
                if (item.ObjectId != ObjectId.Null)
                    item.Erase(true);
        }

        /// <summary>
        ///    从原 System.Collections.DBObject.DBObjectCollection 中移除指定的对象。
        /// </summary>
        public static void Remove<T>(this DBObjectCollection dbs, IEnumerable<T> ss) where T : DBObject {
            // Each listed object is removed from the collection by reference. The objects
            // themselves stay as they are.
            foreach (var item in ss)
                dbs.Remove(item);
        }

        /// <summary>
        ///     从原 System.Collections.DBObject.DBObjectCollection 中移除指定的对象。
        /// </summary>
        public static void Remove<T>(this DBObjectCollection dbs, params T[] ss) where T : DBObject {
            // This is the params form of the overload above, so single objects can be passed
            // without building a list first.
            foreach (var item in ss)
                dbs.Remove(item);
        }

        /// <summary>
        /// 过滤序列值基于谓词函数，其中包含元素的索引
        /// </summary>
        public static IEnumerable<TSource> Where<TSource>(this DBObjectCollection dbs, Func<TSource, int, bool> predicate) {
            // OfType runs before Where, so the index counts only the items of type TSource. For
            // example, in [Line, Circle, Line] with TSource = Line, the two lines get indices 0
            // and 1.
            return dbs.ToArray().OfType<TSource>().Where(predicate);
        }

        /// <summary>
        /// 过滤序列值基于谓词函数，其中包含元素的索引
        /// </summary>
        public static List<T> Where<T>(this IEnumerable<DBObject> dbs, Func<T, bool> predicate = null) {
            // The `is T` test drops both null items and items of other types. Every branch returns
            // a new list.
            if (predicate != null)
                return dbs.ToArray().Where(x => x is T).Cast<T>().Where(predicate).ToList();
            else
                return dbs.Where(x => x is T).Cast<T>().ToList();
        }

        /// <summary>
        /// 炸炸后的文本改为DBText
        /// </summary>
        public static List<DBText> ExplodeToText<T>(this IEnumerable<T> dbs, Func<DBText, bool> predicate = null) where T : Entity {
            // DBText items already in the input come first. Text produced by exploding each MText
            // is appended after them.
            var a = dbs.Where<DBText>().Clone();

            // Only the exploded pieces that are DBText are kept. Any other pieces are dropped.
            foreach (var item in dbs.Where<MText>()) {
                var b = item.Explode();
                foreach (var item1 in b)
                    if (item1 is DBText ptr) a.Add(ptr);
            }
            return predicate == null ? a : a.Where(predicate).ToList();
        }

        /// <summary>
        /// 打散多行文本为DBText
        /// </summary>
        public static List<DBText> BurstToText<T>(this IEnumerable<T> dbs, Func<DBText, bool> predicate = null) where T : Entity {
            // Each MText becomes one DBText that keeps the whole text string on a single line,
            // centred on the MText's middle point.
            var a = dbs.Where<DBText>();
            foreach (var item in dbs.Where<MText>()) {
                DBText dt = new DBText();
                // When the MText Height property is near zero (below 0.00001), the height is taken
                // from the bounds instead, using the Height(DBObject) extension further down.
                dt.Height = item.Height < 0.00001 ? item.Height() : item.Height;
                dt.TextString = item.Text;
                dt.HorizontalMode = TextHorizontalMode.TextCenter;
                dt.VerticalMode = TextVerticalMode.TextVerticalMid;
                // Centre/middle alignment places the text by AlignmentPoint, so Position and
                // AlignmentPoint are both set to the same centre point.
                dt.Position = item.MiddleCenter();
                dt.AlignmentPoint = item.MiddleCenter();
                dt.Rotation = item.Rotation;
                a.Add(dt);
            }

            // The predicate only filters the final list. It does not stop the new DBText objects
            // from being built.
            return predicate == null ? a : a.Where(predicate).ToList();
        }

        /// <summary>
        /// 类型过滤
        /// </summary>
        public static List<T> Where<T>(this IEnumerable<Entity> dbs, Func<T, bool> predicate = null) {
            // This overload works like the DBObject one, but it accepts sequences typed as Entity.
            if (predicate != null)
                return dbs.ToArray().Where(x => x is T).Cast<T>().Where(predicate).ToList();
            else
                return dbs.Where(x => x is T).Cast<T>().ToList();
        }

        /// <summary>
        /// 类型过滤
        /// </summary>
        public static List<T> Where<T>(this IEnumerable<Curve> dbs, Func<T, bool> predicate = null) {
            // This overload works the same way for sequences typed as Curve.
            if (predicate != null)
                return dbs.ToArray().Where(x => x is T).Cast<T>().Where(predicate).ToList();
            else
                return dbs.Where(x => x is T).Cast<T>().ToList();
        }

        /// <summary>
        /// The result is the first item that is a T and passes the predicate, or default(T) when no
        /// item matches.
        /// </summary>
        public static T FirstOrDefault<T>(this List<DBObject> dbs, Func<T, bool> predicate = null) {
            if (predicate != null)
                return dbs.ToArray().Where(x => x is T).Cast<T>().FirstOrDefault(predicate);
            else
                return dbs.Where(x => x is T).Cast<T>().FirstOrDefault();
        }

        /// <summary>
        /// This matches the List&lt;DBObject&gt; overload above, for lists typed as Entity.
        /// </summary>
        public static T FirstOrDefault<T>(this List<Entity> dbs, Func<T, bool> predicate = null) {
            if (predicate != null)
                return dbs.ToArray().Where(x => x is T).Cast<T>().FirstOrDefault(predicate);
            else
                return dbs.Where(x => x is T).Cast<T>().FirstOrDefault();
        }

        /// <summary>
        /// This matches the List&lt;DBObject&gt; overload above, for lists typed as Curve.
        /// </summary>
        public static T FirstOrDefault<T>(this List<Curve> dbs, Func<T, bool> predicate = null) {
            if (predicate != null)
                return dbs.ToArray().Where(x => x is T).Cast<T>().FirstOrDefault(predicate);
            else
                return dbs.Where(x => x is T).Cast<T>().FirstOrDefault();
        }

        /// <summary>
        /// Both branches take an array snapshot first and skip any item that is not a T.
        /// </summary>
        public static T FirstOrDefault<T>(this DBObjectCollection dbs, Func<T, bool> predicate = null) {
            if (predicate != null)
                return dbs.ToArray().Where(x => x is T).Cast<T>().FirstOrDefault(predicate);
            else
                return dbs.ToArray().Where(x => x is T).Cast<T>().FirstOrDefault();
        }

        /// <summary>
        /// Without a predicate, the raw first element is returned whatever its type. With a
        /// predicate, a match that is not a DBObject comes back as null.
        /// </summary>
        public static DBObject FirstOrDefault(this DBObjectCollection dbs, Func<object, bool> predicate = null) {
            if (predicate != null)
                return dbs.ToArray().FirstOrDefault(predicate) as DBObject;
            else
                return dbs.Count > 0 ? dbs[0] : null;
        }

        /// <summary>
        /// A call with no arguments binds to this overload. C# prefers it over the ones whose
        /// predicate is optional.
        /// </summary>
        public static T FirstOrDefault<T>(this DBObjectCollection dbs) {
            return dbs.ToArray().Where(x => x is T).Cast<T>().FirstOrDefault();
        }

        /// <summary>
        /// This overload keeps only items of type T, in their original order. The predicate, when
        /// present, filters that typed list.
        /// </summary>
        public static List<T> Where<T>(this DBObjectCollection dbs, Func<T, bool> predicate = null) where T : DBObject {
            if (predicate != null)
                return dbs.ToList<T>().Where(predicate).ToList();
            else
                return dbs.ToList<T>();


        }
        /// <summary>
        /// Types must match exactly, so subclasses do not count. Passing typeof(Curve) matches no
        /// Line, because a Line's GetType() is Line.
        /// </summary>
        public static DBObjectCollection Where(this DBObjectCollection dbs, Type tp) {
            return dbs.ToArray().Where(x => x.GetType() == tp).ToCollection();
        }

        /// <summary>
        /// Only DBText items are changed, and types derived from it count as DBText. The strings
        /// are handed to Rep unchanged.
        /// </summary>
        public static void Replace(this DBObjectCollection dbs, params string[] strs) {
            foreach (var item in dbs)
                if (item is DBText text) {
                    text.TextString = text.TextString.Rep(strs);
                }
        }

        public static void Replace<T>(this List<T> dbs, params string[] strs) where T : DBText {
            // Strings are read as find/replace pairs and applied in order. Each pair sees the
            // result of the pairs before it, and a trailing unpaired string is ignored.
            foreach (var item in dbs) {
                DBText text = item;
                if (text != null) {
                    string str = text.TextString;
                    // For example, {"a","b","b","c"} turns "a" into "c". With {"a","b","x"}, only
                    // a→b is applied.
                    for (int i = 0; i < strs.Length - 1; i += 2)
                        str = str.Replace(strs[i], strs[i + 1]);
                    text.TextString = str;
                }
            }
        }

        public static void ReplaceIgnoreCase<T>(this List<T> dbs, params string[] strs) where T : DBText {
            foreach (var item in dbs) {
                // Each TextString is rewritten by ReplaceIgnoreCase with the given strings.
                DBText text = item;
                if (text != null) text.TextString = text.TextString.ReplaceIgnoreCase(strs);
            }
        }

        public static void SwapTextstring(this DBObjectCollection dbs, string txt1, string txt2) {
            // The placeholder keeps the second replacement from turning the text that came from
            // txt1 straight back. The three steps must run in this order.
            Replace(dbs, txt1, "SWApTextDBS123");
            Replace(dbs, txt2, txt1);
            Replace(dbs, "SWApTextDBS123", txt2);
        }

        /// <summary>
        /// 获取实体的高度
        /// </summary>
        public static double Height(this DBObject d) {
            // An entity with no bounds counts as zero height. Unlike Width, this method has no
            // null check on the object itself.
            if (d.Bounds == null) return 0;
            return d.Bounds.Value.MaxPoint.Y - d.Bounds.Value.MinPoint.Y;
        }

        /// <summary>
        /// 获取实体的宽度
        /// </summary>
        public static double Width(this DBObject d) {
            // A null object or one with no bounds gives a width of zero.
            if (d == null || d.Bounds == null) return 0;
            return d.Bounds.Value.MaxPoint.X - d.Bounds.Value.MinPoint.X;
        }

        /// <summary>
        /// X轴,Y轴镜像，组名为：描述，0，0象限和0，Flip.Z
        /// </summary>
        public static ObjectIdCollection Mirror(this DBObjectCollection dbs,
            Matrix3d flipx,
            Matrix3d flipy,
            Matrix3d m3d,
            string discribe00 = "", string discribe01 = "", string discribe10 = "", string discribe11 = "") {
            // This returns four id sets, made by two calls to the two-matrix Mirror. The flipy
            // copies come first, with descriptions 10 and 11, followed by the originals with
            // descriptions 00 and 01.
            var ids = new ObjectIdCollection();
            if (dbs.Count == 0) return ids;

            // The copies are taken before the inner call moves the originals by m3d, so flipy is
            // applied to untransformed geometry.
            var dbs2 = dbs.Clone();
            dbs2.TransformBy(flipy);

            ids.Add(dbs2.Mirror(flipx, m3d, discribe10, discribe11));
            ids.Add(dbs.Mirror(flipx, m3d, discribe00, discribe01));
            return ids;
        }

        /// <summary>
        /// X轴镜像，组名为：描述和Flip.Z
        /// </summary>
        public static ObjectIdCollection Mirror(this DBObjectCollection dbs,
            Matrix3d mflip,
            Matrix3d m3d,
            string discribe = "", string fdiscribe = "") {
            // An empty input creates no groups and returns an empty collection.
            var ids = new ObjectIdCollection();
            if (dbs.Count == 0) return ids;

            // The clone must be made before dbs is transformed, so that the flipped set starts
            // from the same untransformed geometry.
            var dbs2 = dbs.Clone();
            dbs.TransformBy(m3d);
            // The flip is applied first and the placement second. Reversing the order would mirror
            // around the moved position.
            dbs2.TransformBy(mflip);
            dbs2.TransformBy(m3d);

            // The original set goes into a group described by `discribe`, and the flipped set into
            // a group described by `fdiscribe`.
            var ids1 = dbs.ToDatabase();
            ids1.Group(discribe);
            var ids2 = dbs2.ToDatabase();
            ids2.Group(fdiscribe);

            ids.Add(ids1);
            ids.Add(ids2);

            return ids;
        }

        public static ObjectIdCollection Mirror(this DBObject d,
            Matrix3d m3d,
            Matrix3d mflip,
            Matrix3d mflip025) {
            // Four copies go to the database, in this order: the original placed by m3d, its flip
            // placed, the mflip025 variant flipped and placed, and the mflip025 variant placed. An
            // input that is not an Entity gives an empty result.
            var ids = new ObjectIdCollection();
            if (d is Entity d1) {
                Entity dc1 = d1.Clone() as Entity, dc2;
                dc1.TransformBy(m3d);
                ids.Add(dc1.ToDatabase());

                // This is a fresh clone of the untouched input, so the flipped copy does not carry
                // the m3d already applied to dc1.
                dc1 = d1.Clone() as Entity;
                dc1.TransformBy(mflip);
                dc1.TransformBy(m3d);
                ids.Add(dc1.ToDatabase());

                // The source entity itself is changed here. The later clone and the final write
                // both include mflip025.
                d1.TransformBy(mflip025);

                dc2 = d1.Clone() as Entity;
                dc2.TransformBy(mflip);
                dc2.TransformBy(m3d);
                ids.Add(dc2.ToDatabase());

                // The source entity itself is the last of the four objects added to the database.
                d1.TransformBy(m3d);
                ids.Add(d1.ToDatabase());
            }

            return ids;
        }

        public static ObjectIdCollection Mirror(this DBObject d,
            Matrix3d mflip,
            Matrix3d m3d) {
            var ids = new ObjectIdCollection();
            // The flipped copy is cloned before the source is moved, so the flip starts from the
            // original geometry. The source entity itself is added as the first set.
            if (d is Entity d1) {
                Entity dc1 = d1.Clone() as Entity;
                d1.TransformBy(m3d);
                ids.Add(d1.ToDatabase());

                dc1.TransformBy(mflip);
                dc1.TransformBy(m3d);
                ids.Add(dc1.ToDatabase());
            }

            return ids;
        }

        /// <summary>
        /// This adds the collection to the database unchanged and groups it. An empty collection
        /// adds nothing.
        /// </summary>
        public static ObjectIdCollection ToGroup2(this DBObjectCollection dbs,
          string discribe = "") {
            var ids = new ObjectIdCollection();
            if (dbs.Count == 0)
                return ids;

            ids = dbs.ToDatabase();
            ids.Group(discribe);

            return ids;
        }

        /// <summary>
        /// The objects are transformed in place before they are added, so the caller's references
        /// show the new geometry.
        /// </summary>
        public static ObjectIdCollection TransformToGroup(this DBObjectCollection dbs,
            Matrix3d m3d,
            string discribe = "") {
            var ids = new ObjectIdCollection();
            if (dbs.Count == 0)
                return ids;

            dbs.TransformBy(m3d);

            ids = dbs.ToDatabase();
            ids.Group(discribe);

            return ids;
        }

        /// <summary>
        /// Line3d is unbounded, so the point can lie outside both segments. For example,
        /// (0,0)-(1,0) and (5,-1)-(5,1) meet at (5,0).
        /// </summary>
        public static Point3d Intersect(Point3d p1, Point3d p2, Point3d p3, Point3d p4) {
            var f1 = new Line3d(p1, p2);
            var f2 = new Line3d(p3, p4);

            return f1.IntersectWith(f2)[0];
        }

        /// <summary>
        /// The new collection holds the same object references. Nothing is copied.
        /// </summary>
        public static DBObjectCollection ToCollection(this IEnumerable<DBObject> dbs) {
            if (dbs.Count() <= 0) return new DBObjectCollection();
            var ss = new DBObjectCollection();
            ss.Add(dbs.ToArray());
            return ss;
        }

        /// <summary>
        /// This returns null when the collection is empty.
        /// </summary>
        public static DBObject LastOrDefault(this DBObjectCollection dbs) {
            return dbs.Count > 0 ? dbs[dbs.Count - 1] : null;
        }

        /// <summary>
        /// The y and z offsets default to 0, so Move(dbs, 5) shifts by (5,0,0).
        /// </summary>
        public static void Move(this DBObjectCollection dbs, double x, double y = 0, double z = 0) {
            var v = new Vector3d(x, y, z);
            Move(dbs, v);
        }

        public static void Move(this DBObjectCollection dbs, Point3d p1, Point3d p2) {
            var v3d = p1.GetVectorTo(p2);
            // A displacement shorter than 1e-8 is treated as no move, and no transform is applied.
            if (v3d.Length < 0.00000001) return;

            dbs.TransformBy(Matrix3d.Displacement(v3d));
        }

        public static void Move(this DBObjectCollection dbs, Vector3d v3d) {
            if (v3d.Length < 0.00000001) return;

            dbs.TransformBy(Matrix3d.Displacement(v3d));
        }

        /// <summary>
        /// The point is used as a vector from the origin, so Move(dbs, new Point3d(2,3,0)) shifts
        /// by (2,3,0). Unlike the other overloads, this one has no minimum-length check.
        /// </summary>
        public static void Move(this DBObjectCollection dbs, Point3d v3d) {
            dbs.TransformBy(Matrix3d.Displacement(v3d.GetAsVector()));
        }

        /// <summary>
        /// The wrapper collection holds the same objects, so the move changes the list's own items.
        /// </summary>
        public static void Move<T>(this List<T> dbs, Point3d p1, Point3d p2) where T : DBObject {
            dbs.ToCollection().Move(p1, p2);
        }

        public static void Move<T>(this List<T> dbs, Vector3d v3d) where T : DBObject {
            dbs.ToCollection().Move(v3d);
        }

        public static void Move<T>(this List<T> dbs, Point3d v3d) where T : DBObject {
            dbs.ToCollection().Move(v3d.GetAsVector());
        }

        /// <summary>
        /// The rotation is about the Z axis through pt. Matrix3d.Rotation takes the angle in
        /// radians. Each call also prints the angle.
        /// </summary>
        public static void Rotate(this DBObjectCollection dbs, Point3d pt, double angle) {
            EDs.Princ("Rotate dsf fed: angle= " + angle.ToString());
            dbs.TransformBy(Matrix3d.Rotation(angle, Vector3d.ZAxis, pt));
        }

        public static void TransformBy(this DBObjectCollection dbs, Matrix3d m3d) {
            // The foreach casts every item to Entity, so the collection must contain only
            // entities.
            foreach (Entity item in dbs) {
                item.TransformBy(m3d);
            }
        }

        public static void SetLayer(this DBObjectCollection dbs, string la) {
            // As in TransformBy, every item must be an Entity.
            foreach (Entity item in dbs) {
                item.SetLayer(la);
            }
        }

        /// <summary>
        /// Each item is replaced by its Clone(). The result shares no objects with the source, so
        /// it can be transformed without touching the originals.
        /// </summary>
        public static DBObjectCollection Clone(this DBObjectCollection dbs) {
            DBObjectCollection dbs2 = new DBObjectCollection();
            foreach (DBObject item in dbs) {
                dbs2.Add(item.Clone() as DBObject);
            }
            return dbs2;
        }

        /// <summary>
        /// 选择集转换为ids
        /// </summary>
        public static ObjectIdCollection IDS(this SelectionSet ss) {
            // A null selection set gives an empty id collection.
            if (ss != null)
                return new ObjectIdCollection(ss.GetObjectIds());
            else
                return new ObjectIdCollection();
        }

        /// <summary>
        /// 选择集转换为ids
        /// </summary>
        public static ObjectIdCollection IDS(this PromptSelectionResult ss) {
            // A prompt that failed or was cancelled, or has no value, gives an empty id collection
            // instead of an exception.
            if (ss != null && ss.Status == PromptStatus.OK && ss.Value != null)
                return new ObjectIdCollection(ss.Value.GetObjectIds());
            else
                return new ObjectIdCollection();
        }

        /// <summary>
        ///    将对象添加到原 System.Collections.DBObject.DBObjectCollection 的末尾。
        /// </summary>
        public static void Add(this DBObjectCollection dbs, params DBObject[] prs) {
            // Null entries are added as given. Only the IEnumerable overload below skips nulls.
            foreach (var item in prs) {
                dbs.Add(item);
            }
        }

        /// <summary>
        /// 将对象添加到原 System.Collections.DBObject.DBObjectCollection 的末尾。
        /// </summary>
        public static void Add(this DBObjectCollection dbs, IEnumerable<DBObject> prs) {
            // Null items are skipped.
            foreach (var item in prs) {
                if (item != null)
                    dbs.Add(item);
            }
        }

        /// <summary>
        /// Items are appended in the order of dbs0, and the same references are kept.
        /// </summary>
        public static void Add(this DBObjectCollection dbs, DBObjectCollection dbs0) {
            foreach (DBObject item in dbs0) {
                dbs.Add(item);
            }
        }

        public static void Remove(this DBObjectCollection dbs, DBObjectCollection dbs0) {
            // Each object in dbs0 is removed from dbs by reference.
            foreach (DBObject item in dbs0) {
                dbs.Remove(item);
            }
        }

        /// <summary>
        /// 获取范围矩形
        /// </summary>
        public static Extents3d GetExtents(this List<ObjectId> ids) {
            // All ids are opened through the first id's database. An empty list, or a first id
            // with no database, gives a default Extents3d.
            if (ids.Count == 0 || ids[0].Database == null) return new Extents3d();
            Extents3d ext = new Extents3d();
            // The first box found seeds the result and later boxes are merged in. Merging into the
            // default box would pull in the origin: one entity at (10,10)-(20,20) would grow to
            // (0,0)-(20,20).
            bool first = true;

            using (Transaction trans = ids[0].Database.TransactionManager.StartTransaction()) {
                foreach (var item in ids) {
                    var r = trans.GetObject(item, OpenMode.ForRead) as Entity;
                    // Ids that do not open as an Entity are skipped. Invisible entities and
                    // entities without bounds add nothing.
                    if (r == null) continue;
                    if (r.Bounds != null && r.Visible) { if (first) ext = r.Bounds.Value; else ext.AddExtents(r.Bounds.Value); first = false; }
                }
                // The transaction only reads, and committing it closes the objects that were
                // opened.
                trans.Commit();
            }
            return ext;
        }

        /// <summary>
        /// Unlike the id version, this ignores the Visible flag.
        /// </summary>
        public static Extents3d GetExtents(this IEnumerable<Entity> dbs) {
            Extents3d ext = new Extents3d();
            bool first = true;
            foreach (var item in dbs) {
                // An exception from any single item is swallowed, and that item is left out.
                try {
                    if (item != null) {
                        if (item.Bounds != null) {
                            if (first) ext = item.Bounds.Value; else ext.AddExtents(item.Bounds.Value);
                            first = false;
                        }
                    }
                } catch {
                }
            }
            return ext;
        }

        /// <summary>
        /// Entities whose exact type is listed in excepts are left out. Passing no types includes
        /// every entity that has bounds.
        /// </summary>
        public static Extents3d GetExtents(this DBObjectCollection dbs, params Type[] excepts) {
            Extents3d ext = new Extents3d();
            bool first = true;
            foreach (var item in dbs) {
                try {
                    var r = item as Entity;
                    if (r != null) {
                        if (r.Bounds != null) {
                            if (excepts == null || excepts.Length == 0 || !excepts.Contains(r.GetType())) {
                                if (first) ext = r.Bounds.Value; else ext.AddExtents(r.Bounds.Value);
                                first = false;
                            }
                        }
                    }
                } catch {
                }
            }
            return ext;
        }

        /// <summary>
        /// 获奖所以实体的节点
        /// </summary>
        public static Point3dCollection Coordinates(this DBObjectCollection dbs) {
            // Every item must be a Curve, because of the foreach cast. Points from all curves are
            // gathered before cleanup.
            var ps = new Point3dCollection();
            foreach (Curve item in dbs) {
                ps.Add(item.Coordinates());
            }

            // Points closer than 0.00001 are merged before straight-line removal runs. This
            // version uses tighter tolerances than the List<Curve> version.
            ps.RemoveDuplicate(0.00001);
            ps.RemoveStraight(0.001);

            return ps;
        }

        /// <summary>
        /// 获奖所以实体的节点
        /// </summary>
        public static List<Point3d> Coordinates(this List<Curve> cvs) {
            // Here the tolerances passed are 1 and 0.01, much looser than in the collection
            // version.
            var ps = new List<Point3d>();
            foreach (var item in cvs) {
                ps.Add(item.Coordinates().ToList());
            }

            ps.RemoveDuplicate(1);
            ps.RemoveStraight(0.01);

            return ps;
        }

        /// <summary>
        /// 求孤立的点
        /// 精度转化为小数，可能需要增大0.001
        /// </summary>
        public static Point3dCollection LonelyPoints(this DBObjectCollection dbs, double tol = 0.001) {
            // Only the start and end points of each curve are checked.
            var ps = new List<Point3d>();
            var ps2 = new List<Point3d>();

            foreach (Curve item in dbs) {
                ps2.Add(item.StartPoint);
                ps2.Add(item.EndPoint);
            }

            foreach (var item in ps2) {
                // The count includes the point itself, so a count of 1 means no other endpoint
                // lies within tol. Two lines meeting at (1,0) keep only their far ends. A closed
                // curve's start and end cancel each other. If tol is zero or less, the count is 0
                // and every point counts as lonely.
                if (ps2.Count(x => x.DistanceTo(item) < tol) <= 1) ps.Add(item);
            }

            return ps.ToCollection();
        }

        /// <summary>
        /// 求孤立的点
        /// 精度转化为小数，可能需要增大0.001
        /// </summary>
        public static List<Point3d> LonelyPoints(this IEnumerable<Curve> dbs, double tol = 0.001) {
            var ps = new List<Point3d>();
            var ps2 = new List<Point3d>();

            // This follows the same rule as the DBObjectCollection version but returns a List.
            foreach (Curve item in dbs) {
                ps2.Add(item.StartPoint);
                ps2.Add(item.EndPoint);
            }

            foreach (var item in ps2) {
                if (ps2.Count(x => x.DistanceTo(item) < tol) <= 1) ps.Add(item);
            }

            return ps;
        }

        /// <summary>
        /// 炸实体
        /// </summary>
        public static DBObjectCollection Explode(this DBObjectCollection dbs) {
            // Items that are not entities are dropped. The pieces from each entity are appended in
            // input order.
            var dbs2 = new DBObjectCollection();
            foreach (var item in dbs) {
                if (item is Entity d) {
                    dbs2.Add(d.Explode());
                }
            }
            return dbs2;
        }

        public static List<TResult> Explode<T, TResult>(this IEnumerable<T> dbs)
            where T : Entity
            where TResult : DBObject {
            // Each entity is exploded through Explode<TResult>, and the results are appended in
            // input order.
            var dbs2 = new List<TResult>();
            foreach (var item in dbs) {
                if (item is Entity d) {
                    dbs2.Add(d.Explode<TResult>());
                }
            }
            return dbs2;
        }


        public static List<T> Explode<T>(this List<T> dbs) where T : DBObject {
            // Only items that are entities are exploded. Any other items are not carried into the
            // result.
            var dbs2 = new List<T>();
            foreach (var item in dbs) {
                if (item is Entity d) {
                    dbs2.Add(d.Explode());
                }
            }
            return dbs2;
        }

        public static List<Entity> Explode<T>(this IEnumerable<T> dbs) where T : Entity {
            // This version returns the pieces typed as Entity, whatever T is.
            var dbs2 = new List<Entity>();
            foreach (var item in dbs) {
                if (item is Entity d) {
                    dbs2.Add(d.Explode());
                }
            }
            return dbs2;
        }

        /// <summary>
        /// This gives a new collection without the listed objects. A null or empty ds copies every
        /// reference.
        /// </summary>
        public static DBObjectCollection Skip(this DBObjectCollection dbs, params DBObject[] ds) {
            var dbs2 = new DBObjectCollection();
            foreach (DBObject item in dbs) {
                if (ds == null || ds.Length == 0 || !ds.Contains(item)) dbs2.Add(item);
            }
            return dbs2;
        }

        public static List<T> ToList<T>(this DBObjectCollection dbs, Func<T, bool> predicate = null) {
            // The `is T` test skips null items and items of other types.
            var dbs2 = new List<T>();
            foreach (var item in dbs) {
                if (item is T b) dbs2.Add(b);
            }

            if (predicate != null)
                return dbs2.Where(predicate).ToList();
            else
                return dbs2;
        }

        /// <summary>
        /// The ids are opened through the caller's transaction, which must stay open while the
        /// returned objects are used.
        /// </summary>
        public static List<T> ToDBS<T>(this List<ObjectId> ids,
            Transaction tr,
            OpenMode om = OpenMode.ForRead,
            Func<T, bool> predicate = null) where T : DBObject {
            return ids.ToList<T>(tr, om, predicate);
        }

        public static void Erase<T>(this List<ObjectId> ids, Transaction tr,
            OpenMode om = OpenMode.ForRead,
            Func<T, bool> predicate = null) where T : DBObject {
            // Objects opened for read are upgraded to write before erasing. The default ForRead
            // mode therefore still works.
            foreach (var item in ids.ToList<T>(tr, om, predicate)) {
                if (!item.IsWriteEnabled) item.UpgradeOpen();
                item.Erase(true);
            }
        }

        /// <summary>
        /// This is the same as the List&lt;ObjectId&gt; form, for ObjectIdCollection.
        /// </summary>
        public static List<T> ToDBS<T>(this ObjectIdCollection ids,
            Transaction tr,
            OpenMode om = OpenMode.ForRead,
            Func<T, bool> predicate = null) where T : DBObject {
            return ids.ToList<T>(tr, om, predicate);
        }


        /// <summary>
        /// The collections are joined in list order into one collection that holds the same
        /// references.
        /// </summary>
        public static DBObjectCollection ToCollection(this List<DBObjectCollection> dbs) {
            var dbs2 = new DBObjectCollection();
            foreach (var item in dbs) {
                dbs2.Add(item);
            }
            return dbs2;
        }

        /// <summary>
        /// This swaps the two positions in place through the collection indexer.
        /// </summary>
        public static void Swap(this DBObjectCollection dbs, int i, int j) {
            var k = dbs[i];
            dbs[i] = dbs[j];
            dbs[j] = k;
        }

        /// <summary>
        /// 克隆实体
        /// </summary>
        public static DBObject Clone(this ObjectId id) {
            // The object is opened read-only in a short transaction. The returned copy belongs to
            // the caller.
            DBObject d = null;
            using (Transaction tr = id.Database.TransactionManager.StartTransaction()) {
                d = (tr.GetObject(id, OpenMode.ForRead)).Clone() as DBObject;
                tr.Commit();
            }
            return d;
        }

        /// <summary>
        /// 克隆实体
        /// </summary>
        public static DBObjectCollection Clone(this SelectionSet ss) {
            // A null selection gives an empty id collection through IDS and therefore an empty
            // result.
            return ss.IDS().Clone();
        }

        /// <summary>
        /// 克隆实体
        /// </summary>
        public static DBObjectCollection Clone(this ObjectIdCollection ids) {
            // Every id is opened through the first id's database. An empty collection returns at
            // once without starting a transaction.
            var ss = new DBObjectCollection();
            if (ids.Count == 0) return ss;
            using (Transaction tr = ids[0].Database.TransactionManager.StartTransaction()) {
                foreach (ObjectId item in ids) {
                    var d = tr.GetObject(item, OpenMode.ForRead);
                    ss.Add(d.Clone() as DBObject);
                }
                tr.Commit();
            }
            return ss;
        }

        /// <summary>
        /// 克隆实体
        /// </summary>
        public static List<T> Clone<T>(this List<ObjectId> ids, Func<T, bool> predicate = null) where T : DBObject {
            // With no ids there is no database to start a transaction on, so an empty list is
            // returned.
            if (ids.Count == 0)
                return new List<T>();

            var ss = new List<T>();
            using (Transaction tr = ids[0].Database.TransactionManager.StartTransaction()) {
                // The predicate is passed into the inner Clone and then applied again below.
                ss = ids.Clone<T>(tr, predicate);
                tr.Commit();
            }

            if (predicate != null)
                return ss.Where(predicate).ToList();
            else
                return ss;
        }
    }
}
