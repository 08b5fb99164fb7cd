// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): SymbolUtilityServices.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial class SymbolUtilityServices
    {
        protected internal SymbolUtilityServices() { }
        public static ObjectId GetBlockModelSpaceId(Database db) { throw new NotImplementedException(); }
        public static void ValidateSymbolName(string name, bool allowVerticalBar) { throw new NotImplementedException(); }
    }
}
