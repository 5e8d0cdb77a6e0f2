// Small replacement of the DevExpress editor types the module uses (TextEdit, ComboBoxEdit, MemoEdit, MemoExEdit,
// SimpleButton, XtraForm, XtraMessageBox and their repository items), built on WinForms (not DevExpress).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType { None, Simple, Regular, RegEx, Numeric, DateTime, DateTimeAdvancingCaret, Custom }

    public class MaskProperties
    {
        MaskType type;
        string mask = "";
        Regex prefix;
        public MaskType MaskType { get { return type; } set { type = value; prefix = null; } }
        public string EditMask { get { return mask; } set { mask = value ?? ""; prefix = null; } }
        public bool ShowPlaceHolders { get; set; } = true;

        /// <summary>True when the text can still grow into a match of the RegEx mask (any text for other masks).</summary>
        public bool Accepts(string text)
        {
            // Only a RegEx mask is enforced in this stub. Simple, Regular, Numeric and DateTime
            // masks accept any text here, whereas DevExpress restricts typing for each of those
            // mask types.
            if (prefix == null)
            {
                string p = ".*", full;
                int i = 0;
                if (type == MaskType.RegEx && mask.Length > 0) try { p = RegexPrefix.Alt(mask, ref i, out full); if (i != mask.Length) p = ".*"; } catch (ArgumentException) { }
                prefix = new Regex("^(?:" + p + ")$", RegexOptions.Singleline);
            }
            return prefix.IsMatch(text);
        }
    }

    /// <summary>
    /// Turns a regular expression into one matching every prefix of its matches: P(a b) = P(a) | a P(b);
    /// P(a|b) = P(a) | P(b); P(a{n,m}) = a{0,m-1} P(a); P(x) = x? for a character or class. Look-arounds and
    /// back references are refused (ArgumentException).
    /// </summary>
    static class RegexPrefix
    {
        static readonly Regex Quantifier = new Regex(@"\G(?:[?*+]|\{(\d+)(,(\d*))?\})[?+]?");

        public static string Alt(string p, ref int i, out string full)
        {
            var pres = new List<string>();
            var fulls = new List<string>();
            do
            {
                var f = new List<string>();
                var q = new List<string>();
                while (i < p.Length && p[i] != '|' && p[i] != ')') { string x; q.Add(Quant(p, ref i, out x)); f.Add(x); }
                string pre = "";
                for (int k = q.Count - 1; k >= 0; k--) pre = k == q.Count - 1 ? q[k] : "(?:" + f[k] + pre + "|" + q[k] + ")";
                pres.Add(pre);
                fulls.Add(string.Concat(f));
            } while (i < p.Length && p[i] == '|' && ++i > 0);
            full = string.Join("|", fulls);
            return "(?:" + string.Join("|", pres) + ")";
        }

        static string Quant(string p, ref int i, out string full)
        {
            string atom, pre;
            int s = i;
            if (p[i] == '(')
            {
                i++;
                if (i < p.Length && p[i] == '?') { if (i + 1 < p.Length && p[i + 1] == ':') i += 2; else throw new ArgumentException("mask"); }
                pre = Alt(p, ref i, out atom);
                if (i >= p.Length || p[i++] != ')') throw new ArgumentException("mask");
                atom = "(?:" + atom + ")";
            }
            else
            {
                if (p[i] == '[') { i += p.Length > i + 1 && p[i + 1] == ']' ? 2 : 1; while (i < p.Length && p[i] != ']') i += p[i] == '\\' ? 2 : 1; }
                else if (p[i] == '\\') { if (i + 1 >= p.Length || char.IsDigit(p[i + 1]) || p[i + 1] == 'k') throw new ArgumentException("mask"); i++; }
                else if (p[i] == '^' || p[i] == '$') { i++; full = ""; return ""; }
                if (++i > p.Length) throw new ArgumentException("mask");
                atom = p.Substring(s, i - s);
                pre = "(?:" + atom + ")?";
            }
            Match m = Quantifier.Match(p, i);
            int max = 1;
            if (m.Success)
            {
                char c = p[i];
                max = c == '?' ? 1 : c != '{' ? -1 : !m.Groups[2].Success ? int.Parse(m.Groups[1].Value) : m.Groups[3].Value.Length == 0 ? -1 : int.Parse(m.Groups[3].Value);
                i += m.Length;
            }
            full = atom + m.Value;
            if (max == 0) return "";
            return max == 1 ? pre : "(?:" + atom + (max < 0 ? "*" : "{0," + (max - 1) + "}") + pre + ")";
        }
    }
}

namespace DevExpress.XtraEditors.Controls
{
    public enum EditValueChangedFiringMode { Default, Buffered }
    public enum ButtonPredefines { Glyph, Close, Right, Left, Up, Down, Ellipsis, Combo, Plus, Minus, Delete, OK, DropDown, Undo, Redo, Search, Clear }

