/*
 * Rescales a group of entities about Position and remembers the scale already applied.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad.Debug { 
public class EntsTransform
{
    public List<Entity> Entities=new List<Entity>();
    public Point3d Position = Point3d.Origin;
    public Point3d Centroid = Point3d.Origin;
    public Point3d Direction = Point3d.Origin;
    public double Scaled=1;
    public MarkupHow MarkupHow = MarkupHow.Unknown;

    public void Scale(double newscale)
    {
        // Tiny, zero and negative scales are ignored, so Scaled never becomes a zero divisor.
        if (newscale < 0.0000000001) return;
        foreach (var e in Entities)
            e.TransformBy(Matrix3d.Scaling(newscale / Scaled, Position));
        Scaled = newscale;
    }

}
}
