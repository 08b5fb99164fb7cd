using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Response to the Distance of other object to object
    /// </summary>
    public static class Dists
    {
        /// <summary>
        /// 계산용 시작점을 Get한다.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="givenPt"></param>
        /// <returns></returns>
        private static Point3d BasePoint(this DBObject obj, Point3d givenPt)
        {
            // Returned as is for unsupported types, so those objects measure from the origin
            // (0,0,0).
            Point3d basePt = new Point3d();
            Curve curve = obj as Curve;

            //선택한 객체가 Curve오브젝트(Spline, Polyline, Arc, Line)
            if (curve != null)
            {
                // With extend false the point is clamped to the curve's own extent, never to its
                // extension.
                return curve.GetClosestPointTo(givenPt, false);
            }
            else if (obj.GetType() == typeof(BlockReference))
            {
                return (obj as BlockReference).Position;
            }
            else if (obj.GetType() == typeof(DBText))
            {
                // Text always measures from its geometric center, whatever point is given.
                return Ents.GeometryCenter(obj);
            }
            else
            {
                EDs.Msg("Objecttype was not supported: " + obj.GetType() + "", "");
            }
            return basePt;
        }

        /// <summary>
        /// Distance between the object and the point
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="wcs_pt"></param>
        /// <returns></returns>
        public static double DistToPoint(this DBObject obj, Point3d wcs_pt)
        {
            Point3d basePt = obj.BasePoint(wcs_pt);
            double dist = basePt.DistanceTo(wcs_pt);
            return dist;
        }

        /// <summary>
        /// Distance between two objects
        /// </summary>
        /// <param name="obj1"></param>
        /// <param name="obj2"></param>
        /// <returns></returns>
        public static double DistToObject(DBObject obj1, DBObject obj2)
        {
            Curve curv1 = obj1 as Curve;
            Curve curv2 = obj2 as Curve;
            //선택한 객체가 Curve이면 MinDist를 반복 수행한다.
            if (curv1 != null && curv2 != null)
            {
                // Projects back and forth between the curves, starting from the start of curv1, so
                // the result depends on that start point.
                Point3d pt1 = curv1.StartPoint;
                Point3d pt2 = curv2.GetClosestPointTo(pt1, false);
                Point3d pt3 = curv1.GetClosestPointTo(pt2, false);

                int counter = 0;
                //앞뒤 거리가 벌어지면 5번까지만 검색한다.
                while (pt3.DistanceTo(pt1) > 0 && counter++ < 5)
                {
                    pt1 = pt3;
                    pt2 = curv2.GetClosestPointTo(pt1, false);
                    pt3 = curv1.GetClosestPointTo(pt2, false);
                }
                return pt3.DistanceTo(pt2);
            }
            //첫번째 객체가 Curve객체일때
            else if (curv1 != null)
            {
                // Block and text base points ignore the given point, so the origin passed here has
                // no effect for them.
                Point3d pt1 = obj2.BasePoint(new Point3d(0, 0, 0)); //obj가 Insert or text 인 경우
                return curv1.MinDist(pt1, false);
            }
            //두번째 lbj가 Curve 객체일때
            else if (curv2 != null)
            {
                Point3d pt1 = obj1.BasePoint(new Point3d(0, 0, 0)); //obj가 Insert or text 인 경우
                return curv2.MinDist(pt1, false);
            }
            //둘다 Curve객체가 아닐때
            else
            {
                Point3d pt1 = obj1.BasePoint(new Point3d(0, 0, 0));
                Point3d pt2 = obj2.BasePoint(new Point3d(0, 0, 0));
                return pt1.DistanceTo(pt2);
            }
        }

        /// <summary>
        /// 주어진점에서 가장 가까운 객체를 찾는다.
        /// </summary>
        /// <param name="dbs"></param>
        /// <param name="wcs_pt"></param>
        /// <returns></returns>
        public static DBObject Nearest(this DBObjectCollection dbs, Point3d wcs_pt)
        {
            if (dbs == null || dbs.Count == 0)
                return null;

            // If no object is closer than 100000, the first item is returned anyway.
            DBObject nearestObj = dbs[0];
            double nearestDist = 100000;
            foreach (DBObject obj in dbs)
            {
                double dist = DistToPoint(obj, wcs_pt);
                // Strict comparison keeps the earliest object on ties.
                if (dist < nearestDist && dist >= 0)
                {
                    nearestDist = dist;
                    nearestObj = obj;
                }
            }
            return nearestObj;
        }

        /// <summary>
        /// 주어진점에서 가장 가까운 객체를 찾는다.
        /// </summary>
        /// <param name="dbs"></param>
        /// <param name="wcs_pt"></param>
        /// <returns></returns>
        public static ObjectId Nearest(Point3d wcs_pt, ObjectIdCollection ids, bool nospace=false, double tolerance=1e-8)
        {
            if (ids == null || ids.Count == 0)
                return ObjectId.Null;

            ObjectId nearestOId = ObjectId.Null;
            double nearestDist = 100000;
            // Objects are only read; the transaction is disposed without commit.
            using(Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {

                foreach (ObjectId oId in ids)
                {
                    DBObject ent = tr.GetObject(oId, OpenMode.ForRead);
                    double dist = DistToPoint(ent, wcs_pt);
                    if (dist < nearestDist && dist >= 0)
                    {
                        nearestDist = dist;
                        nearestOId = oId;
                        // An exact zero cannot be beaten, so the scan ends early.
                        if (nearestDist == 0)
                            break;
                    }
                }
            }
            // With nospace set, only an object lying within tolerance of the point is accepted.
            if(nospace && nearestDist > tolerance)
                return ObjectId.Null;
            // Stays ObjectId.Null when no object is closer than 100000.
            return nearestOId;
        }

        /// <summary>
        /// 주어진 객체집단과 가까리 일정거리 안쪽에 있는 객체를 찾는다.
        /// </summary>
        /// <param name="wcs_pt"></param>
        /// <param name="dbs"></param>
        /// <param name="neardst"></param>
        /// <returns></returns>
        public static DBObjectCollection NearThan(Point3d wcs_pt, DBObjectCollection dbs, double neardst = 1)
        {
            DBObjectCollection resDBObjs = new DBObjectCollection();
            if (dbs == null || dbs.Count == 0)
                return resDBObjs;

            foreach (DBObject obj in dbs)
            {
                double dist = DistToPoint(obj, wcs_pt);
                // Strict comparison excludes objects exactly neardst away.
                if (dist < neardst && dist >= 0)
                {
                    resDBObjs.Add(obj);
                }
            }
            return resDBObjs;
        }

        /// <summary>
        /// 주어진 객체집단과 가까리 일정거리 안쪽에 있는 객체를 찾는다.
        /// </summary>
        /// <param name="wcs_pt"></param>
        /// <param name="dbs"></param>
        /// <param name="neardst"></param>
        /// <returns></returns>
        public static DBObjectCollection NearThan(Point3d p1, Point3d p2, DBObjectCollection dbs, double neardst = 1)
        {
            DBObjectCollection resDBObjs = new DBObjectCollection();
            //인수가 없는경우 리턴한다.
            if (dbs == null || dbs.Count == 0)
                return resDBObjs;

            // Temporary line used only as a measuring curve.
            Line line = new Line(p1, p2);
            foreach (DBObject obj in dbs)
            {
                // The line is passed first, so for curves the search starts at p1.
                double dist = DistToObject(line, obj);
                if (dist < neardst && dist >= 0)
                {
                    resDBObjs.Add(obj);
                }
            }
            return resDBObjs;
        }

        /// <summary>
        /// Returns the first object within tolerance in collection order, not the nearest, or null
        /// if none.
        /// </summary>
        public static DBObject OnCurve(Point3d wcs_pt, DBObjectCollection dbs, double tolerance = 1e-4)
        {
            DBObject result = null;

            foreach (DBObject obj in dbs)
            {
                if (DistToPoint(obj, wcs_pt) < tolerance)
                {
                    result = obj;
                    break;
                }
            }
            return result;
        }
    }
}
