/*
 * Holds an entity's layer name and its extended-data buffer.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace lorlaVik.AutoCad.BaseObject
{
    public class Ent3d
    {
        public string Layer { get; set; }
        public ResultBuffer Xdata { get; set; }
    }
}
