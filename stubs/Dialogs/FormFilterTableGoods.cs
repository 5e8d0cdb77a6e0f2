// Stand-in for the POS console's goods picker (Regent.PosOne.FormFilterTableGoods); not the real console.
// Lists the server's goods whose number, help code or name contains the typed text; OK returns the chosen row.
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Windows;
using static Regent.PosOne.DialogUi;

namespace Regent.PosOne
{
    public class FormFilterTableGoods : FormDialogRegent
    {
        public TextBox txtFilter;
        public DataGridView gridGoods;
        public Button btnOK, btnCancel;
        /// <summary>Who opens it (kept as the caller sets it) and the caption of the filter box.</summary>
        public string FormID = "";
        /// <summary>The chosen row: GoodsID, GoodsName, HelpCode, RetailPrice.</summary>
        public DataRow DataRowReturn;

        readonly Label _lblFilter;
        readonly DataTable _all = new DataTable("Goods");

        public FormFilterTableGoods(GlobalRegent globalRegent)
        {
            Setup(this, "货品选择", 12, globalRegent == null ? "" : globalRegent.LanguageID);
            ClientSize = new Size(520, 380);
            _lblFilter = AddLabel(this, "过滤", 0);
            txtFilter = new TextBox { Location = new Point(130, 12), Size = new Size(250, 22) };
            Controls.Add(txtFilter);
            gridGoods = new DataGridView
            {
                Location = new Point(12, 42), Size = new Size(496, 290), ReadOnly = true, AllowUserToAddRows = false,
                AllowUserToDeleteRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect, MultiSelect = false
            };
            Controls.Add(gridGoods);
            btnOK = AddButton(this, "确定", 0, 11, (s, e) => Choose());
            btnCancel = AddButton(this, "取消", 1, 11, (s, e) => DialogResult = DialogResult.Cancel);
            btnOK.Top = btnCancel.Top = 345;
            AcceptButton = btnOK;
            CancelButton = btnCancel;

            foreach (string c in new[] { "GoodsID", "GoodsName", "HelpCode" }) _all.Columns.Add(c);
            _all.Columns.Add("RetailPrice", typeof(decimal));
            DataTable goods = Server("Goods");
            if (goods != null)
                foreach (DataRow r in goods.Rows)
                    if (r.RowState != DataRowState.Deleted)
                        _all.Rows.Add(Text(r, "Goods_No"), Text(r, "GoodsName"), Text(r, "HelpCode"), Dec(Text(r, "RetailPrice")));
            txtFilter.TextChanged += (s, e) => Filter();
            gridGoods.CellDoubleClick += (s, e) => { if (e.RowIndex >= 0) Choose(); };
            Filter();
        }

        /// <summary>Caption of the filter box (e.g. "货号或助记码").</summary>
        public string FilterTagID
        {
            get { return _lblFilter.Text; }
            set { _lblFilter.Text = value; }
        }

        /// <summary>The goods shown now (those matching the typed text).</summary>
        public DataTable Goods { get { return (DataTable)gridGoods.DataSource; } }

        void Filter()
        {
            string key = txtFilter.Text.Trim();
            DataTable shown = _all.Clone();
            foreach (DataRow r in _all.Rows)
                if (key == "" || Has(r["GoodsID"], key) || Has(r["HelpCode"], key) || Has(r["GoodsName"], key))
                    shown.ImportRow(r);
            gridGoods.DataSource = shown;
        }

        static bool Has(object value, string key)
        {
            return Convert.ToString(value).IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        void Choose()
        {
            var item = gridGoods.CurrentRow == null ? null : gridGoods.CurrentRow.DataBoundItem as DataRowView;
            if (item == null && Goods.Rows.Count == 1) DataRowReturn = Goods.Rows[0];
            else if (item != null) DataRowReturn = item.Row;
            else { Warn("请选择货品"); return; }
            DialogResult = DialogResult.OK;
        }
    }
}
