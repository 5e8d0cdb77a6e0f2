/*
 * A dialog that raises one replenishment document for a single item. The constructor receives the
 * goods number, color, long value, size and tag price, and the Load handler copies them into
 * read-only boxes, so the user enters only the quantity and a remark. The caller sets TType (and,
 * for types "2" and "3", TinShop and TinQuantity) before the form loads, because Load and the OK
 * handler both read them. On OK the form builds a DataSet with one header row and one detail row.
 * Type "1" saves it as a shop order through _RegentModule, while "2" and "3" save it as a transfer
 * request through ShopApplyOut.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Regent.Windows;
using Regent;
using Regent.Generic;
using Torvoza.Fgs.Agent;

namespace Dorvitec.PosQuickSpeakFor
{
	public class FormCreateOrder : Regent.Windows.FormDialogRegent
	{

		/// <summary>
		/// Service proxies created per dialog; a shop order's result is read back from
		/// _RegentModule's ReturnID and ReturnMessage after the save.
		/// </summary>
		private WebServiceRegentModule _RegentModule = new WebServiceRegentModule();
		private WebServiceRegentGeneric _RegentGeneric = new WebServiceRegentGeneric();

		/// <summary>
		/// Supplies the shop ID, the business date and the user ID for every header row.
		/// </summary>
		private GlobalRegent _GlobalRegent;
		private decimal _DpPrice = 0;
		private string _GoodsNo;
		private string _ColorID;
		private string _GoodsLong;
		private string _Size;
		private string _TinShop = "";
		private int _TinQuantity = 0;
		/// <summary>
		/// Chooses which document OK saves; the default "1" means a shop order, so a caller that
		/// never sets TType gets that path.
		/// </summary>
		private string _TType = "1";
		private ScreenKeyboard.ScreenKeyboard frmScreenKeyboard = null;
		/// <summary>
		/// The control that was active when the mouse last crossed the keyboard link; the on-screen
		/// keyboard types into it.
		/// </summary>
		private Control _PrevControl = null;

		private System.ComponentModel.IContainer components = null;
		private PanelRegent panelRegent1;
		private ButtonRegent btnCancel;
		private ButtonRegent btnOK;
		private LinkLabel lnkKeyboard;
		private TextBoxRegent txtDpPrice;
		private LabelRegent labDpPrice;
		private TextBoxRegent txtQuantity;
		private LabelRegent labQuantity;
		private LabelRegent labAmount;
		private TextBoxRegent txtGoodsNo;
		private LabelRegent labelRegent1;
		private TextBoxRegent txtColor;
		private TextBoxRegent txtSize;
		private LabelRegent labelRegent3;
		private LabelRegent labelRegent2;
		private LabelRegent labelRegent4;
		private TextBoxRegent txtAmount;
		private TextBoxRegent txtLong;
		private LabelRegent labelRegent5;
		public MemoEditRegent txtRemark;


		/// <summary>
		/// Only stores the item values; they reach the text boxes in the Load handler.
		/// </summary>
		public FormCreateOrder(GlobalRegent gr, string goodsNo, string ColorID, string goodsLong, string size, decimal dpPrice)
		{
			InitializeComponent();
			_GlobalRegent = gr;
			_GoodsLong = goodsLong;
			_GoodsNo = goodsNo;
			_ColorID = ColorID;
			_Size = size;
			_DpPrice = dpPrice;
		}

		/// <summary>
		/// Table 0 holds the order header and table 1 its single line; the column names are what
		/// TrSaveShopOrders receives.
		/// </summary>
		private DataSet GenerateData_ShopOrders()
		{
			DataSet d1 = new DataSet();
			DataTable t1 = new DataTable();
			d1.Tables.Add(t1);
			DataTable t2 = new DataTable();
			d1.Tables.Add(t2);


			t1.Columns.Add("Customer_ID", typeof(string));
			t1.Columns.Add("Order_Date", typeof(DateTime));
			t1.Columns.Add("Operator", typeof(string));
			t1.Columns.Add("Remark", typeof(string));


			t2.Columns.Add("Goods_No", typeof(string));
			t2.Columns.Add("ColorID", typeof(string));
			t2.Columns.Add("long", typeof(string));
			t2.Columns.Add("Size", typeof(string));
			t2.Columns.Add("Quantity", typeof(Int32));
			t2.Columns.Add("UnitPrice", typeof(decimal));

			DataRow dr1 = t1.NewRow();
			t1.Rows.Add(dr1);

			DataRow dr2 = t2.NewRow();
			t2.Rows.Add(dr2);


			dr1["Customer_ID"] = _GlobalRegent.ShopID;
			dr1["Order_Date"] = Convert.ToDateTime(_GlobalRegent.ShopDate).Date;
			dr1["Operator"] = _GlobalRegent.UserID;
			dr1["Remark"] = this.txtRemark.Text;

			dr2["Goods_No"] = this.txtGoodsNo.Text;
			dr2["ColorID"] = this.txtColor.Text;
			dr2["Long"] = this.txtLong.Text;
			dr2["Size"] = this.txtSize.Text;
			// The quantity goes in as text; the DataRow converts it to the column's Int32 type.
			dr2["Quantity"] = this.txtQuantity.Text;

			// The unit price comes from the service's price for this shop and goods number, not
			// from the tag price shown on the form.
			Regent.Generic.WsRegentGeneric.CustomerGoodsPrice cPrice = _RegentGeneric.GetPriceByBatch(_GlobalRegent.ShopID, this.txtGoodsNo.Text);
			if (cPrice != null)
			{
				dr2["UnitPrice"] = cPrice.BuPrice;
			}





			return d1;
		}


		/// <summary>
		/// Same two-table layout as the order, but with transfer columns; TrSave receives this
		/// DataSet.
		/// </summary>
		private DataSet GenerateData_ShopApplyOut()
		{
			DataSet d1 = new DataSet();
			DataTable t1 = new DataTable();
			d1.Tables.Add(t1);
			DataTable t2 = new DataTable();
			d1.Tables.Add(t2);


			t1.Columns.Add("ToutShop", typeof(string));
			t1.Columns.Add("TinShop", typeof(string));
			t1.Columns.Add("Esti_Date", typeof(DateTime));
			t1.Columns.Add("Operator", typeof(string));
			t1.Columns.Add("Remark", typeof(string));
			t1.Columns.Add("LoadOutMode", typeof(string));
			t1.Columns.Add("LoadInMode", typeof(string));


			t2.Columns.Add("Goods_No", typeof(string));
			t2.Columns.Add("ColorID", typeof(string));
			t2.Columns.Add("long", typeof(string));
			t2.Columns.Add("Size", typeof(string));
			t2.Columns.Add("Quantity", typeof(Int32));
			t2.Columns.Add("BalancePrice", typeof(decimal));
			t2.Columns.Add("Discount", typeof(decimal));
			t2.Columns.Add("LoadinPrice", typeof(decimal));

			DataRow dr1 = t1.NewRow();
			t1.Rows.Add(dr1);

			DataRow dr2 = t2.NewRow();
			t2.Rows.Add(dr2);


			// The shop held in TinShop is written as the sending shop, and this shop is written as
			// the receiving one.
			dr1["ToutShop"] = TinShop;
			dr1["TinShop"] = _GlobalRegent.ShopID;
			dr1["Esti_Date"] = Convert.ToDateTime(_GlobalRegent.ShopDate).Date;
			dr1["Operator"] = _GlobalRegent.UserID;
			dr1["Remark"] = this.txtRemark.Text;
			dr1["LoadOutMode"] = "补货";
			dr1["LoadInMode"] = "补货";

			dr2["Goods_No"] = this.txtGoodsNo.Text;
			dr2["ColorID"] = this.txtColor.Text;
			dr2["Long"] = this.txtLong.Text;
			dr2["Size"] = this.txtSize.Text;
			dr2["Quantity"] = this.txtQuantity.Text;
			Regent.Generic.WsRegentGeneric.CustomerGoodsPrice cPrice = _RegentGeneric.GetPriceByBatch(_GlobalRegent.ShopID, this.txtGoodsNo.Text);
			// If no price comes back, both prices are left as DBNull.
			if (cPrice != null)
			{
				dr2["BalancePrice"] = cPrice.BuPrice;
				dr2["LoadinPrice"] = cPrice.BuPrice;
			}
			// Discount is the service price divided by the tag price, e.g. 60 / 100 gives 0.6; a
			// zero or empty tag price sets it to 0 and avoids dividing by zero.
			dr2["Discount"] = GenericObject.ConvertToDecimal(this.txtDpPrice.Text) == 0 ? 0 : GenericObject.ConvertToDecimal(dr2["LoadinPrice"]) / GenericObject.ConvertToDecimal(this.txtDpPrice.Text);




			return d1;
		}


		private void btnOk_Click(object sender, EventArgs e)
		{
			// An empty box, a lone minus sign, zero or a negative quantity is rejected here.
			if (this.Quantity <= 0)
			{
				MessageBox.Show(GetCaption("请输入数量"), "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);

				this.txtQuantity.Focus();
				return;
			}




			DataSet data = null;
			string goNo = "";
			// An unknown TType matches no case, so nothing is saved and goNo stays empty before
			// the result check.
			switch (TType)
			{
				case "1":
					data = GenerateData_ShopOrders();
					goNo = _RegentModule.TrSaveShopOrders(data);
					break;

				case "2":
					// A transfer cannot ask for more than TinQuantity; the box is reset to that
					// limit so the user can confirm again.
					if (Quantity > TinQuantity)
					{
						MessageBox.Show(GetCaption("输入数量不能大于调入店铺的数据"), "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
						this.txtQuantity.Text = this.TinQuantity.ToString();
						this.txtQuantity.Focus();
						return;
					}

					data = GenerateData_ShopApplyOut();
					goNo = ShopApplyOut.TrSave(data);
					break;

				case "3":
					if (Quantity > TinQuantity)
					{
						MessageBox.Show(GetCaption("输入数量不能大于调入店铺的数据"), "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
						this.txtQuantity.Text = this.TinQuantity.ToString();
						this.txtQuantity.Focus();
						return;
					}
					data = GenerateData_ShopApplyOut();
					goNo = ShopApplyOut.TrSave(data);
					break;
			}

			// Success or failure is read from the service that saved the document: _RegentModule
			// for an order, ShopApplyOut for a transfer request.
			int returnID = TType == "1" ? _RegentModule.ReturnID : ShopApplyOut.ReturnID;
			string returnMessage = TType == "1" ? _RegentModule.ReturnMessage : ShopApplyOut.ReturnMessage;
			if (returnID < 0)
			{
				MessageBox.Show(returnMessage, "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			else
			{
				MessageBox.Show("开单成功（单号：" + goNo + ")", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				// OK has no DialogResult of its own, so the dialog stays open after a failed save
				// and closes only here.
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Read straight from the text box on each call, so it reflects any edits made since the
		/// form loaded.
		/// </summary>
		public int Quantity
		{
			get
			{
				if (this.txtQuantity.Text.Trim() == "")
				{
					return 0;
				}
				else
					return GenericObject.ConvertToInt(this.txtQuantity.Text);
			}
		}

		public string TinShop
		{
			get
			{
				return _TinShop;
			}
			set
			{
				_TinShop = value;
			}
		}

		public int TinQuantity
		{
			get
			{
				return _TinQuantity;

			}
			set
			{
				_TinQuantity = value;
			}
		}

		public string TType
		{
			get
			{
				return _TType;
			}
			set
			{
				_TType = value;
			}
		}

		/// <summary>
		/// For transfers the quantity starts at TinQuantity, the largest amount the OK handler
		/// accepts.
		/// </summary>
		private void FormCreateOrder_Load(object sender, EventArgs e)
		{
			this.txtColor.Text = _ColorID;
			this.txtDpPrice.Text = _DpPrice.ToString();
			this.txtGoodsNo.Text = _GoodsNo;
			this.txtSize.Text = _Size;
			this.txtLong.Text = _GoodsLong;

			switch (TType)
			{
				case "1":
					this.Text = "直接补货";
					break;
				case "2":
					this.Text = "生成调拨通知";
					this.txtRemark.Text = "无预付款调货申请";
					this.txtQuantity.Text = this.TinQuantity.ToString();
					break;
				case "3":
					this.Text = "生成通知和销售";
					this.txtRemark.Text = "己收款调货申请";
					this.txtQuantity.Text = this.TinQuantity.ToString();
					break;
			}
		}

		private void lnkKeyboard_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// One keyboard window is reused while it is still alive; a new one is made only after
			// it has been disposed.
			if (frmScreenKeyboard == null || frmScreenKeyboard.IsDisposed)
				frmScreenKeyboard = new ScreenKeyboard.ScreenKeyboard(this, this._PrevControl);

			frmScreenKeyboard.TopMost = true;
			frmScreenKeyboard.Show();
		}

		private void lnkKeyboard_MouseMove(object sender, MouseEventArgs e)
		{
			// Captured on hover, before a click can move focus to the link, so the keyboard gets
			// the box the user was typing in.
			_PrevControl = this.ActiveControl;
		}

		private void FormCreateOrder_FormClosed(object sender, FormClosedEventArgs e)
		{
			// The keyboard is a separate top-most window, so it has to be closed here or it would
			// outlive the dialog.
			if (frmScreenKeyboard != null && !frmScreenKeyboard.IsDisposed)
				frmScreenKeyboard.Close();
			frmScreenKeyboard = null;
		}

		private void txtQuantity_EditValueChanged(object sender, EventArgs e)
		{
			// Amount is quantity times tag price, e.g. 3 × 129.5 gives 388.5; it follows each
			// buffered change to the quantity box.
			this.txtAmount.Text = GenericObject.ConvertToString(GenericObject.ConvertToInt(this.txtQuantity.Text) * GenericObject.ConvertToDecimal(this.txtDpPrice.Text));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// txtQuantity's mask lets through only digits with an optional leading minus, and
		/// btnCancel doubles as the form's CancelButton, so Escape cancels as well.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new ButtonRegent();
			this.lnkKeyboard = new LinkLabel();
			this.panelRegent1 = new PanelRegent();
			this.txtRemark = new MemoEditRegent();
			this.labelRegent4 = new LabelRegent();
			this.labAmount = new LabelRegent();
			this.txtColor = new TextBoxRegent();
			this.txtLong = new TextBoxRegent();
			this.labelRegent5 = new LabelRegent();
			this.txtSize = new TextBoxRegent();
			this.labelRegent3 = new LabelRegent();
			this.txtQuantity = new TextBoxRegent();
			this.labelRegent2 = new LabelRegent();
			this.labQuantity = new LabelRegent();
			this.txtGoodsNo = new TextBoxRegent();
			this.labelRegent1 = new LabelRegent();
			this.txtAmount = new TextBoxRegent();
			this.txtDpPrice = new TextBoxRegent();
			this.labDpPrice = new LabelRegent();
			this.btnOK = new ButtonRegent();
			((System.ComponentModel.ISupportInitialize)(this.panelRegent1)).BeginInit();
			this.panelRegent1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtRemark.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtColor.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtLong.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtSize.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtQuantity.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtGoodsNo.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtAmount.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtDpPrice.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnCancel.Appearance.ForeColor = Color.FromArgb(0, 0, 64);
			this.btnCancel.Appearance.Options.UseForeColor = true;
			this.btnCancel.ButtonName = "";
			this.btnCancel.DialogResult = DialogResult.Cancel;
			this.btnCancel.Location = new Point(541, 180);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new Size(101, 34);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "取消(&C)";
			this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
			// 
			// lnkKeyboard
			// 
			this.lnkKeyboard.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.lnkKeyboard.AutoSize = true;
			this.lnkKeyboard.BackColor = Color.Transparent;
			this.lnkKeyboard.Font = new Font("Tahoma", 9F);
			this.lnkKeyboard.LinkColor = Color.FromArgb(255, 128, 0);
			this.lnkKeyboard.Location = new Point(14, 188);
			this.lnkKeyboard.Name = "lnkKeyboard";
			this.lnkKeyboard.Size = new Size(55, 14);
			this.lnkKeyboard.TabIndex = 34;
			this.lnkKeyboard.TabStop = true;
			this.lnkKeyboard.Text = "屏幕键盘";
			this.lnkKeyboard.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkKeyboard_LinkClicked);
			this.lnkKeyboard.MouseMove += new MouseEventHandler(this.lnkKeyboard_MouseMove);
			// 
			// panelRegent1
			// 
			this.panelRegent1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panelRegent1.Controls.Add(this.txtRemark);
			this.panelRegent1.Controls.Add(this.labelRegent4);
			this.panelRegent1.Controls.Add(this.labAmount);
			this.panelRegent1.Controls.Add(this.txtColor);
			this.panelRegent1.Controls.Add(this.txtLong);
			this.panelRegent1.Controls.Add(this.labelRegent5);
			this.panelRegent1.Controls.Add(this.txtSize);
			this.panelRegent1.Controls.Add(this.labelRegent3);
			this.panelRegent1.Controls.Add(this.txtQuantity);
			this.panelRegent1.Controls.Add(this.labelRegent2);
			this.panelRegent1.Controls.Add(this.labQuantity);
			this.panelRegent1.Controls.Add(this.txtGoodsNo);
			this.panelRegent1.Controls.Add(this.labelRegent1);
			this.panelRegent1.Controls.Add(this.txtAmount);
			this.panelRegent1.Controls.Add(this.txtDpPrice);
			this.panelRegent1.Controls.Add(this.labDpPrice);
			this.panelRegent1.Location = new Point(1, 1);
			this.panelRegent1.Margin = new Padding(1);
			this.panelRegent1.Name = "panelRegent1";
			this.panelRegent1.Size = new Size(644, 167);
			this.panelRegent1.TabIndex = 0;
			// 
			// txtRemark
			// 
			this.txtRemark.Location = new Point(83, 99);
			this.txtRemark.Name = "txtRemark";
			this.txtRemark.Size = new Size(546, 51);
			this.txtRemark.TabIndex = 1;
			// 
			// labelRegent4
			// 
			this.labelRegent4.AutoSize = true;
			this.labelRegent4.BackColor = Color.Transparent;
			this.labelRegent4.Location = new Point(28, 99);
			this.labelRegent4.Name = "labelRegent4";
			this.labelRegent4.Size = new Size(43, 14);
			this.labelRegent4.TabIndex = 60;
			this.labelRegent4.Text = "备注：";
			// 
			// labAmount
			// 
			this.labAmount.AutoSize = true;
			this.labAmount.BackColor = Color.Transparent;
			this.labAmount.Location = new Point(28, 71);
			this.labAmount.Name = "labAmount";
			this.labAmount.Size = new Size(43, 14);
			this.labAmount.TabIndex = 60;
			this.labAmount.Text = "金额：";
			// 
			// txtColor
			// 
			this.txtColor.EnterMoveNextControl = true;
			this.txtColor.Location = new Point(293, 6);
			this.txtColor.Name = "txtColor";
			this.txtColor.Properties.ReadOnly = true;
			this.txtColor.Size = new Size(117, 21);
			this.txtColor.TabIndex = 2;
			// 
			// txtLong
			// 
			this.txtLong.EnterMoveNextControl = true;
			this.txtLong.Location = new Point(83, 36);
			this.txtLong.Name = "txtLong";
			this.txtLong.Properties.Mask.EditMask = "-?\\d{11}";
			this.txtLong.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.txtLong.Properties.Mask.ShowPlaceHolders = false;
			this.txtLong.Properties.ReadOnly = true;
			this.txtLong.Size = new Size(117, 21);
			this.txtLong.TabIndex = 3;
			// 
			// labelRegent5
			// 
			this.labelRegent5.AutoSize = true;
			this.labelRegent5.BackColor = Color.Transparent;
			this.labelRegent5.Location = new Point(28, 40);
			this.labelRegent5.Name = "labelRegent5";
			this.labelRegent5.Size = new Size(43, 14);
			this.labelRegent5.TabIndex = 57;
			this.labelRegent5.Text = "内长：";
			// 
			// txtSize
			// 
			this.txtSize.EnterMoveNextControl = true;
			this.txtSize.Location = new Point(512, 6);
			this.txtSize.Name = "txtSize";
			this.txtSize.Properties.Mask.EditMask = "-?\\d{11}";
			this.txtSize.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.txtSize.Properties.Mask.ShowPlaceHolders = false;
			this.txtSize.Properties.ReadOnly = true;
			this.txtSize.Size = new Size(117, 21);
			this.txtSize.TabIndex = 3;
			// 
			// labelRegent3
			// 
			this.labelRegent3.AutoSize = true;
			this.labelRegent3.BackColor = Color.Transparent;
			this.labelRegent3.Location = new Point(454, 9);
			this.labelRegent3.Name = "labelRegent3";
			this.labelRegent3.Size = new Size(43, 14);
			this.labelRegent3.TabIndex = 57;
			this.labelRegent3.Text = "尺码：";
			// 
			// txtQuantity
			// 
			this.txtQuantity.EnterMoveNextControl = true;
			this.txtQuantity.Location = new Point(512, 36);
			this.txtQuantity.Name = "txtQuantity";
			this.txtQuantity.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.txtQuantity.Properties.Mask.EditMask = "-?\\d*";
			this.txtQuantity.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
			this.txtQuantity.Properties.Mask.ShowPlaceHolders = false;
			this.txtQuantity.Size = new Size(117, 21);
			this.txtQuantity.TabIndex = 0;
			this.txtQuantity.EditValueChanged += new EventHandler(this.txtQuantity_EditValueChanged);
			// 
			// labelRegent2
			// 
			this.labelRegent2.AutoSize = true;
			this.labelRegent2.BackColor = Color.Transparent;
			this.labelRegent2.Location = new Point(241, 9);
			this.labelRegent2.Name = "labelRegent2";
			this.labelRegent2.Size = new Size(43, 14);
			this.labelRegent2.TabIndex = 56;
			this.labelRegent2.Text = "颜色：";
			// 
			// labQuantity
			// 
			this.labQuantity.AutoSize = true;
			this.labQuantity.BackColor = Color.Transparent;
			this.labQuantity.Location = new Point(457, 40);
			this.labQuantity.Name = "labQuantity";
			this.labQuantity.Size = new Size(43, 14);
			this.labQuantity.TabIndex = 57;
			this.labQuantity.Text = "数量：";
			// 
			// txtGoodsNo
			// 
			this.txtGoodsNo.EnterMoveNextControl = true;
			this.txtGoodsNo.Location = new Point(83, 6);
			this.txtGoodsNo.Name = "txtGoodsNo";
			this.txtGoodsNo.Properties.ReadOnly = true;
			this.txtGoodsNo.Size = new Size(117, 21);
			this.txtGoodsNo.TabIndex = 0;
			// 
			// labelRegent1
			// 
			this.labelRegent1.AutoSize = true;
			this.labelRegent1.BackColor = Color.Transparent;
			this.labelRegent1.ForeColor = Color.Black;
			this.labelRegent1.Location = new Point(28, 9);
			this.labelRegent1.Name = "labelRegent1";
			this.labelRegent1.Size = new Size(43, 14);
			this.labelRegent1.TabIndex = 29;
			this.labelRegent1.Text = "货号：";
			// 
			// txtAmount
			// 
			this.txtAmount.EnterMoveNextControl = true;
			this.txtAmount.Location = new Point(83, 68);
			this.txtAmount.Name = "txtAmount";
			this.txtAmount.Properties.ReadOnly = true;
			this.txtAmount.Size = new Size(117, 21);
			this.txtAmount.TabIndex = 1;
			// 
			// txtDpPrice
			// 
			this.txtDpPrice.EnterMoveNextControl = true;
			this.txtDpPrice.Location = new Point(293, 36);
			this.txtDpPrice.Name = "txtDpPrice";
			this.txtDpPrice.Properties.ReadOnly = true;
			this.txtDpPrice.Size = new Size(117, 21);
			this.txtDpPrice.TabIndex = 1;
			// 
			// labDpPrice
			// 
			this.labDpPrice.AutoSize = true;
			this.labDpPrice.BackColor = Color.Transparent;
			this.labDpPrice.ForeColor = Color.Black;
			this.labDpPrice.Location = new Point(227, 40);
			this.labDpPrice.Name = "labDpPrice";
			this.labDpPrice.Size = new Size(55, 14);
			this.labDpPrice.TabIndex = 29;
			this.labDpPrice.Text = "吊牌价：";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btnOK.Appearance.ForeColor = Color.FromArgb(0, 0, 64);
			this.btnOK.Appearance.Options.UseForeColor = true;
			this.btnOK.ButtonName = "";
			this.btnOK.Location = new Point(430, 180);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new Size(101, 34);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "确认(&O)";
			this.btnOK.Click += new EventHandler(this.btnOk_Click);
			// 
			// FormCreateOrder
			// 
			this.AutoScaleDimensions = new SizeF(7F, 14F);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new Size(647, 222);
			this.Controls.Add(this.lnkKeyboard);
			this.Controls.Add(this.panelRegent1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.LookAndFeel.UseDefaultLookAndFeel = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormCreateOrder";
			this.Text = "直接补货";
			this.Load += new EventHandler(this.FormCreateOrder_Load);
			this.FormClosed += new FormClosedEventHandler(this.FormCreateOrder_FormClosed);
			((System.ComponentModel.ISupportInitialize)(this.panelRegent1)).EndInit();
			this.panelRegent1.ResumeLayout(false);
			this.panelRegent1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtRemark.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtColor.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtLong.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtSize.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtQuantity.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtGoodsNo.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtAmount.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtDpPrice.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