    public class EditorButton
    {
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons) { foreach (EditorButton b in buttons) Add(b); }
    }

    /// <summary>The items of a combo box: any objects, shown by ToString().</summary>
    public class ComboBoxItemCollection : Collection<object>
    {
        public void AddRange(IEnumerable items) { foreach (object o in items) Add(o); }
    }

    public class BaseContainerValidateEditorEventArgs : EventArgs
    {
        public BaseContainerValidateEditorEventArgs(object value) { Value = value; }
        public object Value { get; set; }
        public bool Valid { get; set; } = true;
        public string ErrorText { get; set; } = "";
    }

    public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Settings of an editor: a stand-alone editor owns one (Properties) and follows it; a grid column may use one (ColumnEdit).</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        bool readOnly;
        internal BaseEdit Owner;
        public string Name { get; set; } = "";
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; if (Owner != null) Owner.ReadOnly = value; } }
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, so each property the designer sets takes
        /// effect at once. In DevExpress they hold back change notifications until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        public MaskProperties Mask { get; } = new MaskProperties();
        /// <summary>
        /// This setting is stored only. EditValueChanged fires on every text change in this stub,
        /// while DevExpress in Buffered mode waits for a pause in typing before raising it.
        /// </summary>
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }
    }

    public class RepositoryItemComboBox : RepositoryItemTextEdit
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit { }
    public class RepositoryItemMemoExEdit : RepositoryItemMemoEdit { }
    public class RepositoryItemCheckEdit : RepositoryItem { }
    /// <summary>Declared by a designer; nothing shows one.</summary>
    public class RepositoryItemLookUpEdit : RepositoryItem { }

    public class RepositoryItemCollection : Collection<RepositoryItem>
    {
        public void AddRange(RepositoryItem[] items) { foreach (RepositoryItem r in items) Add(r); }
    }
}

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// An editor on a WinForms TextBox. EditValue is the value (the typed text unless set otherwise) and stays the same
    /// object while the text is unchanged; OldEditValue is the value at the last successful Validating.
    /// </summary>
    public class BaseEdit : TextBox
    {
        internal readonly RepositoryItemTextEdit props;
        object editValue, oldEditValue;
        bool settingValue;

        public BaseEdit()
        {
            props = CreateProperties();
            props.Owner = this;
            Size = new Size(100, 21);
        }

        internal virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit();
        public event EventHandler EditValueChanged;
        public bool EnterMoveNextControl { get; set; }
        /// <summary>
        /// ErrorText is stored only, so no error icon or tooltip appears. In DevExpress a non-empty
        /// ErrorText shows an error icon beside the editor.
        /// </summary>
        public string ErrorText { get; set; } = "";
        public object OldEditValue => oldEditValue;

        public object EditValue
        {
            get
            {
                if (Convert.ToString(editValue) != Text) editValue = Text;
                return editValue;
            }
            set
            {
                editValue = value;
                settingValue = true;
                try { Text = Convert.ToString(value); } finally { settingValue = false; }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!settingValue) editValue = Text;
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnValidating(CancelEventArgs e)
        {
            base.OnValidating(e);
            if (!e.Cancel) oldEditValue = EditValue;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || !EnterMoveNextControl || e.KeyCode != Keys.Enter || Multiline || Parent == null) return;
            e.Handled = e.SuppressKeyPress = true;
            Parent.SelectNextControl(this, true, true, true, true);
        }

        /// <summary>A RegEx mask refuses a typed character when the text could no longer match.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled || char.IsControl(e.KeyChar) || ReadOnly) return;
            string next = Text.Remove(SelectionStart, SelectionLength).Insert(SelectionStart, e.KeyChar.ToString());
            if (!props.Mask.Accepts(next)) e.Handled = true;
        }
    }

    public class TextEdit : BaseEdit
    {
        public RepositoryItemTextEdit Properties => props;
    }

    /// <summary>Free text with a drop-down list of Properties.Items (its ▼ button or Alt+Down).</summary>
    public class ComboBoxEdit : TextEdit
    {
        public ComboBoxEdit()
        {
            var drop = new Button { Text = "▼", Font = new Font(FontFamily.GenericSansSerif, 6f), Dock = DockStyle.Right, Width = 17, TabStop = false, Cursor = Cursors.Default };
            drop.Click += delegate { Focus(); ShowPopup(); };
            Controls.Add(drop);
        }

        internal override RepositoryItemTextEdit CreateProperties() => new RepositoryItemComboBox();
        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)props;

        /// <summary>Shows the items in a menu under the box; a picked item becomes the EditValue.</summary>
        public void ShowPopup()
        {
            if (ReadOnly || Properties.Items.Count == 0) return;
            var menu = new ContextMenuStrip();
            foreach (object o in Properties.Items) { object item = o; menu.Items.Add(Convert.ToString(item), null, delegate { EditValue = item; SelectAll(); }); }
            menu.Closed += delegate { BeginInvoke((MethodInvoker)menu.Dispose); };
            menu.Show(this, new Point(0, Height));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Down && e.Alt) { e.Handled = e.SuppressKeyPress = true; ShowPopup(); }
            else base.OnKeyDown(e);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = AcceptsReturn = true; ScrollBars = ScrollBars.Vertical; Size = new Size(100, 96); }
        internal override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoEdit();
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)props;
    }

    /// <summary>A multi-line remark box (the real one drops its memo down; here the box itself is multi-line).</summary>
    public class MemoExEdit : TextEdit
    {
        public MemoExEdit() { Multiline = AcceptsReturn = true; ScrollBars = ScrollBars.Vertical; }
        internal override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoExEdit();
        public new RepositoryItemMemoExEdit Properties => (RepositoryItemMemoExEdit)props;
    }

    /// <summary>A button; its Appearance is stored only.</summary>
    public class SimpleButton : Button
    {
        public SimpleButton() { Size = new Size(75, 23); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    public class XtraForm : Form
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// These calls show a plain WinForms message box, without the DevExpress skin that
        /// XtraMessageBox has.
        /// </summary>
        public static DialogResult Show(string text) => MessageBox.Show(text);
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) => MessageBox.Show(text, caption, buttons, icon);
    }
}
