// Test support: opens the module as the start program does (console stand-in, session from the
// settings) on a fresh copy of the demo data, and answers the modal dialogs a test expects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Regent.Generic;
using Regent.Windows;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dorvitec.PosQuickSpeakFor.Tests
{
    public class Pos : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "pos-test-" + Guid.NewGuid().ToString("N"));
        public MainConsole Console;
        static readonly Queue<Tuple<Func<Form, bool>, Action<Form>>> Answers = new Queue<Tuple<Func<Form, bool>, Action<Form>>>();
        static readonly Timer Answerer = new Timer { Interval = 30 };
        public static readonly List<string> Messages = new List<string>();

        static Pos() { Answerer.Tick += Answer; Answerer.Start(); }

        public Pos(Action<Pos> before = null)
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ServerData");
            Directory.CreateDirectory(Path.Combine(Dir, "server"));
            foreach (string f in Directory.GetFiles(data)) File.Copy(f, Path.Combine(Dir, "server", Path.GetFileName(f)));
            ServerStore.Folder = Path.Combine(Dir, "server");
            Regent.LocalBusiness.LocalStore.Folder = Path.Combine(Dir, "local");
            Regent.Print.ModulePrint.OutputFolder = Path.Combine(Dir, "print");
            GenericObject.LogFolder = Path.Combine(Dir, "log");
            Messages.Clear();
            Answers.Clear();
            Unexpected.Clear();
            if (before != null) before(this);
            Console = Start.Program.Open(Start.Program.Session());
            Pump();
        }

        public PosQuickSpeakFor Module { get { return (PosQuickSpeakFor)Console.GetAreaWork; } }
        public GridView Grid { get { return Get<GridView>("gridView1"); } }
        public DataTable Lines { get { return (DataTable)Get<DataGridViewRegent>("dataGridViewRegent1").DataSource; } }
        public PosSpeakForButtonTools Tools { get { return (PosSpeakForButtonTools)Module[ToolsPosition.Top]; } }
        /// <summary>Clicks the tool-bar button of that name.</summary>
        public void Button(string name)
        {
            ButtonRegent button = Tools.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).OfType<ButtonRegent>().Single(b => b.ButtonName == name);
            if (button.Enabled) Click(button);
        }

        public T Get<T>(string field) { return (T)Field(Module, field); }

        public static object Field(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null) return f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>Raises a control's protected On... method, as the control does on input.</summary>
        public static void Raise(object control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
            Pump();
        }

        public static void Click(Control c) { Raise(c, "OnClick", EventArgs.Empty); }

        public static void Pump()
        {
            for (int i = 0; i < 5; i++) Application.DoEvents();
        }

        /// <summary>Follows the start program to the console it opened last (after checkout, a transfer or a new log-in).</summary>
        public void Reopened()
        {
            Pump();
            Console = Application.OpenForms.OfType<MainConsole>().Last();
        }

        /// <summary>F2, then pays in cash (the amount due unless given).</summary>
        public void Checkout(string cash = null)
        {
            Expect<Regent.PosOne.PosCheck>(f => { if (cash != null) f.txtCash.Text = cash; f.btnOK.PerformClick(); });
            Key(Keys.F2);
        }

        /// <summary>Pays the bill while the server can't be reached, then comes back online in the new console.</summary>
        public void CheckoutOffline()
        {
            string server = ServerStore.Folder;
            ServerStore.Folder = Path.Combine(Dir, "unreachable");
            GenericObject.IsOffline = true;
            Checkout();
            Reopened();
            ServerStore.Folder = server;
            GenericObject.IsOffline = false;
            Raise(Get<Timer>("timerCheckOffline"), "OnTick", EventArgs.Empty);
        }

        public void Key(Keys keys) { Console.SendKey(keys); Pump(); }

        /// <summary>Types into a text box and presses Enter.</summary>
        public void Type(string field, string text)
        {
            Control box = Get<Control>(field);
            box.Text = text;
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        }

        public void Scan(string barcode) { Type("txtBarCode", barcode); }

        /// <summary>Types into a box and leaves it (Validating).</summary>
        public void Enter(string field, string text)
        {
            Control box = Get<Control>(field);
            box.Text = text;
            Raise(box, "OnValidating", new CancelEventArgs());
        }

        /// <summary>F12 until the sale type reads the given text (each switch answered Yes).</summary>
        public void SaleType(string type)
        {
            for (int i = 0; i < 12 && Get<Control>("lablSale").Text != type; i++)
            {
                Expect<Form>(IsMessage, f => Reply(f, DialogResult.Yes));
                Key(Keys.F12);
            }
            Assert.Equal(type, Get<Control>("lablSale").Text);
        }

        /// <summary>Types a value into a grid cell (or ticks a check box) as the cashier does and leaves the cell.</summary>
        public void EditCell(int row, string field, object value) { EditCell(Grid, row, field, value); }

        public static void EditCell(GridView v, int row, string field, object value)
        {
            v.FocusedRowHandle = row;
            v.FocusedColumn = v.Columns[field];
            DataGridView dgv = Dgv(v);
            dgv.BeginEdit(true);
            if (dgv.CurrentCell is DataGridViewCheckBoxCell)
            {
                // A click on a check box: the cell toggles, then CellContentClick.
                ((IDataGridViewEditingCell)dgv.CurrentCell).EditingCellFormattedValue = value;
                Raise(dgv, "OnCellContentClick", new DataGridViewCellEventArgs(dgv.CurrentCell.ColumnIndex, row));
            }
            else
            {
                dgv.EditingControl.Text = value.ToString();
                dgv.NotifyCurrentCellDirty(true);
            }
            v.PostEditor();
            Pump();
        }

        public static DataGridView Dgv(GridView v) { return (DataGridView)Field(v.GridControl, "Grid"); }

        public static void DoubleClickCell(GridView v, int row, string field)
        {
            v.FocusedRowHandle = row;
            v.FocusedColumn = v.Columns[field];
            int col = Dgv(v).CurrentCell.ColumnIndex;
            Raise(Dgv(v), "OnCellMouseDoubleClick", new DataGridViewCellMouseEventArgs(col, row, 1, 1, new MouseEventArgs(MouseButtons.Left, 2, 1, 1, 0)));
        }

        public object Cell(int row, string field) { return Lines.Rows[row][field]; }

        // ---- modal dialogs ----

        /// <summary>Queues an answer for the next modal form that matches.</summary>
        public static void Expect<T>(Func<T, bool> match, Action<T> act) where T : Form
        {
            Answers.Enqueue(Tuple.Create<Func<Form, bool>, Action<Form>>(f => f is T && match((T)f), f => act((T)f)));
        }

        public static void Expect<T>(Action<T> act) where T : Form { Expect<T>(f => true, act); }

        /// <summary>Answers the next message box and records its text.</summary>
        public static void ExpectMessage(DialogResult answer = DialogResult.OK) { Expect<Form>(IsMessage, f => Reply(f, answer)); }

        static int _Waited;
        public static readonly List<string> Unexpected = new List<string>();

        /// <summary>Answers the queued dialogs in turn; a modal form nobody expects is closed after a while and noted.</summary>
        static void Answer(object sender, EventArgs e)
        {
            Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal);
            if (form == null) { _Waited = 0; return; }
            if (Answers.Count > 0 && Answers.Peek().Item1(form))
            {
                // Answered from a posted call, so that a dialog it opens in turn runs outside this tick.
                Action<Form> act = Answers.Dequeue().Item2;
                _Waited = 0;
                form.BeginInvoke((MethodInvoker)delegate
                {
                    try { act(form); }
                    catch (Exception ex) { Unexpected.Add(form.GetType().Name + ": " + ex); }
                });
                return;
            }
            if (++_Waited < 100) return;
            _Waited = 0;
            Unexpected.Add(form.GetType().Name + ": " + (IsMessage(form) ? (string)Field(form, "msgbox_text") : form.Text));
            form.DialogResult = DialogResult.Cancel;
        }

        public static string LastMessage { get { return Messages.Count == 0 ? null : Messages[Messages.Count - 1]; } }

        public static bool IsMessage(Form f) { return f.GetType().Name == "MessageBoxForm"; }

        public static void Reply(Form f, DialogResult result)
        {
            if (IsMessage(f)) Messages.Add((string)Field(f, "msgbox_text"));
            f.DialogResult = result;
        }

        /// <summary>Clicks a button of a shown dialog.</summary>
        public static void Press(Form f, string button) { ((Button)Field(f, button)).PerformClick(); }

        public void AllAnswered() { Pump(); Assert.Empty(Unexpected); Assert.Empty(Answers); }

        public DataTable Server(string table) { return ServerStore.Table(table); }

        /// <summary>Sets a value in the server's demo data: the row whose key column holds the key (added when missing).</summary>
        public void Set(string table, string keyColumn, string key, string column, object value)
        {
            DataTable t = Server(table);
            DataRow r = t.AsEnumerable().FirstOrDefault(x => x[keyColumn].ToString() == key);
            if (r == null) { r = t.NewRow(); r[keyColumn] = key; t.Rows.Add(r); }
            r[column] = value;
        }

        public void Option(string name, string value) { Set("Options", "Name", name, "Value", value); }

        public void Dispose()
        {
            Answers.Clear();
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) f.Dispose();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
