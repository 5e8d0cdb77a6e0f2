// Stand-in for the POS console's control library (Regent.Windows *Regent controls and
// FormDialogRegent), built on the DevExpress replacement; not the real console.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Regent.Windows
{
    public class PanelRegent : Panel, ISupportInitialize
    {
        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    public class LabelRegent : Label { }

    public class TextBoxRegent : DevExpress.XtraEditors.TextEdit { }

    public class MemoEditRegent : DevExpress.XtraEditors.MemoEdit { }

    /// <summary>A button known to its work area by ButtonName (rights and tool-bar clicks go by it).</summary>
    public class ButtonRegent : DevExpress.XtraEditors.SimpleButton
    {
        public string ButtonName { get; set; }
    }

    public class DataGridViewRegent : DevExpress.XtraGrid.GridControl { }

    /// <summary>A console dialog: captions from Captions/&lt;dialog type name&gt;.txt when shipped.</summary>
    public class FormDialogRegent : DevExpress.XtraEditors.XtraForm
    {
        Dictionary<string, string> _captions;

        public string Language { get; set; }

        /// <summary>The loaded caption of the text, else the text itself.</summary>
        public string GetCaption(string text)
        {
            if (_captions == null) _captions = CaptionFile.Load(GetType().Name, GetType().Assembly);
            string t;
            return text != null && _captions.TryGetValue(text, out t) ? t : text;
        }
    }
}
