// Stand-in for the POS console's parked-bills dialog (Regent.PosOne.PosHangsList); not the real console.
// Lists the parked bills (HangsListXML). "挂入" parks the current bill: OK with a new NumbID (yyyyMMddHHmmss);
// "挂出" recalls the chosen bill: Yes with its NumbID; Cancel does nothing.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Regent.Windows;
using static Regent.PosOne.DialogUi;

namespace Regent.PosOne
{
    public class PosHangsList : FormDialogRegent
    {
        public ListBox lstBills;
        public Button btnOK, btnYes, btnCancel;
        /// <summary>The parked bills' numbers, in the order of lstBills.</summary>
        public List<string> BillIDs = new List<string>();
        public bool QuickBook { get; set; }
        public string NumbID = "";
        readonly DataTable _currentBill;

        public PosHangsList(DataTable currentBill, string languageId, bool quickBook)
        {
            _currentBill = currentBill;
            QuickBook = quickBook;
            Setup(this, "挂单", 8, languageId);
            lstBills = new ListBox { Location = new Point(12, 12), Size = new Size(336, 170) };
            Controls.Add(lstBills);
            DataSet ds = HangsListXML.EndXmlToFile();
            foreach (DataTable t in ds.Tables)
            {
                if (!t.TableName.EndsWith("02") || !ds.Tables.Contains(t.TableName.Substring(0, t.TableName.Length - 2) + "01") || t.Rows.Count == 0) continue;
                DataRow h = t.Rows[0];
                BillIDs.Add(t.TableName.Substring(0, t.TableName.Length - 2));
                lstBills.Items.Add(string.Join("  ", BillIDs[BillIDs.Count - 1], DialogUi.Text(h, "VIP卡号"), DialogUi.Text(h, "总金额"), DialogUi.Text(h, "备注")));
            }
            if (lstBills.Items.Count > 0) lstBills.SelectedIndex = 0;
            btnOK = AddButton(this, "挂入", 0, 7, (s, e) => Park());
            btnYes = AddButton(this, "挂出", 1, 7, (s, e) => Recall());
            btnCancel = AddButton(this, "取消", 2, 7, (s, e) => DialogResult = DialogResult.Cancel);
            lstBills.DoubleClick += (s, e) => Recall();
            CancelButton = btnCancel;
        }

        bool HasLines { get { return _currentBill != null && _currentBill.Select().Length > 0; } }

        void Park()
        {
            if (!HasLines) { Warn(GetCaption("当前单据没有货品")); return; }
            DateTime now = DateTime.Now;
            string id = now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            while (BillIDs.Contains(id)) id = (now = now.AddSeconds(1)).ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture);
            NumbID = id;
            DialogResult = DialogResult.OK;
        }

        void Recall()
        {
            if (lstBills.SelectedIndex < 0) { Warn(GetCaption("请选择挂单")); return; }
            if (HasLines) { Warn(GetCaption("请先挂入或取消当前单据")); return; }
            NumbID = BillIDs[lstBills.SelectedIndex];
            DialogResult = DialogResult.Yes;
        }
    }
}
