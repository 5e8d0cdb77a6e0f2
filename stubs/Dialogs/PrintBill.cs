// Stand-in for the POS console's reprint dialog (Regent.PosOne.PrintBill); not the real console.
// Reprints a saved sale, found by bill number on the server, through the print stand-in.
using System.Data;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Print;
using Regent.Report.Define;
using Regent.Windows;
using static Regent.PosOne.DialogUi;

namespace Regent.PosOne
{
    public class PrintBill : FormDialogRegent
    {
        public TextBox txtBillNo;
        public Button btnOK, btnCancel;
        public string UserID = "", ShopID = "";

        public PrintBill(GlobalRegent globalRegent)
        {
            Setup(this, "重打小票", 2, globalRegent == null ? "" : globalRegent.LanguageID);
            if (globalRegent != null) { UserID = globalRegent.UserID; ShopID = globalRegent.ShopID; }
            txtBillNo = AddBox(this, "单据号", 0);
            btnOK = AddButton(this, "打印", 0, 1, (s, e) => Print());
            btnCancel = AddButton(this, "取消", 1, 1, (s, e) => DialogResult = DialogResult.Cancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        void Print()
        {
            string billNo = txtBillNo.Text.Trim();
            if (billNo == "") { Warn("请输入单据号"); return; }
            if (GenericObject.IsOffline || !ServerStore.IsReachable) { Warn("无法连接服务器"); return; }
            DataSet ds = new WebServiceRegentModule().GetShopSalesForSizeVertical(billNo, Regent.Generic.WsRegentModule.OrderType.销售单);
            DataTable check = ds == null ? null : ds.Tables["Check"];
            if (check == null || check.Rows.Count == 0) { Warn("单据不存在：" + billNo); return; }
            string shop = Text(check.Rows[0], "Customer_ID");
            if (ShopID != "" && shop != "" && shop != ShopID.Trim()) { Warn("不是本店的单据：" + billNo); return; }
            ds = Regent.Common.Utility.MergePringData(ds);
            if (ds.Tables["Check"].Columns.Contains("PaperRemarks")) ds.Tables["Check"].Rows[0]["PaperRemarks"] = "重打";
            ReportHelper.Operator = UserID;
            ModulePrint.DirectPrint(Module.销售, "SizeVertical", ds);
            DialogResult = DialogResult.OK;
        }
    }
}
