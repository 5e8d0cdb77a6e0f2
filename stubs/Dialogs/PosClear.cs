// Stand-in for the POS console's cancel dialog (Regent.PosOne.PosClear); not the real console.
// No = cancel the focused line, Yes = cancel the whole bill, Cancel = nothing.
using System.Windows.Forms;
using Regent.Windows;
using static Regent.PosOne.DialogUi;

namespace Regent.PosOne
{
    public class PosClear : FormDialogRegent
    {
        public Button btnNo, btnYes, btnCancel;

        public PosClear(string languageId)
        {
            Setup(this, "取消", 2, languageId);
            AddLabel(this, "请选择取消单行还是整单", 0, 330);
            btnNo = AddButton(this, "取消单行", 0, 1, (s, e) => DialogResult = DialogResult.No);
            btnYes = AddButton(this, "取消整单", 1, 1, (s, e) => DialogResult = DialogResult.Yes);
            btnCancel = AddButton(this, "返回", 2, 1, (s, e) => DialogResult = DialogResult.Cancel);
            CancelButton = btnCancel;
        }
    }
}
