/*
 * Dialog that shows where one item (goods number, color, long, size) is in stock across shops and
 * warehouses, and lets the user act on that stock. On load it fetches two tables from a web
 * service, adds IsSelect and SelectQuantity columns to both, and binds table 1 to the shop grid
 * and table 0 to the warehouse grid. Edits in either grid keep a combined quantity total in a
 * read-only box. OK copies every picked row into the caller's "Customer" and "Warehouse" tables.
 * The other buttons instead open an order form or save one transfer request per picked shop. The
 * caller reads the outcome through ReturnDataSet, ReturnQuantity, PosRemark and the DialogResult,
 * which the buttons set to OK, Cancel or No.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Regent.Generic;
using Regent.Windows;

namespace Dorvitec.PosQuickSpeakFor
{
    public class PosStockDistributed : FormDialogRegent
    {
        /// <summary>
        /// Identity of the single item this dialog works on. It is passed to the stock query and
        /// copied into every row and request the dialog produces.
        /// </summary>
        private string _GoodsNo;
        private string _ColorID;
        private string _GoodsLong;
        private string _Size;
        private string _Barcode;

        /// <summary>
        /// Session context that supplies the user, current shop and shop date for the query and for
        /// transfer requests.
        /// </summary>
        private GlobalRegent _GlobalRegent;

        /// <summary>
        /// Service used only by GetDistributedList; its ReturnID and ReturnMessage are read right
        /// after the call to detect failure.
        /// </summary>
        private WebServiceRegentModule _RegentModule = new WebServiceRegentModule();
        /// <summary>
        /// The caller's own DataSet, not a copy made here. btnOK_Click appends rows to its
        /// "Customer" and "Warehouse" tables, so the caller sees them through ReturnDataSet or its
        /// own reference.
        /// </summary>
        private DataSet _DsSpeakFor;
        public DataSet ReturnDataSet { get { return _DsSpeakFor; } }

        /// <summary>
        /// Parsed from the total box on every read. That box is filled by the grids'
        /// CellValueChanged handlers or by the order form's Quantity, so its value depends on which
        /// path closed the dialog.
        /// </summary>
        public int ReturnQuantity { get { return GenericObject.ConvertToInt(this.txtTotalQuantity.Text); } }

        /// <summary>
        /// Used only to look up the batch price when building a transfer request.
        /// </summary>
        private WebServiceRegentGeneric regentGeneric = new WebServiceRegentGeneric();
        /// <summary>
        /// Written into the ID column of every row that OK adds to the caller's tables.
        /// </summary>
        private string _ID = "";
        /// <summary>
        /// Base price passed to the order form and used as the divisor for Discount. A value of 0
        /// makes Discount 0 instead of dividing.
        /// </summary>
        private decimal _DpPrice = 0m;
        /// <summary>
        /// Stays empty unless the sell path completes; read by the caller through PosRemark.
        /// </summary>
        private string _PosRemark = "";

        private System.ComponentModel.IContainer components = null;
        private ButtonRegent btnCancel;
        private ButtonRegent btnOK;
        private DataGridViewRegent dgCustomerDestributed;
        private DevExpress.XtraGrid.Views.Grid.GridView gvCustomerDestributed;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox ComPayway;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox ComboBox1;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEdit1;
        private DataGridViewRegent dgWareDestributed;
        private DevExpress.XtraGrid.Views.Grid.GridView gvWareDestributed;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox2;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEdit2;
        private TextBoxRegent txtTotalQuantity;
        private LabelRegent labelRegent1;
        private ButtonRegent btnOrder;
        private ButtonRegent btnAllocation;
        private ButtonRegent btnSell;

        /// <summary>
        /// Only stores its arguments. No data is fetched until the Load event runs. dsSpeakFor must
        /// already hold tables named "Customer" and "Warehouse" with the columns btnOK_Click
        /// writes.
        /// </summary>
        public PosStockDistributed(DataSet dsSpeakFor, string barcode, string goodsNo, string ColorID, string goodsLong, string size, GlobalRegent globalRegent,string id,decimal dpPrice)
        {
            this.InitializeComponent();
            this._GoodsLong = goodsLong;
            this._GoodsNo = goodsNo;
            this._ColorID = ColorID;
            this._Size = size;
            this._Barcode = barcode;
            this._GlobalRegent = globalRegent;
            this._DsSpeakFor = dsSpeakFor;
            _ID = id;
            _DpPrice = dpPrice;
        }

        /// <summary>
        /// Binds table 1 to the shop grid and table 0 to the warehouse grid. On a failed fetch the
        /// grids stay unbound and the direct order button keeps its designer state.
        /// </summary>
        private void PosStockDistributed_Load(object sender, System.EventArgs e)
        {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

            DataSet ds = GetDistributedList();
            if (ds == null)
            {
                this.Cursor = System.Windows.Forms.Cursors.Default;
                return;
            }
            this.dgCustomerDestributed.DataSource = ds.Tables[1];
            this.dgWareDestributed.DataSource = ds.Tables[0];
            // Must run after binding, because GridSetting looks up columns by name and those exist
            // only once a DataSource is set.
            GridSetting(); // 设置网格

            // Direct ordering is offered only when neither shops nor warehouses list any stock.
            // Example: 0 shop rows and 0 warehouse rows enables it; 1 shop row and 0 warehouse
            // rows disables it.
            if (this.gvCustomerDestributed.RowCount == 0 && this.gvWareDestributed.RowCount == 0)
            {
                this.btnOrder.Enabled = true;
            }
            else
            {
                this.btnOrder.Enabled = false;
            }

            this.Cursor = System.Windows.Forms.Cursors.Default;

        }


        /// <summary>
        /// A row counts as picked if its box is ticked or its quantity is above 0. Each picked row
        /// is appended to the caller's table of the matching kind, stamped with _ID and this item's
        /// goods, color, long and size.
        /// </summary>
        private void btnOK_Click(object sender, System.EventArgs e)
        {
            DataTable customerRows = (DataTable)dgCustomerDestributed.DataSource;
            DataRow customerRow;

            DataTable warehouseRows = (DataTable)dgWareDestributed.DataSource;
            DataRow warehouseRow;

            DataTable CustomerDataTable = null;
            DataTable WarehouseDataTable = null;
            DataRow rowNew = null;
            bool blHaveRowData = false;

            CustomerDataTable = _DsSpeakFor.Tables["Customer"];
            WarehouseDataTable = _DsSpeakFor.Tables["Warehouse"];
            // Walks backwards, so the appended rows appear in reverse grid order. A ticked row is
            // copied even when its SelectQuantity is 0.
            for (int i = customerRows.Rows.Count - 1; i >= 0; i--)
            {
                customerRow = customerRows.Rows[i];
                if (Convert.ToBoolean(customerRow["IsSelect"]) || GenericObject.ConvertToInt(customerRow["SelectQuantity"]) > 0)
                {
                    rowNew = CustomerDataTable.NewRow();
                    // The row is added to the table first and filled afterwards. The caller's
                    // table must therefore accept a row whose columns are still at their defaults.
                    CustomerDataTable.Rows.Add(rowNew);
                    rowNew["ID"] = _ID;
                    rowNew["Customer_ID"] = customerRow["Customer_ID"];
                    rowNew["Abbrev"] = customerRow["Abbrev"];
                    rowNew["Goods_No"] = this._GoodsNo;
                    rowNew["ColorID"] = _ColorID;
                    rowNew["Long"] = this._GoodsLong;
                    rowNew["Size"] = this._Size;
                    rowNew["Quantity"] = customerRow["SelectQuantity"];

                    blHaveRowData = true;
                }
            }

            for (int i = warehouseRows.Rows.Count - 1; i >= 0; i--)
            {
                warehouseRow = warehouseRows.Rows[i];
                if (Convert.ToBoolean(warehouseRow["IsSelect"]) || GenericObject.ConvertToInt(warehouseRow["SelectQuantity"]) > 0)
                {

                    rowNew = WarehouseDataTable.NewRow();
                    WarehouseDataTable.Rows.Add(rowNew);
                    rowNew["ID"] = _ID;
                    rowNew["Warehouse_No"] = warehouseRow["Warehouse_No"];
                    rowNew["Warehouse_Na"] = warehouseRow["Warehouse_Na"];
                    rowNew["Goods_No"] = this._GoodsNo;
                    rowNew["ColorID"] = _ColorID;
                    rowNew["Long"] = this._GoodsLong;
                    rowNew["Size"] = this._Size;
                    rowNew["Quantity"] = warehouseRow["SelectQuantity"];

                    blHaveRowData = true;
                }
            }

            // With nothing picked the dialog stays open and no rows were appended, so the user can
            // correct the choice and press OK again.
            if (!blHaveRowData)
            {
                MessageBox.Show("请选择店铺或仓库,并输入数量", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// Sets the shop and warehouse captions, puts sums of stock and chosen quantity in each
        /// footer, and sizes columns to their content. It then locks every column except IsSelect.
        /// SelectQuantity is unlocked later, per focused row, by the FocusedRowChanged handlers.
        /// </summary>
        private void GridSetting()
        {
            this.gvCustomerDestributed.Columns["Customer_ID"].Caption = "店铺编号";
            this.gvCustomerDestributed.Columns["Abbrev"].Caption = "店铺简称";
            this.gvCustomerDestributed.Columns["Quantity"].Caption = "库存数量";
            this.gvCustomerDestributed.Columns["SelectQuantity"].Caption = "定购数量";
            this.gvCustomerDestributed.Columns["IsSelect"].Caption = "选择";
            this.gvCustomerDestributed.Columns["Region"].Caption = "区域";

            this.gvWareDestributed.Columns["Warehouse_No"].Caption = "仓库编号";
            this.gvWareDestributed.Columns["Warehouse_Na"].Caption = "仓库名称";
            this.gvWareDestributed.Columns["Quantity"].Caption = "库存数量";
            this.gvWareDestributed.Columns["SelectQuantity"].Caption = "定购数量";
            this.gvWareDestributed.Columns["IsSelect"].Caption = "选择";

            this.gvCustomerDestributed.Columns["Quantity"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            this.gvCustomerDestributed.Columns["SelectQuantity"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;

            this.gvWareDestributed.Columns["Quantity"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;
            this.gvWareDestributed.Columns["SelectQuantity"].SummaryItem.SummaryType = DevExpress.Data.SummaryItemType.Sum;

            this.gvCustomerDestributed.BestFitColumns();
            this.gvWareDestributed.BestFitColumns();

            foreach (GridColumn column in this.gvCustomerDestributed.Columns)
            {
                if (column.FieldName.Equals("IsSelect", StringComparison.OrdinalIgnoreCase))
                    column.OptionsColumn.AllowEdit = true;
                else
                    column.OptionsColumn.AllowEdit = false;

            }
            foreach (GridColumn column in this.gvWareDestributed.Columns)
            {
                if (column.FieldName.Equals("IsSelect", StringComparison.OrdinalIgnoreCase))
                    column.OptionsColumn.AllowEdit = true;
                else
                    column.OptionsColumn.AllowEdit = false;
            }
        }

        /// <summary>
        /// Adds a column only if the table lacks it, so running this twice on the same table
        /// changes nothing. An ordinal of -1 leaves the column at the end.
        /// </summary>
        private void AddDataTableColumn(DataTable dt, string columnName, Type columnType, object defaultValue, int ordinal)
        {
            if (!dt.Columns.Contains(columnName))
            {
                // 添加新列
                dt.Columns.Add(columnName, columnType);   // 添加新列

                // The default is set after the column already exists, so rows that were present
                // hold DBNull. The loop below fills them, which keeps the bool and int casts
                // elsewhere from failing on DBNull.
                dt.Columns[columnName].DefaultValue = defaultValue;
                if (ordinal != -1) dt.Columns[columnName].SetOrdinal(ordinal);

                // 初始化新列
                foreach (DataRow dr in dt.Rows)
                    dr[columnName] = defaultValue;
            }
        }

        /// <summary>
        /// 获取库存分布
        /// </summary>
        /// <returns></returns>
        private DataSet GetDistributedList()
        {
            // Queries usable stock for this user, shop and item. A negative ReturnID is treated as
            // failure whatever the DataSet holds.
            DataSet ds = _RegentModule.GetUsableStockByCustomerRepOfficeID(_GlobalRegent.UserID, _GlobalRegent.ShopID, _Barcode, _GoodsNo, _ColorID, _GoodsLong, _Size);

            if (_RegentModule.ReturnID < 0)
            {
                MessageBox.Show(_RegentModule.ReturnMessage, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            // IsSelect goes to position 0 so the tick box is the first grid column. SelectQuantity
            // is appended, starting at false and 0 for every row.
            this.AddDataTableColumn(ds.Tables[0], "IsSelect", typeof(bool), false, 0);
            this.AddDataTableColumn(ds.Tables[0], "SelectQuantity", typeof(int), 0, -1);
            this.AddDataTableColumn(ds.Tables[1], "IsSelect", typeof(bool), false, 0);
            this.AddDataTableColumn(ds.Tables[1], "SelectQuantity", typeof(int), 0, -1);
            return ds;
        }


        /// <summary>
        /// UpdateCurrentRow pushes the edited value into the data row before the footer sums are
        /// read, so the total includes it. Example: shop sum 3 plus warehouse sum 2 gives 5 in the
        /// total box.
        /// </summary>
        private void gvCustomerDestributed_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "SelectQuantity")
            {
                this.gvCustomerDestributed.UpdateCurrentRow();
                int iTotalQuantity = GenericObject.ConvertToInt(gvCustomerDestributed.Columns["SelectQuantity"].SummaryItem.SummaryValue) + GenericObject.ConvertToInt(gvWareDestributed.Columns["SelectQuantity"].SummaryItem.SummaryValue);
                this.txtTotalQuantity.Text = iTotalQuantity.ToString();
            }
        }

        /// <summary>
        /// Lets SelectQuantity be edited only on a ticked row. The null check covers calls made
        /// before the grid has columns. The arguments are not read, which is why
        /// FocusedColumnChanged can pass nulls.
        /// </summary>
        private void gvCustomerDestributed_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            if (this.gvCustomerDestributed.Columns["SelectQuantity"] == null)
                return;
            if (GenericObject.ConvertToBoolean(this.gvCustomerDestributed.GetRowCellValue(this.gvCustomerDestributed.FocusedRowHandle, "IsSelect")))
            {
                this.gvCustomerDestributed.Columns["SelectQuantity"].OptionsColumn.AllowEdit = true;
            }
            else
                this.gvCustomerDestributed.Columns["SelectQuantity"].OptionsColumn.AllowEdit = false;
        }

        /// <summary>
        /// Ticking a row presets its quantity to 1 and unticking resets it to 0. The write goes to
        /// the focused row, which is the row being clicked when the tick is toggled in place.
        /// </summary>
        private void gvCustomerDestributed_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "IsSelect")
            {
                if (GenericObject.ConvertToBoolean(e.Value))
                    this.gvCustomerDestributed.SetRowCellValue(this.gvCustomerDestributed.FocusedRowHandle, "SelectQuantity", 1);
                else
                    this.gvCustomerDestributed.SetRowCellValue(this.gvCustomerDestributed.FocusedRowHandle, "SelectQuantity", 0);
            }
        }

        /// <summary>
        /// Re-runs the row check so SelectQuantity's editability matches the focused row. It then
        /// opens that column's editor on a single click instead of the default mode.
        /// </summary>
        private void gvCustomerDestributed_FocusedColumnChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventArgs e)
        {

            this.gvCustomerDestributed_FocusedRowChanged(null, null);

            if (this.gvCustomerDestributed.FocusedColumn.FieldName == "SelectQuantity")
                this.gvCustomerDestributed.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
            else
                this.gvCustomerDestributed.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Default;
        }

        /// <summary>
        /// Same total calculation as the shop grid's handler, so an edit in either grid refreshes
        /// the combined figure.
        /// </summary>
        private void gvWareDestributed_CellValueChanged(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "SelectQuantity")
            {
                this.gvWareDestributed.UpdateCurrentRow();
                int iTotalQuantity = GenericObject.ConvertToInt(gvCustomerDestributed.Columns["SelectQuantity"].SummaryItem.SummaryValue) + GenericObject.ConvertToInt(gvWareDestributed.Columns["SelectQuantity"].SummaryItem.SummaryValue);
                this.txtTotalQuantity.Text = iTotalQuantity.ToString();
            }

        }

        /// <summary>
        /// Same rule as the shop grid: SelectQuantity is editable only while the focused warehouse
        /// row is ticked.
        /// </summary>
        private void gvWareDestributed_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            if (this.gvWareDestributed.Columns["SelectQuantity"] == null)
                return;
            if (GenericObject.ConvertToBoolean(this.gvWareDestributed.GetRowCellValue(this.gvWareDestributed.FocusedRowHandle, "IsSelect")))
            {
                this.gvWareDestributed.Columns["SelectQuantity"].OptionsColumn.AllowEdit = true;
            }
            else
                this.gvWareDestributed.Columns["SelectQuantity"].OptionsColumn.AllowEdit = false;
        }

        /// <summary>
        /// Mirrors the shop grid's column handler for the warehouse grid.
        /// </summary>
        private void gvWareDestributed_FocusedColumnChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventArgs e)
        {
            this.gvWareDestributed_FocusedRowChanged(null, null);

            if (this.gvWareDestributed.FocusedColumn.FieldName == "SelectQuantity")
                this.gvWareDestributed.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Click;
            else
                this.gvWareDestributed.OptionsBehavior.EditorShowMode = DevExpress.Utils.EditorShowMode.Default;
        }

        /// <summary>
        /// Ticking presets the warehouse row's quantity to 1 and unticking resets it to 0, as in
        /// the shop grid.
        /// </summary>
        private void gvWareDestributed_CellValueChanging(object sender, DevExpress.XtraGrid.Views.Base.CellValueChangedEventArgs e)
        {
            if (e.Column.FieldName == "IsSelect")
            {
                if (GenericObject.ConvertToBoolean(e.Value))
                    this.gvWareDestributed.SetRowCellValue(this.gvWareDestributed.FocusedRowHandle, "SelectQuantity", 1);
                else
                    this.gvWareDestributed.SetRowCellValue(this.gvWareDestributed.FocusedRowHandle, "SelectQuantity", 0);
            }
        }
        /// <summary>
        /// 屏幕键盘处理
        /// </summary>
        /// <param name="gv"></param>
        private void GridViewDoubleClick(DevExpress.XtraGrid.Views.Grid.GridView gv)
        {
            // 只有特定模式下打开屏幕键盘
            if (!GlobalRegent.MiteNixMode)
                return;
            // Opens nothing on an empty or read-only grid, or when the focused column is locked,
            // such as SelectQuantity on an unticked row.
            if (gv.RowCount == 0 || !gv.OptionsBehavior.Editable )
                return;
            //判断该单元格是否可以输入
            if (!gv.FocusedColumn.OptionsColumn.AllowEdit)
                return;
            // Only one on-screen keyboard is kept, in a static slot on GlobalRegent, so any open
            // one is closed before a new one is made.
            if (GlobalRegent.FrmScreeKeyboard != null)
                GlobalRegent.FrmScreeKeyboard.Close();

            // When hosted in MainConsole the keyboard is tied to its work area; otherwise it is
            // tied to this dialog's form.
            if (FindForm().GetType().Equals(typeof(MainConsole)))
            {
                MainConsole frm = (MainConsole)FindForm();
                GlobalRegent.FrmScreeKeyboard = new ScreenKeyboard.ScreenKeyboard(frm.GetAreaWork, null);
            }
            else
            {
                GlobalRegent.FrmScreeKeyboard = new ScreenKeyboard.ScreenKeyboard(this.FindForm(), null);
            }

            GlobalRegent.FrmScreeKeyboard.TopMost = true;
            GlobalRegent.FrmScreeKeyboard.Show();
            // Focus returns to the grid so the keyboard's input reaches the cell being edited.
            gv.Focus();
        }

        private void gvCustomerDestributed_DoubleClick(object sender, EventArgs e)
        {
        }

        private void gvWareDestributed_DoubleClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Order type "1". On OK the ordered quantity replaces the total and this dialog closes
        /// with OK, leaving the caller's tables untouched.
        /// </summary>
        private void btnOrder_Click(object sender, EventArgs e)
        {

            FormCreateOrder order = new FormCreateOrder(_GlobalRegent, _GoodsNo, _ColorID, _GoodsLong, _Size, this._DpPrice);
            order.TType = "1";
            if (order.ShowDialog() == DialogResult.OK)
            {
                this.txtTotalQuantity.Text = order.Quantity.ToString();
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Saves one transfer request per ticked shop row, in grid order, and joins the returned
        /// numbers with commas. Example: saves returning A and B give "A,B". A chosen quantity
        /// above that shop's stock stops the loop with a message before that row is saved. A
        /// negative ReturnID also stops it.
        /// </summary>
        private void btnAllocation_Click(object sender, EventArgs e)
        {
            if (this.gvCustomerDestributed.RowCount > 0)
            {
                int iRowCount = this.gvCustomerDestributed.RowCount;
                string TinShop = "";
                int quantity = 0;
                string ReqNo = "";
                DataSet Ds = new DataSet();
                for (int i = 0; i < iRowCount; i++)
                {
                    if ((bool)this.gvCustomerDestributed.GetDataRow(i)["IsSelect"])
                    {
                        if (int.Parse(this.gvCustomerDestributed.GetDataRow(i)["Quantity"].ToString()) < int.Parse(this.gvCustomerDestributed.GetDataRow(i)["SelectQuantity"].ToString()))
                        {
                            MessageBox.Show("输入数量不能大于调入店铺的数据", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            return;
                        }

                        TinShop = this.gvCustomerDestributed.GetDataRow(i)["Customer_ID"].ToString();
                        quantity = int.Parse(this.gvCustomerDestributed.GetDataRow(i)["SelectQuantity"].ToString());
                        Ds = this.GenerateData_ShopApplyOut(TinShop, quantity);
                        // Adds a comma only before the second and later numbers, so a single
                        // request shows no separator.
                        ReqNo += ReqNo.Length > 0 ? "," : "";
                        ReqNo += Torvoza.Fgs.Agent.ShopApplyOut.TrSave(Ds);
                        if (Torvoza.Fgs.Agent.ShopApplyOut.ReturnID < 0)
                        {
                            MessageBox.Show(Torvoza.Fgs.Agent.ShopApplyOut.ReturnMessage, "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                            return;
                        }
                    }
                }
                // An empty list means no row was ticked. Success closes with No rather than OK, so
                // a caller testing for OK does not treat it as an OK result.
                if (ReqNo.Length > 0)
                {
                    MessageBox.Show("开单成功（单号：" + ReqNo + ")", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    this.DialogResult = System.Windows.Forms.DialogResult.No;
                    this.Close();
                }
                else
                {
                    MessageBox.Show("请选择铺店", "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
        }
        /// <summary>
        /// 生成调取单数据
        /// </summary>
        private DataSet GenerateData_ShopApplyOut(string tinShop, int quantity)
        {
            // Builds one master row and one detail row. The chosen shop goes into ToutShop and the
            // current shop into TinShop, with the shop date's date part and the current user.
            DataSet Ds = new DataSet();
            DataTable DtMaster = new DataTable();
            Ds.Tables.Add(DtMaster);
            DataTable DtDetail = new DataTable();
            Ds.Tables.Add(DtDetail);

            DtMaster.Columns.Add("ToutShop", typeof(string));
            DtMaster.Columns.Add("TinShop", typeof(string));
            DtMaster.Columns.Add("Esti_Date", typeof(System.DateTime));
            DtMaster.Columns.Add("Operator", typeof(string));
            DtMaster.Columns.Add("Remark", typeof(string));
            DtMaster.Columns.Add("LoadOutMode", typeof(string));
            DtMaster.Columns.Add("LoadInMode", typeof(string));

            DtDetail.Columns.Add("Goods_No", typeof(string));
            DtDetail.Columns.Add("ColorID", typeof(string));
            DtDetail.Columns.Add("long", typeof(string));
            DtDetail.Columns.Add("Size", typeof(string));
            DtDetail.Columns.Add("Quantity", typeof(int));
            DtDetail.Columns.Add("BalancePrice", typeof(decimal));
            DtDetail.Columns.Add("Discount", typeof(decimal));
            DtDetail.Columns.Add("LoadinPrice", typeof(decimal));

            DataRow drM = DtMaster.NewRow();
            DtMaster.Rows.Add(drM);
            DataRow drD = DtDetail.NewRow();
            DtDetail.Rows.Add(drD);

            drM["ToutShop"] = tinShop;
            drM["TinShop"] = this._GlobalRegent.ShopID;
            drM["Esti_Date"] = Convert.ToDateTime(this._GlobalRegent.ShopDate).Date;
            drM["Operator"] = this._GlobalRegent.UserID;
            drM["Remark"] = "无预付款调货申请";
            drM["LoadOutMode"] = "补货";
            drM["LoadInMode"] = "补货";

            drD["Goods_No"] = this._GoodsNo;
            drD["ColorID"] = this._ColorID;
            // The detail column is declared as "long". DataRow lookup by name falls back to a
            // case-insensitive match, so "Long" reaches it.
            drD["Long"] = this._GoodsLong;
            drD["Size"] = this._Size;
            drD["Quantity"] = quantity;
            Regent.Generic.WsRegentGeneric.CustomerGoodsPrice Cgprice = regentGeneric.GetPriceByBatch(this._GlobalRegent.ShopID, this._GoodsNo);
            // If no price comes back, both prices are left as DBNull.
            if (Cgprice != null)
            {
                drD["BalancePrice"] = Cgprice.BuPrice;
                drD["LoadinPrice"] = Cgprice.BuPrice;
            }
            // Discount is the load-in price over the base price. Example: price 60 and base 100
            // give 0.6. A base of 0 yields 0 instead of a division by zero.
            drD["Discount"] = this._DpPrice == 0 ? 0 : GenericObject.ConvertToDecimal(drD["LoadinPrice"]) / this._DpPrice;
            return Ds;
        }

        /// <summary>
        /// Uses the focused shop row, not the ticked rows. It passes that shop and its stock
        /// quantity to the order form with type "3". On OK it takes the order quantity as the
        /// total, sets the remark and closes with OK. The button is created hidden.
        /// </summary>
        private void btnSell_Click(object sender, EventArgs e)
        {
            if (this.gvCustomerDestributed.RowCount > 0)
            {                
                FormCreateOrder order = new FormCreateOrder(_GlobalRegent, _GoodsNo, _ColorID, _GoodsLong, _Size, this._DpPrice);
                order.TType = "3";
                order.TinShop = this.gvCustomerDestributed.GetFocusedRowCellValue("Customer_ID").ToString();
                order.TinQuantity = int.Parse(this.gvCustomerDestributed.GetFocusedRowCellValue("Quantity").ToString());
                if (order.ShowDialog() == DialogResult.OK)
                {
                    this.txtTotalQuantity.Text = order.Quantity.ToString();
                    this._PosRemark = "预付款销售";
                    this.DialogResult = DialogResult.OK;
                    this.Close();
                }
            }
        }

        /// <summary>
        /// Empty for every close path except a completed sell.
        /// </summary>
        public string PosRemark { get { return _PosRemark; } }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and attaches every handler above. The cancel button doubles as the
        /// form's CancelButton, so Esc closes with Cancel. The total box is read-only and changes
        /// only through code.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new ButtonRegent();
            this.btnOK = new ButtonRegent();
            this.dgCustomerDestributed = new DataGridViewRegent();
            this.gvCustomerDestributed = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.ComPayway = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.ComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemLookUpEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.dgWareDestributed = new DataGridViewRegent();
            this.gvWareDestributed = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemComboBox2 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.repositoryItemLookUpEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.txtTotalQuantity = new TextBoxRegent();
            this.labelRegent1 = new LabelRegent();
            this.btnOrder = new ButtonRegent();
            this.btnAllocation = new ButtonRegent();
            this.btnSell = new ButtonRegent();
            ((System.ComponentModel.ISupportInitialize)(this.dgCustomerDestributed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCustomerDestributed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ComPayway)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgWareDestributed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvWareDestributed)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTotalQuantity.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnCancel.Appearance.ForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.btnCancel.Appearance.Options.UseForeColor = true;
            this.btnCancel.ButtonName = "";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(519, 404);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(84, 31);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消(&C)";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.btnOK.Appearance.ForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.btnOK.Appearance.Options.UseForeColor = true;
            this.btnOK.ButtonName = "";
            this.btnOK.Location = new System.Drawing.Point(388, 404);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(115, 31);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "生成通知和销售(&O)";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // dgCustomerDestributed
            // 
            this.dgCustomerDestributed.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dgCustomerDestributed.EmbeddedNavigator.Name = "";
            this.dgCustomerDestributed.Location = new System.Drawing.Point(2, 2);
            this.dgCustomerDestributed.MainView = this.gvCustomerDestributed;
            this.dgCustomerDestributed.Name = "dgCustomerDestributed";
            this.dgCustomerDestributed.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.ComPayway,
            this.ComboBox1,
            this.repositoryItemLookUpEdit1});
            this.dgCustomerDestributed.Size = new System.Drawing.Size(628, 185);
            this.dgCustomerDestributed.TabIndex = 3;
            this.dgCustomerDestributed.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCustomerDestributed});
            // 
            // gvCustomerDestributed
            // 
            this.gvCustomerDestributed.GridControl = this.dgCustomerDestributed;
            this.gvCustomerDestributed.Name = "gvCustomerDestributed";
            this.gvCustomerDestributed.OptionsBehavior.FocusLeaveOnTab = true;
            this.gvCustomerDestributed.OptionsCustomization.AllowFilter = false;
            this.gvCustomerDestributed.OptionsNavigation.EnterMoveNextColumn = true;
            this.gvCustomerDestributed.OptionsNavigation.UseTabKey = false;
            this.gvCustomerDestributed.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gvCustomerDestributed.OptionsView.ShowFooter = true;
            this.gvCustomerDestributed.OptionsView.ShowGroupPanel = false;
            this.gvCustomerDestributed.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvCustomerDestributed_FocusedRowChanged);
            this.gvCustomerDestributed.DoubleClick += new System.EventHandler(this.gvCustomerDestributed_DoubleClick);
            this.gvCustomerDestributed.FocusedColumnChanged += new DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventHandler(this.gvCustomerDestributed_FocusedColumnChanged);
            this.gvCustomerDestributed.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvCustomerDestributed_CellValueChanged);
            this.gvCustomerDestributed.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvCustomerDestributed_CellValueChanging);
            // 
            // ComPayway
            // 
            this.ComPayway.AutoHeight = false;
            this.ComPayway.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ComPayway.Name = "ComPayway";
            // 
            // ComboBox1
            // 
            this.ComboBox1.AutoHeight = false;
            this.ComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ComboBox1.Name = "ComboBox1";
            // 
            // repositoryItemLookUpEdit1
            // 
            this.repositoryItemLookUpEdit1.AutoHeight = false;
            this.repositoryItemLookUpEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemLookUpEdit1.Name = "repositoryItemLookUpEdit1";
            // 
            // dgWareDestributed
            // 
            this.dgWareDestributed.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.dgWareDestributed.EmbeddedNavigator.Name = "";
            this.dgWareDestributed.Location = new System.Drawing.Point(2, 193);
            this.dgWareDestributed.MainView = this.gvWareDestributed;
            this.dgWareDestributed.Name = "dgWareDestributed";
            this.dgWareDestributed.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemComboBox1,
            this.repositoryItemComboBox2,
            this.repositoryItemLookUpEdit2});
            this.dgWareDestributed.Size = new System.Drawing.Size(628, 205);
            this.dgWareDestributed.TabIndex = 4;
            this.dgWareDestributed.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvWareDestributed});
            // 
            // gvWareDestributed
            // 
            this.gvWareDestributed.GridControl = this.dgWareDestributed;
            this.gvWareDestributed.Name = "gvWareDestributed";
            this.gvWareDestributed.OptionsBehavior.FocusLeaveOnTab = true;
            this.gvWareDestributed.OptionsCustomization.AllowFilter = false;
            this.gvWareDestributed.OptionsNavigation.EnterMoveNextColumn = true;
            this.gvWareDestributed.OptionsNavigation.UseTabKey = false;
            this.gvWareDestributed.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gvWareDestributed.OptionsView.ShowFooter = true;
            this.gvWareDestributed.OptionsView.ShowGroupPanel = false;
            this.gvWareDestributed.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gvWareDestributed_FocusedRowChanged);
            this.gvWareDestributed.DoubleClick += new System.EventHandler(this.gvWareDestributed_DoubleClick);
            this.gvWareDestributed.FocusedColumnChanged += new DevExpress.XtraGrid.Views.Base.FocusedColumnChangedEventHandler(this.gvWareDestributed_FocusedColumnChanged);
            this.gvWareDestributed.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvWareDestributed_CellValueChanged);
            this.gvWareDestributed.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.gvWareDestributed_CellValueChanging);
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // repositoryItemComboBox2
            // 
            this.repositoryItemComboBox2.AutoHeight = false;
            this.repositoryItemComboBox2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox2.Name = "repositoryItemComboBox2";
            // 
            // repositoryItemLookUpEdit2
            // 
            this.repositoryItemLookUpEdit2.AutoHeight = false;
            this.repositoryItemLookUpEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemLookUpEdit2.Name = "repositoryItemLookUpEdit2";
            // 
            // txtTotalQuantity
            // 
            this.txtTotalQuantity.Location = new System.Drawing.Point(67, 408);
            this.txtTotalQuantity.Name = "txtTotalQuantity";
            this.txtTotalQuantity.Properties.ReadOnly = true;
            this.txtTotalQuantity.Size = new System.Drawing.Size(100, 21);
            this.txtTotalQuantity.TabIndex = 5;
            // 
            // labelRegent1
            // 
            this.labelRegent1.AutoSize = true;
            this.labelRegent1.BackColor = System.Drawing.Color.Transparent;
            this.labelRegent1.Location = new System.Drawing.Point(8, 411);
            this.labelRegent1.Name = "labelRegent1";
            this.labelRegent1.Size = new System.Drawing.Size(55, 14);
            this.labelRegent1.TabIndex = 6;
            this.labelRegent1.Text = "合计数量";
            // 
            // btnOrder
            // 
            this.btnOrder.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnOrder.Appearance.ForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.btnOrder.Appearance.Options.UseForeColor = true;
            this.btnOrder.ButtonName = "";
            this.btnOrder.Location = new System.Drawing.Point(298, 404);
            this.btnOrder.Name = "btnOrder";
            this.btnOrder.Size = new System.Drawing.Size(84, 31);
            this.btnOrder.TabIndex = 1;
            this.btnOrder.Text = "直接补货(&C)";
            this.btnOrder.Click += new System.EventHandler(this.btnOrder_Click);
            // 
            // btnAllocation
            // 
            this.btnAllocation.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnAllocation.Appearance.ForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.btnAllocation.Appearance.Options.UseForeColor = true;
            this.btnAllocation.ButtonName = "";
            this.btnAllocation.Location = new System.Drawing.Point(208, 404);
            this.btnAllocation.Name = "btnAllocation";
            this.btnAllocation.Size = new System.Drawing.Size(84, 31);
            this.btnAllocation.TabIndex = 7;
            this.btnAllocation.Text = "生成调拨通知";
            this.btnAllocation.Click += new System.EventHandler(this.btnAllocation_Click);
            // 
            // btnSell
            // 
            this.btnSell.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            this.btnSell.Appearance.ForeColor = System.Drawing.Color.FromArgb(0, 0, 64);
            this.btnSell.Appearance.Options.UseForeColor = true;
            this.btnSell.ButtonName = "";
            this.btnSell.Location = new System.Drawing.Point(95, 404);
            this.btnSell.Name = "btnSell";
            this.btnSell.Size = new System.Drawing.Size(91, 31);
            this.btnSell.TabIndex = 8;
            this.btnSell.Text = "生成通知和销售";
            this.btnSell.Visible = false;
            this.btnSell.Click += new System.EventHandler(this.btnSell_Click);
            // 
            // PosStockDistributed
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(632, 441);
            this.ControlBox = false;
            this.Controls.Add(this.btnSell);
            this.Controls.Add(this.btnAllocation);
            this.Controls.Add(this.labelRegent1);
            this.Controls.Add(this.txtTotalQuantity);
            this.Controls.Add(this.dgWareDestributed);
            this.Controls.Add(this.dgCustomerDestributed);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOrder);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "PosStockDistributed";
            this.Text = "库存分布状况";
            this.Load += new System.EventHandler(this.PosStockDistributed_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dgCustomerDestributed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCustomerDestributed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ComPayway)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgWareDestributed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvWareDestributed)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTotalQuantity.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
