/*
 * Class with no state and only an empty constructor.
 */
namespace lorlaVik.AutoCad.BaseObject;

public class Solid3ds
{

    public Solid3ds() 
    {
    }
}
