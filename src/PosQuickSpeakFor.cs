/*
 * Turns scanned barcodes into priced rows of an in-memory sale table that is bound to a DevExpress
 * grid, and keeps the on-screen quantity and amount totals in step. The constructor sets up the
 * web-service clients, header labels, the salesman combo editor, the two-table speak-for DataSet
 * and the button tools. BarCodeBind looks up the goods and checks stopped sizes and stock, opens
 * the distribution dialog for "定购", prices the row with VIP, group and marketplace discounts, and
 * appends it. Later grid edits re-run the totals. The static web-service client is set by the
 * constructor, so the constructor must run before the static GetBalancePrice is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using Regent.Generic;
using Regent.Generic.WsRegentGeneric;
using Regent.LocalBusiness;
using Regent.Print;
using Regent.Windows;
using Torvoza.Fgs.Agent;
using Regent.Generic.WsRegentModule;
using ScreenKeyboard;
using System.Threading;

namespace Dorvitec.PosQuickSpeakFor
{
    public partial class PosQuickSpeakFor : AreaWorkBase
    {
        #region 变量定义
        public static AreaWorkBase MyAreaWorkBase;
        /// <summary>
        /// Replaced by NewDataTable and then re-read from the grid's DataSource before each
        /// totalling pass, so it tracks whatever table the grid is showing.
        /// </summary>
        DataTable SaleTable = new DataTable();
        // 打出次数
        int ClickCount = 0;
        /// <summary>
        /// Static so that the static GetBalancePrice can reach it; each constructed instance
        /// overwrites it with its parent console's client.
        /// </summary>
        private static WebServiceRegentGeneric regentGeneric;
        private WebServiceRegentModule regentModule;
        /// <summary>
        /// RetailPrice and Quantity are scratch accumulators for the totalling loops, and each loop
        /// resets them to zero when it finishes.
        /// </summary>
        decimal RetailPrice = 0;
        int Quantity = 0;
        decimal Discount = 0;
        Regent.PosOne.Dictionary dictionary = new Regent.PosOne.Dictionary();
        private Regent.Generic.WsRegentGeneric.Property[] props;
        /// <summary>
        /// String copy of the bill total, refreshed by SumPrice and BarCodeBind whenever
        /// txtTotalAmount is rewritten.
        /// </summary>
        public string dRetailPrice = "0";
        public string txtRemark = "";
        //增加VIP显示
        public string lblVIPCode = "";

        private const int DIGITS = 2;

        private DateTime _CheckDateTime;
        private string NotViewAndPrint;
        private string PosPrintView;
        private Form _MdiParent;
        private const string ModuleName = "POS";
        /// <summary>
        /// Set from lablSale on each scan, and chooses the quantity, discount and amount branch
        /// used for the new row.
        /// </summary>
        string curSaleType = "销售";

        /// <summary>
        /// 会员卡信息
        /// </summary>
        Regent.Generic.WsRegentGeneric.Customer _CurrCustomerInfo = null;

        /// <summary>
        /// VIP会员等级
        /// </summary>
        string _VipGrade = "";

        string Baocun = "";
        /// <summary>
        /// 是否上传成功
        /// </summary>
        bool _IsUploadSuccess = true;
        /// <summary>
        /// 是否上传成功，无错误信息
        /// </summary>
        bool _IsUploadSuccessNoError = true;
        /// <summary>
        /// 上传的返回值
        /// </summary>
        string _UploadReturnMessage = "";

        /// <summary>
        /// 用户权限率
        /// </summary>
        decimal _UserRightDiscount = -1;

        /// <summary>
        /// 优惠折扣
        /// </summary>
        decimal _DiscountInDiscount = 1;

        ArrayList _SaleStatusList = new ArrayList();

        CheckBusiness _LocalCheck = new CheckBusiness();
        GenericBusiness _LocalGeneric = new GenericBusiness();
        PosDayBalanceBusiness _LocalPosDayBalance = new PosDayBalanceBusiness();
        /// <summary>
        /// A value of -1 means there is no bill-wide discount; any other value replaces the VIP
        /// discount on rows scanned as "团购".
        /// </summary>
        decimal _NewDiscountOfWhole = -1;

        /// <summary>
        /// Holds the Customer and Warehouse tables; on OK the order dialog's returned DataSet
        /// replaces it.
        /// </summary>
        DataSet _DsSpeakFor = null;
        DataTable DtDetail = null;
        bool KeyTrue = false;
        bool _IsRuningUpload = false;
        ScreenKeyboard.ScreenKeyboard frmScreenKeyboard = null;
        Control _PrevControl = null;
        BarcodeBusiness localBarcode = new BarcodeBusiness();
        GoodsBusiness localGoods = new GoodsBusiness();
        BuisnessManBusiness localBuisnessMan = new BuisnessManBusiness();
        #endregion

        #region 控件定义
        private PanelRegent panelRegent2;
        private TextBoxRegent txtBarCode;
        private LabelRegent labelRegent11;
        private TextBoxRegent txtTotalAmount;
        private LabelRegent labelRegent13;
        private TextBoxRegent txtQuantity;
        private LabelRegent labelRegent12;
        private LabelRegent lblPrevBillNo;
        private LabelRegent labelRegent2;
        private LabelRegent labelRegent5;
        private LabelRegent lblShopName;
        private LabelRegent lblDate;
        private LabelRegent labelRegent7;
        private LabelRegent lblShopID;
        private LabelRegent lblBanci;
        private LabelRegent labelRegent1;
        private LabelRegent labelRegent9;
        private LabelRegent lblUserID;
        private PanelRegent panelRegent3;
        private PanelRegent panelRegent1;
        private DataGridViewRegent dataGridViewRegent1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private PanelRegent panelRegent4;
        private LabelRegent lablSale;
        private LabelRegent labelRegent14;
        private LabelRegent labelRegent15;
        private LabelRegent labelRegent18;
        private LabelRegent labelRegent17;
        private LabelRegent labelRegent16;
        private TextBoxRegent txtGoodsID;
        public System.Windows.Forms.Label lblBuisnessMan;
        private LabelRegent labVIP;
        private LabelRegent lblVIP;
        private LabelRegent labelRegent6;
        private ComboBoxEdit comColor;
        private ComboBoxEdit comSize;
        private ComboBoxEdit comLong;
        private LabelRegent labFkes;
        private LabelRegent labelRegent8;
        private LabelRegent lblCtrl0;
        private LabelRegent lblCtrlM;
        private LinkLabel lnkKeyboard;
        private LabelRegent lblCtrl1;
        private LabelRegent lblPosRemark;
        private System.Windows.Forms.Timer timerDisplayTime;
        private LabelRegent lblNow;
        private LinkLabel lblReportList;
        private System.Windows.Forms.Timer timerDownload;
        private System.Windows.Forms.Timer timerUpLoad;
        private System.Windows.Forms.Timer timerCheckOffline;
        private LabelRegent lblManualIDValue;
        private LabelRegent lblManualIDCaption;
        private MemoExEdit txtPosRemark;
        private LabelRegent lblAdminClose;
        private ButtonRegent btnOkBarcode;
        private ButtonRegent btnOkGoods;
        private TextBoxRegent txtSalesman;
        private LabelRegent labelRegent3;
        private LabelRegent lblSetFocusDisPrice;
        private System.ComponentModel.IContainer components = null;
        #endregion

        public PosQuickSpeakFor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the schema the grid binds to; prices, discounts, quantity and amount are decimal
        /// columns, so string values assigned later are parsed into decimals.
        /// </summary>
        private void NewDataTable()
        {
            SaleTable = new DataTable("Detail");
            SaleTable.Columns.Add("ID", Type.GetType("System.String"));
            SaleTable.Columns.Add("lSale", Type.GetType("System.String"));
            SaleTable.Columns.Add("Barcode", Type.GetType("System.String"));
            SaleTable.Columns.Add("GoodsId", Type.GetType("System.String"));
            SaleTable.Columns.Add("GoodsName", Type.GetType("System.String"));
            SaleTable.Columns.Add("ColorId", Type.GetType("System.String"));
            SaleTable.Columns.Add("ColorName", Type.GetType("System.String"));
            SaleTable.Columns.Add("GoodsLong", Type.GetType("System.String"));
            SaleTable.Columns.Add("GoodsSize", Type.GetType("System.String"));
            SaleTable.Columns.Add("UnitPrice", Type.GetType("System.Decimal"));
            SaleTable.Columns.Add("RetailPrice", Type.GetType("System.Decimal"));
            SaleTable.Columns.Add("Discount", Type.GetType("System.Decimal"));
            SaleTable.Columns.Add("RetailPriceUP", Type.GetType("System.Decimal"));
            SaleTable.Columns.Add("BalancePrice", Type.GetType("System.Decimal"));
            SaleTable.Columns.Add("MarketPlaceDiscount", Type.GetType("System.Decimal"));
            SaleTable.Columns.Add("Quantity", Type.GetType("System.Decimal"));
            SaleTable.Columns.Add("Amount", Type.GetType("System.Decimal"));
            SaleTable.Columns.Add("BuisnessMan", Type.GetType("System.String"));
            SaleTable.Columns.Add("SpecPrice", Type.GetType("System.Boolean"));
        }

        public PosQuickSpeakFor(FormConsoleBase parentForm, Form mdiParent)
        {
            InitializeComponent();

            // The previous-bill and manual-ID labels start empty, before any step that could
            // throw.
            lblPrevBillNo.Text = "";
            lblManualIDValue.Text = "";
            DevExpress.Utils.WaitDialogForm waitDlg = null;
            try
            {
                _MdiParent = mdiParent;

                // Loads the POS captions before the first GetCaption call below.
                LoadCaptionsProperty(ModuleName);

                waitDlg = new WaitDialogForm(GetCaption("LoadingData"));

                gridView1.OptionsView.ColumnAutoWidth = true;

                // parentForm must be a Regent.Windows.MainConsole, or this cast throws and setup
                // drops into the catch below.
                regentGeneric = ((Regent.Windows.MainConsole)parentForm).wsGeneric;
                regentModule = new WebServiceRegentModule();
                gridView1.CellValueChanged += new CellValueChangedEventHandler(gridView1_CellValueChanged);

                // MainConsole is assigned before the header labels read its globalRegent values.
                MainConsole = parentForm; 
                lblShopID.Text = MainConsole.globalRegent.ShopID;
                lblShopName.Text = MainConsole.globalRegent.ShopName;
                lblUserID.Text = MainConsole.globalRegent.UserName;
                lblBanci.Text = MainConsole.globalRegent.UserShift;
                lblDate.Text = MainConsole.globalRegent.ShopDate;

                waitDlg.Caption = GetCaption("InitControls");

                ControlName();
                // Both speak-for tables and the sale table exist before the grid is bound, and the
                // grid is bound before the BuisnessMan column is looked up.
                SetSpeakForDataSet();
                NewDataTable();
                dataGridViewRegent1.DataSource = SaleTable;

                // 营业员
                DevExpress.XtraGrid.Columns.GridColumn gridColumn = this.gridView1.Columns.ColumnByFieldName("BuisnessMan");
                DevExpress.XtraEditors.Repository.RepositoryItemComboBox box = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
                gridColumn.ColumnEdit = box;
                // Each combo item reads "id：name", joined by a full-width colon; a null list
                // leaves the combo with no items.
                Regent.Generic.WsRegentModule.SalesMan[] mans = this.dictionary.GetSalesManListByCustomer(this.lblShopID.Text);

                if (mans != null)
                {
                    foreach (Regent.Generic.WsRegentModule.SalesMan man in mans)
                    {
                        box.Items.Add(man.SalesManId + "：" + man.SalesManName);
                    }
                }


                waitDlg.Caption = GetCaption("LoadingButtons");
                ClearWorkTools();
                // The expand button area is cleared first and then given the speak-for button set,
                // which receives this work area.
                this[ToolsPosition.ExpandButtonArea] = new PosSpeakForButtonTools(this);

                waitDlg.Caption = GetCaption("DisplayUI");

                this.LoadWorkTools();

                // These goods-detail controls are hidden, yet BarCodeBind still writes the scanned
                // goods into them.
                this.txtGoodsID.Visible = false;
                this.comColor.Visible = false;
                this.comLong.Visible = false;
                this.comSize.Visible = false;
                this.labelRegent15.Visible = false;
                this.labelRegent16.Visible = false;
                this.labelRegent17.Visible = false;
                this.labelRegent18.Visible = false;
                this.btnOkGoods.Visible = false;
                txtBarCode.Select();
                txtQuantity.Text = "0";
                txtTotalAmount.Text = "0.00";
                this.txtBarCode.Focus();
                this.txtBarCode.Text = "";

                ((Regent.Windows.MainConsole)MainConsole).OnOpenWork += new Regent.Windows.MainConsole.OpenWorkDelegate(OnOpenWork);
            }
            catch (Exception ex)
            {
                // Any setup failure is only shown as a message, so the work area can stay open
                // with some steps not done.
                MessageBox.Show(ex.Message, GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                // Runs whether or not setup threw, so the wait dialog never stays on screen.
                if (waitDlg != null) waitDlg.Close(); waitDlg = null;
            }
        }

        //合计金额
        private void SumPrice()
        {
            // Commits the cell being edited into the DataTable, so the value just typed is
            // included in the sums.
            gridView1.PostEditor();
            SaleTable = (DataTable)dataGridViewRegent1.DataSource;
            RetailPrice = 0;
            Quantity = 0;
            for (int i = 0; i < SaleTable.Rows.Count; i++)
            {
                // For example, rows with Amount 120.00 and -80.00 and Quantity 1 and -1 give a
                // total of 40.00 and a quantity of 0.
                RetailPrice += System.Convert.ToDecimal(SaleTable.Rows[i]["Amount"].ToString().Trim());
                Quantity += System.Convert.ToInt16(SaleTable.Rows[i]["Quantity"].ToString().Trim());
            }
            txtQuantity.Text = Quantity.ToString();
            txtTotalAmount.Text = RetailPrice.ToString();
            dRetailPrice = txtTotalAmount.Text;
            // The accumulators are reset so the next pass starts from zero.
            RetailPrice = 0;
            Quantity = 0;
        }

        void gridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Ignores edits when the grid has no rows; only Amount, Quantity and Discount changes
            // do anything here.
            if (gridView1.RowCount > 0)
            {
                if (e.Column.FieldName.Equals("Amount", StringComparison.OrdinalIgnoreCase) || e.Column.FieldName.Equals("Quantity", StringComparison.OrdinalIgnoreCase))
                {
                    SumPrice();
                }
                else if (e.Column.FieldName.Equals("Discount", StringComparison.OrdinalIgnoreCase))
                {
                    // Only a discount edit on a "团购" row offers to apply the new value to the
                    // whole bill, and only after the user answers Yes.
                    if (gridView1.GetRowCellValue(e.RowHandle, "lSale").ToString().Equals("团购", StringComparison.OrdinalIgnoreCase))
                    {
                        decimal Newdiscount = GenericObject.ConvertToDecimal(gridView1.GetRowCellValue(e.RowHandle, "Discount"));
                        if (MessageBox.Show(GetCaption("IsUpdateWholeDiscount"), GetCaption("NoticeMessage"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            UpdateDiscountOfWhole(Newdiscount);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes just the amount total, converting each Amount through GenericObject; unlike
        /// SumPrice, it leaves the quantity box and dRetailPrice untouched.
        /// </summary>
        private void GetAmount()
        {
            decimal am = 0;
            gridView1.PostEditor();
            SaleTable = (DataTable)dataGridViewRegent1.DataSource;
            for (int x = 0; x < SaleTable.Rows.Count; x++)
            {
                am += GenericObject.ConvertToDecimal(SaleTable.Rows[x]["Amount"]);
            }
            txtTotalAmount.Text = am.ToString();
        }

        /// <summary>
        /// 取得明细的VIP折扣
        /// </summary>
        /// <param name="dr">明细DataRow</param>
        /// <returns>折扣</returns>
        private decimal GetVipDiscount(DataRow dr)
        {
            decimal retVal;
            decimal newDiscount;

            // Read from the row, so SpecPrice must be set before this is called, as BarCodeBind
            // does.
            bool specPrice = GenericObject.ConvertToBoolean(dr["SpecPrice"]);

            //会员卡号为空则全返回1
            //如果售价为指定售价，也返回1  且折上折也不打折
            if (lblVIPCode.Trim() == "")
                retVal = 1;
            else if (specPrice)
                retVal = 1;
            else
            {
                retVal = regentModule.GetVipDiscount2
                    (
                        Regent.Generic.GlobalRegent.VipMode
                        , MainConsole.globalRegent.ShopID
                        , this.lblVIPCode
                        , dr["GoodsId"].ToString()
                        , dr["ColorId"].ToString()
                        , dr["GoodsLong"].ToString()
                        , dr["GoodsSize"].ToString()
                    );
                //计算折上折
                if (_DiscountInDiscount != 1)
                {
                    // For example, a VIP discount of 0.9 and a discount-on-discount of 0.95 give a
                    // candidate of 0.855.
                    newDiscount = retVal * _DiscountInDiscount;

                    // If the user's discount right rejects the combined value, the plain VIP
                    // discount is kept.
                    if (CheckRightDiscount(newDiscount, dr["GoodsId"].ToString(), new BaseContainerValidateEditorEventArgs(null), true))
                        retVal = newDiscount;
                }

                // The options-based digit rounding is applied only on the VIP path; the two early
                // cases stay exactly 1.
                retVal = Convert.ToDecimal(GetDiscountDigitByOptions(retVal));
            }

            return retVal;
        }

        #region 语音配货临时表
        //客户分配表
        private DataTable CreateCustomerDataTable()
        {
            // Every column, Quantity included, is a string, so anything reading these tables must
            // convert the values itself.
            DataTable dataTable = new DataTable("Customer");
            dataTable.Columns.Add("ID", typeof(string));
            dataTable.Columns.Add("Customer_ID", typeof(string));
            dataTable.Columns.Add("Abbrev", typeof(string));
            dataTable.Columns.Add("Goods_No", typeof(string));
            dataTable.Columns.Add("ColorID", typeof(string));
            dataTable.Columns.Add("Long", typeof(string));
            dataTable.Columns.Add("Size", typeof(string));
            dataTable.Columns.Add("Quantity", typeof(string));

            return dataTable;
        }
        //仓库分配表
        private DataTable CreateWarehouseDataTable()
        {
            DataTable dataTable = new DataTable("Warehouse");
            dataTable.Columns.Add("ID", typeof(string));
            dataTable.Columns.Add("Warehouse_No", typeof(string));
            dataTable.Columns.Add("Warehouse_Na", typeof(string));
            dataTable.Columns.Add("Goods_No", typeof(string));
            dataTable.Columns.Add("ColorID", typeof(string));
            dataTable.Columns.Add("Long", typeof(string));
            dataTable.Columns.Add("Size", typeof(string));
            dataTable.Columns.Add("Quantity", typeof(string));
            return dataTable;
        }
        //设置语音配货表
        private void SetSpeakForDataSet()
        {
            // Creates a fresh DataSet holding two empty tables, Customer added first and Warehouse
            // second.
            DataTable dataTableCustomer = null;
            DataTable dataTableWarehouse = null;

            _DsSpeakFor = new DataSet();
            dataTableCustomer = CreateCustomerDataTable();
            dataTableWarehouse = CreateWarehouseDataTable();

            _DsSpeakFor.Tables.Add(dataTableCustomer);
            _DsSpeakFor.Tables.Add(dataTableWarehouse);
        }
        #endregion

        /// <summary>
        /// Gift statuses give 0. Any other status asks the service for the settlement price, and a
        /// result of -1 falls back to RetailPriceUP times MarketPlaceDiscount, so
        /// MarketPlaceDiscount must already be set on the row.
        /// </summary>
        public static decimal GetBalancePrice(DataRow dr, string customerID, string status)
        {
            decimal balancePriceUP = 0;

            if (status != "赠送" && status != "赠送退货")
            {
                balancePriceUP = regentGeneric.GetBalancePriceByRetail
                    (
                    customerID
                    , GenericObject.ConvertToString(dr["GoodsId"])
                    , GenericObject.ConvertToString(dr["ColorId"])
                    , GenericObject.ConvertToString(dr["GoodsLong"])
                    , GenericObject.ConvertToString(dr["GoodsSize"])
                    );

                if (balancePriceUP == -1)
                {
                    // For example, a RetailPriceUP of 200 and a MarketPlaceDiscount of 0.85 give
                    // 170.
                    balancePriceUP = GenericObject.ConvertToDecimal(dr["RetailPriceUP"]) * GenericObject.ConvertToDecimal(dr["MarketPlaceDiscount"]);
                }
            }

            // Rounded to four places with midpoint away from zero, so 170.12345 becomes 170.1235.
            balancePriceUP = Math.Round(balancePriceUP, 4, MidpointRounding.AwayFromZero);

            return balancePriceUP;
        }

        /// <summary>
        /// Adds one row for the barcode in txtBarCode, or returns early after a message or dialog
        /// without adding anything. On success it refreshes the totals, focuses the new row and
        /// clears the entry controls.
        /// </summary>
        private void BarCodeBind()
        {
            // Defaults to one unit per scan; only the order dialog's OK result changes it.
            int quantity = 1;
            // A new GUID per scan becomes the row ID and is passed to the order dialog, so the
            // distribution entries can be tied back to this row.
            string StockListNo = Guid.NewGuid().ToString();

            //如果本地系统报错，有可能已经报离线了，断开后eip已经连接上了，此时设置下就可以继续了
            if (!Regent.Generic.GenericObject.IsOffline)
            {
                // The connection is re-checked only while online, so a failed check switches to
                // offline mode here.
                Regent.Generic.GenericObject.IsOffline = !regentGeneric.CanConnected();
            }
            String barcode = Regent.Common.Utility.GetBarcodeByOption(this.txtBarCode.Text.Trim());
            Regent.Generic.WsRegentGeneric.Goods2 goodsObj = regentGeneric.GetGoods2ByBarcode2(barcode, this.lblShopID.Text.Trim());

            // The stopped-size check needs the remote business calls, so it is skipped while
            // offline.
            if (!Regent.Generic.GenericObject.IsOffline)
            {
                //判断试用是否已经停用且停用期间售货
                string sizeClass = Torvoza.Eip.BusinessCommon.GetSizeClassByGoodsNo(goodsObj.GoodsId);
                if (Torvoza.Eip.BusinessCommon.CheckGoodsSizeCancelBySize(goodsObj.GoodsId, goodsObj.ColorId, goodsObj.GoodsLong, goodsObj.GoodsSize, sizeClass))
                {
                    System.Windows.Forms.MessageBox.Show("该货品尺码已停用", GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
            }
            
            // A positive ReturnID from the lookup above means the barcode resolved to goods;
            // otherwise the else branch reports an unknown barcode.
            if (regentGeneric.ReturnID > 0)
            {
                //语音定购
                if (this.lablSale.Text.Trim() == "定购")
                {
                    // The dialog receives the current speak-for DataSet, the goods' identity, the
                    // shop context, the row GUID and the unit price.
                    PosStockDistributed psd = new PosStockDistributed(_DsSpeakFor, barcode, goodsObj.GoodsId, goodsObj.ColorId, goodsObj.GoodsLong, goodsObj.GoodsSize, MainConsole.globalRegent, StockListNo, goodsObj.UnitPrice);
                    DialogResult dr = psd.ShowDialog();
                    if (dr == DialogResult.OK)
                    {
                        // On OK, the dialog's DataSet, quantity and remark replace the current
                        // ones before the row is built.
                        _DsSpeakFor = psd.ReturnDataSet;
                        quantity = psd.ReturnQuantity;
                        this.txtPosRemark.Text = psd.PosRemark;
                    }
                    else if (dr == DialogResult.No)
                    {
                        // A No result closes the main console and reopens the POS module through
                        // the event, abandoning this scan.
                        this.MainConsole.Close();
                        EventManager.OnOpenFormByTreeNodeTextEvent(ModuleName, false);
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
                else if (this.lablSale.Text == "团购" || this.lablSale.Text == "销售" || this.lablSale.Text == "内购" || this.lablSale.Text == "赠送")
                {
                    #region 判断库存
                    // Stock is checked only when negative stock is not allowed, and only for the
                    // four outbound sale types named above.
                    if (!IsAllowMinusStock())
                    {
                        string msg = "";

                        string goodsID = goodsObj.GoodsId.ToString().Trim();
                        string varityID = goodsObj.ColorId.ToString().Trim();
                        string long1 = goodsObj.GoodsLong.ToString();
                        string size = goodsObj.GoodsSize.ToString();
                        string sizeFieldName = regentGeneric.GetSizeFieldName(goodsID, size);

                        // This ReturnID comes from the size field lookup just before it.
                        if (regentGeneric.ReturnID <= 0)
                        {
                            msg = this.GetCaption("SizeIsWrong");
                        }

                        // Usable stock is looked up by the size field name, not by the size text.
                        int usableQty = regentModule.GetCustomerUsableStockQuantityByCustomerID(this.lblShopID.Text, goodsID, varityID, long1, sizeFieldName);
                        if (usableQty <= 0)
                        {
                            msg = this.GetCaption("NotAllowMinusStock") + usableQty;
                        }

                        //判断当前帐单的库存
                        int sumQty = 0;
                        // Adds up the quantities already on this bill for the same goods, colour,
                        // length and size. Wrapping both the list and the value in commas means
                        // only an exact type such as ",团购," matches, not part of a longer name.
                        for (int i = 0; i < this.gridView1.RowCount; i++)
                        {
                            if (this.gridView1.GetRowCellValue(i, "GoodsId").ToString() == goodsID
                                && this.gridView1.GetRowCellValue(i, "ColorId").ToString() == varityID
                                && this.gridView1.GetRowCellValue(i, "GoodsLong").ToString() == long1
                                && this.gridView1.GetRowCellValue(i, "GoodsSize").ToString() == size
                                && (",团购,销售,内购,赠送,".IndexOf("," + this.gridView1.GetRowCellValue(i, "lSale").ToString().Trim() + ",") != -1))
                            {
                                sumQty += Convert.ToInt32(this.gridView1.GetRowCellValue(i, "Quantity"));
                            }
                        }

                        //判断销售未上传单据的库存
                        int localQty=0;
                        // Adds the quantity held in local bills that have not yet been uploaded.
                        localQty = _LocalCheck.GetLocalCheckQuantity(this.lblShopID.Text, goodsID, varityID, long1, size);

                        // The scan is blocked when bill plus local quantity plus the scanned unit
                        // exceeds usable stock. For example, usable 5 with 3 on the bill and 2
                        // pending gives 5 < 6, so the scan is blocked.
                        if (usableQty < sumQty+localQty+quantity)
                        {
                            msg = this.GetCaption("NotAllowMinusStock") + usableQty + " " + GetCaption("ThisBill") + sumQty;
                        }
                        // If any of the checks above set a message, the scan stops here and no row
                        // is added.
                        if (msg != "")
                        {
                            MessageBox.Show(msg, this.GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }
                    #endregion

                }
                this.txtGoodsID.Text = goodsObj.GoodsId.ToString().Trim();
                this.comColor.Text = goodsObj.ColorName.ToString().Trim();
                this.comLong.Text = goodsObj.GoodsLong.ToString();
                this.comSize.Text = goodsObj.GoodsSize.ToString();
                SaleTable = (DataTable)dataGridViewRegent1.DataSource;
                DataRow row = SaleTable.NewRow();
                // Used when an order is split to tell the undistributed part of this row apart.
                row["ID"] = StockListNo; //用于定购时拆分未配部分的区分
                row["lSale"] = this.lablSale.Text.ToString().Trim();
                curSaleType = this.lablSale.Text.ToString().Trim();

                row["Barcode"] = goodsObj.Barcode.ToString().Trim();
                row["GoodsId"] = goodsObj.GoodsId.ToString().Trim();
                row["GoodsName"] = goodsObj.GoodsName.ToString().Trim();
                row["ColorId"] = goodsObj.ColorId.ToString().Trim();
                row["ColorName"] = goodsObj.ColorName.ToString().Trim();
                row["GoodsLong"] = goodsObj.GoodsLong.ToString();
                row["GoodsSize"] = goodsObj.GoodsSize.ToString();
                // Unit and retail prices are stored rounded to two places, with midpoint away from
                // zero.
                row["UnitPrice"] = Math.Round(goodsObj.UnitPrice, 2, MidpointRounding.AwayFromZero);
                row["RetailPrice"] = Math.Round( goodsObj.RetailPrice, 2, MidpointRounding.AwayFromZero); 
                row["SpecPrice"] = goodsObj.SpecPrice;
                //获取VIP折扣仅仅VIP折扣，还未计算业务折
                decimal discount = GetVipDiscount(row);

                // With a bill-wide group discount set, a "团购" scan uses it instead of the VIP
                // discount.
                if (curSaleType == "团购" && _NewDiscountOfWhole != -1)
                    discount = _NewDiscountOfWhole;

                // The discounted price is rounded by the price options; for example, 299.00 times
                // 0.9 gives 269.10.
                row["RetailPriceUP"] = GetDiscountPriceByOptions(goodsObj.RetailPrice * discount);

                // A gift row is fixed at one unit with zero discount, price and amount, even if
                // the dialog returned a quantity.
                if (curSaleType == "赠送")
                {
                    row["Quantity"] = 1;
                    row["Discount"] = 0;
                    row["RetailPriceUP"] = 0;
                    row["Amount"] = 0;
                }
                else if (IsReturnGood(curSaleType))
                {
                    // A return row is always -1 unit. A gift return is zeroed; any other return
                    // gets a negative amount built as text, so a price of 269.10 is stored as
                    // "-269.10" and parsed by the decimal column.
                    row["Quantity"] = -1;
                    if (curSaleType == "赠送退货")
                    {
                        row["Discount"] = 0;
                        row["RetailPriceUP"] = 0;
                        row["Amount"] = 0;
                    }
                    else
                    {
                        row["Discount"] = discount;
                        row["Amount"] = "-" + (Math.Round(GenericObject.ConvertToDecimal(row["RetailPriceUP"]), 2, MidpointRounding.AwayFromZero).ToString());
                    }

                }
                else
                {
                    row["Discount"] = discount;
                    // The quantity is 1 for a normal scan, or the one from the order dialog.
                    row["Quantity"] = quantity;
                    // Amount is the discounted price times quantity, rounded to two places; for
                    // example, 269.10 times 2 gives 538.20.
                    row["Amount"] = Math.Round(GenericObject.ConvertToDecimal(row["RetailPriceUP"]) * quantity, 2, MidpointRounding.AwayFromZero);
                }
                row["BuisnessMan"] = this.lblBuisnessMan.Text;

                //获取活动折扣
                string goodsNo = goodsObj.GoodsId.ToString().Trim();
                string shopID = this.lblShopID.Text.Trim();
                // Throws when the service call fails, so the scan ends without adding the row and
                // the exception goes to the caller.
                row["MarketPlaceDiscount"] = GetMarketPlaceDiscount(goodsNo, shopID, goodsObj.Reserve1, goodsObj.Brand);
                //获取实际结算价
                row["BalancePrice"] = GetBalancePrice(row, MainConsole.globalRegent.ShopID,curSaleType);

                SaleTable.Rows.Add(row);
                dataGridViewRegent1.DataSource = SaleTable;
                this.txtBarCode.Text = "";
                RetailPrice = 0;
                Quantity = 0;
                // Recomputes the totals in the same way as SumPrice, but without posting a pending
                // grid edit first.
                for (int i = 0; i < SaleTable.Rows.Count; i++)
                {
                    RetailPrice += System.Convert.ToDecimal(SaleTable.Rows[i]["Amount"].ToString().Trim());
                    Quantity += System.Convert.ToInt16(SaleTable.Rows[i]["Quantity"].ToString().Trim());
                }
                this.txtQuantity.Text = Quantity.ToString();
                this.txtTotalAmount.Text = RetailPrice.ToString();
                dRetailPrice = txtTotalAmount.Text;
                // 新行显示
                gridView1.FocusedRowHandle = SaleTable.Rows.Count - 1;

                gridView1.BestFitColumns();

                this.ClearControl();
            }
            else
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NoIsBarcode"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.txtBarCode.Text = "";
            }
        }

        /// <summary>
        /// 判断货品是否停用
        /// </summary>
        /// <param name="goods_no"></param>
        /// <param name="sizeFieldName"></param>
        /// <returns>true：停用   false：没有停用</returns>
        private bool CheckGoodsSizeCancel(string goods_no, string colorId, string goodsLong, string sizeFieldName)
        {
            if (string.IsNullOrWhiteSpace(goods_no) || string.IsNullOrWhiteSpace(colorId) || string.IsNullOrWhiteSpace(goodsLong))
            {
                return false;
            }

            if (Regent.Generic.GenericObject.IsOffline)
            {
                return false;
            }

            DataRow goodsSizeCancelDr = GetGoodsSizeCancelDetail(goods_no, colorId, goodsLong);

            if (goodsSizeCancelDr == null)
            {
                return false;
            }

            if (!goodsSizeCancelDr.Table.Columns.Contains(sizeFieldName))
            {
                return false;
            }

            if (Regent.Generic.GenericObject.ConvertToInt(goodsSizeCancelDr[sizeFieldName]) == 1)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 获得货品的停用信息
        /// </summary>
        /// <param name="goods_no"></param>
        /// <param name="colorId"></param>
        /// <param name="goodsLong"></param>
        /// <returns></returns>
        private DataRow GetGoodsSizeCancelDetail(string goods_no, string colorId, string goodsLong)
        {
            if (string.IsNullOrWhiteSpace(goods_no) || string.IsNullOrWhiteSpace(colorId) || string.IsNullOrWhiteSpace(goodsLong))
            {
                return null;
            }

            // Single quotes in the keys are doubled before being placed into the filter text, and
            // only the first matching row is returned.
            DataTable table = Torvoza.Fgs.Agent.Generic.GetTableData("GoodsSizeCancelDetail", "*", string.Format(" AND Goods_No = '{0}' AND ColorID='{1}' AND Long='{2}'", goods_no.Replace("'", "''"), colorId.Replace("'", "''"), goodsLong.Replace("'", "''"))).Tables[0];
            if (!(table.Rows.Count > 0))
            {
                return null;
            }

            return table.Rows[0];
        }

        /// <summary>
        /// A ReturnID other than 1 throws with the service's message, or with the caption text when
        /// that message is blank.
        /// </summary>
        private decimal GetMarketPlaceDiscount(string goodsId, string customerId, string categoryDiscount, string brand)
        {
            decimal retVal = regentGeneric.GetMarketPlaceDiscount(goodsId, customerId, categoryDiscount, brand);

            if (regentGeneric.ReturnID != 1)
            {
                string msg = regentGeneric.ReturnMessage;
                if (msg.Trim() == "")
                    msg = GetCaption("GetMarketPlaceDiscountError");

                throw new Exception(msg);
            }

            return retVal;
        }

    }
}
