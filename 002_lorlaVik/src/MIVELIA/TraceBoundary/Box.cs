using System;

namespace MIVELIA.TraceBoundary
{
    /// <summary>
    /// Axis-aligned box, a mutable struct: callers copy it, Add to the copy, and write it back.
    /// A flat or point box is not empty; only Empty (min above max) is.
    /// </summary>
    public struct Box
    {
        public double MinX, MinY, MaxX, MaxY;

        public Box(double minX, double minY, double maxX, double maxY)
        {
            MinX = minX;
            MinY = minY;
            MaxX = maxX;
            MaxY = maxY;
        }

        /// <summary>
        /// Inverted box (+inf mins, -inf maxes), so the first Add sets it to that point or box.
        /// </summary>
        public static Box Empty
        {
            get { return new Box(double.PositiveInfinity, double.PositiveInfinity, double.NegativeInfinity, double.NegativeInfinity); }
        }
        public bool IsEmpty { get { return MinX > MaxX || MinY > MaxY; } }
        public double Width { get { return MaxX - MinX; } }
        public double Height { get { return MaxY - MinY; } }
        /// <summary>
        /// Larger side, the scale of the drawing the engine derives its tolerance from.
        /// </summary>
        public double Size { get { return Math.Max(Width, Height); } }
        public Vec2 Center { get { return new Vec2(0.5 * (MinX + MaxX), 0.5 * (MinY + MaxY)); } }

        public void Add(Vec2 p)
        {
            if (p.X < MinX) MinX = p.X;
            if (p.Y < MinY) MinY = p.Y;
            if (p.X > MaxX) MaxX = p.X;
            if (p.Y > MaxY) MaxY = p.Y;
        }
        /// <summary>
        /// Grows to cover b; an empty b changes nothing, since its inverted bounds never win.
        /// </summary>
        public void Add(Box b)
        {
            if (b.MinX < MinX) MinX = b.MinX;
            if (b.MinY < MinY) MinY = b.MinY;
            if (b.MaxX > MaxX) MaxX = b.MaxX;
            if (b.MaxY > MaxY) MaxY = b.MaxY;
        }
        /// <summary>
        /// New box grown by d on every side; this one is left as it is.
        /// </summary>
        public Box Inflate(double d) { return new Box(MinX - d, MinY - d, MaxX + d, MaxY + d); }
        /// <summary>
        /// Overlap test; boxes that only touch count as intersecting.
        /// </summary>
        public bool Intersects(Box o)
        {
            return o.MinX <= MaxX && o.MaxX >= MinX && o.MinY <= MaxY && o.MaxY >= MinY;
        }
        /// <summary>
        /// True when p lies inside or on the border.
        /// </summary>
        public bool Contains(Vec2 p)
        {
            return p.X >= MinX && p.X <= MaxX && p.Y >= MinY && p.Y <= MaxY;
        }
        /// <summary>
        /// True when inner lies inside with more than margin to spare on every side.
        /// </summary>
        public bool ContainsStrict(Box inner, double margin)
        {
            return inner.MinX > MinX + margin && inner.MinY > MinY + margin
                && inner.MaxX < MaxX - margin && inner.MaxY < MaxY - margin;
        }
    }
}
