// Stand-in for the POS console's print library (Regent.Print.ModulePrint, Regent.Report.Define);
// not the real console. A printer is a device: "printing" writes the receipt as text into
// ModulePrint.OutputFolder; the preview shows the data in a form.
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Regent.Report.Define;

namespace Regent.Report.Define
{
    /// <summary>Report modules (the layouts' owners).</summary>
    public enum Module { 销售 }

    /// <summary>Who asks for a report; kept for the report layouts.</summary>
    public static class ReportHelper
    {
        public static string Operator, WebUser, WebPassword;
    }
}

namespace Regent.Print
{
    public static class ModulePrint
    {
        static string _folder;
        static int _seq;

        /// <summary>Where printed receipts go: setting PrintOutput ["PrintOutput"], relative to the program.</summary>
        public static string OutputFolder
        {
            get { return _folder ?? (_folder = Regent.Generic.GenericObject.SettingFolder("PrintOutput")); }
            set { _folder = value; }
        }

        /// <summary>Prints at once: writes the text of the receipt to a new file; returns its path.</summary>
        public static string DirectPrint(Module module, string layout, DataSet ds)
        {
            return Write(module.ToString(), layout, ds);
        }

        public static DialogResult ShowPrintPreview(Module module, string layout, DataSet ds, string title)
        {
            return Preview(module.ToString(), layout, ds, title);
        }

        public static DialogResult ShowPrintPreview(string report, string layout, DataSet ds, string title)
        {
            return Preview(report, layout, ds, title);
        }

        static DialogResult Preview(string report, string layout, DataSet ds, string title)
        {
            using (var f = new PrintPreviewForm(report, layout, ds, title)) return f.ShowDialog();
        }

        internal static string Write(string report, string layout, DataSet ds)
        {
            var sb = new StringBuilder();
            sb.AppendLine(report + (string.IsNullOrEmpty(layout) ? "" : " / " + layout));
            if (ds != null)
                foreach (DataTable t in ds.Tables)
                {
                    sb.AppendLine("[" + t.TableName + "]");
                    if (t.TableName == "Check")
                        foreach (DataRow r in t.Rows)
                            foreach (DataColumn c in t.Columns) sb.AppendLine(c.ColumnName + ": " + Cell(r[c]));
                    else
                    {
                        var cols = new string[t.Columns.Count];
                        for (int i = 0; i < cols.Length; i++) cols[i] = t.Columns[i].ColumnName;
                        sb.AppendLine(string.Join("\t", cols));
                        foreach (DataRow r in t.Rows)
                        {
                            for (int i = 0; i < cols.Length; i++) cols[i] = Cell(r[i]);
                            sb.AppendLine(string.Join("\t", cols));
                        }
                    }
                }
            Directory.CreateDirectory(OutputFolder);
            string file = Path.Combine(OutputFolder, string.Format("{0}_{1}_{2:yyyyMMdd_HHmmss_fff}_{3}.txt",
                report, string.IsNullOrEmpty(layout) ? "Default" : layout, DateTime.Now, ++_seq));
            File.WriteAllText(file, sb.ToString(), Encoding.UTF8);
            return file;
        }

        static string Cell(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss");
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The print preview: one grid per table; 打印 writes the receipt (OK), 关闭 closes (Cancel).</summary>
    public class PrintPreviewForm : Form
    {
        public DataSet Data { get; private set; }
        public string PrintedFile { get; private set; }
        public readonly Button btnPrint = new Button { Text = "打印", Name = "btnPrint" };
        public readonly Button btnClose = new Button { Text = "关闭", Name = "btnClose", DialogResult = DialogResult.Cancel };

        public PrintPreviewForm(string report, string layout, DataSet ds, string title)
        {
            Data = ds;
            Name = "PrintPreview";
            Text = string.IsNullOrEmpty(title) ? report : title;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new System.Drawing.Size(800, 600);
            int n = ds == null ? 0 : ds.Tables.Count;
            var grids = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 1, RowCount = Math.Max(n, 1) };
            for (int i = 0; i < n; i++)
            {
                grids.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / n));
                grids.Controls.Add(new DataGridView
                {
                    Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AllowUserToDeleteRows = false,
                    Name = "grid" + ds.Tables[i].TableName, DataSource = ds.Tables[i]
                }, 0, i);
            }
            var bar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            bar.Controls.Add(btnClose);
            bar.Controls.Add(btnPrint);
            btnPrint.Click += delegate
            {
                PrintedFile = ModulePrint.Write(report, layout, ds);
                DialogResult = DialogResult.OK;
            };
            Controls.Add(grids);
            Controls.Add(bar);
            CancelButton = btnClose;
        }
    }
}
