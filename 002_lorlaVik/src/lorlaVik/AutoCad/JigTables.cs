/*
 * Lays out tab- and newline-separated text as a grid in a ZwCAD drawing, either as one native
 * Table entity or as separate Line and DBText entities. Each builder splits its input into rows on
 * '\n' and into cells on '\t', and can prefix a numbering column. It sizes columns from the
 * counted or measured length of their text, then places each text in its cell with centre, right
 * or left justification chosen from the value. CreateRealTable and both CreateTable overloads
 * return objects that the caller must still add to a database, while CreateFieldsTable appends
 * everything to the current space through the caller's transaction.
 */
using System;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using lorlaVik.AutoCad;
namespace lorlaVik.AutoCad
{
    /// <summary>
    /// A container of static builders with no fields, so calls share no state; each works only from
    /// its arguments, the active document and registry values.
    /// </summary>
    public class JigTables
    {
        //// <summary>
        /// Tạo dối tượng Table thuộc lớp Autocad.AutocadObject.Table
        /// nội dung gồm 3 phần : Table, Header, content
        /// Thuộc tính text của Table và Header lấy từ Registry keypath
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="contents">Dạng text có Tab và Return</param>
        /// <param name="header">Dạng text có Tab </param>
        /// <param name="title">Dạng Text </param>
        /// <param name="keypath">Khóa Registry chứa thuộc tính text</param>
        /// <param name="stt">Có số thứ tự hay không?</param>
        /// <returns></returns>
        public static Table CreateRealTable(Point3d pt, string contents, string header, string title, string keypath, bool stt = true)
        {
            // The table style is taken from the active document's database, but the Table built
            // here is only returned and is not added to that database.
            Database db = Application.DocumentManager.MdiActiveDocument.Database;


            // Regs.Get reads the text height under keypath, with 1.0 passed as the fallback; every
            // row height, column width and cell text height below is a multiple of it.
            double txh = Regs.Get(keypath, "TextHeight", 1.0);

            // Title, header and contents become one list of lines, so row indices count the title
            // first and then the header; for example title "T", header "A\tB" and contents "1\t2"
            // give rows "T", "A\tB" and "1\t2".
            string[] lines = ((title != "" ? (title + "\n") : "") +
                (header != "" ? (header + "\n") : "") + contents).Split('\n');
            // Without a header the column count comes from the first line after the title, if one
            // is given.
            string[] items = header != "" ? header.Split('\t') : lines[title != "" ? 1 : 0].Split('\t');

            // Rows includes the title and header lines, and a trailing '\n' in contents adds an
            // empty last row.
            int Rows = lines.Length;
            // The column count follows the header's cells, or the first line's, plus one when
            // numbering is on; the j < Cols check below drops the extra cells of longer lines.
            int Cols = items.Length + (stt ? 1 : 0);
            // iHeader ends as the header's row index: 1 after a title, 0 without a title, and -1
            // when there is no header, so that no row gets header height or centring.
            int iTitle = -1;
            if (header != "")
                iTitle = title != "" ? 1 : 0;
            int iHeader = iTitle;
            Table tbl = new Table();
            tbl.Position = pt;
            tbl.TableStyle = db.Tablestyle;
            // Every row starts at 3 × text height; the title row is raised to 4× and the header
            // row to 6× further down.
            tbl.SetSize(Rows, Cols);
            tbl.SetRowHeight(3 * txh);


            if (title != "")
                tbl.Rows[0].Height = 4 * txh;

            // dblcol holds the character length used to size each column, and it stays 0 for a
            // column that never gets a counted value.
            DoubleCollection dblcol = new DoubleCollection();
            for (int i = 0; i < Cols; i++)
                dblcol.Add(0);
            for (int i = 0; i < Rows; i++)
            {
                // Row 0 gets "STT" and each later row gets its index as two digits ("01", "02",
                // ...); the count runs over all rows, so a header placed after a title takes "01".
                if (stt)
                    lines[i] = (i == 0 ? "STT\t" : (i.ToString("00") + "\t")) + lines[i];

                string[] vals = lines[i].Split('\t');
                if (i == iHeader)
                    tbl.Rows[i].Height = 6 * txh;



                // Stops at the shorter of Cols and the line's cell count, so short lines leave
                // trailing cells empty.
                for (int j = 0; j < Cols && j < vals.Length; j++)
                {
                    tbl.Cells[i, j].TextHeight = txh;
                    tbl.Cells[i, j].TextString = vals[j];
                    // Lengths are tracked only when a title exists and never from row 0, and
                    // header text counts at 0.15 of its length; a 10-character data cell sets 10,
                    // and a 20-character header sets 3 when the stored value is below 20.
                    if (title != "" && i != 0 && dblcol[j] < vals[j].Length)
                        dblcol[j] = vals[j].Length * (i == iHeader ? 0.15 : 1);
                    // The checks run in order: header cells and integers are centred, other
                    // numbers are right-aligned, and the rest is left-aligned, so an integer never
                    // reaches the IsDouble test.
                    if (iHeader == i || Maths.IsInteger(vals[j]))
                        tbl.Cells[i, j].Alignment = CellAlignment.MiddleCenter;
                    else if (Maths.IsDouble(vals[j]))
                        tbl.Cells[i, j].Alignment = CellAlignment.MiddleRight;
                    else
                        tbl.Cells[i, j].Alignment = CellAlignment.MiddleLeft;
                }

            }
            for (int i = 0; i < Cols; i++)
            {
                // The width is ceil(1.5 × length) × txh with a floor of 10 × txh; length 5 gives 8
                // × txh, so the floor wins, and length 10 gives 15 × txh.
                tbl.Columns[i].Width = Math.Max(10 * txh, Math.Ceiling(dblcol[i] * 1.5) * txh);
            }
            // Cell [0,0] is centred after the loop, which replaces the alignment chosen from its
            // value.
            if (title != "")
                tbl.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
            // GenerateLayout applies the row and column sizes set above before the table is
            // returned.
            tbl.GenerateLayout();
            return tbl;


        }

