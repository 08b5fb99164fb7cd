// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.DatabaseServices): Handle.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public partial struct Handle
    {
        private readonly long value;
        public Handle(long value) : this() { this.value = value; }
        /// <summary>Hexadecimal, upper case, as the CAD writes handles.</summary>
        public override string ToString() { return value.ToString("X"); }
        public long Value => value;
    }
}
