// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Geometry): NurbCurve2d.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Geometry
{
    /// <summary>A (rational) B-spline: degree, control points, knots and weights; fit data when built from fit points.</summary>
    public partial class NurbCurve2d : Curve2d
    {
        private int degree; private bool periodic;
        private List<Point2d> points = new List<Point2d>();
        private List<double> knots = new List<double>(), weights = new List<double>();
        protected internal NurbCurve2d() { }
        /// <summary>Weights may be empty (all 1).</summary>
        internal NurbCurve2d(int degree, IEnumerable<Point2d> controlPoints, IEnumerable<double> knots, IEnumerable<double> weights, bool periodic)
        {
            this.degree = degree; this.periodic = periodic;
            points = controlPoints.ToList(); this.knots = knots.ToList(); this.weights = (weights ?? new double[0]).ToList();
        }
        public bool HasFitData => FitData != null;
        public NurbCurve2dData DefinitionData => new NurbCurve2dData(degree, weights.Count > 0 && weights.Any(w => w != 1),
            new Point2dCollection(points), new KnotCollection(knots, 1e-10), new DoubleCollection(weights));
        public NurbCurve2dFitData FitData { get; internal set; }

        internal override double StartParameter => points.Count == 0 ? 0 : knots[degree];
        internal override double EndParameter => points.Count == 0 ? 1 : knots[points.Count];
        internal override double Period => periodic ? EndParameter - StartParameter : 0;
        internal override Point2d EvaluatePoint(double parameter)
        {
            // A curve built only from fit data has no control points. This stub then gives just
            // the first fit point at or before StartParameter, and the last fit point after it. A
            // real NURBS curve fitted to these points passes through all of them, and its
            // parameter range comes from computed knots rather than 0..1.
            if (points.Count == 0 && HasFitData) { var f = FitData.FitPoints; return parameter <= StartParameter ? f[0] : f[f.Count - 1]; }
            // de Boor on homogeneous points
            int p = degree, k = p;
            while (k < points.Count - 1 && parameter >= knots[k + 1]) k++;
            var d = Enumerable.Range(0, p + 1).Select(j =>
            {
                var q = points[j + k - p]; double w = weights.Count > 0 ? weights[j + k - p] : 1;
                return (x: q.X * w, y: q.Y * w, w);
            }).ToArray();
            for (int r = 1; r <= p; r++)
                for (int j = p; j >= r; j--)
                {
                    double den = knots[j + 1 + k - r] - knots[j + k - p], a = den == 0 ? 0 : (parameter - knots[j + k - p]) / den;
                    d[j] = ((1 - a) * d[j - 1].x + a * d[j].x, (1 - a) * d[j - 1].y + a * d[j].y, (1 - a) * d[j - 1].w + a * d[j].w);
                }
            return new Point2d(d[p].x / d[p].w, d[p].y / d[p].w);
        }
        internal override void ReverseParameter()
        {
            points.Reverse(); weights.Reverse();
            double s = knots.First() + knots.Last();
            knots = knots.Select(t => s - t).Reverse().ToList();
            if (FitData != null)
                FitData = new NurbCurve2dFitData(FitData.Degree, new Point2dCollection(Enumerable.Reverse(FitData.FitPoints.Items)), FitData.FitTolerance,
                    FitData.EndTangent.Negate(), FitData.StartTangent.Negate());
        }
    }
}
