/*
 * Declares two logic-free enums. TBType has six members starting at Block, and ExtentsAlign has
 * nine alignment positions.
 */
namespace lorlaVik.AutoCad
{
    public enum TBType
    {
        //
        // Summary:
        //     Block.
        Block = 0,
        TextStyle = 1,
        DimStyle = 2,
        Layer = 3,
        LineType = 4,
        MLineStyle = 5
    }
    public enum ExtentsAlign
    {
        MiddleLeft = 0,
        MiddleRight = 1,
        MiddleCenter = 2,
        BottomLeft = 3,
        BottomCenter = 4,
        BottomRight = 5,
        TopLeft = 6,
        TopRight = 7,
        TopCenter = 8
    }
}
