// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Point3dCollection.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    public partial class Point3dCollection : IEnumerable, IDisposable
    {
        public int Add(Point3d value) { throw new NotImplementedException(); }
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] value) { throw new NotImplementedException(); }
        public Point3dCollectionEnumerator GetEnumerator() { throw new NotImplementedException(); }
        public Point3d this[int index] { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool Contains(Point3d value) { throw new NotImplementedException(); }
        public int IndexOf(Point3d value) { throw new NotImplementedException(); }
        public void Insert(int index, Point3d value) { throw new NotImplementedException(); }
        public void Remove(Point3d value) { throw new NotImplementedException(); }
        public void RemoveAt(int index) { throw new NotImplementedException(); }
        public int Count => throw new NotImplementedException();
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public void Dispose() { }
    }
}
