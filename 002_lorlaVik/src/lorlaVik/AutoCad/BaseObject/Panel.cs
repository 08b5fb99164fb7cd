/*
 * Wraps a block reference as a panel. It reads width, height, W1 and W2 from the block and
 * precomputes world points and directions from the block's local axes. Each point is built in
 * block coordinates and then moved to world coordinates by BlockTransform.
 */
namespace lorlaVik.AutoCad.BaseObject;

public class Panel: Insert
{
    public bool PositionIsMidPoint = false;
    public Panel Section;
    
    public double Width { get; set; }
    public double Height { get; set; }
    public double Elevation { get; set; }
    public Point3d MidPoint = Point3d.Origin;
    public Point3d EndPoint = Point3d.Origin;
    public Point3d EndPointUp = Point3d.Origin;
    public Point3d StartPoint = Point3d.Origin;
    public Point3d Pup50 = Point3d.Origin;
    public Point3d Pdown50 = Point3d.Origin;
    public Vector3d Normal;
    public Vector3d NormalUp;
    public bool isReversed = false;
    public string PanelName= "CVV";
    private double W1 { get; set; }
    private double W2 { get; set; }
    public Point3d W1p = Point3d.Origin;
    public Point3d W2p = Point3d.Origin;
    
    public Panel() : base()
    {
        
    }
    public Panel(BlockReference br) : base(br)
    {
        StartPoint = Position;
        // Width and Height take the largest value among their alternative property names, so
        // whichever name the block defines wins over smaller values.
        Width = new double[]{ br.DoubleProperty("Width"),br.DoubleProperty("WN"), br.DoubleProperty("W") }.Max();
        Height = new double[]{ br.DoubleProperty("Height"), br.DoubleProperty("H") }.Max();
        W1 = br.DoubleProperty("W1");
        W2 = br.DoubleProperty("W2");
        W1p = Point3d.Origin.Move(x: W1).TransformBy(BlockTransform);
        W2p = Point3d.Origin.Move(x: W2).TransformBy(BlockTransform);
        // Pup50 and Pdown50 start from their Origin initializers, which run before this body, so
        // they become local (0,±50).
        Pup50 = Pup50.Move(y: 50).TransformBy(BlockTransform);
        Pdown50 = Pdown50.Move(y: -50).TransformBy(BlockTransform);
        // EndPoint is local (Width,0): for an unrotated block at (100,0) with Width 600, it is
        // (700,0), MidPoint is (400,0) and Normal is (1,0,0).
        EndPoint = Point3d.Origin.Move(x:Width).TransformBy(BlockTransform);
        MidPoint = EndPoint.MidPointTo(Position);
        Normal = Position.GetVectorTo(EndPoint).GetNormal();
        EndPointUp = Point3d.Origin.Move(y: Height).TransformBy(BlockTransform);
        NormalUp = Position.GetVectorTo(EndPointUp).GetNormal(); 
    }
   

}
