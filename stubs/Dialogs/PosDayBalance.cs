// Stand-in for the POS console's day-closing dialog (Regent.PosOne.PosDayBalance); not the real console.
// Shows the shop date and takes the reserve money; "重新登录" / "退出" write the day balance to the local store
// (not dealt: the next upload sends it) and answer Yes (log in again) / No (close); Cancel does nothing.
using System;
using System.Windows.Forms;
using Regent.Generic;
using Regent.LocalBusiness;
using Regent.Windows;
using static Regent.PosOne.DialogUi;

namespace Regent.PosOne
{
    public class PosDayBalance : FormDialogRegent
    {
        public Label lblShop, lblShopDate;
        public TextBox txtReserveMoney;
        public Button btnYes, btnNo, btnCancel;
        readonly GlobalRegent _global;

        public PosDayBalance(GlobalRegent globalRegent)
        {
            _global = globalRegent;
            Setup(this, "日结", 4, globalRegent.LanguageID);
            AddLabel(this, "店铺", 0);
            lblShop = AddLabel(this, globalRegent.ShopID + " " + globalRegent.ShopName, 0, 200);
            lblShop.Left = 130;
            AddLabel(this, "营业日期", 1);
            lblShopDate = AddLabel(this, globalRegent.ShopDate, 1, 200);
            lblShopDate.Left = 130;
            txtReserveMoney = AddBox(this, "备用金", 2);
            txtReserveMoney.Text = "0";
            btnYes = AddButton(this, "重新登录", 0, 3, (s, e) => Finish(DialogResult.Yes));
            btnNo = AddButton(this, "退出", 1, 3, (s, e) => Finish(DialogResult.No));
            btnCancel = AddButton(this, "取消", 2, 3, (s, e) => DialogResult = DialogResult.Cancel);
            CancelButton = btnCancel;
        }

        void Finish(DialogResult result)
        {
            decimal money;
            DateTime date;
            if (!Amount(txtReserveMoney, out money) || money < 0) { Warn(GetCaption("请输入正确的备用金")); return; }
            if (!DateTime.TryParse(_global.ShopDate, out date)) { Warn(GetCaption("营业日期不正确")); return; }
            new PosDayBalanceBusiness().WritePosDayBalanceDate(_global.ShopID, date, money);
            DialogResult = result;
        }
    }
}
