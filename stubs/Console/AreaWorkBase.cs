// Stand-in for the POS console's work area (Regent.Windows.AreaWorkBase, ToolsPosition) and its
// caption files; not the real console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;

namespace Regent.Windows
{
    public enum ToolsPosition { ExpandButtonArea, Top, Bottom, LastRight }

    /// <summary>A caption file shipped with a module or dialog: Captions/&lt;name&gt;.txt, UTF-8 lines
    /// "Key=Text" ("\n" in a text is a line break); looked up beside the program, then beside the caller's assembly.</summary>
    public static class CaptionFile
    {
        public static Dictionary<string, string> Load(string name, Assembly owner)
        {
            var d = new Dictionary<string, string>();
            var dirs = new List<string> { AppDomain.CurrentDomain.BaseDirectory };
            if (owner != null && !string.IsNullOrEmpty(owner.Location)) dirs.Add(Path.GetDirectoryName(owner.Location));
            foreach (string dir in dirs)
            {
                string file = Path.Combine(Path.Combine(dir, "Captions"), name + ".txt");
                if (!File.Exists(file)) continue;
                foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
                {
                    int i = line.IndexOf('=');
                    if (i > 0 && !line.StartsWith("#")) d[line.Substring(0, i).Trim()] = line.Substring(i + 1).Replace("\\n", "\n");
                }
                break;
            }
            return d;
        }
    }

    /// <summary>A work area the console hosts: captions, one tool bar, and the console's key presses.</summary>
    public class AreaWorkBase : UserControl
    {
        Dictionary<string, string> _captions = new Dictionary<string, string>();
        Control _tools;

        public FormConsoleBase MainConsole { get; set; }
        /// <summary>Set false by a work that closes the console itself (day closing, log in again).</summary>
        public bool isClose = true;

        public void LoadCaptionsProperty(string module) { _captions = CaptionFile.Load(module, GetType().Assembly); }

        /// <summary>The loaded caption of the key, else the key.</summary>
        public string GetCaption(string key)
        {
            string t;
            return key != null && _captions.TryGetValue(key, out t) ? t : key;
        }

        /// <summary>Each column whose FieldName has a caption gets that caption.</summary>
        public void SetGridViewCaptions(GridView view)
        {
            for (int i = 0; i < view.Columns.Count; i++)
            {
                string t;
                if (_captions.TryGetValue(view.Columns[i].FieldName ?? "", out t)) view.Columns[i].Caption = t;
            }
        }

        /// <summary>The one tool bar: what is set at any position (the module sets ExpandButtonArea) is read at every position.</summary>
        public Control this[ToolsPosition position]
        {
            get { return _tools; }
            set { _tools = value; }
        }

        public void ClearWorkTools()
        {
            var console = MainConsole as Regent.Windows.MainConsole;
            if (console != null) console.ShowTools(null);
            _tools = null;
        }

        /// <summary>Shows the tool bar in the console.</summary>
        public void LoadWorkTools()
        {
            var console = MainConsole as Regent.Windows.MainConsole;
            if (console != null) console.ShowTools(_tools);
        }

        public virtual bool ButtonsClick(ButtonRegent button, EventArgs e) { return true; }

        public virtual void KeyDownFromConsole(object sender, KeyEventArgs e) { }
    }
}
