/*
 * Holds the trace options shown in the ribbon and settings and stores each one as a registry value
 * under one subkey. Load reads every value with a default, and Save writes the same keys back.
 * ToSettings maps the engine-related fields into TraceSettings, and EngineSignature builds the
 * string TracerCache uses in its key. Booleans are stored as ints 0 or 1, doubles as round-trip
 * invariant strings, and enums as raw ints.
 */
using System;
using System.Globalization;
using MIVELIA.TraceBoundary;
using lorlaVik;

namespace TraceBoundary
{
    /// <summary>Options ribbon hiển thị. Lưu registry qua lorlaVik.Regs.</summary>
    public sealed class TbTraceOptions
    {
        /// <summary>
        /// Cast from a stored int with no range check. ToString names only the value 0 specially.
        /// </summary>
        public TraceEngineKind Engine;
        public bool Nested;
        public bool AutoGap;
        public double MergeTol;
        public double Extend;
        public double SliverWidth;
        public double SliverArea;
        public OpenEndMarkKind MarkKind;
        public bool OutHatch;
        public bool OutLabel;
        public double LabelHeight;

        /// <summary>
        /// Every key read or written by this class sits under this subkey.
        /// </summary>
        static string K => @"MIVELIA\SYVAREX\";
        /// <summary>
        /// Any stored nonzero int reads as true.
        /// </summary>
        static bool GetB(string key, bool def) => lorlaVik.Regs.Get<int>(K, key, def ? 1 : 0) != 0;
        static void SetB(string key, bool v) => lorlaVik.Regs.Set<int>(K, key, v ? 1 : 0);
        static double GetD(string key, double def)
        {
            // The default is passed as round-trip "R" invariant text, so a value such as 0.01
            // keeps its exact bits.
            string s = lorlaVik.Regs.Get<string>(K, key, def.ToString("R", CultureInfo.InvariantCulture));
            double v;
            // Invariant parsing is tried first. If it fails, current-culture parsing accepts text
            // such as "0,5" under a comma-decimal culture, giving 0.5.
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return v;
            if (double.TryParse(s, NumberStyles.Float, CultureInfo.CurrentCulture, out v)) return v;
            return def; // đừng "gieo" lại giá trị rỗng/rác vào registry
        }
        static void SetD(string key, double v) => lorlaVik.Regs.Set<string>(K, key, v.ToString("R", CultureInfo.InvariantCulture));

        public static TbTraceOptions Load()
        {
            // The new instance starts with its field initializers. If a read throws partway, the
            // fields already read keep their values and the rest keep their defaults. Fields with
            // no initializer keep 0 or false.
            var o = new TbTraceOptions();
            try
            {
                // The stored int becomes the enum with no validation.
                o.Engine = (TraceEngineKind)lorlaVik.Regs.Get<int>(K, "TraceEngine", 0);
                o.Islands = GetB("TraceIslands", true);
                o.Nested = GetB("TraceNested", false);
                o.Gap = GetD("TBDistance", 0.01);
                o.AutoGap = GetB("TraceAutoGap", false);
                o.BridgeEnds = GetB("TraceBridgeEnds", true);
                o.MergeTol = GetD("TraceMergeTol", 0.0);
                o.Extend = GetD("TraceExtend", 0.0);
                o.SliverFilter = GetB("TraceSliver", true);   // mặc định: bật -> bỏ mảnh vụn nội suy
                o.SliverWidth = GetD("TraceSliverWidth", 0.0); // 0 = theo khe hở
                o.SliverArea = GetD("TraceSliverArea", 0.0);
                o.MarkKind = (OpenEndMarkKind)lorlaVik.Regs.Get<int>(K, "TraceMarkKind", 0);
                o.HintOpenEnds = GetB("TraceHintOpen", true);
                o.OutHatch = GetB("TraceHatch", false);
                o.HatchPattern = lorlaVik.Regs.Get<string>(K, "TraceHatchPattern", "SOLID");
                o.OutLabel = GetB("TraceLabel", false);
                o.LabelHeight = GetD("TraceLabelHeight", 0.0);
                o.LabelDecimals = lorlaVik.Regs.Get<int>(K, "TraceLabelDec", 2);
                o.Cache = GetB("TraceCache", true);
                o.Parallel = GetB("TraceParallel", true);
            }
            catch { /* giá trị mặc định nếu không đọc được */ }
            // A blank or missing pattern falls back to SOLID, even when a blank one was stored.
            if (string.IsNullOrWhiteSpace(o.HatchPattern)) o.HatchPattern = "SOLID";
            // Clamped to 0..6, so a stored 9 becomes 6 and -1 becomes 0.
            o.LabelDecimals = Math.Max(0, Math.Min(6, o.LabelDecimals));
            // Loading also sets the static TraceText language to match the UI language.
            TraceText.English = !Defs.Vie();
            return o;
        }
        public void Save()
        {
            // Writes the same keys Load reads. LabelDecimals is saved unclamped, and the next Load
            // clamps it.
            lorlaVik.Regs.Set<int>(K, "TraceEngine", (int)Engine);
            SetB("TraceIslands", Islands); SetB("TraceNested", Nested);
            SetD("TBDistance", Gap); SetB("TraceAutoGap", AutoGap);
            SetB("TraceBridgeEnds", BridgeEnds);
            SetD("TraceMergeTol", MergeTol); SetD("TraceExtend", Extend);
            SetB("TraceSliver", SliverFilter); SetD("TraceSliverWidth", SliverWidth);
            SetD("TraceSliverArea", SliverArea);
            lorlaVik.Regs.Set<int>(K, "TraceMarkKind", (int)MarkKind);
            SetB("TraceHintOpen", HintOpenEnds); SetB("TraceHatch", OutHatch);
            // A null pattern is stored as SOLID.
            lorlaVik.Regs.Set<string>(K, "TraceHatchPattern", HatchPattern ?? "SOLID");
            SetB("TraceLabel", OutLabel); SetD("TraceLabelHeight", LabelHeight);
            lorlaVik.Regs.Set<int>(K, "TraceLabelDec", LabelDecimals);
            SetB("TraceCache", Cache);
            SetB("TraceParallel", Parallel);
        }
        public TraceSettings ToSettings()
        {
            // Sets a static threshold for every later trace. When Parallel is off, int.MaxValue
            // means no size reaches it.
            PlanarGraph.ParallelThreshold = Parallel ? 20000 : int.MaxValue;
            // MinFaceWidth is 0 with the filter off. With the filter on it is SliverWidth if above
            // 0, for example 0.5, or -1 when SliverWidth is 0. Islands true maps to AsBoundaries
            // and false maps to AsHoles.
            return new TraceSettings
            {
                Islands = Islands ? IslandMode.AsBoundaries : IslandMode.AsHoles,
                Nested = Nested,
                GapTolerance = Gap,
                ExtendDistance = Extend,
                BridgeEndsOnly = BridgeEnds,
                MergeTolerance = MergeTol,
                MinFaceWidth = SliverFilter ? (SliverWidth > 0 ? SliverWidth : -1) : 0,
                MinFaceArea = SliverFilter ? SliverArea : 0,
            };
        }
        /// <summary>
        /// These defaults match the ones Load passes, so a fresh instance and a failed read agree.
        /// </summary>
        public bool Islands = true;
        public double Gap = 0.01;
        public bool BridgeEnds = true;  // mặc định: chỉ nối tại đầu mút
        public bool SliverFilter = true;  // mặc định: bỏ mảnh vụn nội suy
        public bool HintOpenEnds = true;
        public string HatchPattern = "SOLID";
        public int LabelDecimals = 2;
        public bool Cache = true;
        public bool Parallel = true;

