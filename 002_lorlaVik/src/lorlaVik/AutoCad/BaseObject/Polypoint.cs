/*
 * Stores a curve's exploded pieces as point lists: lines give start and end, arcs add the
 * MidPoint(0.5) point between them for three points, and any other piece keeps only its start and
 * end.
 */
namespace lorlaVik.AutoCad.BaseObject;

public class Polypoint
{
    public List<List<Point3d>> Coordinates { get; set; }
    public Polypoint(Curve cv) 
    {
        var lns = new List<List<Point3d>>();
        foreach (var ex in cv.Explode<Curve>())
        {
            if (ex is Line l) 
            {
                lns.Add(new List<Point3d>() { l.StartPoint, l.EndPoint });
            }
            else if (ex is Arc ar)
            {
                lns.Add(new List<Point3d>() { ar.StartPoint,ar.MidPoint(0.5), ar.EndPoint });
                
            }
            else 
            {
                lns.Add(new List<Point3d>() { ex.StartPoint, ex.EndPoint });
            }
            
        }
        Coordinates = lns;

    }
}
