// Stand-in for the ZwCAD .NET API (ZwSoft.ZwCAD.EditorInput): Editor.
// Prompts read the typed input of the command line (CommandLine: the host's standard input) and
// echo prompt and answer. Members that no job reaches throw NotImplementedException.
using System.Globalization;

namespace ZwSoft.ZwCAD.EditorInput
{
    public partial class Editor
    {
        private const string CancelWord = "*Cancel*";
        private readonly Document document;
        private Matrix3d? ucs;
        protected internal Editor() { }
        internal Editor(Document document) { this.document = document; }

        private Database Db => document?.Database ?? HostApplicationServices.WorkingDatabase;

        /// <summary>
        /// Runs the command at once and returns a new CommandResult, where ZwCAD returns an
        /// awaitable result that completes only after the command has ended in the drawing editor.
        /// </summary>
        public CommandResult CommandAsync(params object[] parameter)
        {
            Command(parameter);
            return new CommandResult();
        }

        /// <summary>Runs a command by name, its further arguments answering its prompts first.</summary>
        public void Command(params object[] parameter)
        {
            if (parameter == null || parameter.Length == 0) return;
            int n = CommandLine.Push(parameter.Skip(1).Select(Token));
            if (!CommandLine.Execute(Token(parameter[0]))) CommandLine.Drop(n);
        }

        public PromptDoubleResult GetAngle(PromptAngleOptions options) =>
            AskAngle(options.Message, options.Keywords, options.AllowNone, options.AllowZero, options.UseDefaultValue,
                options.DefaultValue, options.UseBasePoint, options.BasePoint);

        public PromptDoubleResult GetDistance(PromptDistanceOptions options) =>
            AskNumber(options, options.DefaultValue, "Requires numeric distance or two points.", a =>
            {
                if (Number(a) is double d) return d;
                if (!TryPoint(a, out Point3d p)) return null;
                if (options.UseBasePoint) return p.DistanceTo(options.BasePoint);
                PromptPointResult second = AskPoint("Specify second point", null, false, true, p);
                return second.Status == PromptStatus.OK ? p.DistanceTo(second.Value) : (double?)null;
            });

        public PromptDoubleResult GetDouble(PromptDoubleOptions options) =>
            AskNumber(options, options.DefaultValue, "Requires numeric value.", Number);

        public PromptIntegerResult GetInteger(PromptIntegerOptions options)
        {
            PromptDoubleResult r = AskNumber(options, options.DefaultValue, "Requires an integer value.",
                a => int.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : (double?)null,
                options.LowerLimit, options.UpperLimit);
            return new PromptIntegerResult { Status = r.Status, StringResult = r.StringResult, Value = (int)r.Value };
        }

        public PromptEntityResult GetEntity(PromptEntityOptions options) =>
            Pick(new PromptEntityResult(), options.Message, options.Keywords, false, options);

        /// <summary>
        /// Both file prompts throw NotImplementedException in this stub, unlike ZwCAD, which asks
        /// for a file name on the command line or in a dialog.
        /// </summary>
        public PromptFileNameResult GetFileNameForOpen(PromptOpenFileOptions options) { throw new NotImplementedException(); }
        public PromptFileNameResult GetFileNameForSave(PromptSaveFileOptions options) { throw new NotImplementedException(); }

        /// <summary>As GetEntity: the stand-in picks top-level entities only.</summary>
        public PromptNestedEntityResult GetNestedEntity(PromptNestedEntityOptions options) =>
            (PromptNestedEntityResult)Pick(new PromptNestedEntityResult(), options.Message, options.Keywords, options.AllowNone, null);

        public PromptNestedEntityResult GetNestedEntity(string message) => GetNestedEntity(new PromptNestedEntityOptions(message));

        public PromptPointResult GetCorner(string message, Point3d basePoint) => AskPoint(message, null, false, true, basePoint);

        public PromptPointResult GetPoint(PromptPointOptions options) =>
            AskPoint(options.Message, options.Keywords, options.AllowNone, options.UseBasePoint, options.BasePoint);

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        /// <summary>Asks the jig's Sampler once (one input point) and draws the jig once when it took a point.</summary>
        public PromptResult Drag(Jig jig)
        {
            var jp = new JigPrompts(this);
            // Only a DrawJig gets through this cast; an EntityJig fails with InvalidCastException,
            // while ZwCAD drags both kinds and samples again at each cursor move until the input
            // ends.
            var dj = (DrawJig)jig;
            SamplerStatus s = dj.Sample(jp);
            PromptResult r = jp.Last ?? new PromptResult { Status = PromptStatus.Error };
            if (r.Status == PromptStatus.OK && s == SamplerStatus.OK)
                dj.Draw(new HostWorldDraw());
            return r;
        }

