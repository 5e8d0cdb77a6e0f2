// Stand-in for the POS console's main window (Regent.Windows.FormConsoleBase, MainConsole); not the
// real console. It hosts one work area, docks the area's tool bar, hands it every key press, shows
// EventManager's status text, and offers a small menu.
using System;
using System.Windows.Forms;
using Regent.Generic;

namespace Regent.Windows
{
    public class FormConsoleBase : Form
    {
        public GlobalRegent globalRegent;
        /// <summary>Set by a work that wants the start program to log in again after the console closes.</summary>
        public bool ReLogin;

        /// <summary>Closes once the running event is done, so a work that asks for itself again right after (EventManager) is seen.</summary>
        public new void Close()
        {
            if (IsHandleCreated && !IsDisposed) BeginInvoke(new MethodInvoker(base.Close));
            else base.Close();
        }
    }

    public class MainConsole : FormConsoleBase
    {
        public delegate void OpenWorkDelegate();
        public event OpenWorkDelegate OnOpenWork;

        public WebServiceRegentGeneric wsGeneric;
        AreaWorkBase _area;
        Control _tools;
        readonly ToolStripStatusLabel _status = new ToolStripStatusLabel { Spring = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };

        public MainConsole(GlobalRegent g)
        {
            globalRegent = g;
            wsGeneric = new WebServiceRegentGeneric();
            Name = "MainConsole";
            Text = "POS - " + g.ShopID + " " + g.ShopName + " - " + g.UserName;
            KeyPreview = true;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new System.Drawing.Size(1024, 700);
            var strip = new StatusStrip { Name = "statusStrip" };
            strip.Items.Add(_status);
            strip.Items.Add(new ToolStripStatusLabel(g.ShopID + " " + g.UserID + " " + g.ShopDate));
            Controls.Add(strip);
            _status.Text = EventManager.StatusText ?? "";
            EventManager.UpdateStatusBar += ShowStatus;

            var menu = new ContextMenuStrip { Name = "consoleMenu" };
            menu.Items.Add("POS", null, delegate { Close(); EventManager.OnOpenFormByTreeNodeTextEvent("POS", false); });
            menu.Items.Add("关闭", null, delegate { Close(); });
            ContextMenuStrip = menu;
        }

        public AreaWorkBase GetAreaWork { get { return _area; } }

        /// <summary>The status strip's text (EventManager.OnUpdateStatusBarEvent).</summary>
        public string StatusText { get { return _status.Text; } }

        /// <summary>Tells the open work another opens, then hosts the area filling the form with its tool bar.</summary>
        public void OpenWork(AreaWorkBase area)
        {
            var h = OnOpenWork;
            if (h != null) h();
            if (_area != null && _area != area)
            {
                ShowTools(null);
                Controls.Remove(_area);
                _area.Dispose();
            }
            _area = area;
            if (area.MainConsole == null) area.MainConsole = this;
            area.Dock = DockStyle.Fill;
            if (!Controls.Contains(area)) Controls.Add(area);
            ShowTools(area[ToolsPosition.ExpandButtonArea]);
        }

        /// <summary>Docks the work's tool bar: as it docks itself, else on the right when taller than wide, else at the top.</summary>
        internal void ShowTools(Control tools)
        {
            if (_tools != null && _tools != tools) Controls.Remove(_tools);
            _tools = tools;
            if (tools != null)
            {
                if (tools.Dock == DockStyle.None) tools.Dock = tools.Height > tools.Width ? DockStyle.Right : DockStyle.Top;
                if (!Controls.Contains(tools)) Controls.Add(tools);
            }
            if (_area != null) _area.BringToFront(); // the filling area docks last
        }

        void ShowStatus(string text, bool busy)
        {
            if (IsDisposed) return;
            if (InvokeRequired) { BeginInvoke(new Action<string, bool>(ShowStatus), text, busy); return; }
            _status.Text = text ?? "";
            Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }

        /// <summary>A key press delivered as the keyboard would (through KeyPreview): for devices and tests.</summary>
        public void SendKey(Keys keyData) { OnKeyDown(new KeyEventArgs(keyData)); }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (_area != null && !e.Handled) _area.KeyDownFromConsole(this, e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            EventManager.UpdateStatusBar -= ShowStatus;
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing)
        {
            EventManager.UpdateStatusBar -= ShowStatus;
            base.Dispose(disposing);
        }
    }
}
