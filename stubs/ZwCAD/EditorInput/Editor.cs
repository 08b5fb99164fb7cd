// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): Editor.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class Editor
    {
        protected internal Editor() { }
        public CommandResult CommandAsync(params object[] parameter) { throw new NotImplementedException(); }
        public DBObjectCollection TraceBoundary(Point3d seedPoint, bool detectIslands) { throw new NotImplementedException(); }
        public PromptDoubleResult GetAngle(PromptAngleOptions options) { throw new NotImplementedException(); }
        public PromptDoubleResult GetDistance(PromptDistanceOptions options) { throw new NotImplementedException(); }
        public PromptDoubleResult GetDouble(PromptDoubleOptions options) { throw new NotImplementedException(); }
        public PromptEntityResult GetEntity(PromptEntityOptions options) { throw new NotImplementedException(); }
        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options) { throw new NotImplementedException(); }
        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options) { throw new NotImplementedException(); }
        public PromptIntegerResult GetInteger(PromptIntegerOptions options) { throw new NotImplementedException(); }
        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options) { throw new NotImplementedException(); }
        public PromptNestedEntityResult GetNestedEntity(string message) { throw new NotImplementedException(); }
        public PromptPointResult GetCorner(string message, Point3d basePoint) { throw new NotImplementedException(); }
        public PromptPointResult GetPoint(PromptPointOptions options) { throw new NotImplementedException(); }
        public PromptPointResult GetPoint(string message) { throw new NotImplementedException(); }
        public PromptResult Drag(Jig jig) { throw new NotImplementedException(); }
        public PromptResult GetKeywords(PromptKeywordOptions options) { throw new NotImplementedException(); }
        public PromptResult GetString(PromptStringOptions options) { throw new NotImplementedException(); }
        public PromptSelectionResult GetSelection() { throw new NotImplementedException(); }
        public PromptSelectionResult GetSelection(PromptSelectionOptions options, SelectionFilter filter) { throw new NotImplementedException(); }
        public PromptSelectionResult GetSelection(PromptSelectionOptions options) { throw new NotImplementedException(); }
        public PromptSelectionResult GetSelection(SelectionFilter filter) { throw new NotImplementedException(); }
        public PromptSelectionResult SelectAll() { throw new NotImplementedException(); }
        public PromptSelectionResult SelectAll(SelectionFilter filter) { throw new NotImplementedException(); }
        public PromptSelectionResult SelectCrossingPolygon(Point3dCollection polygon, SelectionFilter filter) { throw new NotImplementedException(); }
        public PromptSelectionResult SelectCrossingWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) { throw new NotImplementedException(); }
        public PromptSelectionResult SelectImplied() { throw new NotImplementedException(); }
        public PromptSelectionResult SelectLast() { throw new NotImplementedException(); }
        public PromptSelectionResult SelectWindow(Point3d pt1, Point3d pt2, SelectionFilter filter) { throw new NotImplementedException(); }
        public void Command(params object[] parameter) { throw new NotImplementedException(); }
        public void Regen() { throw new NotImplementedException(); }
        public void SetCurrentView(ViewTableRecord value) { throw new NotImplementedException(); }
        public void SetImpliedSelection(ObjectId[] selectedObjects) { throw new NotImplementedException(); }
        public void UpdateScreen() { throw new NotImplementedException(); }
        public void WriteMessage(string message, params object[] parameter) { throw new NotImplementedException(); }
        public void WriteMessage(string message) { throw new NotImplementedException(); }
        public Matrix3d CurrentUserCoordinateSystem { get; set; }
    }
}
