/*
 * Subclass of Cv3d that adds no members of its own.
 */
namespace lorlaVik.AutoCad.BaseObject;

public class Pl3d: Cv3d
{

    public Pl3d() : base()
    {
    }
}