        /// <summary>Enter gives the default keyword, else None with AllowNone; a keyword gives OK and its global name.</summary>
        public PromptResult GetKeywords(PromptKeywordOptions options)
        {
            KeywordCollection kws = options.Keywords;
            Keyword def = string.IsNullOrEmpty(kws.Default) ? null : kws.Match(kws.Default);
            string chosen = null;
            PromptStatus st = Ask(Prompt(options.Message, kws, def?.DisplayName ?? NullIfEmpty(kws.Default)), kws, a =>
            {
                if (a.Length == 0 && !string.IsNullOrEmpty(kws.Default))
                {
                    chosen = def?.GlobalName ?? kws.Default;
                    return PromptStatus.OK;
                }
                if (a.Length == 0 && options.AllowNone) return PromptStatus.None;
                return Refuse("Invalid option keyword.");
            }, out string kw);
            if (st == PromptStatus.Keyword)
            {
                st = PromptStatus.OK;
                chosen = kw;
            }
            return new PromptResult { Status = st, StringResult = chosen };
        }

        /// <summary>Without AllowSpaces a space ends the answer, the rest answering the next prompt.</summary>
        public PromptResult GetString(PromptStringOptions options)
        {
            string def = options.UseDefaultValue ? NullIfEmpty(options.DefaultValue) : null;
            string a = CommandLine.Ask(Prompt(options.Message, null, def));
            if (a == null || a.Trim().Equals(CancelWord, StringComparison.OrdinalIgnoreCase))
                return Cancel(new PromptResult());
            if (!options.AllowSpaces)
            {
                a = a.Trim();
                int sp = a.IndexOf(' ');
                if (sp >= 0)
                {
                    CommandLine.Push(new[] { a.Substring(sp + 1).TrimStart() });
                    a = a.Substring(0, sp);
                }
            }
            if (a.Length == 0 && options.UseDefaultValue) a = options.DefaultValue ?? "";
            return new PromptResult { Status = PromptStatus.OK, StringResult = a };
        }

        /// <summary>
        /// Regen and UpdateScreen do nothing in this stub, while ZwCAD regenerates the drawing and
        /// refreshes the display.
        /// </summary>
        public void Regen() { }
        /// <summary>
        /// Throws NotImplementedException here, while ZwCAD makes the given view the current one.
        /// </summary>
        public void SetCurrentView(ViewTableRecord value) { throw new NotImplementedException(); }
        public void UpdateScreen() { }
        public void WriteMessage(string message, params object[] parameter) =>
            CommandLine.Write(parameter == null || parameter.Length == 0 ? message : string.Format(message, parameter));
        public void WriteMessage(string message) => CommandLine.Write(message);

        /// <summary>Identity until a command sets it.</summary>
        public Matrix3d CurrentUserCoordinateSystem { get => ucs ?? Matrix3d.Identity; set => ucs = value; }

        // ---- the prompts' common part ----

        internal PromptPointResult AskPoint(string message, KeywordCollection kws, bool allowNone, bool useBasePoint, Point3d basePoint)
        {
            Point3d p = default;
            PromptStatus st = Ask(Prompt(message, kws, null), kws, a =>
            {
                if (a.Length == 0) return allowNone ? PromptStatus.None : Refuse("Requires a point.");
                return TryPoint(a, out p) ? PromptStatus.OK : Refuse("Invalid point.");
            }, out string kw);
            return new PromptPointResult { Status = st, StringResult = kw, Value = p };
        }

        /// <summary>An angle typed in degrees, or given by two points (the first the base point when there is one); returned in radians.</summary>
        internal PromptDoubleResult AskAngle(string message, KeywordCollection kws, bool allowNone, bool allowZero,
            bool useDefault, double defaultValue, bool useBasePoint, Point3d basePoint)
        {
            double v = 0;
            PromptStatus st = Ask(Prompt(message, kws, useDefault ? Num(defaultValue * 180 / Math.PI) : null), kws, a =>
            {
                if (a.Length == 0)
                {
                    if (useDefault) { v = defaultValue; return PromptStatus.OK; }
                    return allowNone ? PromptStatus.None : Refuse("Requires valid numeric angle or two points.");
                }
                // Typed angles are always read as decimal degrees counted from the X axis,
                // whatever the drawing's angle units, base and direction, which ZwCAD's command
                // line honors.
                double? x = Number(a) * Math.PI / 180;
                if (x == null && TryPoint(a, out Point3d p))
                {
                    Point3d? from = useBasePoint ? basePoint : (Point3d?)null;
                    if (from == null)
                    {
                        PromptPointResult second = AskPoint("Specify second point", null, false, true, p);
                        if (second.Status == PromptStatus.OK) { from = p; p = second.Value; }
                    }
                    if (from is Point3d f)
                        x = (Math.Atan2(p.Y - f.Y, p.X - f.X) + 2 * Math.PI) % (2 * Math.PI);
                }
                if (x == null) return Refuse("Requires valid numeric angle or two points.");
                if (x == 0 && !allowZero) return Refuse("Value must be nonzero.");
                v = x.Value;
                return PromptStatus.OK;
            }, out string kw);
            return new PromptDoubleResult { Status = st, StringResult = kw, Value = v };
        }

