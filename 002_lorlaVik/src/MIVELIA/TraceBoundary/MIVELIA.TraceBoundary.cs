namespace MIVELIA.TraceBoundary
{
    //
    // Summary:
    //     Kết quả đo khe hở tại một đầu chain: điểm mút đường + điểm gần nhất trên đường
    //     BR.
    public struct GapEnd
    {
        //
        // Summary:
        //     Điểm mút của đường.
        public Vec2 Point;
        //
        // Summary:
        //     Khoảng cách từ điểm mút đến điểm gần nhất trên đường BR.
        public double Distance;
        //
        // Summary:
        //     Điểm gần nhất trên đường BR.
        public Vec2 Nearest;
        /// <summary>
        /// GapEnd is a struct, so one read from a list is a copy. Changes to it must be written
        /// back.
        /// </summary>
        public int Source;
        public bool Overshoot;
    }

    //
    // Summary:
    //     Cách xử lý cụm khép kín.
    public enum IslandMode
    {
        //
        // Summary:
        //     Bỏ qua.
        Ignore = 0,
        //
        // Summary:
        //     Giữ như thường.
        Normal = 1,
        // Engine and option names: Easy skips the island search, as Ignore says; the Islands
        // option maps on to AsBoundaries (find islands) and off to AsHoles (none).
        Easy = Ignore,
        AsBoundaries = Normal,
        AsHoles = Easy
    }

    //
    // Summary:
    //     Một đầu mút còn hở.
    public struct OpenEnd
    {
        //
        // Summary:
        //     Chỉ số segment.
        public int Seg;
        //
        // Summary:
        //     True là đầu B. False là đầu A.
        public bool AtB;
        //
        // Summary:
        //     Tọa độ mút.
        public Vec2 P;
        /// <summary>
        /// Nearest here is a double, not a Vec2 as in GapEnd, so the two fields don't mix.
        /// </summary>
        public double Extension;
        public double Nearest;
    }
}
