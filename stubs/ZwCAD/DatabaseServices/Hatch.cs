// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Hatch.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class Hatch : Entity
    {
        public Hatch() { }
        public HatchLoop GetLoopAt(int loopIndex) { throw new NotImplementedException(); }
        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds) { throw new NotImplementedException(); }
        public void AppendLoop(HatchLoopTypes loopType, Point2dCollection vertices, DoubleCollection bulges) { throw new NotImplementedException(); }
        public void EvaluateHatch(bool underEstimateNumLines) { throw new NotImplementedException(); }
        public void SetHatchPattern(HatchPatternType patType, string patName) { throw new NotImplementedException(); }
        public bool Associative { get; set; }
        public double Area => throw new NotImplementedException();
        public double PatternAngle { get; set; }
        public double PatternScale { get; set; }
        public double PatternSpace { get; set; }
        public HatchPatternType PatternType => throw new NotImplementedException();
        public int NumberOfLoops => throw new NotImplementedException();
        public string PatternName => throw new NotImplementedException();
    }
}
