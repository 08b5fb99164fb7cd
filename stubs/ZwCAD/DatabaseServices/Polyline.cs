// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Polyline.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Polyline : Curve
    {
        public Polyline() { }
        public Polyline(int vertices) { throw new NotImplementedException(); }
        public double GetBulgeAt(int index) { throw new NotImplementedException(); }
        public LineSegment3d GetLineSegmentAt(int value) { throw new NotImplementedException(); }
        public Point2d GetPoint2dAt(int value) { throw new NotImplementedException(); }
        public Point3d GetPoint3dAt(int value) { throw new NotImplementedException(); }
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth) { throw new NotImplementedException(); }
        public void ConvertFrom(Entity entity, bool transferId) { throw new NotImplementedException(); }
        public void RemoveVertexAt(int index) { throw new NotImplementedException(); }
        public void SetBulgeAt(int index, double bulge) { throw new NotImplementedException(); }
        public void SetPointAt(int index, Point2d pt) { throw new NotImplementedException(); }
        public double ConstantWidth { get; set; }
        public double Elevation { get; set; }
        public double Length => throw new NotImplementedException();
        public int NumberOfVertices => throw new NotImplementedException();
        public Vector3d Normal { get; set; }
    }
}
