// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): SymbolUtilityServices.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class SymbolUtilityServices
    {
        protected internal SymbolUtilityServices() { }
        public static ObjectId GetBlockModelSpaceId(Database db) { return ((BlockTable)db.BlockTableId.Target)["*Model_Space"]; }
        /// <summary>Refuses an empty name or one holding a character the CAD forbids in symbol names.</summary>
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrWhiteSpace(name) || name.IndexOfAny("<>/\\\":;?*,=`".ToCharArray()) >= 0 || (!allowVerticalBar && name.Contains("|")))
                throw new Runtime.Exception(ErrorStatus.InvalidInput);
        }
    }
}
