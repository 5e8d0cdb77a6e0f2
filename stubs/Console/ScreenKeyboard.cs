// Stand-in for the POS console's on-screen key pad (ScreenKeyboard.ScreenKeyboard); not the real console.
// A top-most pad that types into the control it was given, else into the owner's active control.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ScreenKeyboard
{
    public class ScreenKeyboard : Form
    {
        readonly Control _owner;
        public Control Target { get; set; }

        static readonly string[] Pad = { "7", "8", "9", "←", "4", "5", "6", "C", "1", "2", "3", "-", "0", ".", "Enter" };

        public ScreenKeyboard(Control owner, Control target)
        {
            _owner = owner;
            Target = target;
            Name = "ScreenKeyboard";
            Text = "屏幕键盘";
            TopMost = true;
            ShowInTaskbar = false;
            MaximizeBox = MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.Manual;
            ClientSize = new Size(4 * 56 + 8, 4 * 48 + 8);
            for (int i = 0; i < Pad.Length; i++)
            {
                var b = new Button { Text = Pad[i], Name = "key" + i, TabStop = false, Size = new Size(i == 14 ? 104 : 52, 44),
                    Location = new Point(4 + 56 * (i % 4), 4 + 48 * (i / 4)), Font = new Font(Font.FontFamily, 12f) };
                b.Click += delegate { Press(b.Text); };
                Controls.Add(b);
            }
            Form f = owner == null ? null : owner.FindForm() ?? owner as Form;
            Rectangle area = f != null ? f.Bounds : Screen.PrimaryScreen.WorkingArea;
            Location = new Point(Math.Max(0, area.Right - Width - 8), Math.Max(0, area.Bottom - Height - 8));
        }

        protected override bool ShowWithoutActivation { get { return true; } }

        /// <summary>Types a key: a digit, "." or "-" is inserted at the caret, "←" deletes back, "C" clears,
        /// "Enter" gives the control the focus and sends Enter.</summary>
        public void Press(string key)
        {
            Control c = Target ?? Active(_owner);
            if (c == null || c.IsDisposed) return;
            TextBoxBase box = FindBox(c);
            if (box == null && key == "C") { c.Text = ""; return; }
            if (key == "Enter" || box == null)
            {
                Form f = c.FindForm();
                if (f != null) f.Activate();
                c.Focus();
                SendKeys.Send(key == "Enter" ? "{ENTER}" : key == "←" ? "{BACKSPACE}" : key);
                return;
            }
            if (box.ReadOnly) return;
            if (key == "C") box.Text = "";
            else if (key == "←")
            {
                if (box.SelectionLength == 0 && box.SelectionStart > 0) box.Select(box.SelectionStart - 1, 1);
                box.SelectedText = "";
            }
            else box.SelectedText = key;
        }

        static Control Active(Control owner)
        {
            Control c = owner;
            while (c is ContainerControl && ((ContainerControl)c).ActiveControl != null) c = ((ContainerControl)c).ActiveControl;
            return c == owner ? null : c;
        }

        /// <summary>The text box that takes the typing: the control itself or the focused (else first) one inside it.</summary>
        static TextBoxBase FindBox(Control c)
        {
            if (c is TextBoxBase) return (TextBoxBase)c;
            TextBoxBase first = null;
            foreach (Control child in c.Controls)
            {
                TextBoxBase b = FindBox(child);
                if (b != null && b.Visible && b.ContainsFocus) return b;
                if (b != null && b.Visible && first == null) first = b;
            }
            return first;
        }
    }
}
