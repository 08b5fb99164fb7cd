// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): UserInputControls.
// The values are bit flags as in the CAD's API.

namespace ZwSoft.ZwCAD.EditorInput
{
    [Flags]
    public enum UserInputControls { NullResponseAccepted = 2, NoZeroResponseAccepted = 32, Accept3dCoordinates = 128, UseBasePointElevation = 16384 }
}
