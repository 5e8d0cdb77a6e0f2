// Small replacement of the DevExpress utility types the module uses (appearance, display format, look and feel,
// enums, the wait dialog), built on WinForms (not DevExpress).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum EditorShowMode { Default, MouseDown, MouseUp, Click, MouseDownFocused }

    public class AppearanceOptions
    {
        public bool UseForeColor { get; set; }
    }

    /// <summary>Colours and font of a part: stored, except where a grid cell event applies them to the cell.</summary>
    public class AppearanceObject
    {
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public Color ForeColor { get; set; }
        public Color BackColor { get; set; }
        public Font Font { get; set; }

        internal void ApplyTo(DataGridViewCellStyle s)
        {
            if (ForeColor != Color.Empty) s.ForeColor = ForeColor;
            if (BackColor != Color.Empty) s.BackColor = BackColor;
            if (Font != null) s.Font = Font;
        }
    }

    /// <summary>Display format of a value: FormatString is a .NET format ("n2") or a composite one ("{0:n2}").</summary>
    public class FormatInfo
    {
        FormatType type;
        string format = "";
        internal event EventHandler Changed;
        public FormatType FormatType { get { return type; } set { type = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public string FormatString { get { return format; } set { format = value ?? ""; Changed?.Invoke(this, EventArgs.Empty); } }

        public string GetDisplayText(object value)
        {
            if (value == null || value is DBNull) return "";
            try
            {
                if (type != FormatType.None && format.Contains("{0")) return string.Format(format, value);
                if (type != FormatType.None && format.Length > 0 && value is IFormattable) return ((IFormattable)value).ToString(format, null);
            }
            catch (FormatException) { }
            return value.ToString();
        }
    }

    /// <summary>A small non-modal, top-most window showing what is being done; Close may be called more than once.</summary>
    public class WaitDialogForm : Form
    {
        readonly Label label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        readonly Form previous = ActiveForm;

        public WaitDialogForm() : this("Loading Data. Please Wait.") { }
        public WaitDialogForm(string caption) : this(caption, "") { }
        public WaitDialogForm(string caption, string title)
        {
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = ControlBox = false;
            TopMost = true;
            ClientSize = new Size(260, 50);
            Controls.Add(label);
            Text = title ?? "";
            label.Text = caption ?? "";
            Show();
            Refresh();
        }

        protected override bool ShowWithoutActivation => true;

        public string Caption
        {
            get { return label.Text; }
            set { label.Text = value ?? ""; if (!IsDisposed && Visible) Refresh(); }
        }

        /// <summary>Closes the window and gives the activation back to the form that had it.</summary>
        public new void Close()
        {
            if (IsDisposed) return;
            base.Close();
            if (previous != null && !previous.IsDisposed && previous.Visible) previous.Activate();
        }
    }
}

namespace DevExpress.LookAndFeel
{
    /// <summary>Skin settings: the WinForms controls keep their own look, so they are only stored.</summary>
    public class UserLookAndFeel
    {
        public string SkinName { get; set; } = "";
        public bool UseDefaultLookAndFeel { get; set; } = true;
    }
}

namespace DevExpress.Data
{
    public enum SummaryItemType { Sum, Min, Max, Count, Average, Custom, None }
}
