/*
 * Wraps ZwCAD editor prompts so that answers are remembered between calls. The value prompts read
 * a stored default through Regs under a path and key name, show it as the prompt default, and
 * write the user's answer back only when the prompt returns OK. Keyword lists are passed as
 * space-separated strings and split by AddKword. GetNestedEntity filters nested picks by exact
 * type, by editability and, optionally, by a highlighted set of objects. The table-point methods
 * run a jig from Jigs in a loop, answering its keywords with the value prompts and running it
 * again until it ends without a keyword.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace lorlaVik.AutoCad
    {
    /// <summary>
    /// Holds no state of its own; every remembered value lives in Regs, keyed by path and name.
    /// </summary>
    public static class Vars
        {

        /// <summary>
        /// Returns OK with idout set once the user picks an entity that passes three tests. Its
        /// runtime type must be listed exactly in AllowedClass, it must pass the editability test
        /// when Changeable is true, and, when ids is given, it or its OwnerId() must be in ids. A
        /// keyword returns Keyword with retkword set and idout unchanged. A non-OK answer to the
        /// retry prompt also returns without touching idout. The ids set stays highlighted while
        /// prompting and is unhighlighted on each return path.
        /// </summary>
        public static PromptStatus GetNestedEntity(ref ObjectId idout, List<Type> AllowedClass, string kwords, ref string retkword, string message = "\nSpecify entity", string rejectMess = "", bool Changeable = true, ObjectIdCollection ids = null)
            {
            Editor ed = Curs.Editor;

            var doc = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;

            // Its Message is switched to the retry text after the first rejection and never reset,
            // so later prompts in the outer loop show the retry text too.
            var PNEO = new PromptNestedEntityOptions(message);
            if(ids != null)
                {
                SS.Hightlight(ids);
                }

            AddKword(kwords, PNEO.Keywords);

            // AllowNone lets Enter end the prompt with status None; that status skips the inner
            // loop, breaks the outer one and is returned.
            PNEO.AllowNone = true;
            PromptNestedEntityResult PEDR;

            while(true)
                {
                PEDR = ed.GetNestedEntity(PNEO);
                // The pick is validated here, re-prompting until it passes. The loop only ends
                // through break on an accepted pick or through a return.
                while(PEDR.Status == PromptStatus.OK || PEDR.Status == PromptStatus.Keyword)
                    {
                    // A keyword ends the prompt at once and sets retkword.
                    if(PEDR.Status == PromptStatus.Keyword)
                        {
                        if(ids != null)
                            SS.UnHighlight(ids);

                        retkword = PEDR.StringResult;

                        return PEDR.Status;
                        }
                    // GetObject needs an open transaction; it is disposed without Commit because
                    // the entity is only read.
                    using(Transaction tran = db.TransactionManager.StartTransaction())
                        {
                        Entity Ent = tran.GetObject(PEDR.ObjectId, OpenMode.ForRead) as Entity;
                        // The type test compares Ent.GetType() exactly, so listing Curve would not
                        // accept a Line.
                        if(AllowedClass.Contains(Ent.GetType()))
                            {
                            // With Changeable true, a pick is accepted only if it sits directly in
                            // the current space or is an attribute. Anything owned by a different
                            // record, such as an entity inside a block definition, is rejected.
                            if(!Changeable
                                || Ent.OwnerId == db.CurrentSpaceId   // Is it MODELSPACE ?
                                || Ent.GetType() == typeof(Attribute)    // It's a block attribute, so we can change it
                                || Ent.GetType() == typeof(AttributeReference))
                                break;
                            }
                        }

                    // A rejected pick prints rejectMess and prompts again; the new pick goes back
                    // through the same type and editability tests at the top of the inner loop.
                    ed.WriteMessage(rejectMess);

                    PNEO.Message = "\nSpecify other object";
                    PEDR = ed.GetNestedEntity(PNEO);
                    // Any non-OK answer to the retry prompt is returned directly. A keyword also
                    // sets retkword.
                    if(PEDR.Status != PromptStatus.OK)
                        {
                        if(PEDR.Status == PromptStatus.Keyword)
                            retkword = PEDR.StringResult;

                        if(ids != null)
                            SS.UnHighlight(ids);

                        return PEDR.Status;
                        }
                    }
                // With no ids, any accepted OK pick is final. Otherwise the pick or its OwnerId()
                // must be in ids. If not, a hint is printed and the outer loop prompts from
                // scratch, rechecking type and editability.
                if(PEDR.Status != PromptStatus.OK || ids == null)
                    break;
                else
                    if(ids.Contains(PEDR.ObjectId) || ids.Contains(PEDR.ObjectId.OwnerId()))
                    break;// selected in hightlightet object
                // The hint is pluralized when more than one object is highlighted, e.g. Count 3
                // gives "objects only".
                ed.WriteMessage("\nSelect in highlighted object" + (ids.Count > 1 ? "s" : "") + " only");
                }
            // Reached with OK, or with None, Cancel or another status from the first prompt of an
            // outer pass; idout takes the result's ObjectId in every case.
            idout = PEDR.ObjectId;

            if(ids != null)
                SS.UnHighlight(ids);

            return PEDR.Status;
            }

        /// <summary>
        /// Splits on single spaces and skips empty tokens, so "Sort  Textsize" with a double space
        /// still adds two keywords. With clear true the existing keywords are removed first;
        /// otherwise the new ones are appended.
        /// </summary>
        private static void AddKword(string kwords, KeywordCollection kws, bool clear = false)
            {
            string[] kwarr = kwords.Split(' ');
            if(clear)
                kws.Clear();
            foreach(string kw in kwarr)
                {
                if(kw != "")
                    kws.Add(kw);
                }
            }

        /// <summary>
        /// The extension overloads only pick out the Keywords collection of each options type and
        /// forward it to the private splitter, so every prompt type parses keyword strings the same
        /// way.
        /// </summary>
        public static void AddKword(this PromptPointOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }
        public static void AddKword(this PromptDoubleOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }

        public static void AddKword(this PromptAngleOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }

        public static void AddKword(this PromptDistanceOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }

        public static void AddKword(this PromptSelectionOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }

        public static void AddKword(this JigPromptPointOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }

        public static void AddKword(this JigPromptAngleOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }

        public static void AddKword(this PromptEntityOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }

        public static void AddKword(this PromptNestedEntityOptions kws, string kwords, bool clear = false)
            {
            AddKword(kwords, kws.Keywords, clear);
            }

        /// <summary>
        /// Uses the same splitting rules as the private overload, for callers that hold a
        /// KeywordCollection directly.
        /// </summary>
        public static void AddKword(this KeywordCollection kws, string kwords, bool clear = false)
            {
            string[] kwarr = kwords.Split(' ');
            if(clear)
                kws.Clear();
            foreach(string kw in kwarr)
                {
                if(kw != "")
                    kws.Add(kw);
                }
            }

        /// <summary>
        /// Saves the picked point under path and kname only on OK; no stored value is offered as a
        /// default here. When pt is not null it must be a boxed Point3d, because the cast throws
        /// InvalidCastException for any other type.
        /// </summary>
        public static PromptStatus GetPoint(string path, string kname, string prompt = "", object pt = null)
            {
            Editor ed = Curs.Editor;
            // An empty prompt falls back to generated text naming kname in upper case; the other
            // prompt methods below do the same.
            PromptPointOptions PPO = new PromptPointOptions(prompt != "" ? prompt : "\nSpecify a point " + kname.ToUpper());
            if(pt != null)
                {
                PPO.BasePoint = (Point3d)pt;
                PPO.UseBasePoint = true;
                }
            PPO.AllowNone = true;
            PromptPointResult PPR = ed.GetPoint(PPO);
            if(PPR.Status == PromptStatus.OK)
                {
                Regs.Set(path, kname, PPR.Value);
                }
            return PPR.Status;
            }

        /// <summary>
        /// Offers the keywords in kwords with the stored answer as default, using value when
        /// nothing is stored, and saves the chosen keyword on OK.
        /// </summary>
        public static PromptStatus Kword(string path, string kname, string kwords, string value, string prompt = "")
            {
            Editor ed = Curs.Editor;
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(prompt != "" ? prompt : "\nSelect option for " + kname.ToUpper());

            AddKword(kwords, pKeyOpts.Keywords);
            // Makes sure the default is itself a keyword before it is assigned. The check is a
            // substring search of the raw kwords string, e.g. a stored "No" is found in "Yes No"
            // and not added again.
            if(!kwords.Contains(Regs.Get<string>(path, kname, value, RegTFType.YesNo)))
                pKeyOpts.Keywords.Add(Regs.Get<string>(path, kname, value, RegTFType.YesNo));

            pKeyOpts.Keywords.Default = Regs.Get<string>(path, kname, value, RegTFType.YesNo);

            PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);
            if(pKeyRes.Status == PromptStatus.OK)
                Regs.Set<string>(path, kname, pKeyRes.StringResult, RegTFType.YesNo);

            return pKeyRes.Status;
            }

        /// <summary>
        /// Integer variant of Kword: the stored int is offered in text form as a keyword and as the
        /// default, e.g. kwords "1 2 3" with 2 stored defaults to "2". The chosen keyword is turned
        /// back into an int by Maths.CInt, with value as its second argument, before saving.
        /// </summary>
        public static PromptStatus IntSwitch(string path, string kname, string kwords, int value, string prompt = "")
            {
            Editor ed = Curs.Editor;
            PromptKeywordOptions pKeyOpts = new PromptKeywordOptions(prompt != "" ? prompt : "\nSelect option for " + kname.ToUpper());

            AddKword(kwords, pKeyOpts.Keywords);
            if(!kwords.Contains(Regs.Get<int>(path, kname, value, RegTFType.YesNo).ToString()))
                pKeyOpts.Keywords.Add(Regs.Get<int>(path, kname, value, RegTFType.YesNo).ToString());

            pKeyOpts.Keywords.Default = Regs.Get<int>(path, kname, value, RegTFType.YesNo).ToString();

            PromptResult pKeyRes = ed.GetKeywords(pKeyOpts);
            if(pKeyRes.Status == PromptStatus.OK)
                Regs.Set(path, kname, Maths.CInt(pKeyRes.StringResult, value), RegTFType.YesNo);

            return pKeyRes.Status;
            }

        /// <summary>
        /// Flips a stored ON/OFF text. Only an exact "ON" becomes "OFF"; any other stored text,
        /// lowercase "on" included, becomes "ON". The new value is then echoed as "kname = value".
        /// </summary>
        public static void OnOffToggle(string path, string kname, string defaultval = "ON", string legend = "")
            {
            if(Regs.Get<string>(path, kname, defaultval.ToUpper(), RegTFType.YesNo) == "ON")
                Regs.Set(path, kname, "OFF", RegTFType.YesNo);
            else
                Regs.Set(path, kname, "ON", RegTFType.YesNo);

            EDs.WriteLine(kname + " = " + Regs.Get<string>(path, kname, defaultval, RegTFType.YesNo),"");
            }

        /// <summary>
        /// Negates the stored bool, echoes the result and returns the new value. Without
        /// PromptIfTrue, the echo shows the stored value read back through Regs.Get&lt;int&gt; with
        /// default 1. Otherwise it prints PromptIfTrue or PromptIfFalse to match the new value.
        /// </summary>
        public static bool TrueFalseToggle(string path, string kname, bool defaultval, string PromptIfTrue = "", string PromptIfFalse = "")
            {
            Regs.Set(path, kname, !Regs.Get<bool>(path, kname, defaultval, RegTFType.YesNo), RegTFType.YesNo);
            EDs.WriteLine(PromptIfTrue == "" ? kname + " = " + Regs.Get<int>(path, kname, 1, RegTFType.YesNo).ToString() :
                Regs.Get<bool>(path, kname, defaultval, RegTFType.YesNo) ? PromptIfTrue : PromptIfFalse, "");
            return Regs.Get<bool>(path, kname, defaultval, RegTFType.YesNo);
            }

        /// <summary>
        /// Double prompt seeded with the stored value, or value when nothing is stored. The three
        /// Allow flags pass straight through to the options.
        /// </summary>
        public static PromptStatus Get(string path, string kname, string prompt = "", double value = 0,
                    bool AllowNone = true, bool AllowZero = true, bool AllowNegative = true)
            {
            Editor ed = Curs.Editor;
            PromptDoubleOptions PIO = new PromptDoubleOptions(prompt != "" ? prompt : "\nEnter new value for " + kname.ToUpper());
            PIO.DefaultValue = Regs.Get<double>(path, kname, value, RegTFType.YesNo);
            PIO.AllowNone = AllowNone;
            PIO.AllowNegative = AllowNegative;
            PIO.AllowZero = AllowZero;
            PIO.UseDefaultValue = true;

            PromptDoubleResult PDRes = ed.GetDouble(PIO);
            if(PDRes.Status == PromptStatus.OK)
                Regs.Set(path, kname, PDRes.Value, RegTFType.YesNo);

            return PDRes.Status;
            }

        /// <summary>
        /// Distance form of Get: a boxed Point3d in pt becomes the base point, so the distance can
        /// be shown from there.
        /// </summary>
        public static PromptStatus Distance(string path, string kname, string prompt = "", object pt = null, double value = 0,
                  bool AllowNone = true, bool AllowZero = true, bool AllowNegative = true)
            {
            Editor ed = Curs.Editor;
            PromptDistanceOptions PDOpts = new PromptDistanceOptions(prompt != "" ? prompt : "\nEnter new value for " + kname.ToUpper());
            if(pt != null)
                {
                PDOpts.BasePoint = (Point3d)pt;
                PDOpts.UseBasePoint = true;
                }
            PDOpts.DefaultValue = Regs.Get<double>(path, kname, value, RegTFType.YesNo);
            PDOpts.AllowNone = AllowNone;
            PDOpts.AllowNegative = AllowNegative;
            PDOpts.AllowZero = AllowZero;
            PDOpts.UseDefaultValue = true;

            PromptDoubleResult PDRes = ed.GetDistance(PDOpts);
            if(PDRes.Status == PromptStatus.OK)
                Regs.Set(path, kname, PDRes.Value, RegTFType.YesNo);

            return PDRes.Status;
            }

        /// <summary>
        /// Angle form of Get; there is no AllowNegative flag. Whatever GetAngle puts in PDRes.Value
        /// is stored.
        /// </summary>
        public static PromptStatus Angle(string path, string kname, string prompt = "", object pt = null, double value = 0,
                  bool AllowNone = true, bool AllowZero = true)
            {
            Editor ed = Curs.Editor;
            PromptAngleOptions PAOpts = new PromptAngleOptions(prompt != "" ? prompt : "\nEnter new value for " + kname.ToUpper());
            if(pt != null)
                {
                PAOpts.BasePoint = (Point3d)pt;
                PAOpts.UseBasePoint = true;
                }
            PAOpts.DefaultValue = Regs.Get<double>(path, kname, value, RegTFType.YesNo);
            PAOpts.AllowNone = AllowNone;
            PAOpts.AllowZero = AllowZero;
            PAOpts.UseDefaultValue = true;

            PromptDoubleResult PDRes = ed.GetAngle(PAOpts);
            if(PDRes.Status == PromptStatus.OK)
                Regs.Set(path, kname, PDRes.Value, RegTFType.YesNo);

            return PDRes.Status;
            }

        /// <summary>
        /// Range limits apply only when min and max differ. The defaults 0 and 0 leave the prompt
        /// unbounded, while min 1 and max 10 restrict input to 1 through 10.
        /// </summary>
        public static PromptStatus GetInt(string path, string kname, string prompt = "", int value = 0,
                    bool AllowNone = true, bool AllowZero = true, bool AllowNegative = true, int min = 0, int max = 0)
            {
            Editor ed = Curs.Editor;
            PromptIntegerOptions PIO = new PromptIntegerOptions(prompt != "" ? prompt : "\nEnter new value for " + kname.ToUpper());
            if(max != min)
                {
                PIO.LowerLimit = min;
                PIO.UpperLimit = max;
                }
            PIO.DefaultValue = Regs.Get<int>(path, kname, value, RegTFType.YesNo);
            PIO.AllowNone = AllowNone;
            PIO.AllowNegative = AllowNegative;
            PIO.AllowZero = AllowZero;
            PIO.UseDefaultValue = true;

            PromptIntegerResult PIRes = ed.GetInteger(PIO);
            if(PIRes.Status == PromptStatus.OK)
                Regs.Set(path, kname, PIRes.Value, RegTFType.YesNo);

            return PIRes.Status;
            }

        /// <summary>
        /// Seeds the stored string as the default; with AllowSpaces false, a space ends input the
        /// way Enter does.
        /// </summary>
        public static PromptStatus GetString(string path, string kname, string prompt = "", string value = "", bool AllowSpaces = true)
            {
            Editor ed = Curs.Editor;
            PromptStringOptions PSOpts = new PromptStringOptions(prompt != "" ? prompt : "\nEnter new string for " + kname.ToUpper());
            PSOpts.DefaultValue = Regs.Get<string>(path, kname, value, RegTFType.YesNo);
            PSOpts.AllowSpaces = AllowSpaces;
            PSOpts.UseDefaultValue = true;

            PromptResult PStrRes = ed.GetString(PSOpts);
            if(PStrRes.Status == PromptStatus.OK)
                Regs.Set(path, kname, PStrRes.StringResult, RegTFType.YesNo);

            return PStrRes.Status;
            }

        /// <summary>
        /// Runs the table insertion jig until it returns something other than a keyword, prompting
        /// for Sort or Textsize and re-running the jig with the new setting. The sort column is
        /// kept under "Sort" and the text size under "Textsize" in path. retstr, col and kw are
        /// passed by reference so the jig can update them. A sub-prompt that does not return OK
        /// makes the method return Error instead of that prompt's own status.
        /// </summary>
        public static PromptStatus GetTablePoint(string path, string result, ref string retstr, string header, string retkw = "Clipboard Sort Textsize",
                    string prompt = "", bool stt = true)
            {
            PromptPointOptions pPointOpts = new PromptPointOptions(prompt == "" ? "\nSpecify a point" : prompt);
            AddKword(retkw, pPointOpts.Keywords);
            pPointOpts.AllowNone = true;

            // The starting sort column defaults to 0 when nothing is stored; after the Sort
            // keyword it is read back with default 1.
            int col = Regs.Get<int>(path, "Sort", 0, RegTFType.YesNo);
            string kw = "";

            // Only this first call passes stt through; every later run passes true.
            PromptStatus stat = Jigs.InsertTableGetPoint(pPointOpts, result, ref retstr, header, ref col, ref kw,
                                Regs.Get<double>(path, "Textsize", 1, RegTFType.YesNo), stt);            
            // A keyword not handled below, such as an extra one in retkw, just runs the jig again
            // with nothing changed.
            while(stat == PromptStatus.Keyword)
                {
                if(kw == "Sort")
                    {
                    // The sort column prompt defaults to 1 and rejects negatives, but allows zero.
                    if(GetInt(path,"Sort","\nSpecify sort column",1, true, true, false) != PromptStatus.OK)
                        return PromptStatus.Error;
                    col = Regs.Get<int>(path, "Sort", 1, RegTFType.YesNo);
                    }
                else if(kw == "Textsize")
                    {
                    // The text size must be positive, because both AllowZero and AllowNegative are
                    // false.
                    if(Get(path, "Textsize", "", 1.0, true,false,false) != PromptStatus.OK)
                        return PromptStatus.Error;
                    }

                else if(kw == "Clipboard")
                    {
                    // Clipboard writes result through EDs.WriteLine and ends with None, so the
                    // caller inserts no table.
                    EDs.WriteLine(result,"");
                    return PromptStatus.None;
                    }
                stat = Jigs.InsertTableGetPoint(pPointOpts, result, ref retstr, header, ref col, ref kw, Regs.Get<double>(path, "Textsize", 1, RegTFType.YesNo),true);
                }
            return stat;
            }

        /// <summary>
        /// Same keyword loop as GetTablePoint, but for the titled table jig. path is handed to the
        /// jig, and Textheight is stored under "Textheight" in path.
        /// </summary>
        public static PromptStatus GetTablePointWithTitle(string path, string result, string header, 
                        string title, string retkw = "Clipboard Textheight")
            {
            PromptPointOptions pPointOpts = new PromptPointOptions("\nSpecify a point");
            AddKword(retkw, pPointOpts.Keywords);
            pPointOpts.AllowNone = true;

            string kw = "";

            PromptStatus stat = Jigs.InsertTableGetPoint(pPointOpts, result, header, title, ref kw,path, false);
            while(stat == PromptStatus.Keyword)
                {
                if(kw == "Textheight")
                    {
                    if(Get(path, "Textheight", "", 1.0, true,false,false) != PromptStatus.OK)
                        return PromptStatus.Error;
                    }

                else if(kw == "Clipboard")
                    {
                    // Puts the table text on the Windows clipboard, adding a newline after header
                    // only when header is not empty, e.g. header "A" and result "1" give "A\n1".
                    // It then returns None.
                    System.Windows.Forms.Clipboard.SetText(header + (header != "" ? "\n" : "") + result);
                    return PromptStatus.None;
                    }
                stat = Jigs.InsertTableGetPoint(pPointOpts, result, header, title, ref kw, path, false);
                }
            return stat;
            }

        /// <summary>
        /// Same loop as GetTablePointWithTitle, run over Jigs.InsertRealTableGetPoint.
        /// </summary>
        public static PromptStatus GetRealTablePoint(string path, string result, string header,
                    string title, string retkw = "Clipboard Textheight")
            {
            PromptPointOptions pPointOpts = new PromptPointOptions("\nSpecify a point");
            AddKword(retkw, pPointOpts.Keywords);
            pPointOpts.AllowNone = true;

            string kw = "";

            PromptStatus stat = Jigs.InsertRealTableGetPoint(pPointOpts, result, header, title, ref kw, path, false);
            while(stat == PromptStatus.Keyword)
                {
                if(kw == "Textheight")
                    {
                    if(Get(path, "Textheight", "", 1.0, true, false, false) != PromptStatus.OK)
                        return PromptStatus.Error;
                    }

                else if(kw == "Clipboard")
                    {
                    System.Windows.Forms.Clipboard.SetText(header + (header != "" ? "\n" : "") + result);
                    return PromptStatus.None;
                    }
                stat = Jigs.InsertRealTableGetPoint(pPointOpts, result, header, title, ref kw, path, false);
                }
            return stat;
            }


        /// <summary>
        /// Open-file prompt that starts in the folder and file of the stored path, then saves the
        /// chosen path on OK.
        /// </summary>
        public static PromptStatus GetPath(string path, string kname, string prompt = "", string value = "", string filter = "Drawing (*.dwg)|*.dwg|All files (*.*)|*.*")
            {
            Editor ed = Curs.Editor;
            var PFNOopts = new PromptOpenFileOptions(prompt != "" ? prompt : "\nSelect file");
            PFNOopts.Filter = filter;
            value = Regs.Get<string>(path, kname, value, RegTFType.YesNo);
            // Path.GetDirectoryName or GetFileName can throw on an unusable stored value. The
            // exception is ignored, the dialog keeps whatever was set before it, and
            // TransferRemoteFiles stays at its default.
            try
                {
                PFNOopts.InitialDirectory = System.IO.Path.GetDirectoryName(value) + "\\";
                PFNOopts.InitialFileName = System.IO.Path.GetFileName(value);
                PFNOopts.TransferRemoteFiles = false;
                }
            catch
                {
                }
            PromptFileNameResult PFNRes = ed.GetFileNameForOpen(PFNOopts);
            if(PFNRes.Status == PromptStatus.OK)
                {
                Regs.Set(path, kname, PFNRes.StringResult, RegTFType.YesNo);
                }
            return PFNRes.Status;
            }

        /// <summary>
        /// Save-file prompt that returns the chosen path instead of a status, or an empty string
        /// when the prompt does not return OK.
        /// </summary>
        public static string Save(string path, string kname, string prompt = "",  string value = "", string filter = "Drawing (*.dwg)|*.dwg|All files (*.*)|*.*")
            {
            string ret = "";
            Editor ed = Curs.Editor;
            var PFNSopts = new PromptSaveFileOptions(prompt != "" ? prompt : "\nSelect file");
            PFNSopts.Filter = filter;
            value = Regs.Get<string>(path, kname, value, RegTFType.YesNo);
            try
                {
                PFNSopts.InitialDirectory = System.IO.Path.GetDirectoryName(value) + "\\";
                PFNSopts.InitialFileName = System.IO.Path.GetFileName(value);
                }
            catch
                {
                }
            PromptFileNameResult PFNRes = ed.GetFileNameForSave(PFNSopts);
            if(PFNRes.Status == PromptStatus.OK)
                {
                Regs.Set(path, kname, PFNRes.StringResult, RegTFType.YesNo);
                ret = PFNRes.StringResult;
                }
            return ret;
            }
        }
    }
