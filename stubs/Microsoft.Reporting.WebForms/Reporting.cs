// Stand-in for Microsoft.Reporting.WebForms (the ReportViewer control and its local-mode renderer), written
// from this project's callers only. There is no layout engine: the .rdlc definition is read for its DataSet
// names and their Fields, and those decide which tables and columns are shown (HTML table), written as text
// lines (a plain PDF 1.4 in Helvetica) or as tab-separated UTF-8 text ("Excel").
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace Microsoft.Reporting.WebForms
{
    public enum ProcessingMode { Local, Remote }

    public sealed class Warning
    {
        public Warning(string code, string message, string objectName, string objectType, string severity)
        { Code = code; Message = message; ObjectName = objectName; ObjectType = objectType; Severity = severity; }
        public string Code { get; private set; }
        public string Message { get; private set; }
        public string ObjectName { get; private set; }
        public string ObjectType { get; private set; }
        public string Severity { get; private set; }
        public override string ToString() { return Code + ": " + Message; }
    }

    public sealed class ReportDataSource
    {
        public ReportDataSource() { }
        public ReportDataSource(string name, DataTable dataSourceValue) { Name = name; Value = dataSourceValue; }
        public string Name { get; set; }
        /// <summary>A DataTable (the only kind the callers pass).</summary>
        public object Value { get; set; }

        internal DataTable ToTable()
        {
            // Only a DataTable or null is taken here, and any other Value fails the cast with
            // InvalidCastException; the real ReportDataSource also accepts any IEnumerable, such
            // as a list of objects, or a data source control.
            return Value == null ? new DataTable(Name) : (DataTable)Value;
        }
    }

    public sealed class ReportDataSourceCollection : Collection<ReportDataSource>
    {
        public ReportDataSource this[string name]
        {
            get
            {
                return this.FirstOrDefault(d => d.Name == name)
                    ?? this.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
            }
        }
    }

    public sealed class SubreportProcessingEventArgs : EventArgs
    {
        internal SubreportProcessingEventArgs(string reportPath, IList<string> dataSourceNames)
        { ReportPath = reportPath; DataSourceNames = dataSourceNames; DataSources = new ReportDataSourceCollection(); }
        /// <summary>The subreport's name as the parent definition gives it (ReportName).</summary>
        public string ReportPath { get; private set; }
        /// <summary>The DataSet names of the subreport's definition (empty when its file was not found).</summary>
        public IList<string> DataSourceNames { get; private set; }
        public ReportDataSourceCollection DataSources { get; private set; }
    }

    public delegate void SubreportProcessingEventHandler(object sender, SubreportProcessingEventArgs e);

    public sealed class LocalReport
    {
        private string reportPath, definition, displayName;

        public LocalReport() { DataSources = new ReportDataSourceCollection(); }

        public ReportDataSourceCollection DataSources { get; private set; }
        public event SubreportProcessingEventHandler SubreportProcessing;
        internal bool HasDefinition { get { return definition != null || !string.IsNullOrEmpty(reportPath); } }

        /// <summary>Absolute, or relative to the web root; '\' and '/' both separate folders.</summary>
        public string ReportPath
        {
            get { return reportPath; }
            set { reportPath = value; definition = null; }
        }

        public string DisplayName
        {
            get
            {
                if (!string.IsNullOrEmpty(displayName)) return displayName;
                return string.IsNullOrEmpty(reportPath) ? "Report" : Path.GetFileNameWithoutExtension(reportPath.Replace('\\', '/'));
            }
            set { displayName = value; }
        }

        public void LoadReportDefinition(Stream report) { LoadReportDefinition(new StreamReader(report, Encoding.UTF8, true)); }
        public void LoadReportDefinition(TextReader report) { definition = report.ReadToEnd(); }

        /// <summary>
        /// The deviceInfo argument is ignored here, so page size, margins and the other device
        /// settings have no effect; the real Render reads them from that XML.
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding,
                             out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            streams = new string[0];
            var warn = new List<Warning>();
            var sections = Process(warn);
            warnings = warn.ToArray();
            // Only PDF and Excel, in any letter case, are produced; the real LocalReport also
            // renders formats such as Word and Image, which throw NotSupportedException here.
            switch ((format ?? "").ToUpperInvariant())
            {
                case "PDF":
                    mimeType = "application/pdf"; encoding = null; fileNameExtension = "pdf";
                    var lines = new List<string> { DisplayName, "" };
                    foreach (var s in sections)
                    {
                        lines.Add(s.Title);
                        lines.Add(string.Join(" | ", s.Fields.Select(f => f.Name)));
                        foreach (var row in s.Rows) lines.Add(string.Join(" | ", row));
                        lines.Add("");
                    }
                    return Pdf(lines);
                case "EXCEL":
                    // This Excel output is tab-separated UTF-8 text behind a byte-order mark, with
                    // one block of lines per section and a blank line between blocks, labelled
                    // with the xls type; the real renderer writes a true workbook laid out like
                    // the report.
                    mimeType = "application/vnd.ms-excel"; encoding = "utf-8"; fileNameExtension = "xls";
                    var sb = new StringBuilder();
                    foreach (var s in sections)
                    {
                        if (sb.Length > 0) sb.Append("\r\n");
                        sb.Append(string.Join("\t", s.Fields.Select(f => Tsv(f.Name)))).Append("\r\n");
                        foreach (var row in s.Rows) sb.Append(string.Join("\t", row.Select(Tsv))).Append("\r\n");
                    }
                    return new UTF8Encoding(true).GetPreamble().Concat(Encoding.UTF8.GetBytes(sb.ToString())).ToArray();
                default:
                    throw new NotSupportedException("Rendering format '" + format + "' is not supported by this stand-in (PDF, Excel).");
            }
        }

        // ---- processing: definition -> sections (one per DataSet, subreports after) ----

        internal sealed class FieldDef { public string Name, DataField; }
        internal sealed class Section
        {
            public string Title, DataSetName; public List<FieldDef> Fields; public List<string[]> Rows; public DataTable Table;
        }

        internal List<Section> Process(List<Warning> warnings)
        {
            string xml = definition, baseDir = null, resolved;
            if (xml == null && (xml = LoadFile(reportPath, out resolved)) != null) baseDir = Path.GetDirectoryName(resolved);
            else if (!string.IsNullOrEmpty(reportPath)) baseDir = Path.GetDirectoryName(Resolve(reportPath));
            if (xml == null) throw new InvalidOperationException("The report definition for report '" + DisplayName + "' has not been specified.");
            var result = new List<Section>();
            Build(xml, DataSources, "", baseDir, result, warnings, 0);
            return result;
        }

        private void Build(string xml, ReportDataSourceCollection sources, string prefix, string baseDir,
                           List<Section> result, List<Warning> warnings, int depth)
        {
            var doc = new XmlDocument { XmlResolver = null };
            doc.LoadXml(xml);
            foreach (var ds in Elements(doc.DocumentElement, "DataSet"))
            {
                string name = ds.GetAttribute("Name");
                // Only fields with a DataField are kept, so calculated fields, which carry a Value
                // expression instead, are dropped here, while the real processor evaluates them;
                // when no usable field is left, every column of the table is shown.
                var fields = Elements(ds, "Field").Select(f => new FieldDef
                {
                    Name = f.GetAttribute("Name"),
                    DataField = Elements(f, "DataField").Select(d => d.InnerText.Trim()).FirstOrDefault()
                }).Where(f => f.DataField != null).ToList();
                var src = sources[name];
                if (src == null) throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + name + "'.");
                var table = src.ToTable();
                if (fields.Count == 0)
                    fields = table.Columns.Cast<DataColumn>().Select(c => new FieldDef { Name = c.ColumnName, DataField = c.ColumnName }).ToList();
                foreach (var f in fields.Where(f => !table.Columns.Contains(f.DataField)))
                    warnings.Add(new Warning("rsMissingFieldInDataSet", "The dataset '" + name + "' contains a definition for the Field '" + f.Name + "'. This field is missing from the returned result set from the data source.", name, "DataSet", "Warning"));
                var rows = new List<string[]>();
                foreach (DataRow r in table.Rows)
                    if (r.RowState != DataRowState.Deleted)
                        rows.Add(fields.Select(f => table.Columns.Contains(f.DataField) ? Text(r[f.DataField]) : "").ToArray());
                result.Add(new Section { Title = prefix + name, DataSetName = name, Fields = fields, Rows = rows, Table = table });
            }
            if (depth > 5) return;
            foreach (var sub in Elements(doc.DocumentElement, "Subreport"))
            {
                string subName = Elements(sub, "ReportName").Select(e => e.InnerText.Trim()).FirstOrDefault() ?? sub.GetAttribute("Name");
                string subXml = null, dummy;
                if (baseDir != null)
                    subXml = LoadFile(Path.Combine(baseDir, subName.Replace('\\', '/') + (Path.HasExtension(subName) ? "" : ".rdlc")), out dummy);
                var names = new List<string>();
                if (subXml != null)
                {
                    var sdoc = new XmlDocument { XmlResolver = null };
                    sdoc.LoadXml(subXml);
                    names = Elements(sdoc.DocumentElement, "DataSet").Select(d => d.GetAttribute("Name")).ToList();
                }
                var args = new SubreportProcessingEventArgs(subName, names.AsReadOnly());
                var handler = SubreportProcessing;
                if (handler != null) handler(this, args);
                if (subXml != null)
                    Build(subXml, args.DataSources, prefix + subName + " / ", baseDir, result, warnings, depth + 1);
                else
                {
                    warnings.Add(new Warning("rsErrorLoadingSubreport", "Subreport '" + subName + "' could not be found.", sub.GetAttribute("Name"), "Subreport", "Warning"));
                    foreach (var src in args.DataSources)
                        Build("<Report><DataSets><DataSet Name=\"" + System.Security.SecurityElement.Escape(src.Name ?? "") + "\"/></DataSets></Report>", args.DataSources, prefix + subName + " / ", null, result, warnings, depth + 1);
                }
            }
        }

        private static IEnumerable<XmlElement> Elements(XmlElement root, string localName)
        {
            return root.GetElementsByTagName("*").OfType<XmlElement>().Where(e => e.LocalName == localName);
        }

        /// <summary>
        /// Values become text by the current culture only; the Format properties and expressions of
        /// the definition's text boxes are not applied, unlike the real renderer.
        /// </summary>
        internal static string Text(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is byte[]) return "[" + ((byte[])v).Length + " bytes]";
            return Convert.ToString(v, CultureInfo.CurrentCulture);
        }

        private static string Tsv(string s) { return (s ?? "").Replace("\t", " ").Replace("\r", " ").Replace("\n", " "); }

        // ---- paths ----

        internal static string Resolve(string path)
        {
            string p = path.Replace('\\', '/');
            if (Path.IsPathRooted(p) && File.Exists(p)) return p;
            if (HostingEnvironment.IsHosted && (p.StartsWith("~/") || p.StartsWith("/")))
            {
                try { return HostingEnvironment.MapPath(p.StartsWith("~/") ? p : "~" + p); } catch (HttpException) { }
            }
            if (Path.IsPathRooted(p) && Directory.Exists(Path.GetDirectoryName(p))) return p;
            string root = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(root, p.TrimStart('~').TrimStart('/'));
        }

        private static string LoadFile(string path, out string resolved)
        {
            resolved = null;
            if (string.IsNullOrEmpty(path)) return null;
            resolved = Resolve(path);
            if (!File.Exists(resolved))
            {   // the original ran on a case-insensitive file system
                string dir = Path.GetDirectoryName(resolved), name = Path.GetFileName(resolved);
                string match = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), name, StringComparison.OrdinalIgnoreCase)) : null;
                if (match == null) throw new FileNotFoundException("Could not find the report definition '" + resolved + "'.", resolved);
                resolved = match;
            }
            return File.ReadAllText(resolved);
        }

        // ---- PDF 1.4: Helvetica, WinAnsiEncoding, Letter, one text line per entry, paginated ----

        private static byte[] Pdf(List<string> input)
        {
            const int perPage = 64, wrap = 100;
            var lines = new List<string>();
            foreach (var l in input)
            {
                string s = l ?? "";
                do { lines.Add(s.Length > wrap ? s.Substring(0, wrap) : s); s = s.Length > wrap ? "    " + s.Substring(wrap) : ""; } while (s.Length > 0);
            }
            var pages = new List<List<string>>();
            for (int i = 0; i < lines.Count || pages.Count == 0; i += perPage) pages.Add(lines.Skip(i).Take(perPage).ToList());

            var ms = new MemoryStream();
            var offsets = new List<long>();
            Action<string> w = s => { var b = Latin1(s); ms.Write(b, 0, b.Length); };
            Action<int, string> obj = (n, body) => { offsets.Add(ms.Position); w(n + " 0 obj\n" + body + "\nendobj\n"); };
            w("%PDF-1.4\n%\u00e2\u00e3\u00cf\u00d3\n");
            int n0 = 4; // 1 catalog, 2 pages, 3 font; then page k: object n0+2k, content n0+2k+1
            obj(1, "<< /Type /Catalog /Pages 2 0 R >>");
            obj(2, "<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, k) => (n0 + 2 * k) + " 0 R")) + "] /Count " + pages.Count + " >>");
            obj(3, "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int k = 0; k < pages.Count; k++)
            {
                var c = new StringBuilder("BT /F1 9 Tf 11 TL 40 752 Td\n");
                foreach (var l in pages[k]) c.Append('(').Append(PdfString(l)).Append(") Tj T*\n");
                c.Append("ET");
                string content = c.ToString();
                obj(n0 + 2 * k, "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (n0 + 2 * k + 1) + " 0 R >>");
                obj(n0 + 2 * k + 1, "<< /Length " + Latin1(content).Length + " >>\nstream\n" + content + "\nendstream");
            }
            long xref = ms.Position;
            var x = new StringBuilder("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (var o in offsets) x.Append(o.ToString("D10")).Append(" 00000 n \n");
            x.Append("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            w(x.ToString());
            return ms.ToArray();
        }

        private static string PdfString(string s)
        {
            var sb = new StringBuilder();
            foreach (char ch in s)
            {
                if (ch == '(' || ch == ')' || ch == '\\') sb.Append('\\').Append(ch);
                else if (ch < 32) sb.Append(' ');
                else if (ch < 127 || (ch >= 160 && ch <= 255)) sb.Append(ch);
                else sb.Append(ch == '\u20ac' ? '\u0080' : '?');
            }
            return sb.ToString();
        }

        private static byte[] Latin1(string s) { return s.Select(ch => (byte)(ch <= 255 ? ch : '?')).ToArray(); }
    }

    /// <summary>Shows its LocalReport as HTML tables; the LocalReport is kept in Session across postbacks.</summary>
    public class ReportViewer : WebControl, IPostBackEventHandler
    {
        private LocalReport localReport;
        private string stateKey;

        public ReportViewer() { ShowToolBar = true; ProcessingMode = ProcessingMode.Local; }

        /// <summary>
        /// Stored but read by nothing here: the local report is shown whatever the mode, while the
        /// real control uses its ServerReport when the mode is Remote.
        /// </summary>
        public ProcessingMode ProcessingMode { get; set; }
        /// <summary>When true (default), PDF and Excel export links are shown above the report.</summary>
        public bool ShowToolBar { get; set; }

        public LocalReport LocalReport
        {
            get
            {
                if (localReport != null) return localReport;
                var session = HttpContext.Current != null ? HttpContext.Current.Session : null;
                if (stateKey != null && session != null) localReport = session[stateKey] as LocalReport;
                if (localReport == null)
                {
                    localReport = new LocalReport();
                    stateKey = "Microsoft.Reporting.WebForms.ReportViewer." + Guid.NewGuid().ToString("N");
                    if (session != null) session[stateKey] = localReport;
                }
                return localReport;
            }
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void OnInit(EventArgs e) { base.OnInit(e); if (Page != null) Page.RegisterRequiresControlState(this); }
        protected override object SaveControlState() { var _ = LocalReport; return stateKey; }
        protected override void LoadControlState(object savedState)
        {
            stateKey = savedState as string;
            localReport = null;
        }

        /// <summary>
        /// Exports run as a postback to this control that replaces the whole response with the file
        /// and ends it; the real viewer serves exports through its own HTTP handler instead.
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            if (eventArgument != "PDF" && eventArgument != "Excel") return;
            string mime, enc, ext; string[] streams; Warning[] warnings;
            byte[] bytes = LocalReport.Render(eventArgument, null, out mime, out enc, out ext, out streams, out warnings);
            var response = HttpContext.Current.Response;
            response.Clear();
            response.ContentType = mime;
            response.AppendHeader("content-disposition", "attachment; filename=" + LocalReport.DisplayName + "." + ext);
            response.BinaryWrite(bytes);
            response.End();
        }

        /// <summary>
        /// All rows of every section go onto one page here, while the real viewer pages the report
        /// and shows the definition's layout.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            var report = LocalReport;
            if (ShowToolBar && Page != null)
                writer.Write("<div class=\"reportviewer-toolbar\"><a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, "PDF", true))
                    + "\">PDF</a> | <a href=\"" + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, "Excel", true)) + "\">Excel</a></div>");
            List<LocalReport.Section> sections;
            try
            {
                if (!report.HasDefinition) return;
                sections = report.Process(new List<Warning>());
            }
            catch (Exception ex)
            {
                writer.Write("<div class=\"reportviewer-error\">" + HttpUtility.HtmlEncode(ex.Message) + "</div>");
                return;
            }
            writer.Write("<h3>" + HttpUtility.HtmlEncode(report.DisplayName) + "</h3>");
            foreach (var s in sections)
            {
                writer.Write("<table class=\"reportviewer-table\" border=\"1\" cellspacing=\"0\" cellpadding=\"3\" data-dataset=\"" + HttpUtility.HtmlAttributeEncode(s.DataSetName) + "\">");
                writer.Write("<caption>" + HttpUtility.HtmlEncode(s.Title) + "</caption><tr>");
                foreach (var f in s.Fields) writer.Write("<th>" + HttpUtility.HtmlEncode(f.Name) + "</th>");
                writer.Write("</tr>");
                int i = 0;
                foreach (DataRow r in s.Table.Rows)
                {
                    if (r.RowState == DataRowState.Deleted) continue;
                    writer.Write("<tr>");
                    for (int c = 0; c < s.Fields.Count; c++)
                    {
                        object v = s.Table.Columns.Contains(s.Fields[c].DataField) ? r[s.Fields[c].DataField] : null;
                        writer.Write("<td>" + (v is byte[] ? Image((byte[])v) : HttpUtility.HtmlEncode(s.Rows[i][c])) + "</td>");
                    }
                    writer.Write("</tr>");
                    i++;
                }
                writer.Write("</table><br />");
            }
        }

        private static string Image(byte[] b)
        {
            string type = b.Length > 3 && b[0] == 0x89 && b[1] == (byte)'P' ? "png" : b.Length > 2 && b[0] == 0xFF && b[1] == 0xD8 ? "jpeg"
                        : b.Length > 2 && b[0] == (byte)'B' && b[1] == (byte)'M' ? "bmp" : b.Length > 3 && b[0] == (byte)'G' ? "gif" : null;
            return type == null ? "[" + b.Length + " bytes]" : "<img alt=\"\" src=\"data:image/" + type + ";base64," + Convert.ToBase64String(b) + "\" />";
        }
    }
}
