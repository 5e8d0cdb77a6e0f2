// Stand-in for the POS console's payment dialog (Regent.PosOne.PosCheck); not the real console.
// The cashier types the tender (cash, bank card, member points redeemed as money); OK only when it covers the bill.
using System;
using System.Data;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Windows;
using static Regent.PosOne.DialogUi;

namespace Regent.PosOne
{
    public class PosCheck : FormDialogRegent
    {
        public TextBox txtCash, txtCard, txtIntegral;
        public Label lblDue, lblPoints, lblChange;
        public Button btnOK, btnCancel;

        /// <summary>Payments (PayCode, PayName, Amount); the amounts are net of change and add up to the bill.</summary>
        public DataTable dt;
        /// <summary>Change given back in cash, "0.00".</summary>
        public string cheng = "0.00";
        /// <summary>Tokens (coupons) handed over with the dialog; empty when none.</summary>
        public DataTable Tokdt;
        /// <summary>Member-card payments (VipCode, Integral, Amount): the points redeemed.</summary>
        public DataTable dataTableVipPayment;
        /// <summary>Points used, money they pay, and points per 1 yuan (server option IntegralRate, default 1).</summary>
        public decimal IntegralExchange, IntegralExchangeAmount, IntegralRate = 1;

        readonly decimal _total, _giftCheck, _tokenAmount, _due, _points;
        readonly string _vipCode;

        public PosCheck(string total, string shopId, string languageId, decimal giftCheck, bool payJifen, string vipCode,
            GlobalRegent globalRegent, DataTable tokens, decimal tokenAmount)
        {
            Setup(this, "结算", 8, languageId);
            _total = Dec(total);
            _giftCheck = giftCheck;
            _tokenAmount = tokenAmount;
            _due = _total - giftCheck - tokenAmount;
            _vipCode = (vipCode ?? "").Trim();
            Tokdt = tokens ?? NewTable("TokenCoil", "TokenNo", "Amount");
            dataTableVipPayment = NewTable("VipAmount", "VipCode", "Integral", "Amount");
            dt = NewTable("Payment", "PayCode", "PayName", "Amount");

            if (ServerStore.IsReachable)
            {
                decimal rate = Dec(Text(Find(ServerStore.Table("Options"), "Name", "IntegralRate"), "Value"));
                if (rate > 0) IntegralRate = rate;
                DataRow card = _vipCode == "" ? null : Find(ServerStore.Table("VipCards"), "VipCode", _vipCode);
                if (card != null && IsTrue(Text(card, "IsIntegral"))) _points = Dec(Text(card, "Integral"));
            }

            AddLabel(this, "应付金额", 0);
            lblDue = AddLabel(this, Money(_due), 0);
            lblDue.Left = 130;
            txtCash = AddBox(this, "现金", 1);
            txtCard = AddBox(this, "银行卡", 2);
            txtIntegral = AddBox(this, "积分抵现", 3);
            lblPoints = AddLabel(this, "", 4, 330);
            lblPoints.Text = GetCaption("可用积分") + " " + Money(_points) + " (" + Money(IntegralRate) + GetCaption("分/元") + ")";
            AddLabel(this, "找零", 5);
            lblChange = AddLabel(this, "0.00", 5);
            lblChange.Left = 130;
            btnOK = AddButton(this, "确定", 0, 7, (s, e) => Confirm());
            btnCancel = AddButton(this, "取消", 1, 7, (s, e) => DialogResult = DialogResult.Cancel);
            AcceptButton = btnOK;
            CancelButton = btnCancel;

            txtIntegral.Enabled = _due > 0 && MaxRedeem > 0;
            if (payJifen && txtIntegral.Enabled) txtIntegral.Text = Money(Math.Min(_due, MaxRedeem));
            txtCash.Text = Money(_due - (txtIntegral.Enabled ? Dec(txtIntegral.Text) : 0));
            EventHandler changed = (s, e) => ShowChange();
            txtCash.TextChanged += changed;
            txtCard.TextChanged += changed;
            txtIntegral.TextChanged += changed;
        }

        /// <summary>The most money the card's points may pay.</summary>
        decimal MaxRedeem { get { return Math.Floor(_points / IntegralRate * 100) / 100; } }

        static bool IsTrue(string s)
        {
            return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
        }

        static DataTable NewTable(string name, params string[] columns)
        {
            var t = new DataTable(name);
            foreach (string c in columns)
                t.Columns.Add(c, c == "Amount" || c == "Integral" ? typeof(decimal) : typeof(string));
            return t;
        }

        void ShowChange()
        {
            decimal cash, card, jf;
            if (Amount(txtCash, out cash) && Amount(txtCard, out card) && Amount(txtIntegral, out jf))
                lblChange.Text = Money(Math.Max(0, cash + card + jf - _due));
        }

        void Confirm()
        {
            decimal cash, card, jf, change = 0;
            if (!Amount(txtCash, out cash) || !Amount(txtCard, out card) || !Amount(txtIntegral, out jf))
            { Warn("请输入正确的金额"); return; }
            if (_due < 0)
            {
                // A return bill: the refund goes out in cash.
                if (cash != _due || card != 0 || jf != 0) { Warn("退货单只能以现金退款：" + Money(_due)); return; }
            }
            else
            {
                if (cash < 0 || card < 0 || jf < 0) { Warn("金额不能为负数"); return; }
                if (jf > MaxRedeem) { Warn("积分不足，最多可抵现 " + Money(MaxRedeem)); return; }
                if (card + jf > _due) { Warn("银行卡和积分抵现不能超过应付金额"); return; }
                if (cash + card + jf < _due) { Warn("付款金额不足，应付 " + Money(_due)); return; }
                change = cash + card + jf - _due;
            }

            dt.Clear();
            dataTableVipPayment.Clear();
            AddPay("GIFT", "礼券", _giftCheck);
            AddPay("TOKEN", "券", _tokenAmount);
            AddPay("CASH", "现金", cash - change);
            AddPay("CARD", "银行卡", card);
            AddPay("JF", "积分抵现", jf);
            IntegralExchangeAmount = jf;
            IntegralExchange = Math.Round(jf * IntegralRate, 2, MidpointRounding.AwayFromZero);
            if (jf != 0) dataTableVipPayment.Rows.Add(_vipCode, IntegralExchange, jf);
            cheng = Money(change);
            DialogResult = DialogResult.OK;
        }

        void AddPay(string code, string name, decimal amount)
        {
            if (amount != 0) dt.Rows.Add(code, name, amount);
        }
    }
}
