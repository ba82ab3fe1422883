// STAND-IN for ComponentOne's print document (C1.C1Preview) and reports (C1.C1Report), a renderer that
// cannot be had here. It keeps what the code puts into a document: page header and footer, the body's
// objects in order, table cells by row and column (text, or a nested object), spans and page breaks.
// C1.C1Report's report definition and C1.Web.C1WebReport are below, with the definition file's format.
// Export(path) writes that as plain text to the path given: a table row to a line, its cells separated
// by " | ", lines within a cell by " / ". Fonts, colours, widths, margins, paper and hyperlink
// attributes only change the looks: they are kept and never written.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace C1.C1Report
{
    public class Field
    {
        public string Name = "";
        public string Text = "";
    }

    public class FieldCollection
    {
        internal readonly List<Field> Items = new List<Field>();

        public int Count
        {
            get { return Items.Count; }
        }

        public Field this[int index]
        {
            get { return Items[index]; }
        }

        // the field of that name, or null
        public Field this[string name]
        {
            get
            {
                foreach (Field f in Items)
                {
                    if (string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)) { return f; }
                }
                return null;
            }
        }
    }

    // A report definition. The stand-in's definition file is plain XML, one or more reports by name,
    // each a list of fields with their text:
    //   <Reports>
    //     <Report Name="DefaultARForm">
    //       <Field Name="lblAlarmNo" Text="" />
    //       <Field Name="NextPageName" Text="DefaultARForm2" />
    //     </Report>
    //   </Reports>
    // Render lays the fields into a print document, a field to a line ("Name: Text").
    public class C1Report
    {
        public FieldCollection Fields = new FieldCollection();
        public C1.C1Preview.C1PrintDocument C1Document = new C1.C1Preview.C1PrintDocument();
        public string ReportName = "";

        public void Load(string fileName, string reportName)
        {
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(fileName);
            System.Xml.XmlElement report = null;
            foreach (System.Xml.XmlElement e in doc.DocumentElement.SelectNodes("Report"))
            {
                if (e.GetAttribute("Name").Equals(reportName, StringComparison.OrdinalIgnoreCase)) { report = e; }
            }
            if (report == null) { throw new ArgumentException("Report '" + reportName + "' not found in " + fileName); }
            ReportName = reportName;
            Fields = new FieldCollection();
            foreach (System.Xml.XmlElement e in report.SelectNodes("Field"))
            {
                Field f = new Field();
                f.Name = e.GetAttribute("Name");
                f.Text = e.GetAttribute("Text");
                Fields.Items.Add(f);
            }
        }

        public void Render()
        {
            C1Document = new C1.C1Preview.C1PrintDocument();
            C1Document.PageLayout.PageHeader = new C1.C1Preview.RenderText(ReportName);
            foreach (Field f in Fields.Items)
            {
                C1Document.Body.Children.Add(new C1.C1Preview.RenderText(f.Name + ": " + f.Text));
            }
        }
    }
}

namespace C1.Web.C1WebReport
{
    public class C1WebReport
    {
        public C1.C1Report.C1Report Report = new C1.C1Report.C1Report();
    }
}

namespace C1.C1Preview
{
    public enum UnitTypeEnum { Document, Twip }
    public enum AlignHorzEnum { Left, Center, Right }
    public enum SplitBehaviorEnum { Auto, SplitIfNeeded }
    public enum PageBreakBehaviorEnum { Auto, MustBreak, BeforeStart }
    public enum BreakEnum { None, Page }
    public enum FontHandling { Default, NonLocalizationSupport }
    public enum RefreshModeEnum { Auto, NoRefresh, Reload, ReloadDocumentInfo, ForceRefresh }

    public struct Unit
    {
        public double Value;
        public UnitTypeEnum Units;
        public Unit(double value, UnitTypeEnum units) { Value = value; Units = units; }
        public static readonly Unit Auto = new Unit(0, UnitTypeEnum.Document);
        // a number alone is in the document's default unit
        public static implicit operator Unit(double value) { return new Unit(value, UnitTypeEnum.Document); }
    }