        /// <summary>Chữ ký cấu hình engine — dùng làm khóa cache.</summary>
        public string EngineSignature() => string.Join("|",
            Islands, Nested,
            Gap.ToString("R", CultureInfo.InvariantCulture), AutoGap,
            BridgeEnds, MergeTol.ToString("R", CultureInfo.InvariantCulture),
            Extend.ToString("R", CultureInfo.InvariantCulture), SliverFilter,
            SliverWidth.ToString("R", CultureInfo.InvariantCulture),
            SliverArea.ToString("R", CultureInfo.InvariantCulture));

        /// <summary>
        /// Language follows Defs.Vie(), the same flag Load uses for TraceText.
        /// </summary>
        public override string ToString()
        {
            if (Defs.Vie()) return ToStringVi();
            else return ToStringEn();
            
        }
        /// <summary>
        /// Engine 0 shows MIVELIA and any other value shows Editor. Gap and Extend use the current
        /// culture, while SliverWidth uses the invariant culture.
        /// </summary>
        private string ToStringEn() => "Tracer=" + ((int)Engine == 0 ? "MIVELIA" : "Editor") +
              ", Islands=" + (Islands ? "Yes" : "No") +
              ", " + string.Format("Nested={0}, Gap={1}{2}", Nested ? "Yes" : "No", Gap, AutoGap ? " (auto)" : "") +
                " " + (BridgeEnds ? "bridge at ends" : "merge all vertices") +
                (Extend > 0 ? string.Format(", Extend={0}", Extend) : "") +
                (SliverFilter ? ", Sliver filter=" + (SliverWidth > 0 ? SliverWidth.ToString(CultureInfo.InvariantCulture) : "by gap") : "") +
                (OutHatch ? ", Hatch=" + HatchPattern : "") +
                (OutLabel ? ", Area label" : "");
        /// <summary>
        /// Built the same way as ToStringEn, so the two summaries must be changed together. For
        /// example, with Extend 0 the Extend part is left out.
        /// </summary>
        private string ToStringVi() => "Bộ dò=" + ((int)Engine == 0 ? "MIVELIA" : "Editor") +
               ", Đảo=" + (Islands ? "Có" : "Không") +
               ", " + string.Format("Đường bao con={0}, Khe hở={1}{2}", Nested ? "Có" : "Không", Gap, AutoGap ? " (tự động)" : "") +
                " " + (BridgeEnds ? "nối tại đầu mút" : "gộp mọi đỉnh") +
                (Extend > 0 ? string.Format(", Kéo dài={0}", Extend) : "") +
                (SliverFilter ? ", Lọc mảnh vụn=" + (SliverWidth > 0 ? SliverWidth.ToString(CultureInfo.InvariantCulture) : "theo khe") : "") +
                (OutHatch ? ", Hatch=" + HatchPattern : "") +
                (OutLabel ? ", Nhãn diện tích" : "");
    }
}
