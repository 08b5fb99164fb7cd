using System.Windows;
using System.Windows.Interop;

namespace TraceBoundary
{
    /// <summary>
    /// Transient is zero, so an unset field of this type holds Transient.
    /// </summary>
    public enum OpenEndMarkKind
    {
        //
        // Summary:
        //     Marker nổi chỉ trong phiên.
        Transient = 0,
        Entity = 1
    }

    //
    // Summary:
    //     Engine vẽ biên.
    public enum TraceEngineKind
    {
        //
        // Summary:
        //     Engine tự triển khai.
        Mivelia = 0,
        Editor = 1
    }
}
