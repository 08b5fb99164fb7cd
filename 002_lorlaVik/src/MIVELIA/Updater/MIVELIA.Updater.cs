namespace MIVELIA.Updater
{
    //
    // Summary:
    //     Tần suất kiểm tra cập nhật.
    public enum UpdateCheckFrequency
    {
        //
        // Summary:
        //     Luôn luôn kiểm tra mỗi lần mở.
        Always = 0,
        //
        // Summary:
        //     Hàng ngày.
        Daily = 1,
        //
        // Summary:
        //     Hàng tuần.
        Weekly = 2,
        //
        // Summary:
        //     Hàng tháng.
        Monthly = 3,
        //
        // Summary:
        //     Hàng năm.
        Yearly = 4,
        //
        // Summary:
        //     Chỉ khi người dùng bấm Kiểm tra.
        OnDemand = 5,
        //
        // Summary:
        //     Tắt — không bao giờ tự chạy.
        Never = 6
    }
}
