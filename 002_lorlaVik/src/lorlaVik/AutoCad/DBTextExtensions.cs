using ZwSoft.ZwCAD.DatabaseServices;

namespace lorlaVik.AutoCad
{
    /// <summary>
    /// Size of a text from its extents; a text without extents measures 0.
    /// </summary>
    public static class DBTextExtensions
    {
        public static double ExtendWidth(this DBText text)
        {
            var e = text.Bounds;
            return e.HasValue ? e.Value.MaxPoint.X - e.Value.MinPoint.X : 0;
        }

        public static double ExtendHeight(this DBText text)
        {
            var e = text.Bounds;
            return e.HasValue ? e.Value.MaxPoint.Y - e.Value.MinPoint.Y : 0;
        }
    }
}