        /// <summary>
        ///  /// Tạo dối tượng Table giả thuộc lớp Autocad.AutocadObject.DBObjectCollection
        /// nội dung gồm 3 phần : Table, Header, content
        /// Thuộc tính text của Table và Header lấy từ Registry keypath
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="contents"></param>
        /// <param name="header"></param>
        /// <param name="title"></param>
        /// <param name="keypath"></param>
        /// <param name="stt"></param>
        /// <param name="dtb"></param>
        /// <returns></returns>
        public static DBObjectCollection CreateTable(Point3d pt,
                        string contents, string header, string title, string keypath, bool stt = true, Database dtb = null)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;
            // dtb falls back to the working database and is used only for the text style lookup;
            // the layer is created in the active document's database instead.
            if (dtb == null)
                dtb = HostApplicationServices.WorkingDatabase;

            double txh = Regs.Get(keypath, "TextHeight", 1.0);
            // The layer name comes from the registry, with "0" as the fallback, and the returned
            // id is given to every line and text built here.
            ObjectId lay = acDoc.Database.AddLayer(Regs.Get<string>(keypath, "TextLayer", "0"),
                true, 0, "CONTINUOUS", false);
            // When the style lookup gives ObjectId.Null, the texts keep their default style.
            ObjectId styleid = Tbls.Search(dtb, Regs.Get<string>(keypath, "TextStyle", "Standard"),
                TBType.TextStyle);


            DBObjectCollection ents = new DBObjectCollection();
            // Here the title is not one of the rows; it is drawn as a separate text above the
            // grid.
            string[] lines = ((header != "" ? (header + "\n") : "") + contents).Split('\n');
            string[] items = header != "" ? header.Split('\t') : lines[0].Split('\t');

            int Rows = lines.Length;
            // One extra column is always reserved, whether or not stt adds numbering; with stt
            // false, that last column only gets text from lines with more cells than the header.
            int Cols = items.Length + 1;
            DBText[,] texts = new DBText[Rows, Cols];
            DoubleCollection widths = new DoubleCollection();
            DoubleCollection widthpos = new DoubleCollection();
            // hi is the fixed row height and wi the base column width; columns start at wi and
            // only grow in whole multiples of wi.
            double hi = 2.0 * txh;
            double wi = 2.5 * txh;

