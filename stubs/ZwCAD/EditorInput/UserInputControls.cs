// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): UserInputControls.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.EditorInput
{
    public enum UserInputControls { Accept3dCoordinates, NoZeroResponseAccepted, NullResponseAccepted, UseBasePointElevation }
}
