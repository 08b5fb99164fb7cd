// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): Matrix3d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>
    /// A 4×4 matrix acting on column vectors (p' = M·p), so a * b applies b first. Row-major
    /// elements; default(Matrix3d) is the zero matrix, as in the CAD.
    /// </summary>
    public partial struct Matrix3d
    {
        private readonly double[] e;
        internal Matrix3d(double[] elements) { e = elements; }
        internal double this[int row, int column] => e == null ? 0 : e[row * 4 + column];

        /// <summary>The 3×3 part has mutually perpendicular columns of one length (mirroring allowed).</summary>
        public bool IsUniscaledOrtho()
        {
            Vector3d a = Column(0), b = Column(1), c = Column(2);
            double l = a.Length, tol = 1e-9 * Math.Max(l, 1e-300);
            if (l == 0 || Math.Abs(b.Length - l) > tol || Math.Abs(c.Length - l) > tol) return false;
            return Math.Abs(a.DotProduct(b)) <= tol * l && Math.Abs(b.DotProduct(c)) <= tol * l && Math.Abs(a.DotProduct(c)) <= tol * l;
        }
        public Matrix3d Inverse()
        {
            var a = new double[16]; var r = Identity.e.ToArray();
            for (int i = 0; i < 16; i++) a[i] = this[i / 4, i % 4];
            for (int c = 0; c < 4; c++)
            {
                int p = c;
                for (int i = c + 1; i < 4; i++) if (Math.Abs(a[i * 4 + c]) > Math.Abs(a[p * 4 + c])) p = i;
                if (Math.Abs(a[p * 4 + c]) < 1e-300) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Singular matrix");
                for (int j = 0; j < 4; j++) { (a[c * 4 + j], a[p * 4 + j]) = (a[p * 4 + j], a[c * 4 + j]); (r[c * 4 + j], r[p * 4 + j]) = (r[p * 4 + j], r[c * 4 + j]); }
                double d = a[c * 4 + c];
                for (int j = 0; j < 4; j++) { a[c * 4 + j] /= d; r[c * 4 + j] /= d; }
                for (int i = 0; i < 4; i++)
                {
                    if (i == c || a[i * 4 + c] == 0) continue;
                    double f = a[i * 4 + c];
                    for (int j = 0; j < 4; j++) { a[i * 4 + j] -= f * a[c * 4 + j]; r[i * 4 + j] -= f * r[c * 4 + j]; }
                }
            }
            return new Matrix3d(r);
        }
        /// <summary>this · rightSide: rightSide acts first.</summary>
        public Matrix3d PostMultiplyBy(Matrix3d rightSide) => this * rightSide;
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++)
                for (int j = 0; j < 4; j++)
                    r[i * 4 + j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
            return new Matrix3d(r);
        }
        /// <summary>Origin = translation, axes = the first three columns.</summary>
        public CoordinateSystem3d CoordinateSystem3d => new CoordinateSystem3d(new Point3d(this[0, 3], this[1, 3], this[2, 3]), Column(0), Column(1), Column(2));
        public static Matrix3d Displacement(Vector3d vector) => Affine(Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, vector);
        /// <summary>Mirror image through the (3D) line: a half turn about it, so Z and normals of plan geometry flip.</summary>
        public static Matrix3d Mirroring(Line3d line) => Rotation(Math.PI, line.Direction, line.PointOnLine);
        /// <summary>Point reflection: p' = 2c − p.</summary>
        public static Matrix3d Mirroring(Point3d point) => Affine(-Vector3d.XAxis, -Vector3d.YAxis, -Vector3d.ZAxis, point.GetAsVector() * 2);
        /// <summary>Maps the plane's coordinate system (origin, X, Y, normal) onto the world's.</summary>
        public static Matrix3d PlaneToWorld(Plane plane) => Affine(plane.UAxis, plane.VAxis, plane.Normal, plane.PointOnPlane.GetAsVector());
        /// <summary>Right-hand rotation about the axis through center; positive angles turn counter-clockwise looking down the axis.</summary>
        public static Matrix3d Rotation(double angle, Vector3d axis, Point3d center)
        {
            var n = axis.GetNormal();
            double c = Math.Cos(angle), s = Math.Sin(angle), t = 1 - c, x = n.X, y = n.Y, z = n.Z;
            var m = new Matrix3d(new[] {
                t * x * x + c,     t * x * y - s * z, t * x * z + s * y, 0,
                t * x * y + s * z, t * y * y + c,     t * y * z - s * x, 0,
                t * x * z - s * y, t * y * z + s * x, t * z * z + c,     0,
                0, 0, 0, 1 });
            return About(m, center);
        }
        public static Matrix3d Scaling(double scaleAll, Point3d center) =>
            About(Affine(Vector3d.XAxis * scaleAll, Vector3d.YAxis * scaleAll, Vector3d.ZAxis * scaleAll, default), center);
        public static Matrix3d Identity => Affine(Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis, default);

        internal Matrix3d PreMultiplyBy(Matrix3d leftSide) => leftSide * this;
        internal Vector3d Column(int c) => new Vector3d(this[0, c], this[1, c], this[2, c]);
        internal Vector3d Translation => Column(3);
        /// <summary>Determinant of the 3×3 part; negative for a mirroring.</summary>
        internal double Determinant => Column(0).DotProduct(Column(1).CrossProduct(Column(2)));
        /// <summary>The largest length of the three axis columns (the factor of a uniform scaling).</summary>
        internal double GetScale() => Math.Max(Column(0).Length, Math.Max(Column(1).Length, Column(2).Length));
        internal bool IsIdentity { get { var m = this; return Enumerable.Range(0, 16).All(i => Math.Abs(m[i / 4, i % 4] - (i % 5 == 0 ? 1 : 0)) < 1e-12); } }
        internal static Matrix3d Mirroring(Plane plane)
        {
            var n = plane.Normal; var o = plane.PointOnPlane.GetAsVector();
            Vector3d Img(Vector3d v) => v.Subtract(n * (2 * v.DotProduct(n)));
            return Affine(Img(Vector3d.XAxis), Img(Vector3d.YAxis), Img(Vector3d.ZAxis), n * (2 * o.DotProduct(n)));
        }
        /// <summary>From the plane with this normal through the origin (arbitrary-axis X) to the world.</summary>
        internal static Matrix3d PlaneToWorld(Vector3d normal) => PlaneToWorld(new Plane(Point3d.Origin, normal));
        internal static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();
        internal static Matrix3d WorldToPlane(Plane plane) => PlaneToWorld(plane).Inverse();
        /// <summary>Maps the "from" coordinate system onto the "to" one.</summary>
        internal static Matrix3d AlignCoordinateSystem(Point3d fromOrigin, Vector3d fromXAxis, Vector3d fromYAxis, Vector3d fromZAxis,
            Point3d toOrigin, Vector3d toXAxis, Vector3d toYAxis, Vector3d toZAxis) =>
            Affine(toXAxis, toYAxis, toZAxis, toOrigin.GetAsVector()) * Affine(fromXAxis, fromYAxis, fromZAxis, fromOrigin.GetAsVector()).Inverse();
        /// <summary>The matrix whose columns are x, y, z and translation t.</summary>
        internal static Matrix3d Affine(Vector3d x, Vector3d y, Vector3d z, Vector3d t) => new Matrix3d(new[] {
            x.X, y.X, z.X, t.X, x.Y, y.Y, z.Y, t.Y, x.Z, y.Z, z.Z, t.Z, 0, 0, 0, 1 });
        private static Matrix3d About(Matrix3d m, Point3d c) =>
            Displacement(c.GetAsVector()) * m * Displacement(-c.GetAsVector());
    }
}
