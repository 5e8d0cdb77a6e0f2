// Stand-ins for the POS console's member-card dialogs (Regent.PosOne.PosVIP, PosVipInquire); not the real console.
// The card is looked up in the server's VipCards table.
using System;
using System.Data;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Windows;
using static Regent.PosOne.DialogUi;

namespace Regent.PosOne
{
    /// <summary>Swipe a member card: OK = use the typed card, No = take the member off the bill.</summary>
    public class PosVIP : FormDialogRegent
    {
        public TextBox txtVipCode, txtPassword;
        public Button btnOK, btnNo, btnCancel;

        public string VipCode = "", sRemark = "", VipGrade = "";
        public decimal IDiscount = 1, DiscountInDiscount = 1;
        /// <summary>True when the card has its own discount-in-discount (not 1).</summary>
        public bool StrZkz;

        public PosVIP(string vipCode, string remark, string languageId, GlobalRegent globalRegent)
        {
            Setup(this, "VIP卡", 3, languageId);
            txtVipCode = AddBox(this, "VIP卡号", 0);
            txtPassword = AddBox(this, "密码", 1, true);
            btnOK = AddButton(this, "确定", 0, 2, (s, e) => Confirm());
            btnNo = AddButton(this, "取消会员", 1, 2, (s, e) => DialogResult = DialogResult.No);
            btnCancel = AddButton(this, "返回", 2, 2, (s, e) => DialogResult = DialogResult.Cancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            VipCode = txtVipCode.Text = (vipCode ?? "").Trim();
            sRemark = remark ?? "";
            // The bill's current member keeps his grade when the dialog is cancelled.
            if (VipCode != "" && ServerStore.IsReachable) Take(Find(ServerStore.Table("VipCards"), "VipCode", VipCode));
        }

        void Confirm()
        {
            string code = txtVipCode.Text.Trim();
            if (code == "") { Warn("请输入VIP卡号"); return; }
            DataTable cards = Server("VipCards");
            if (cards == null) return;
            DataRow card = Find(cards, "VipCode", code);
            if (card == null) { Warn("VIP卡号不存在：" + code); return; }
            if (Text(card, "Password") != "" && Text(card, "Password") != txtPassword.Text.Trim()) { Warn("VIP卡密码错误"); return; }
            Take(card);
            DialogResult = DialogResult.OK;
        }

        void Take(DataRow card)
        {
            if (card == null) return;
            VipCode = Text(card, "VipCode");
            sRemark = Text(card, "Remark");
            VipGrade = Text(card, "VipGrade");
            IDiscount = Dec(Text(card, "Discount"));
            if (IDiscount <= 0) IDiscount = Dec(Text(Find(ServerStore.Table("VipGrades"), "VipGrade", VipGrade), "Discount"));
            if (IDiscount <= 0) IDiscount = 1;
            DiscountInDiscount = Dec(Text(card, "DiscountInDiscount"));
            if (DiscountInDiscount <= 0) DiscountInDiscount = 1;
            StrZkz = DiscountInDiscount != 1;
        }
    }

    /// <summary>Shows a member's data, found by card number or mobile.</summary>
    public class PosVipInquire : FormDialogRegent
    {
        public TextBox txtVipCode, txtInfo;
        public Button btnQuery, btnOK, btnClose;
        /// <summary>The card the cashier picked with OK (only when opened to pick one), else "".</summary>
        public string sReturID = "";

        readonly bool _pick, _showIntegral;
        string _found = "";

        public PosVipInquire(string languageId, bool pickCard, bool showIntegral, GlobalRegent globalRegent)
        {
            _pick = pickCard;
            _showIntegral = showIntegral;
            Setup(this, "VIP查询", 8, languageId);
            txtVipCode = AddBox(this, "卡号/手机", 0);
            txtInfo = new TextBox { Multiline = true, ReadOnly = true, Location = new System.Drawing.Point(12, 42), Size = new System.Drawing.Size(330, 170) };
            Controls.Add(txtInfo);
            btnQuery = AddButton(this, "查询", 0, 7, (s, e) => Query());
            btnOK = AddButton(this, "确定", 1, 7, (s, e) => Pick());
            btnClose = AddButton(this, "关闭", 2, 7, (s, e) => DialogResult = DialogResult.Cancel);
            btnOK.Visible = pickCard;
            AcceptButton = btnQuery;
            CancelButton = btnClose;
        }

        void Query()
        {
            string code = txtVipCode.Text.Trim();
            txtInfo.Text = "";
            _found = "";
            if (code == "") { Warn("请输入VIP卡号或手机号"); return; }
            DataTable cards = Server("VipCards");
            if (cards == null) return;
            DataRow card = Find(cards, "VipCode", code) ?? Find(cards, "Mobile", code);
            if (card == null) { Warn("没有找到会员：" + code); return; }
            _found = Text(card, "VipCode");
            string s = GetCaption("VIP卡号") + "：" + _found + "\r\n" + GetCaption("姓名") + "：" + Text(card, "VipName") + "\r\n"
                + GetCaption("手机") + "：" + Text(card, "Mobile") + "\r\n" + GetCaption("等级") + "：" + Text(card, "VipGrade") + "\r\n"
                + GetCaption("折扣") + "：" + Text(card, "Discount") + "\r\n";
            if (_showIntegral) s += GetCaption("积分") + "：" + Text(card, "Integral") + "\r\n";
            txtInfo.Text = s + GetCaption("备注") + "：" + Text(card, "Remark");
        }

        void Pick()
        {
            if (!_pick) return;
            if (_found == "") { Warn("请先查询会员"); return; }
            sReturID = _found;
            DialogResult = DialogResult.OK;
        }
    }
}