            for (int i = 0; i < Cols; i++)
                widths.Add(wi);
            // chieu cao
            DoubleCollection heights = new DoubleCollection();
            DoubleCollection heightpos = new DoubleCollection();
            for (int i = 0; i < Rows; i++)
                heights.Add(hi);

            for (int i = 0; i < Rows; i++)
                heightpos.Add(hi);
            // After the running sum and the leading 0, heightpos[k] is the distance from the top
            // down to row k's upper edge, and heightpos[Rows] is the total height; with txh 1 and
            // 3 rows it reads 0, 2, 4, 6.
            for (int i = 1; i < Rows; i++)
                heightpos[i] += heightpos[i - 1];

            heightpos.Insert(0, 0);




            for (int i = 0; i < Rows; i++)
            {
                if (stt)
                    lines[i] = (i == 0 ? "STT\t" : (i.ToString("00") + "\t")) + lines[i];
                string[] vals = lines[i].Split('\t');

                for (int j = 0; j < Cols; j++)
                {
                    // An empty cell gets no DBText and leaves a null in texts, which the drawing
                    // pass skips.
                    if (j < vals.Length && vals[j] != "")
                    {
                        DBText texte = new DBText();
                        if (styleid != ObjectId.Null)
                            texte.TextStyleId = styleid;
                        texte.LayerId = lay;
                        texte.ColorIndex = 256;
                        // The cell string is turned into an evaluated Field, and the text takes
                        // its content through SetField.
                        Field field = new Field(vals[j]);
                        field.Evaluate();
                        texte.SetField(field);
                        texte.Height = txh;
                        // The measured width grows the column to the next multiple of wi that
                        // covers 1.3 × the text; with txh 1 (wi 2.5), a width of 4 needs 5.2, so
                        // the column becomes ceil(2.08) × 2.5 = 7.5.
                        double wpos = texte.ExtendWidth();
                        // This position is only temporary; the final placement is set once all
                        // column widths are known.
                        texte.Position = pt;
                        if (widths[j] < wpos * 1.3)
                            widths[j] = Math.Ceiling(1.3 * wpos / wi) * wi;
                        texts[i, j] = texte;
                    }

                }


            }

            // cac diem 
            for (int i = 0; i < Cols; i++)
            {
                // Same running-sum scheme as heightpos: widthpos[j] becomes column j's left offset
                // from pt.X, and widthpos[Cols] the full table width.
                widthpos.Add(widths[i]);
            }
            for (int i = 1; i < Cols; i++)
            {
                widthpos[i] += widthpos[i - 1];
            }
            widthpos.Insert(0, 0);

            // tao table
            for (int i = 0; i < Rows; i++)
            {


                // vẽ đường ngang
                Line hl = new Line(new Point3d(pt.X, pt.Y - heightpos[i], 0),
                    new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[i], 0));

                // Each row adds the line along its top edge; the bottom border and the right
                // border are added once, while row 0 is handled.
                hl.LayerId = lay;
                hl.ColorIndex = 256;
                ents.Add(hl);
                // vẽ đường dọc

