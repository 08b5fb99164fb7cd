using System.Drawing;

namespace lorlaVik.AutoCad.Debug
{
    //
    // Summary:
    //     Khi nào thì tự động xóa.
    public enum ClearWhen
    {
        /// <summary>
        /// AnyCommand is zero, so an unset field clears on any command.
        /// </summary>
        AnyCommand = 0,
        Regen = 1,
        Specify = 2
    }
    public enum MarkupHow
    {
        Rectangle = 0,
        //
        // Summary:
        //     đám mây.
        Cloud = 1,
        RoundRectangle = 2,
        //
        // Summary:
        //     tô sáng.
        Highlight = 3,
        Offset = 4,
        //
        // Summary:
        //     mũi tên dẫn chỉ.
        Leader = 5,
        Center = 6,
        /// <summary>
        /// Unknown, value 7, comes after every named markup style.
        /// </summary>
        Unknown = 7
    }
}
