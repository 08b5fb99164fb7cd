/*
 * Holds the plugin's fixed identifiers and picks interface text by language: Vie reads the
 * Language value under kpath, defaulting to ENG, and T returns the Vietnamese string only when
 * that value equals VIE, case ignored.
 */
using lorlaVik;
using System;

namespace TraceBoundary
{
    public static class Defs
    {
        public const string ShortCut = "TBTP";
        public const string Caption = "Quick Trace Boundary | Sample CAD Tools";
        public const string kpath = "MIVELIA\\LTARC\\";
        public static string AppName { get; internal set; }

        public static bool Vie()
        {
            return string.Equals(lorlaVik.Regs.Get(kpath, "Language", "ENG", lorlaVik.RegTFType.YesNo), "VIE", StringComparison.OrdinalIgnoreCase);
        }
        public static string T(string vi, string en)
        {
            return Vie() ? vi : en;
        }
    }
}