    public class LineDef
    {
        public Color Color;
        public LineDef(Color color) { Color = color; }
    }

    public class Borders
    {
        public LineDef Top, Bottom, Left, Right;
    }

    public class C1HyperlinkTextAttrs
    {
        public Color ForeColor, BackColor;
        public bool Underline;
        public C1HyperlinkTextAttrs(Color foreColor, Color backColor, bool underline)
        {
            ForeColor = foreColor; BackColor = backColor; Underline = underline;
        }
    }

    public class Style
    {
        public Font Font;
        public Color BackColor;
        public AlignHorzEnum TextAlignHorz;
        public bool FontBold;
        public Borders Borders = new Borders();
        public C1HyperlinkTextAttrs HyperlinkAttrs;
        public C1HyperlinkTextAttrs VisitedHyperlinkAttrs;
    }

    public abstract class C1LinkTarget { }
    public class C1LinkTargetUser : C1LinkTarget { }
    public class C1LinkTargetFile : C1LinkTarget
    {
        public string FileName;
        public C1LinkTargetFile(string fileName) { FileName = fileName; }
    }

    public class C1Hyperlink
    {
        public C1LinkTarget LinkTarget;
        public object UserData;
        public C1Hyperlink(C1LinkTarget linkTarget) { LinkTarget = linkTarget; }
    }

    public abstract class RenderObject
    {
        public Style Style = new Style();
        public Unit Width;
        public List<RenderObject> Children = new List<RenderObject>();
        public C1Hyperlink Hyperlink;
        public BreakEnum BreakBefore;
        public SplitBehaviorEnum SplitVertBehavior, SplitHorzBehavior;

        // the object and its children as lines of plain text
        internal abstract void Write(List<string> lines);

        internal void WriteChildren(List<string> lines)
        {
            foreach (RenderObject o in Children) { o.Write(lines); }
        }

        internal string AsText()
        {
            List<string> lines = new List<string>();
            Write(lines);
            return string.Join(" / ", lines.ToArray());
        }
    }

    public class RenderText : RenderObject
    {
        public string Text = "";
        public RenderText() { }
        public RenderText(string text) { Text = text ?? ""; }
        public RenderText(string text, AlignHorzEnum align) : this(text) { Style.TextAlignHorz = align; }

        internal static void Split(string text, List<string> lines)
        {
            foreach (string s in text.Replace("\r\n", "\n").Replace("\n\r", "\n").Replace('\r', '\n').Split('\n'))
            {
                lines.Add(s);
            }
        }

        internal override void Write(List<string> lines)
        {
            Split(Text, lines);
            WriteChildren(lines);
        }
    }

    // RTF shown as its text, as the real control renders it
    public class RenderRichText : RenderObject
    {
        public string Rtf = "";
        public RenderRichText(string rtf) { Rtf = rtf ?? ""; }

        internal override void Write(List<string> lines)
        {
            string text = Rtf;
            if (text.TrimStart().StartsWith("{\\rtf"))
            {
                using (System.Windows.Forms.RichTextBox box = new System.Windows.Forms.RichTextBox())
                {
                    box.Rtf = text;
                    text = box.Text.TrimEnd('\n', '\r');
                }
            }
            RenderText.Split(text, lines);
            WriteChildren(lines);
        }
    }

    // a cell holds one object: setting Text puts a RenderText there, as the real table does
    public class TableCell
    {
        private RenderObject _renderObject;
        public int SpanCols = 1;
        public Style Style = new Style();

        public string Text
        {
            get { RenderText t = _renderObject as RenderText; return t == null ? null : t.Text; }
            set { _renderObject = new RenderText(value); }
        }

        public RenderObject RenderObject
        {
            get { return _renderObject; }
            set { _renderObject = value; }
        }

