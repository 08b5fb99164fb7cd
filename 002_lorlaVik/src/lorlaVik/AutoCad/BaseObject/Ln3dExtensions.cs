/*
 * Helpers over lists of Ln3d segments. They find endpoints that no other endpoint touches,
 * intersect a line with a point chain, project points, copy and move lists, turn extents and
 * curves into segments, and write segments back as Line entities. Most methods only build Ln3d
 * values and leave the geometry to Ln3d's own Cross, CrossP, Project, Clone and Move.
 */
namespace lorlaVik.AutoCad.BaseObject;


public static class Ln3dExtensions 
{
    public static List<Point3d> LonelyPoints(this List<Ln3d> dbs, double tol=.001) 
    {
        List<Point3d> res = new();
        List<Point3d> pts = new();
        foreach (Ln3d db in dbs)
        {
            pts.Add(db.StartPoint);
            pts.Add(db.EndPoint);
        }
        foreach (var p in pts)
        {
            // A point is lonely when nothing but itself lies strictly within tol. For segments
            // (0,0)-(1,0) and (1,0)-(2,0), (1,0) appears twice and is skipped, which leaves (0,0)
            // and (2,0). The two ends of a zero-length segment match each other, so both are
            // skipped. The check is quadratic in the point count.
            if (pts.Count(x => x.DistanceTo(p) < tol) <= 1)
            {res.Add(p);}
        }
        return res;
    }
    public static Point3d GetIntersectX(this List<Point3d> pts, Point3d p1) 
    {
        var p2 = p1.Move(0, 1000);
        return GetIntersect(pts, p1, p2);
        
    }
    public static Point3d GetIntersect(this List<Point3d> pts,Point3d p1, Point3d p2) 
    {
        var fl = new Ln3d(p1, p2);
        if (pts.Count > 1)
        {
            List<Ln3d> lns = new();
            for (int i = 1; i < pts.Count; i++)
            {
                // Consecutive points closer than 0.00001 in 2D are skipped, so no zero-length
                // segment enters the intersection.
                if (pts[i].Dist2d(pts[i - 1]) > 0.00001)
                {
                    lns.Add(new Ln3d(pts[i - 1], pts[i]));
                }
            }
            // ExtendThis extends only the line through p1 and p2, so that line is tested as
            // unbounded against the chain's finite segments; with no hit, FirstOrDefault yields
            // default(Point3d), the origin.
            return fl.Cross(lns, Intersect.ExtendThis).FirstOrDefault();
        }
        else 
        {
            // Fewer than two points cannot form a segment, so this throws instead of returning a
            // point.
            throw new Exception("Khong tim thay giao diem");
        }

    }
    public static Point3d Project(this Point3d pt,Ln3d ln)
    {
        return ln.Project(pt);
    }
    public static double MinDist(this Point3d pt,Ln3d ln)
    {
        // Distance from pt to its projection ln.Project(pt).
        return pt.Project(ln).DistanceTo(pt);
    }
    public static List<Ln3d> Clone(this List<Ln3d> lns) 
    {
        return lns.Select(x => x.Clone()).ToList();
    }
    public static List<Ln3d> Clone(this List<Ln3d> lns,Vector3d v3d ) 
    {
        return lns.Select(x => x.Clone(v3d)).ToList();
    }
    public static void Move(this List<Ln3d> lns, double x = 0, double y = 0, double z = 0)
    {
        lns.Move(new Vector3d(x, y, z));
    }
    public static void Move(this List<Ln3d> lns ,Vector3d v3d)
    {
        // Moves each segment in place; the list itself is not copied.
        foreach (var ln in lns)
        {
            ln.Move(v3d);
        }
    }
    public static bool CrossP(this IEnumerable<Ln3d> lns, IEnumerable<Ln3d> thatlns,Intersect tp = Intersect.OnBothOperands)
    {
        return lns.Any(x => x.CrossP(thatlns,tp));
    }
    public static List<Ln3d> ToLn3dList(this Extents3d e3d) 
    {
        // The edges run MinPoint, TopLeft, MaxPoint, BottomRight and back to MinPoint, forming a
        // closed loop.
        return new List<Ln3d>
        {
            new Ln3d(e3d.MinPoint,e3d.TopLeft()),
            new Ln3d(e3d.TopLeft(),e3d.MaxPoint),
            new Ln3d(e3d.MaxPoint,e3d.BottomRight()),
            new Ln3d(e3d.BottomRight(),e3d.MinPoint),
        };
    }
    public static Ln3d ToLn3d(this Line cv) 
    {
        return new Ln3d(cv.StartPoint, cv.EndPoint);
    }
    public static List<Ln3d> ToLn3dList(this Curve cv) 
    {
        // Each exploded piece becomes the straight segment between its start and end, so arcs lose
        // their curvature.
        return cv.Explode<Curve>().Select(x => new Ln3d(x.StartPoint, x.EndPoint)).ToList();
    }
    public static List<Ln3d> ToLn3dList(this List<Curve> cvs) 
    {
        List<Ln3d> lns = new();
        foreach (var cv in cvs)
        {
            lns.Add(cv.ToLn3dList());
        }
        return lns;
    }
    public static ObjectIdCollection ToDatabase(this List<Ln3d> lns )
    {
        ObjectIdCollection res = new();
        Database db = HostApplicationServices.WorkingDatabase;
        using (Transaction tr = db.TransactionManager.StartTransaction()) {
            // Opens the current space of the working database for write, even on a locked layer;
            // ids come back in the same order as lns.
            BlockTableRecord curSpace = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false, true) as BlockTableRecord;
            {
                foreach (var ln in lns)
                {
                    Line l = new(ln.StartPoint,ln.EndPoint);
                    res.Add(curSpace.AppendEntity(l));
                    tr.AddNewlyCreatedDBObject(l, true);
                }
            }
            tr.Commit();
        }
        return res;
        
    }
}
