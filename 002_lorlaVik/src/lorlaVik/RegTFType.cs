/*
 * Lists four two-state formats: YesNo, TrueFalse, N01, CoKhong.
 */
namespace lorlaVik
{
    public enum RegTFType
    {
        YesNo = 0,
        TrueFalse = 1,
        N01 = 2,
        CoKhong = 3
    }
}
