using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Regent.Windows;

namespace Dorvitec.PosQuickSpeakFor
{
    partial class PosQuickSpeakFor
    {
        #region 组件设计器生成的代码

        /// <summary>
        /// 创建工作区的全部控件：上方为店铺/用户信息、销售类型和条码(货号)输入行，
        /// 中间为销售明细网格，下方为合计、备注、快捷键标签和链接；并挂接各事件。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.panelRegent2 = new PanelRegent();
            this.labelRegent1 = new LabelRegent();
            this.lblShopID = new LabelRegent();
            this.labelRegent2 = new LabelRegent();
            this.lblShopName = new LabelRegent();
            this.labelRegent5 = new LabelRegent();
            this.lblUserID = new LabelRegent();
            this.labelRegent7 = new LabelRegent();
            this.lblBanci = new LabelRegent();
            this.labelRegent9 = new LabelRegent();
            this.lblDate = new LabelRegent();
            this.lblNow = new LabelRegent();
            this.panelRegent4 = new PanelRegent();
            this.labelRegent14 = new LabelRegent();
            this.lablSale = new LabelRegent();
            this.labelRegent11 = new LabelRegent();
            this.txtBarCode = new TextBoxRegent();
            this.btnOkBarcode = new ButtonRegent();
            this.labelRegent15 = new LabelRegent();
            this.txtGoodsID = new TextBoxRegent();
            this.labelRegent16 = new LabelRegent();
            this.comColor = new ComboBoxEdit();
            this.labelRegent17 = new LabelRegent();
            this.comLong = new ComboBoxEdit();
            this.labelRegent18 = new LabelRegent();
            this.comSize = new ComboBoxEdit();
            this.btnOkGoods = new ButtonRegent();
            this.labelRegent3 = new LabelRegent();
            this.txtSalesman = new TextBoxRegent();
            this.lblBuisnessMan = new Label();
            this.lblVIP = new LabelRegent();
            this.labVIP = new LabelRegent();
            this.lblManualIDCaption = new LabelRegent();
            this.lblManualIDValue = new LabelRegent();
            this.lblPrevBillNo = new LabelRegent();
            this.labelRegent6 = new LabelRegent();
            this.panelRegent1 = new PanelRegent();
            this.dataGridViewRegent1 = new DataGridViewRegent();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panelRegent3 = new PanelRegent();
            this.labelRegent12 = new LabelRegent();
            this.txtQuantity = new TextBoxRegent();
            this.labelRegent13 = new LabelRegent();
            this.txtTotalAmount = new TextBoxRegent();
            this.lblPosRemark = new LabelRegent();
            this.txtPosRemark = new MemoExEdit();
            this.labelRegent8 = new LabelRegent();
            this.labFkes = new LabelRegent();
            this.lblCtrl0 = new LabelRegent();
            this.lblCtrlM = new LabelRegent();
            this.lblCtrl1 = new LabelRegent();
            this.lblSetFocusDisPrice = new LabelRegent();
            this.lnkKeyboard = new LinkLabel();
            this.lblReportList = new LinkLabel();
            this.lblAdminClose = new LabelRegent();
            this.timerDisplayTime = new Timer(this.components);
            this.timerDownload = new Timer(this.components);
            this.timerUpLoad = new Timer(this.components);
            this.timerCheckOffline = new Timer(this.components);
            this.panelRegent2.SuspendLayout();
            this.panelRegent4.SuspendLayout();
            this.panelRegent1.SuspendLayout();
            ((ISupportInitialize)(this.dataGridViewRegent1)).BeginInit();
            ((ISupportInitialize)(this.gridView1)).BeginInit();
            this.panelRegent3.SuspendLayout();
            this.SuspendLayout();
            // panelRegent2
            this.panelRegent2.Controls.Add(this.labelRegent1);
            this.panelRegent2.Controls.Add(this.lblShopID);
            this.panelRegent2.Controls.Add(this.labelRegent2);
            this.panelRegent2.Controls.Add(this.lblShopName);
            this.panelRegent2.Controls.Add(this.labelRegent5);
            this.panelRegent2.Controls.Add(this.lblUserID);
            this.panelRegent2.Controls.Add(this.labelRegent7);
            this.panelRegent2.Controls.Add(this.lblBanci);
            this.panelRegent2.Controls.Add(this.labelRegent9);
            this.panelRegent2.Controls.Add(this.lblDate);
            this.panelRegent2.Controls.Add(this.lblNow);
            this.panelRegent2.Controls.Add(this.panelRegent4);
            this.panelRegent2.Controls.Add(this.labelRegent11);
            this.panelRegent2.Controls.Add(this.txtBarCode);
            this.panelRegent2.Controls.Add(this.btnOkBarcode);
            this.panelRegent2.Controls.Add(this.labelRegent15);
            this.panelRegent2.Controls.Add(this.txtGoodsID);
            this.panelRegent2.Controls.Add(this.labelRegent16);
            this.panelRegent2.Controls.Add(this.comColor);
            this.panelRegent2.Controls.Add(this.labelRegent17);
            this.panelRegent2.Controls.Add(this.comLong);
            this.panelRegent2.Controls.Add(this.labelRegent18);
            this.panelRegent2.Controls.Add(this.comSize);
            this.panelRegent2.Controls.Add(this.btnOkGoods);
            this.panelRegent2.Controls.Add(this.labelRegent3);
            this.panelRegent2.Controls.Add(this.txtSalesman);
            this.panelRegent2.Controls.Add(this.lblBuisnessMan);
            this.panelRegent2.Controls.Add(this.lblVIP);
            this.panelRegent2.Controls.Add(this.labVIP);
            this.panelRegent2.Controls.Add(this.lblManualIDCaption);
            this.panelRegent2.Controls.Add(this.lblManualIDValue);
            this.panelRegent2.Controls.Add(this.lblPrevBillNo);
            this.panelRegent2.Controls.Add(this.labelRegent6);
            this.panelRegent2.Dock = DockStyle.Top;
            this.panelRegent2.Name = "panelRegent2";
            this.panelRegent2.Size = new Size(900, 100);
            this.panelRegent2.TabIndex = 0;
            // labelRegent1
            this.labelRegent1.AutoSize = true;
            this.labelRegent1.Location = new Point(8, 8);
            this.labelRegent1.Name = "labelRegent1";
            this.labelRegent1.Text = "店铺编号：";
            // lblShopID
            this.lblShopID.AutoSize = true;
            this.lblShopID.Location = new Point(76, 8);
            this.lblShopID.Name = "lblShopID";
            // labelRegent2
            this.labelRegent2.AutoSize = true;
            this.labelRegent2.Location = new Point(160, 8);
            this.labelRegent2.Name = "labelRegent2";
            this.labelRegent2.Text = "店铺名称：";
            // lblShopName
            this.lblShopName.AutoSize = true;
            this.lblShopName.Location = new Point(228, 8);
            this.lblShopName.Name = "lblShopName";
            // labelRegent5
            this.labelRegent5.AutoSize = true;
            this.labelRegent5.Location = new Point(380, 8);
            this.labelRegent5.Name = "labelRegent5";
            this.labelRegent5.Text = "收银员：";
            // lblUserID
            this.lblUserID.AutoSize = true;
            this.lblUserID.Location = new Point(436, 8);
            this.lblUserID.Name = "lblUserID";
            // labelRegent7
            this.labelRegent7.AutoSize = true;
            this.labelRegent7.Location = new Point(520, 8);
            this.labelRegent7.Name = "labelRegent7";
            this.labelRegent7.Text = "班次：";
            // lblBanci
            this.lblBanci.AutoSize = true;
            this.lblBanci.Location = new Point(564, 8);
            this.lblBanci.Name = "lblBanci";
            // labelRegent9
            this.labelRegent9.AutoSize = true;
            this.labelRegent9.Location = new Point(620, 8);
            this.labelRegent9.Name = "labelRegent9";
            this.labelRegent9.Text = "营业日期：";
            // lblDate
            this.lblDate.AutoSize = true;
            this.lblDate.Location = new Point(688, 8);
            this.lblDate.Name = "lblDate";
            // lblNow
            this.lblNow.AutoSize = true;
            this.lblNow.Location = new Point(776, 8);
            this.lblNow.Name = "lblNow";
            // panelRegent4
            this.panelRegent4.BorderStyle = BorderStyle.FixedSingle;
            this.panelRegent4.Controls.Add(this.labelRegent14);
            this.panelRegent4.Controls.Add(this.lablSale);
            this.panelRegent4.Location = new Point(8, 30);
            this.panelRegent4.Name = "panelRegent4";
            this.panelRegent4.Size = new Size(140, 62);
            this.panelRegent4.TabIndex = 31;
            this.panelRegent4.Click += new System.EventHandler(this.panelRegent4_Click);
            this.panelRegent4.DoubleClick += new System.EventHandler(this.panelRegent4_DoubleClick);
            // labelRegent14
            this.labelRegent14.AutoSize = true;
            this.labelRegent14.Location = new Point(4, 4);
            this.labelRegent14.Name = "labelRegent14";
            this.labelRegent14.Text = "销售类型(F12)";
            this.labelRegent14.Click += new System.EventHandler(this.labelRegent14_Click);
            this.labelRegent14.DoubleClick += new System.EventHandler(this.labelRegent14_DoubleClick);
            // lablSale
            this.lablSale.AutoSize = true;
            this.lablSale.Font = new Font("Tahoma", 15F, FontStyle.Bold);
            this.lablSale.ForeColor = Color.Red;
            this.lablSale.Location = new Point(4, 26);
            this.lablSale.Name = "lablSale";
            this.lablSale.Text = "定购";
            this.lablSale.Click += new System.EventHandler(this.lablSale_Click);
            this.lablSale.DoubleClick += new System.EventHandler(this.lablSale_DoubleClick);
            // labelRegent11
            this.labelRegent11.AutoSize = true;
            this.labelRegent11.Location = new Point(160, 40);
            this.labelRegent11.Name = "labelRegent11";
            this.labelRegent11.Text = "条码：";
            // txtBarCode
            this.txtBarCode.Location = new Point(204, 37);
            this.txtBarCode.Name = "txtBarCode";
            this.txtBarCode.Size = new Size(240, 21);
            this.txtBarCode.TabIndex = 0;
            this.txtBarCode.KeyDown += new KeyEventHandler(this.txtBarCode_KeyDown);
            this.txtBarCode.KeyPress += new KeyPressEventHandler(this.txtBarCode_KeyPress);
            // btnOkBarcode
            this.btnOkBarcode.ButtonName = "";
            this.btnOkBarcode.Location = new Point(450, 35);
            this.btnOkBarcode.Name = "btnOkBarcode";
            this.btnOkBarcode.Size = new Size(60, 25);
            this.btnOkBarcode.TabIndex = 1;
            this.btnOkBarcode.Text = "确定";
            this.btnOkBarcode.Click += new System.EventHandler(this.btnOkBarcode_Click);
            // labelRegent15
            this.labelRegent15.AutoSize = true;
            this.labelRegent15.Location = new Point(160, 40);
            this.labelRegent15.Name = "labelRegent15";
            this.labelRegent15.Text = "货号：";
            // txtGoodsID
            this.txtGoodsID.Location = new Point(204, 37);
            this.txtGoodsID.Name = "txtGoodsID";
            this.txtGoodsID.Size = new Size(120, 21);
            this.txtGoodsID.TabIndex = 2;
            this.txtGoodsID.KeyDown += new KeyEventHandler(this.txtGoodsID_KeyDown);
            this.txtGoodsID.KeyPress += new KeyPressEventHandler(this.txtGoodsID_KeyPress);
            this.txtGoodsID.Validating += new CancelEventHandler(this.txtGoodsID_Validating);
            // labelRegent16
            this.labelRegent16.AutoSize = true;
            this.labelRegent16.Location = new Point(332, 40);
            this.labelRegent16.Name = "labelRegent16";
            this.labelRegent16.Text = "颜色：";
            // comColor
            this.comColor.EnterMoveNextControl = true;
            this.comColor.Location = new Point(376, 37);
            this.comColor.Name = "comColor";
            this.comColor.Size = new Size(120, 21);
            this.comColor.TabIndex = 3;
            this.comColor.KeyPress += new KeyPressEventHandler(this.comColor_KeyPress);
            this.comColor.Validating += new CancelEventHandler(this.comColor_Validating);
            // labelRegent17
            this.labelRegent17.AutoSize = true;
            this.labelRegent17.Location = new Point(504, 40);
            this.labelRegent17.Name = "labelRegent17";
            this.labelRegent17.Text = "长度：";
            // comLong
            this.comLong.EnterMoveNextControl = true;
            this.comLong.Location = new Point(548, 37);
            this.comLong.Name = "comLong";
            this.comLong.Size = new Size(70, 21);
            this.comLong.TabIndex = 4;
            this.comLong.KeyPress += new KeyPressEventHandler(this.comLong_KeyPress);
            this.comLong.Validating += new CancelEventHandler(this.comLong_Validating);
            // labelRegent18
            this.labelRegent18.AutoSize = true;
            this.labelRegent18.Location = new Point(626, 40);
            this.labelRegent18.Name = "labelRegent18";
            this.labelRegent18.Text = "尺码：";
            // comSize
            this.comSize.EnterMoveNextControl = true;
            this.comSize.Location = new Point(670, 37);
            this.comSize.Name = "comSize";
            this.comSize.Size = new Size(90, 21);
            this.comSize.TabIndex = 5;
            this.comSize.KeyPress += new KeyPressEventHandler(this.comSize_KeyPress);
            this.comSize.Validating += new CancelEventHandler(this.comSize_Validating);
            // btnOkGoods
            this.btnOkGoods.ButtonName = "";
            this.btnOkGoods.Location = new Point(768, 35);
            this.btnOkGoods.Name = "btnOkGoods";
            this.btnOkGoods.Size = new Size(60, 25);
            this.btnOkGoods.TabIndex = 6;
            this.btnOkGoods.Text = "确定";
            // labelRegent3
            this.labelRegent3.AutoSize = true;
            this.labelRegent3.Location = new Point(160, 72);
            this.labelRegent3.Name = "labelRegent3";
            this.labelRegent3.Text = "营业员：";
            // txtSalesman
            this.txtSalesman.Location = new Point(216, 69);
            this.txtSalesman.Name = "txtSalesman";
            this.txtSalesman.Size = new Size(100, 21);
            this.txtSalesman.TabIndex = 7;
            this.txtSalesman.KeyDown += new KeyEventHandler(this.txtSalesman_KeyDown);
            this.txtSalesman.Validating += new CancelEventHandler(this.txtSalesman_Validating);
            // lblBuisnessMan
            this.lblBuisnessMan.Location = new Point(322, 72);
            this.lblBuisnessMan.Name = "lblBuisnessMan";
            this.lblBuisnessMan.Size = new Size(130, 16);
            // lblVIP
            this.lblVIP.AutoSize = true;
            this.lblVIP.ForeColor = Color.Blue;
            this.lblVIP.Location = new Point(460, 72);
            this.lblVIP.Name = "lblVIP";
            this.lblVIP.Text = "会员卡：";
            this.lblVIP.Visible = false;
            // labVIP
            this.labVIP.AutoSize = true;
            this.labVIP.Location = new Point(524, 72);
            this.labVIP.Name = "labVIP";
            this.labVIP.Text = "1";
            // lblManualIDCaption
            this.lblManualIDCaption.AutoSize = true;
            this.lblManualIDCaption.Location = new Point(570, 72);
            this.lblManualIDCaption.Name = "lblManualIDCaption";
            this.lblManualIDCaption.Text = "手工单号：";
            // lblManualIDValue
            this.lblManualIDValue.AutoSize = true;
            this.lblManualIDValue.Location = new Point(760, 72);
            this.lblManualIDValue.Name = "lblManualIDValue";
            // lblPrevBillNo
            this.lblPrevBillNo.AutoSize = true;
            this.lblPrevBillNo.Location = new Point(638, 72);
            this.lblPrevBillNo.Name = "lblPrevBillNo";
            // labelRegent6
            this.labelRegent6.AutoSize = true;
            this.labelRegent6.Location = new Point(840, 72);
            this.labelRegent6.Name = "labelRegent6";
            this.labelRegent6.Text = "条码";
            this.labelRegent6.Visible = false;
            // panelRegent1
            this.panelRegent1.Controls.Add(this.dataGridViewRegent1);
            this.panelRegent1.Dock = DockStyle.Fill;
            this.panelRegent1.Name = "panelRegent1";
            this.panelRegent1.Size = new Size(900, 364);
            this.panelRegent1.TabIndex = 1;
            // dataGridViewRegent1
            this.dataGridViewRegent1.Dock = DockStyle.Fill;
            this.dataGridViewRegent1.MainView = this.gridView1;
            this.dataGridViewRegent1.Name = "dataGridViewRegent1";
            this.dataGridViewRegent1.TabIndex = 0;
            this.dataGridViewRegent1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.dataGridViewRegent1.DataSourceChanged += new System.EventHandler(this.dataGridViewRegent1_DataSourceChanged);
            // gridView1
            this.gridView1.GridControl = this.dataGridViewRegent1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView1_CustomDrawCell);
            this.gridView1.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
            this.gridView1.ValidatingEditor += new DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventHandler(this.gridView1_ValidatingEditor);
            this.gridView1.Click += new System.EventHandler(this.gridView1_Click);
            this.gridView1.DoubleClick += new System.EventHandler(this.gridView1_DoubleClick);
            // panelRegent3
            this.panelRegent3.Controls.Add(this.labelRegent12);
            this.panelRegent3.Controls.Add(this.txtQuantity);
            this.panelRegent3.Controls.Add(this.labelRegent13);
            this.panelRegent3.Controls.Add(this.txtTotalAmount);
            this.panelRegent3.Controls.Add(this.lblPosRemark);
            this.panelRegent3.Controls.Add(this.txtPosRemark);
            this.panelRegent3.Controls.Add(this.labelRegent8);
            this.panelRegent3.Controls.Add(this.labFkes);
            this.panelRegent3.Controls.Add(this.lblCtrl0);
            this.panelRegent3.Controls.Add(this.lblCtrlM);
            this.panelRegent3.Controls.Add(this.lblCtrl1);
            this.panelRegent3.Controls.Add(this.lblSetFocusDisPrice);
            this.panelRegent3.Controls.Add(this.lnkKeyboard);
            this.panelRegent3.Controls.Add(this.lblReportList);
            this.panelRegent3.Controls.Add(this.lblAdminClose);
            this.panelRegent3.Dock = DockStyle.Bottom;
            this.panelRegent3.Name = "panelRegent3";
            this.panelRegent3.Size = new Size(900, 96);
            this.panelRegent3.TabIndex = 2;
            // labelRegent12
            this.labelRegent12.AutoSize = true;
            this.labelRegent12.Location = new Point(8, 10);
            this.labelRegent12.Name = "labelRegent12";
            this.labelRegent12.Text = "总数量：";
            // txtQuantity
            this.txtQuantity.Location = new Point(64, 7);
            this.txtQuantity.Name = "txtQuantity";
            this.txtQuantity.Properties.ReadOnly = true;
            this.txtQuantity.Size = new Size(90, 21);
            this.txtQuantity.TabIndex = 0;
            this.txtQuantity.TabStop = false;
            // labelRegent13
            this.labelRegent13.AutoSize = true;
            this.labelRegent13.Location = new Point(168, 10);
            this.labelRegent13.Name = "labelRegent13";
            this.labelRegent13.Text = "总金额：";
            // txtTotalAmount
            this.txtTotalAmount.Location = new Point(224, 7);
            this.txtTotalAmount.Name = "txtTotalAmount";
            this.txtTotalAmount.Properties.ReadOnly = true;
            this.txtTotalAmount.Size = new Size(120, 21);
            this.txtTotalAmount.TabIndex = 1;
            this.txtTotalAmount.TabStop = false;
            // lblPosRemark
            this.lblPosRemark.AutoSize = true;
            this.lblPosRemark.Location = new Point(360, 10);
            this.lblPosRemark.Name = "lblPosRemark";
            this.lblPosRemark.Text = "备注：";
            // txtPosRemark
            this.txtPosRemark.Location = new Point(404, 7);
            this.txtPosRemark.Name = "txtPosRemark";
            this.txtPosRemark.Size = new Size(320, 21);
            this.txtPosRemark.TabIndex = 2;
            // labelRegent8
            this.labelRegent8.AutoSize = true;
            this.labelRegent8.Location = new Point(8, 68);
            this.labelRegent8.Name = "labelRegent8";
            this.labelRegent8.Text = "F10 重打小票";
            this.labelRegent8.Click += new System.EventHandler(this.labelRegent8_Click);
            this.labelRegent8.DoubleClick += new System.EventHandler(this.labelRegent8_DoubleClick);
            // labFkes
            this.labFkes.AutoSize = true;
            this.labFkes.Location = new Point(8, 40);
            this.labFkes.Name = "labFkes";
            this.labFkes.Text = "F11 货号输入";
            this.labFkes.Click += new System.EventHandler(this.labFkes_Click);
            this.labFkes.DoubleClick += new System.EventHandler(this.labFkes_DoubleClick);
            // lblCtrl0
            this.lblCtrl0.AutoSize = true;
            this.lblCtrl0.Location = new Point(110, 68);
            this.lblCtrl0.Name = "lblCtrl0";
            this.lblCtrl0.Text = "Ctrl+0 锁屏";
            this.lblCtrl0.Click += new System.EventHandler(this.lblCtrl0_Click);
            this.lblCtrl0.DoubleClick += new System.EventHandler(this.lblCtrl0_DoubleClick);
            // lblCtrlM
            this.lblCtrlM.AutoSize = true;
            this.lblCtrlM.Location = new Point(210, 68);
            this.lblCtrlM.Name = "lblCtrlM";
            this.lblCtrlM.Text = "Ctrl+M 修改密码";
            this.lblCtrlM.Click += new System.EventHandler(this.lblCtrlM_Click);
            this.lblCtrlM.DoubleClick += new System.EventHandler(this.lblCtrlM_DoubleClick);
            // lblCtrl1
            this.lblCtrl1.AutoSize = true;
            this.lblCtrl1.Location = new Point(330, 68);
            this.lblCtrl1.Name = "lblCtrl1";
            this.lblCtrl1.Text = "Ctrl+1 货品图片";
            this.lblCtrl1.Click += new System.EventHandler(this.lblCtrl1_Click);
            // lblSetFocusDisPrice
            this.lblSetFocusDisPrice.AutoSize = true;
            this.lblSetFocusDisPrice.Location = new Point(450, 68);
            this.lblSetFocusDisPrice.Name = "lblSetFocusDisPrice";
            this.lblSetFocusDisPrice.Text = "输入实卖价";
            this.lblSetFocusDisPrice.Click += new System.EventHandler(this.lblSetFocusDisPrice_Click);
            // lnkKeyboard
            this.lnkKeyboard.AutoSize = true;
            this.lnkKeyboard.Location = new Point(560, 68);
            this.lnkKeyboard.Name = "lnkKeyboard";
            this.lnkKeyboard.TabIndex = 3;
            this.lnkKeyboard.TabStop = true;
            this.lnkKeyboard.Text = "屏幕键盘";
            this.lnkKeyboard.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkKeyboard_LinkClicked);
            this.lnkKeyboard.MouseMove += new MouseEventHandler(this.lnkKeyboard_MouseMove);
            // lblReportList
            this.lblReportList.AutoSize = true;
            this.lblReportList.Location = new Point(640, 68);
            this.lblReportList.Name = "lblReportList";
            this.lblReportList.TabIndex = 4;
            this.lblReportList.TabStop = true;
            this.lblReportList.Text = "报表";
            this.lblReportList.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lblReportList_LinkClicked);
            // lblAdminClose
            this.lblAdminClose.AutoSize = true;
            this.lblAdminClose.Location = new Point(690, 68);
            this.lblAdminClose.Name = "lblAdminClose";
            this.lblAdminClose.Text = "管理员退出";
            this.lblAdminClose.Click += new System.EventHandler(this.lblAdminClose_Click);
            // timerDisplayTime
            this.timerDisplayTime.Enabled = true;
            this.timerDisplayTime.Interval = 1000;
            this.timerDisplayTime.Tick += new System.EventHandler(this.timerDisplayTime_Tick);
            // timerDownload
            this.timerDownload.Interval = 120000;
            this.timerDownload.Tick += new System.EventHandler(this.timerDownload_Tick);
            // timerUpLoad
            this.timerUpLoad.Interval = 600000;
            this.timerUpLoad.Tick += new System.EventHandler(this.timerUpLoad_Tick);
            // timerCheckOffline
            this.timerCheckOffline.Enabled = true;
            this.timerCheckOffline.Interval = 30000;
            this.timerCheckOffline.Tick += new System.EventHandler(this.timerCheckOffline_Tick);
            // PosQuickSpeakFor
            this.Controls.Add(this.panelRegent1);
            this.Controls.Add(this.panelRegent3);
            this.Controls.Add(this.panelRegent2);
            this.Name = "PosQuickSpeakFor";
            this.Size = new Size(900, 560);
            this.Load += new System.EventHandler(this.Pos_Load);
            this.VisibleChanged += new System.EventHandler(this.Pos_VisibleChanged);
            this.panelRegent2.ResumeLayout(false);
            this.panelRegent2.PerformLayout();
            this.panelRegent4.ResumeLayout(false);
            this.panelRegent4.PerformLayout();
            this.panelRegent1.ResumeLayout(false);
            ((ISupportInitialize)(this.dataGridViewRegent1)).EndInit();
            ((ISupportInitialize)(this.gridView1)).EndInit();
            this.panelRegent3.ResumeLayout(false);
            this.panelRegent3.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
