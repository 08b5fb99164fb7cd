// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Point2dCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class Point2dCollection : IEnumerable
    {
        public Point2dCollection() { }
        public Point2dCollection(Point2d[] value) { throw new NotImplementedException(); }
        public Point2dCollectionEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public Point2d this[int index] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int Add(Point2d value) { throw new NotImplementedException(); }
        public int Count => throw new NotImplementedException();
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