        internal string AsText()
        {
            return _renderObject == null ? "" : _renderObject.AsText();
        }
    }

    public class TableCol
    {
        public Unit Width;
        public Style Style = new Style();
    }

    public class TableRow
    {
        public Style Style = new Style();
        public PageBreakBehaviorEnum PageBreakBehavior;
        public bool CanSplit;
    }

    public class TableRowGroup
    {
        public bool PageHeader;
    }

    public class TableCells
    {
        internal readonly SortedDictionary<int, SortedDictionary<int, TableCell>> Rows = new SortedDictionary<int, SortedDictionary<int, TableCell>>();

        public TableCell this[int row, int col]
        {
            get
            {
                SortedDictionary<int, TableCell> r;
                if (!Rows.TryGetValue(row, out r)) { r = new SortedDictionary<int, TableCell>(); Rows[row] = r; }
                TableCell c;
                if (!r.TryGetValue(col, out c)) { c = new TableCell(); r[col] = c; }
                return c;
            }
        }
    }

    public class TableCols
    {
        private readonly Dictionary<int, TableCol> _cols = new Dictionary<int, TableCol>();
        public TableCol this[int i]
        {
            get
            {
                TableCol c;
                if (!_cols.TryGetValue(i, out c)) { c = new TableCol(); _cols[i] = c; }
                return c;
            }
        }
    }

    public class TableRows
    {
        private readonly RenderTable _table;
        internal readonly SortedDictionary<int, TableRow> Items = new SortedDictionary<int, TableRow>();
        internal TableRows(RenderTable table) { _table = table; }

        public TableRow this[int i]
        {
            get
            {
                TableRow r;
                if (!Items.TryGetValue(i, out r)) { r = new TableRow(); Items[i] = r; }
                return r;
            }
        }

        // count new rows at index: the rows from there move down
        public void Insert(int index, int count)
        {
            _table.Shift(index, count);
        }
    }

    public class TableRowGroups
    {
        private readonly Dictionary<string, TableRowGroup> _groups = new Dictionary<string, TableRowGroup>();
        public TableRowGroup this[int start, int count]
        {
            get
            {
                string key = start + "," + count;
                TableRowGroup g;
                if (!_groups.TryGetValue(key, out g)) { g = new TableRowGroup(); _groups[key] = g; }
                return g;
            }
        }
    }

    public class RenderTable : RenderObject
    {
        public TableCells Cells = new TableCells();
        public TableCols Cols = new TableCols();
        public TableRows Rows;
        public TableRowGroups RowGroups = new TableRowGroups();

        public RenderTable() { Rows = new TableRows(this); }
        /// <summary>
        /// The document argument is ignored in this stub, whereas the real table is created for
        /// that document.
        /// </summary>
        public RenderTable(C1PrintDocument document) : this() { }

        internal int RowCount
        {
            get
            {
                int n = 0;
                foreach (int r in Cells.Rows.Keys) { n = Math.Max(n, r + 1); }
                foreach (int r in Rows.Items.Keys) { n = Math.Max(n, r + 1); }
                return n;
            }
        }

        internal void Shift(int index, int count)
        {
            ShiftKeys(Cells.Rows, index, count);
            ShiftKeys(Rows.Items, index, count);
        }

        private static void ShiftKeys<T>(SortedDictionary<int, T> rows, int index, int count)
        {
            List<int> keys = new List<int>(rows.Keys);
            keys.Reverse();
            foreach (int r in keys)
            {
                if (r < index) { continue; }
                rows[r + count] = rows[r];
                rows.Remove(r);
            }
        }