        /// <summary>A number (read parses it); Enter gives the default with UseDefaultValue, else None with AllowNone; refused values are asked again.</summary>
        private PromptDoubleResult AskNumber(PromptNumericalOptions o, double defaultValue, string requires, Func<string, double?> read,
            double min = double.MinValue, double max = double.MaxValue)
        {
            double v = 0;
            PromptStatus st = Ask(Prompt(o.Message, o.Keywords, o.UseDefaultValue ? Num(defaultValue) : null), o.Keywords, a =>
            {
                if (a.Length == 0)
                {
                    if (o.UseDefaultValue) { v = defaultValue; return PromptStatus.OK; }
                    return o.AllowNone ? PromptStatus.None : Refuse(requires);
                }
                double? x = read(a);
                if (x == null) return Refuse(requires);
                if (x == 0 && !o.AllowZero) return Refuse("Value must be nonzero.");
                if (x < 0 && !o.AllowNegative) return Refuse("Value must be positive.");
                if (x < min || x > max) return Refuse("Value must be between " + Num(min) + " and " + Num(max) + ".");
                v = x.Value;
                return PromptStatus.OK;
            }, out string kw);
            return new PromptDoubleResult { Status = st, StringResult = kw, Value = v };
        }

        /// <summary>
        /// Asks until an answer fits: *Cancel* (or the end of input) gives Cancel, a keyword gives
        /// Keyword and its global name, anything else goes to parse, which returns the status or
        /// null after saying why the answer is refused.
        /// </summary>
        private static PromptStatus Ask(string prompt, KeywordCollection kws, Func<string, PromptStatus?> parse, out string keyword)
        {
            keyword = null;
            while (true)
            {
                string a = CommandLine.Ask(prompt);
                if (a == null || a.Trim().Equals(CancelWord, StringComparison.OrdinalIgnoreCase))
                {
                    CommandLine.Cancelled = true;
                    return PromptStatus.Cancel;
                }
                a = a.Trim();
                Keyword k = kws?.Match(a);
                if (k != null)
                {
                    keyword = k.GlobalName;
                    return PromptStatus.Keyword;
                }
                PromptStatus? st = parse(a);
                if (st != null) return st.Value;
            }
        }

        private static T Cancel<T>(T r) where T : PromptResult
        {
            CommandLine.Cancelled = true;
            r.Status = PromptStatus.Cancel;
            return r;
        }

        private static PromptStatus? Refuse(string why)
        {
            CommandLine.Write("\n" + why.TrimStart('\n'));
            return null;
        }

        /// <summary>"Message [Kw1/Kw2] &lt;default&gt;: " as the CAD shows it.</summary>
        private static string Prompt(string message, KeywordCollection kws, string def)
        {
            string m = (message ?? "").Trim('\n', ' ');
            if (m.EndsWith(":")) m = m.Substring(0, m.Length - 1).TrimEnd();
            if (kws != null && kws.Count > 0 && m.IndexOf('[') < 0) m += (m.Length > 0 ? " " : "") + kws.GetDisplayString(true);
            if (def != null && m.IndexOf('<') < 0) m += " <" + def + ">";
            return m + ": ";
        }

        private static string NullIfEmpty(string s) => string.IsNullOrEmpty(s) ? null : s;

        internal static double? Number(string a) =>
            double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : (double?)null;

        /// <summary>"x,y" or "x,y,z".</summary>
        internal static bool TryPoint(string a, out Point3d p)
        {
            p = default;
            string[] s = a.Split(',');
            if (s.Length < 2 || s.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < s.Length; i++)
                if (!double.TryParse(s[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            p = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        internal static string Num(double d) => Math.Round(d, 4).ToString("0.####", CultureInfo.InvariantCulture);

        internal static string Fmt(Point3d p) => Num(p.X) + "," + Num(p.Y) + (p.Z == 0 ? "" : "," + Num(p.Z));

        private static string Token(object o) =>
            o is Point3d p ? Num(p.X) + "," + Num(p.Y) + "," + Num(p.Z)
            : o is Point2d q ? Num(q.X) + "," + Num(q.Y)
            : o is ObjectId id ? id.Handle.ToString()
            : Convert.ToString(o, CultureInfo.InvariantCulture);

        /// <summary>What jigs draw through when the stand-in draws them once: nothing is shown.</summary>
        private sealed class HostWorldDraw : WorldDraw { }
    }
}
