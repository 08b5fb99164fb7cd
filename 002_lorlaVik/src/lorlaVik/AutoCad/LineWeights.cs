/*
 * Turns a lineweight into an integer. It converts the trailing part of a LineWeight enum name, or
 * of a string read through Regs.Get, into a number. Names that fail the LineWeight check give 0.
 * AllLineWeight lists every enum name.
 */
using lorlaVik.AutoCad.BaseObject;
using System;
using System.Collections.Generic;

using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;

namespace lorlaVik.AutoCad
{

    public static class LineWeights
    {
        public static List<string> AllLineWeight => Enum.GetNames(typeof(LineWeight)).ToList();

        public static int GetLineWeightInteger(this LineWeight lws)
        {
            string lws2 = lws.ToString();
            if (lws2.Any("LineWeight"))
            {
                // For LineWeight025 the tail "025" becomes 25, while names such as ByLayer fall
                // through to 0.
                return lws2.Right(3).ToInt();
            }

            return 0;
        }

        public static int GetLineWeightInteger(this Profile p, string kpath, string kname)
        {
            string lws = Regs.Get(kpath, kname, LineWeight.LineWeight000.ToString(), RegTFType.YesNo);
            if (lws.Any("LineWeight"))
            {
                return lws.Right(3).ToInt();
            }

            return 0;
        }
    }
}