                if (i == 0)
                {
                    // The title is centred over the full width at one text height above the top
                    // edge, with AlignmentPoint carrying the centred anchor.
                    if (title != "")
                    {
                        DBText texte = new DBText();
                        texte.Height = txh;
                        texte.TextString = title;
                        if (styleid != ObjectId.Null)
                            texte.TextStyleId = styleid;
                        texte.LayerId = lay;
                        texte.ColorIndex = 256;
                        double wpos1 = texte.ExtendWidth();
                        double hpos1 = texte.ExtendHeight();
                        Point3d pt1 = new Point3d(pt.X + 0.5 * widthpos[Cols], pt.Y + hpos1, 0);
                        Point3d pt2 = new Point3d(pt1.X - 0.5 * wpos1, pt1.Y - 0.5 * hpos1, 0);
                        texte.Position = pt1;
                        texte.VerticalMode = TextVerticalMode.TextVerticalMid;
                        texte.HorizontalMode = TextHorizontalMode.TextCenter;
                        texte.Position = pt2;
                        texte.AlignmentPoint = pt1;
                        ents.Add(texte);
                    }
                    hl = new Line(new Point3d(pt.X + widthpos[Cols], pt.Y, 0),
                    new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[Rows], 0));
                    hl.LayerId = lay;
                    hl.ColorIndex = 256;
                    ents.Add(hl);
                    hl = new Line(new Point3d(pt.X, pt.Y - heightpos[Rows], 0),
                     new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[Rows], 0));
                    hl.LayerId = lay;
                    hl.ColorIndex = 256;
                    ents.Add(hl);
                }
                for (int j = 0; j < Cols; j++)
                {
                    if (texts[i, j] != null)
                    {
                        DBText texte = texts[i, j] as DBText;
                        double wpos1 = texte.ExtendWidth();
                        double hpos1 = texte.ExtendHeight();
                        Point3d pt1 = pt, pt2 = pt;
                        texte.VerticalMode = TextVerticalMode.TextVerticalMid;

                        double txpos = 0;
                        // Row 0 with a header is centred, and so is column 0 when numbering is on
                        // or when row 0's first cell reads STT or ORDER in any letter case.
                        if ((i == 0 && header != "") || (j == 0 && (stt ||
                            texts[0, j].TextString.ToUpper() == "STT" ||
                            texts[0, j].TextString.ToUpper() == "ORDER")))
                        {
                            texte.HorizontalMode = TextHorizontalMode.TextCenter;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.5 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X - 0.5 * wpos1, pt1.Y - 0.5 * hpos1, 0);

                        }
                        else if (double.TryParse(texte.TextString, out txpos))
                        {
                            // Values that double.TryParse accepts under the current culture are
                            // anchored at 90% of the column width and right-justified; all other
                            // text starts at 10%.
                            texte.HorizontalMode = TextHorizontalMode.TextRight;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.9 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X - wpos1, pt1.Y - 0.5 * hpos1, 0);
                        }
                        else
                        {
                            texte.HorizontalMode = TextHorizontalMode.TextLeft;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.1 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X, pt1.Y - 0.5 * hpos1, 0);
                        }
                        // Position receives the lower-left point worked out from the measured
                        // size, and AlignmentPoint receives the anchor for the chosen
                        // justification.
                        texte.Position = pt2;
                        texte.AlignmentPoint = pt1;

                        // Column separators are drawn only from row 0, so a column whose row-0
                        // cell is empty gets no left border line.
                        if (i == 0)
                        {
                            hl = new Line(new Point3d(pt.X + widthpos[j], pt.Y, 0),
                                            new Point3d(pt.X + widthpos[j], pt.Y - heightpos[Rows], 0));
                            hl.LayerId = lay;
                            hl.ColorIndex = 256;
                            ents.Add(hl);
                        }

                        // Each text is added after its row's lines, so the collection mixes Line
                        // and DBText entities in drawing order.
                        ents.Add(texts[i, j]);
                    }
                }
            }


            return ents;
        }




        /// <summary>
        /// Tạo bảng số liệu
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="contents">Dạng string có Tab và return</param>
        /// <param name="retcontents">string trả về</param>
        /// <param name="header">dạng string Tab</param>
        /// <param name="sort">Sắp xếp theo cột nào</param>
        /// <param name="textsize"></param>
        /// <param name="stt">Có ==> thêm số thứ tự 1 cột</param>
        /// <returns></returns>
        public static DBObjectCollection CreateTable(Point3d pt,
                        string contents, ref string retcontents,
            string header, int sort = 1, double textsize = 1.0, bool stt = true)
        {
            // ret1 gathers the final cell texts in the order they are drawn, and it is handed back
            // through retcontents.
            string ret1 = "";
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;



            DBObjectCollection ents = new DBObjectCollection();
            string[] lines = ((header != "" ? (header + "\n") : "") + contents).Split('\n');
            string[] items = header != "" ? header.Split('\t') : lines[0].Split('\t');

            int Rows = lines.Length;
            int Cols = items.Length + 1;
            DBText[,] texts = new DBText[Rows, Cols];
            DoubleCollection widths = new DoubleCollection();
            DoubleCollection widthpos = new DoubleCollection();
            // Sizes come from textsize rather than the registry, and no layer, style or colour is
            // set on the entities here.
            double hi = 2.0 * textsize;
            double wi = 2.5 * textsize;

            for (int i = 0; i < Cols; i++)
                widths.Add(wi);
            // chieu cao
            DoubleCollection heights = new DoubleCollection();
            DoubleCollection heightpos = new DoubleCollection();
            for (int i = 0; i < Rows; i++)
                heights.Add(hi);

            for (int i = 0; i < Rows; i++)
                heightpos.Add(hi);
            for (int i = 1; i < Rows; i++)
                heightpos[i] += heightpos[i - 1];

            heightpos.Insert(0, 0);




            for (int i = 0; i < Rows; i++)
            {// thêm dòng STT hay ko
                if (stt)
                    lines[i] = (i == 0 ? "STT\t" : (i.ToString("00") + "\t")) + lines[i];
                string[] vals = lines[i].Split('\t');

                for (int j = 0; j < Cols; j++)
                {
                    if (j < vals.Length && vals[j] != "")
                    {
                        DBText texte = new DBText();
                        Field field = new Field(vals[j]);
                        field.Evaluate();
                        texte.SetField(field);
                        texte.Height = textsize;
                        double wpos = texte.ExtendWidth();
                        texte.Position = pt;
                        if (widths[j] < wpos * 1.3)
                            widths[j] = Math.Ceiling(1.3 * wpos / wi) * wi;
                        texts[i, j] = texte;
                    }

                }


            }

            // cac diem 
            for (int i = 0; i < Cols; i++)
            {
                widthpos.Add(widths[i]);
            }
            for (int i = 1; i < Cols; i++)
            {
                widthpos[i] += widthpos[i - 1];
            }
            widthpos.Insert(0, 0);

            // sort is a column index into texts, where column 0 is the numbering column when stt
            // is on; a value outside 1..Cols-1 leaves the row order unchanged.
            if (sort > 0 && sort < Cols)
            {
                // Row 0 is never moved, so a header stays on top; without a header the first data
                // row stays fixed as well. With numbering on, swapping starts at column 1, so the
                // numbering column keeps 01, 02, ... in order.
                for (int i = 1; i < Rows - 1; i++)
                {
                    if (texts[i, sort] == null)
                        continue;
                    for (int j = i + 1; j < Rows; j++)
                    {
                        if (texts[j, sort] == null)
                            continue;
                        // Swapping whenever the earlier value is not smaller puts the rows in
                        // ascending text order of the sort column, and equal values also trade
                        // places; because the comparison is textual, "10", "9", "2" end up as
                        // "10", "2", "9". Rows whose sort cell is empty are never compared or
                        // moved.
                        if (string.Compare(texts[i, sort].TextString,
                            texts[j, sort].TextString) >= 0)
                            for (int k = stt ? 1 : 0; k < Cols; k++) // tru cot STT
                            {
                                DBText ct = texts[i, k];
                                texts[i, k] = texts[j, k];
                                texts[j, k] = ct;
                            }
                    }
                }
            }

            // tao table
            for (int i = 0; i < Rows; i++)
            {
                // tbcontent joins the row's non-empty cells with tabs, so empty cells are dropped
                // and later values shift left in retcontents.
                string tbcontent = "";

                // vẽ đường ngang
                Line hl = new Line(new Point3d(pt.X, pt.Y - heightpos[i], 0),
                    new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[i], 0));

                ents.Add(hl);
                // vẽ đường dọc

                if (i == 0)
                {

                    hl = new Line(new Point3d(pt.X + widthpos[Cols], pt.Y, 0),
                    new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[Rows], 0));
                    ents.Add(hl);
                    hl = new Line(new Point3d(pt.X, pt.Y - heightpos[Rows], 0),
                     new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[Rows], 0));
                    ents.Add(hl);
                }
                for (int j = 0; j < Cols; j++)
                {
                    if (texts[i, j] != null)
                    {
                        DBText texte = texts[i, j];
                        double wpos1 = texte.ExtendWidth();
                        double hpos1 = texte.ExtendHeight();
                        Point3d pt1 = pt, pt2 = pt;
                        texte.VerticalMode = TextVerticalMode.TextVerticalMid;

                        double txpos = 0;
                        if ((i == 0 && header != "") || (j == 0 && (stt ||
                            texts[0, j].TextString.ToUpper() == "STT" ||
                            texts[0, j].TextString.ToUpper() == "ORDER")))
                        {
                            texte.HorizontalMode = TextHorizontalMode.TextCenter;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.5 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X - 0.5 * wpos1, pt1.Y - 0.5 * hpos1, 0);

                        }
                        else if (double.TryParse(texte.TextString, out txpos))
                        {
                            texte.HorizontalMode = TextHorizontalMode.TextRight;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.9 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X - wpos1, pt1.Y - 0.5 * hpos1, 0);
                        }
                        else
                        {
                            texte.HorizontalMode = TextHorizontalMode.TextLeft;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.1 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X, pt1.Y - 0.5 * hpos1, 0);
                        }
                        texte.Position = pt2;
                        texte.AlignmentPoint = pt1;

                        if (i == 0)
                        {
                            hl = new Line(new Point3d(pt.X + widthpos[j], pt.Y, 0),
                                            new Point3d(pt.X + widthpos[j], pt.Y - heightpos[Rows], 0));
                            ents.Add(hl);
                        }
                        ents.Add(texts[i, j]);
                        tbcontent += (tbcontent == "" ? "" : "\t") + texte.TextString;
                    }
                }
                // Rows are joined with '\n', which gives the input's tab/newline shape back, but
                // in sorted order and with the numbering and header text included.
                ret1 += (ret1 == "" ? "" : "\n") + tbcontent;
            }
            retcontents = ret1;
            return ents;
        }

        /// <summary>
        /// Needs a transaction from the caller; the working database's current space is opened for
        /// write and receives every entity built here.
        /// </summary>
        public static DBObjectCollection CreateFieldsTable(Transaction tr,
                     Point3d pt, string contents, string header, double textsize = 1.0)
        {

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = acDoc.Editor;


            BlockTableRecord btr = tr.GetObject(HostApplicationServices.WorkingDatabase.CurrentSpaceId,
                OpenMode.ForWrite, false, true) as BlockTableRecord;

            DBObjectCollection ents = new DBObjectCollection();
            // The header is always prepended, so with an empty header row 0 is an empty line that
            // ends up holding only "STT", and Cols falls to 2.
            string[] lines = (header + "\n" + contents).Split('\n');
            string[] items = header != "" ? header.Split('\t') : lines[0].Split('\t');

            int Rows = lines.Length;
            int Cols = items.Length + 1;
            DBText[,] texts = new DBText[Rows, Cols];
            DoubleCollection widths = new DoubleCollection();
            DoubleCollection widthpos = new DoubleCollection();
            double hi = 2.0 * textsize;
            double wi = 2.5 * textsize;

            for (int i = 0; i < Cols; i++)
                widths.Add(wi);
            // chieu cao
            DoubleCollection heights = new DoubleCollection();
            DoubleCollection heightpos = new DoubleCollection();
            for (int i = 0; i < Rows; i++)
                heights.Add(hi);

            for (int i = 0; i < Rows; i++)
                heightpos.Add(hi);
            for (int i = 1; i < Rows; i++)
                heightpos[i] += heightpos[i - 1];

            heightpos.Insert(0, 0);




            for (int i = 0; i < Rows; i++)
            {
                // Numbering is always added here, with no flag to turn it off.
                lines[i] = (i == 0 ? "STT" : (i.ToString("00"))) + "\t" + lines[i];
                string[] vals = lines[i].Split('\t');

                for (int j = 0; j < Cols; j++)
                {
                    if (j < vals.Length && vals[j] != "")
                    {
                        DBText texte = new DBText();
                        // Each text is appended to the current space and registered with the
                        // transaction before its field is attached, so SetField acts on a text
                        // that is already in the database.
                        btr.AppendEntity(texte);
                        tr.AddNewlyCreatedDBObject(texte, true);

                        Field field = new Field(vals[j]);
                        field.Evaluate();
                        texte.SetField(field);
                        // The field is registered with the same transaction after it is set on the
                        // text.
                        tr.AddNewlyCreatedDBObject(field, true);

                        texte.Height = textsize;
                        double wpos = texte.ExtendWidth();
                        texte.Position = pt;
                        if (widths[j] < wpos * 1.3)
                            widths[j] = Math.Ceiling(1.3 * wpos / wi) * wi;
                        texts[i, j] = texte;
                    }

                }


            }

            // cac diem 
            for (int i = 0; i < Cols; i++)
            {
                widthpos.Add(widths[i]);
            }
            for (int i = 1; i < Cols; i++)
            {
                widthpos[i] += widthpos[i - 1];
            }
            widthpos.Insert(0, 0);

            // tao table
            for (int i = 0; i < Rows; i++)
            {


                // vẽ đường ngang
                Line hl = new Line(new Point3d(pt.X, pt.Y - heightpos[i], 0),
                    new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[i], 0));

                ents.Add(hl);
                // vẽ đường dọc

                if (i == 0)
                {
                    hl = new Line(new Point3d(pt.X + widthpos[Cols], pt.Y, 0),
                    new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[Rows], 0));

                    ents.Add(hl);
                    hl = new Line(new Point3d(pt.X, pt.Y - heightpos[Rows], 0),
                     new Point3d(pt.X + widthpos[Cols], pt.Y - heightpos[Rows], 0));

                    ents.Add(hl);
                }
                for (int j = 0; j < Cols; j++)
                {
                    if (texts[i, j] != null)
                    {
                        DBText texte = texts[i, j];
                        double wpos1 = texte.ExtendWidth();
                        double hpos1 = texte.ExtendHeight();
                        Point3d pt1 = pt, pt2 = pt;
                        texte.VerticalMode = TextVerticalMode.TextVerticalMid;

                        double txpos = 0;
                        // Row 0 and column 0 are always centred, with no check for a header or for
                        // an STT/ORDER label.
                        if (i == 0 || j == 0)
                        {
                            texte.HorizontalMode = TextHorizontalMode.TextCenter;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.5 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X - 0.5 * wpos1, pt1.Y - 0.5 * hpos1, 0);

                        }
                        else if (double.TryParse(texte.TextString, out txpos))
                        {
                            texte.HorizontalMode = TextHorizontalMode.TextRight;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.9 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X - wpos1, pt1.Y - 0.5 * hpos1, 0);
                        }
                        else
                        {
                            texte.HorizontalMode = TextHorizontalMode.TextLeft;
                            pt1 = new Point3d(pt.X + widthpos[j] + 0.1 * widths[j],
                                pt.Y - heightpos[i] - 0.5 * heights[i], 0);
                            pt2 = new Point3d(pt1.X, pt1.Y - 0.5 * hpos1, 0);
                        }
                        texte.Position = pt2;
                        texte.AlignmentPoint = pt1;

                        if (i == 0)
                        {
                            hl = new Line(new Point3d(pt.X + widthpos[j], pt.Y, 0),
                                            new Point3d(pt.X + widthpos[j], pt.Y - heightpos[Rows], 0));

                            ents.Add(hl);
                        }


                    }
                }
            }
            // At this point ents holds only grid lines, because the texts were appended when
            // created, so the returned collection contains lines only.
            foreach (DBObject en in ents)
            {
                btr.AppendEntity(en as Entity);
                tr.AddNewlyCreatedDBObject(en, true);

            }
            return ents;
        }
    }
}
