// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): CommandMethodAttribute.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public partial class CommandMethodAttribute : System.Attribute
    {
        protected internal CommandMethodAttribute() { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) { }
        public CommandMethodAttribute(string globalName) { }
    }
}
