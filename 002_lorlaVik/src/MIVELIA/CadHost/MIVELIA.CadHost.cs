namespace MIVELIA.CadHost
{
    //
    // Summary:
    //     Phần mềm CAD đang chạy plugin.
    public enum CadKind
    {
        //
        // Summary:
        //     AutoCAD.
        AutoCAD = 0,
        //
        // Summary:
        //     ZWCAD.
        ZWCAD = 1,
        //
        // Summary:
        //     VinaCAD.
        VinaCAD = 2,
        //
        // Summary:
        //     GstarCAD.
        GstarCAD = 3,
        //
        // Summary:
        //     Không nhận ra.
        Other = 4
    }
}
