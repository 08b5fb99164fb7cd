// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): CommandMethodAttribute.
// Marks a command method; the host program (zwcad.exe) reads GlobalName and Flags.

namespace ZwSoft.ZwCAD.Runtime
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public partial class CommandMethodAttribute : System.Attribute
    {
        protected internal CommandMethodAttribute() { }
        public CommandMethodAttribute(string globalName, CommandFlags flags) { GlobalName = globalName; Flags = flags; }
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }
        public string GlobalName { get; }
        public CommandFlags Flags { get; }
    }
}