        /// <summary>
        /// Rows of a group marked PageHeader are written only once here, where they stand. The real
        /// table repeats them at the top of every page.
        /// </summary>
        internal override void Write(List<string> lines)
        {
            int rows = RowCount;
            for (int r = 0; r < rows; r++)
            {
                if (Rows.Items.ContainsKey(r) && Rows.Items[r].PageBreakBehavior == PageBreakBehaviorEnum.MustBreak && r > 0)
                {
                    lines.Add("\f");
                }
                List<string> cells = new List<string>();
                SortedDictionary<int, TableCell> row;
                if (Cells.Rows.TryGetValue(r, out row))
                {
                    int last = -1;
                    foreach (KeyValuePair<int, TableCell> c in row) { last = c.Key; }
                    for (int c = 0; c <= last; c++)
                    {
                        TableCell cell;
                        cells.Add(row.TryGetValue(c, out cell) ? cell.AsText() : "");
                    }
                }
                lines.Add(string.Join(" | ", cells.ToArray()).TrimEnd());
            }
            WriteChildren(lines);
        }
    }

    // a horizontal line drawn across the page
    internal class RenderLine : RenderObject
    {
        internal override void Write(List<string> lines) { lines.Add(new string('-', 40)); }
    }

    internal class RenderPageBreak : RenderObject
    {
        internal override void Write(List<string> lines) { lines.Add("\f"); }
    }

    public class C1PageSettings
    {
        public bool Landscape;
        public System.Drawing.Printing.PaperKind PaperKind;
        public Unit LeftMargin, RightMargin, TopMargin, BottomMargin;
        public C1PageSettings() { }
        /// <summary>
        /// Only landscape and paper kind are kept. The allowedChange flag and the four margin
        /// strings are ignored, while the real settings take these margins.
        /// </summary>
        public C1PageSettings(bool landscape, System.Drawing.Printing.PaperKind paperKind, bool allowedChange,
            string leftMargin, string topMargin, string rightMargin, string bottomMargin)
        {
            Landscape = landscape;
            PaperKind = paperKind;
        }
    }

    public class PageLayout
    {
        public RenderObject PageHeader;
        public RenderObject PageFooter;
        public C1PageSettings PageSettings = new C1PageSettings();
    }

    public class PageLayouts
    {
        public PageLayout Default = new PageLayout();
    }

    public class RenderArea : RenderObject
    {
        internal override void Write(List<string> lines) { WriteChildren(lines); }
    }

    public class C1PrintDocument
    {
        public bool AllowNonReflowableDocs;
        public FontHandling FontHandling;
        public UnitTypeEnum DefaultUnit;
        public Style Style = new Style();
        public RenderArea Body = new RenderArea();
        public PageLayouts PageLayouts = new PageLayouts();

        public PageLayout PageLayout
        {
            get { return PageLayouts.Default; }
        }

        public void StartDoc() { }
        public void EndDoc() { }
        public void Generate() { }
        /// <summary>
        /// Both overloads do nothing in this stub. The real document lays out its pages here, and
        /// Text and Export read the body directly instead.
        /// </summary>
        public void Generate(RefreshModeEnum refreshMode) { }

        public void RenderBlockText(string text)
        {
            Body.Children.Add(new RenderText(text));
        }

        /// <summary>
        /// Thickness and line colour are ignored; a fixed row of 40 dashes stands for the line.
        /// </summary>
        public void RenderBlockHorzLine(double thickness, LineDef line)
        {
            Body.Children.Add(new RenderLine());
        }

        public void NewPage()
        {
            Body.Children.Add(new RenderPageBreak());
        }

        // the document as plain text: header, body, footer
        public string Text
        {
            get
            {
                List<string> lines = new List<string>();
                if (PageLayout.PageHeader != null) { PageLayout.PageHeader.Write(lines); }
                foreach (RenderObject o in Body.Children)
                {
                    if (o.BreakBefore == BreakEnum.Page && lines.Count > 0) { lines.Add("\f"); }
                    o.Write(lines);
                }
                if (PageLayout.PageFooter != null) { PageLayout.PageFooter.Write(lines); }
                return string.Join("\r\n", lines.ToArray()) + "\r\n";
            }
        }

        public void Export(string fileName)
        {
            File.WriteAllText(fileName, Text);
        }
    }
}
