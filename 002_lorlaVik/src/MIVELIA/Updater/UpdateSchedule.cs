/*
 * Decides when an automatic update check is due and converts the stored frequency setting, with no
 * dependency on CAD or WPF. IsDue returns false for OnDemand and Never, uses the session check
 * time for Always, and uses the last recorded check plus NextDue for the calendar frequencies.
 * Parse turns the stored registry text into a frequency, and Label gives the bilingual display
 * text.
 */
using System;

namespace MIVELIA.Updater
{
    /// <summary>Chu kỳ tự kiểm tra cập nhật của MIVELIA. Mặc định là Luôn luôn (mỗi lần khởi động).</summary>
    public enum UpdateCheckFrequency
    {
        /// <summary>
        /// Parse accepts stored integers by position (Always 0 through Never 6), so reordering
        /// these members changes what stored numbers mean.
        /// </summary>
        Always,
        Daily,
        Weekly,
        Monthly,
        Yearly,
        OnDemand,
        Never,
    }

    /// <summary>Giữ lõi lịch tách khỏi CAD/WPF để kiểm tra ngày, tuần, tháng và năm mà không phải khởi động AutoCAD.</summary>
    public static class UpdateSchedule
    {
        public const UpdateCheckFrequency Default = UpdateCheckFrequency.Always;
        public static readonly TimeSpan AlwaysRepeat = TimeSpan.FromHours(24);

        public static bool IsDue(UpdateCheckFrequency frequency, DateTime? lastCheckUtc, DateTime? sessionCheckUtc, DateTime nowUtc)
        {
            if (frequency == UpdateCheckFrequency.OnDemand || frequency == UpdateCheckFrequency.Never)
                return false;
            if (frequency == UpdateCheckFrequency.Always)
            {
                // Thoát AutoCAD và mở lại sẽ kiểm tra lại; trong cùng phiên, giãn cách 24h.
                return !sessionCheckUtc.HasValue || Elapsed(sessionCheckUtc.Value, nowUtc, AlwaysRepeat);
            }
            // A calendar frequency with no recorded check is due at once.
            if (!lastCheckUtc.HasValue) return true;

            DateTime last = lastCheckUtc.Value;
            // A last check more than 5 minutes in the future makes the check due instead of
            // blocking it until that date.
            if (last > nowUtc.AddMinutes(5)) return true;  // đồng hồ/registry lỗi: đừng khóa cập nhật cả thời gian
            return nowUtc >= NextDue(frequency, last);
        }

        public static DateTime NextDue(UpdateCheckFrequency frequency, DateTime lastCheckUtc)
        {
            switch (frequency)
            {
                case UpdateCheckFrequency.Always:
                    return lastCheckUtc.Add(AlwaysRepeat);
                case UpdateCheckFrequency.Daily: return lastCheckUtc.AddDays(1);
                case UpdateCheckFrequency.Weekly: return lastCheckUtc.AddDays(7);
                // AddMonths clamps the day, so a check on 31 January is next due on the last day
                // of February.
                case UpdateCheckFrequency.Monthly: return lastCheckUtc.AddMonths(1);
                case UpdateCheckFrequency.Yearly: return lastCheckUtc.AddYears(1);
                // OnDemand, Never and undefined values give MaxValue, which is never reached.
                default: return DateTime.MaxValue;
            }
        }

        public static bool IsAutomatic(UpdateCheckFrequency frequency)
        {
            return frequency != UpdateCheckFrequency.OnDemand && frequency != UpdateCheckFrequency.Never;
        }

        public static UpdateCheckFrequency Parse(string stored, bool legacyAutoCheck)
        {
            if (!string.IsNullOrWhiteSpace(stored))
            {
                UpdateCheckFrequency parsed;
                string value = stored.Trim();
                // Numeric text is accepted, e.g. "3" gives Monthly, but an undefined number such
                // as "9" gives Default rather than the legacy fallback.
                if (int.TryParse(value, out int numeric))
                    return Enum.IsDefined(typeof(UpdateCheckFrequency), numeric)
                        ? (UpdateCheckFrequency)numeric
                        : Default;
                // Names match case-insensitively; IsDefined rejects results outside the declared
                // members.
                if (Enum.TryParse(value, true, out parsed) && Enum.IsDefined(typeof(UpdateCheckFrequency), parsed))
                    return parsed;
            }

            // Empty or unrecognised text falls back to the legacy flag: on gives Always, off gives
            // OnDemand.
            return legacyAutoCheck ? Default : UpdateCheckFrequency.OnDemand;
        }

        public static string Label(UpdateCheckFrequency f, bool vietnamese)
        {
            switch (f)
            {
                case UpdateCheckFrequency.Always:
                    return vietnamese ? "Luôn luôn (mỗi lần khởi động)" : "Always (every startup)";
                case UpdateCheckFrequency.Daily:
                    return vietnamese ? "Hàng ngày" : "Daily";
                case UpdateCheckFrequency.Weekly:
                    return vietnamese ? "Hàng tuần" : "Weekly";
                case UpdateCheckFrequency.Monthly:
                    return vietnamese ? "Hàng tháng" : "Monthly";
                case UpdateCheckFrequency.Yearly:
                    return vietnamese ? "Hàng năm" : "Yearly";
                case UpdateCheckFrequency.OnDemand:
                    return vietnamese ? "Khi có yêu cầu (chỉ khi bấm Kiểm tra ngay)" : "On demand (only when you click Check now)";
                // Never and any undefined value share this label.
                default:
                    return vietnamese ? "Không bao giờ" : "Never";
            }
        }

        private static bool Elapsed(DateTime fromUtc, DateTime nowUtc, TimeSpan span)
        {
            // A start more than 5 minutes in the future counts as elapsed, so a wrong clock cannot
            // postpone checks.
            return fromUtc > nowUtc.AddMinutes(5) || nowUtc - fromUtc >= span;
        }
    }
}
