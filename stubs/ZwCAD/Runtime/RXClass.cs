// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.Runtime): RXClass.
// Members that no job reaches throw NotImplementedException.

namespace ZwSoft.ZwCAD.Runtime
{
    public partial class RXClass : RXObject
    {
        private readonly string dxfName, name;
        protected internal RXClass() { }
        internal RXClass(string dxfName, string name) { this.dxfName = dxfName; this.name = name; }
        /// <summary>The class of an object: its DXF name and its AcDb class name (AcDbLine, AcDbAttributeDefinition...).</summary>
        internal static RXClass Of(DBObject o)
        {
            string n = o.GetType().Name;
            if (n.StartsWith("DB")) n = n.Substring(2);
            return new RXClass(o.DxfName, "AcDb" + n);
        }
        /// <summary>The class of a database type, read from an instance made through its parameterless constructor.</summary>
        public static RXClass GetClass(Type type) { return Of((DBObject)Activator.CreateInstance(type, true)); }
        public string DxfName => dxfName;
        public string Name => name;
    }
}
