/*
 * Runs the toolbar buttons and grid cell editing of a quick-sale point-of-sale screen.
 * ButtonsClick sends each button name to its action: checkout, hold lists, day balance, clearing
 * the bill, VIP card, upload, download, printing or closing. gridView1_ValidatingEditor checks and
 * recalculates the focused row when its salesman, discount, selling price or quantity cell is
 * edited. It uses GetDiscountPriceByOptions and GetDiscountDigitByOptions for rounding, and
 * CheckRightDiscount and IsAllowMinusStock for permission and stock checks. OpenSaveCheck commits
 * the edit, checks the rows, shows the payment dialog, saves on a worker thread that it waits for,
 * prints, and then closes and reopens the module. Fields such as curSaleType, ClickCount,
 * _UserRightDiscount and _CurrCustomerInfo carry state from one of these calls to the next.
 */
using System;
using System.Data;
using System.Threading;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Base;

using Regent.Common;
using Regent.Windows;
using Regent.Generic;
using Regent.GenericBusiness;
using Regent.PosOne;
using Regent.LocalBusiness;

namespace Dorvitec.PosQuickSpeakFor
{
	//快速销售
    public partial class PosQuickSpeakFor : AreaWorkBase
    {
        /// <summary>
        /// Calls the base handler first and then switches on ButtonName. It returns true for every
        /// handled or unknown name, and false only when the clear dialog is cancelled or when an
        /// exception from any branch has been caught and shown.
        /// </summary>
        public override bool ButtonsClick(ButtonRegent button, EventArgs e)
        {
            try
            {
                base.ButtonsClick(button, e);
                DialogResult rdlt;

                switch (button.ButtonName)
                {
                    case "Cash":
                        OpenSaveCheck();
                        break;
                    case "HangList":
                        OpenHangsList();
                        break;
                    case "Balance":
                        // The day-balance dialog opens only when DoUpload returns true; otherwise
                        // the switch breaks and the method still returns true.
                        if (!DoUpload()) break;
                        PosDayBalance PosDayBalance = new PosDayBalance(this.MainConsole.globalRegent);
                        PosDayBalance.Language = MainConsole.globalRegent.LanguageID;
                        rdlt = PosDayBalance.ShowDialog();
                        // Yes empties the shop, user, shift and shop date on the shared global
                        // object, closes the console and sets ReLogin. No only closes the console.
                        // Any other result leaves the screen as it is.
                        if (DialogResult.Yes == rdlt)
                        {
                            this.MainConsole.globalRegent.ShopID = "";
                            this.MainConsole.globalRegent.ShopName = "";
                            this.MainConsole.globalRegent.UserName = "";
                            this.MainConsole.globalRegent.UserShift = "";
                            this.MainConsole.globalRegent.ShopDate = "";
                            this.isClose = false;
                            this.MainConsole.Close();
                            this.MainConsole.ReLogin = true;
                        }
                        else if (DialogResult.No == rdlt)
                        {
                            this.isClose = false;
                            this.MainConsole.Close();
                        }
                        break;
                    case "Cancel":
                        PosClear PosClear = new PosClear(MainConsole.globalRegent.LanguageID);
                        PosClear.Language = MainConsole.globalRegent.LanguageID;
                        rdlt = PosClear.ShowDialog();
                        // Cancel ends the click with false. No calls ClearBind with mode 1, and
                        // every other result (Yes, OK and so on) calls it with mode 2.
                        if (rdlt == DialogResult.Cancel)
                        {
                            return false;
                        }
                        else
                        {
                            if (rdlt == DialogResult.No)
                            {
                                ClearBind(1, null, "", null, null);
                            }
                            else
                            {
                                ClearBind(2, null, "", null, null);
                            }
                        }
                        break;
                    case "Query":
                        break;
                    case "VIPCard":
                        // When offline, the VIP dialog is not opened at all.
                        if (GenericObject.IsOffline)
                        {
                            break;
                        }
                        OpenVip();
                        break;
                    case "Upload":
                        #region
                        WaitDialogForm WaitDialog = new WaitDialogForm();
                        // Stops the periodic upload timer before the manual upload; this branch
                        // does not start it again.
                        timerUpLoad.Stop();
                        try
                        {
                            this.Cursor = Cursors.WaitCursor;

                            WaitDialog.Caption = GetCaption("SynchroData");

                            Upload("");

                            Regent.GenericBusiness.Utility.WriteSysLog(MainConsole.globalRegent.UserID, ModuleName, "上传", "", "");


                            WaitDialog.Caption = GetCaption("BeReady");
                            
                            this.Cursor = Cursors.Default;

                            WaitDialog.Close();

                            // After Upload returns, the outcome is read from the shared fields
                            // _IsUploadSuccess and _UploadReturnMessage.
                            if (_IsUploadSuccess)
                            {
                                MessageBox.Show(GetCaption("UploadSuccess"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            else
                            {
                                MessageBox.Show(_UploadReturnMessage, GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                        }
                        finally
                        {
                            // Closing again in finally makes sure the wait dialog is also closed
                            // when Upload throws; the exception then reaches the outer catch.
                            WaitDialog.Close();
                        }
                        #endregion
                        break;
                    case "Download":
                        this.Cursor = Cursors.WaitCursor;
                        DownloadAll();//下载资料函数
                        Regent.GenericBusiness.Utility.WriteSysLog(this.MainConsole.globalRegent.UserID, ModuleName, "下载", "", "");
                        this.Cursor = Cursors.Default;
                        break;
                    case "VipInquire":
                        PosVipInquire pvi = new PosVipInquire(this.MainConsole.globalRegent.LanguageID, false, true, this.MainConsole.globalRegent);
                        // The inquiry dialog is shown only when sReturID is empty right after the
                        // form is constructed.
                        if (pvi.sReturID == "")
                        {
                            pvi.ShowDialog();
                        }
                        break;
                    case "OpenReceipt":
                        Regent.GenericBusiness.Utility.WriteSysLog(this.MainConsole.globalRegent.UserID, ModuleName, "预售开票", "", "");
                        DataSet ds = new DataSet();
                        DataTable dt = (DataTable)dataGridViewRegent1.DataSource;
                        // A copy is added because a DataTable can belong to only one DataSet; this
                        // leaves the grid's bound table untouched.
                        ds.Tables.Add(dt.Copy());
                        Regent.Print.ModulePrint.ShowPrintPreview("ShopSalesDetail", "", ds, "打印");
                        break;
                    case "Close":
                        // With ShutdownWhenCloseApp set to "1", the console is not closed here;
                        // the machine is powered off only if the user answers Yes. Any other
                        // option value just closes the console.
                        if (regentGeneric.GetOptions("ShutdownWhenCloseApp").Trim() == "1")
                        {
                            if (MessageBox.Show("请确认是否确认退出系统并关机？", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                            {
                                Regent.PosOne.ServerRoot.PowerOff();
                            }
                        }
                        else
                        {
                            this.MainConsole.Close();
                        }
                        break;
                }
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
        }
        
        /// <summary>
        /// Validates a cell edit according to the focused column and writes the derived cells of
        /// the same row. Rejection sets e.ErrorText and e.Valid = false and returns. Any exception,
        /// including a failed number conversion or a division by zero, is shown, logged and marks
        /// the value invalid.
        /// </summary>
        private void gridView1_ValidatingEditor(object sender, DevExpress.XtraEditors.Controls.BaseContainerValidateEditorEventArgs e)
        {
            try
            {
                int row = this.gridView1.FocusedRowHandle;
                // The grid gives an invalid row handle when no row has focus; without this check
                // the cell reads below would fail.
                if (row == GridControl.InvalidRowHandle) return;
                // curSaleType holds the row's sale type ("lSale") from before the edit, and the
                // branches below test it next to the value they read again from the row.
                curSaleType = gridView1.GetRowCellValue(row, "lSale").ToString();
                if (gridView1.FocusedColumn.FieldName == "BuisnessMan")
                {
                    // An empty salesman entry is accepted unchanged. Otherwise the text before the
                    // first full-width colon '：' is looked up for the current shop, and a null
                    // result rejects the edit.
                    if (gridView1.EditingValue.ToString().Trim() != "")
                    {
                        string Name = dictionary.GetSalesManByCustomer(gridView1.EditingValue.ToString().Trim().Split('：')[0], MainConsole.globalRegent.ShopID);

                        if (Name == null)
                        {
                            e.ErrorText = GetCaption("NoisBuisnessMan");
                            e.Valid = false;
                            return;
                        }

                        lblBuisnessMan.Text = Name;
                        gridView1.SetRowCellValue(row, "BuisnessMan", Name);
                        e.Value = Name;
                    }
                }
                else if (gridView1.FocusedColumn.FieldName == "Discount")//折扣列
                {
                    // The entered text goes through ConvertSBCCaseToDBCCase before
                    // Convert.ToDecimal, so text that does not parse ends in the catch. It is then
                    // rounded to PosDiscountNum decimals and written back to e.Value before any
                    // rule below can reject it.
                    Discount = Convert.ToDecimal(GenericObject.ConvertSBCCaseToDBCCase(GenericObject.ConvertToString(e.Value)));
                    Discount = Convert.ToDecimal(GetDiscountDigitByOptions(Discount));
                    e.Value = Discount;
                    // The row is rejected as a gift if the pre-edit type or the current lSale is
                    // "赠送", or if lSale is "赠送退货".
                    if (curSaleType == "赠送" || gridView1.GetRowCellValue(row, "lSale").ToString().Trim() == "赠送" || gridView1.GetRowCellValue(row, "lSale").ToString().Trim() == "赠送退货")//如果是赠送，则不能改折扣
                    {
                        e.ErrorText = GetCaption("NoisDiscount");
                        e.Valid = false;
                        return;
                    }
                    else if (!IsReturnGood(curSaleType) && curSaleType != "团购")
                    {
                        if (regentGeneric.GetOptions("DiscountPriceNotGtDpPrice") == "1")
                        {
                            // With DiscountPriceNotGtDpPrice set to "1", RetailPrice × Discount
                            // may exceed neither RetailPrice nor UnitPrice. For example,
                            // RetailPrice 200 with Discount 1.1 gives 220 > 200 and is rejected.
                            if (Convert.ToDecimal(gridView1.GetRowCellValue(row, "RetailPrice")) * Discount > Convert.ToDecimal(gridView1.GetRowCellValue(row, "RetailPrice")))
                            {
                                e.ErrorText = GetCaption("DiscountPriceMoreThanRetailPrice");
                                e.Valid = false;
                                return;
                            }
                            if (Convert.ToDecimal(gridView1.GetRowCellValue(row, "RetailPrice")) * Discount > Convert.ToDecimal(gridView1.GetRowCellValue(row, "UnitPrice")))//如果折扣价格大于吊牌价，则不成功
                            {
                                e.ErrorText = GetCaption("ShiMaiJiaDayudiao");
                                e.Valid = false;
                                return;
                            }
                        }
                        ClickCount += 1;//计入方法，判断在修改折扣和在实卖价同时改，判断得出谁最后改了，并根据这个数字为判断条件
                        
                        // Accepted discounts are 0 ≤ d < 5: 4.99 passes, while 5 and -0.1 are
                        // rejected. This path sets ClickCount to 4 instead of keeping the
                        // increment.
                        if (Discount >= 5 || Discount < 0)//如果更改的折扣大于5或者小于0则不成功
                        {
                            e.ErrorText = GetCaption("ZheKouXiaoyuLing");
                            e.Valid = false;
                            ClickCount = 4;
                            return;
                        }

                        // When CheckRightDiscount returns false, it has already set e.Valid to
                        // false and filled ErrorText, so only a return is needed here.
                        if (!CheckRightDiscount(Discount, gridView1.GetFocusedRowCellValue("GoodsId").ToString(), e, false))
                        {
                            return;
                        }
                    }

                    // The selling price is RetailPrice × Discount, rounded by the customer price
                    // option. For example, 199 × 0.85 = 169.15, which becomes 169 under option
                    // "1". RetailPriceTmp keeps this rounded value for BalancePrice.
                    RetailPrice = Convert.ToDecimal(gridView1.GetRowCellValue(row, "RetailPrice").ToString()) * Discount; //实卖价
                    RetailPrice = GetDiscountPriceByOptions(RetailPrice);
                    decimal RetailPriceTmp = RetailPrice;
                    
                    gridView1.SetRowCellValue(row, "RetailPriceUP", RetailPrice);//赋值给实卖价
                    // Quantity is read with Convert.ToInt16, so a quantity outside ±32767 throws
                    // into the catch. Amount is RetailPriceUP, read back from the row, times the
                    // quantity, stored as text with two decimals: 169 × 2 gives "338.00".
                    Quantity = Convert.ToInt16(gridView1.GetRowCellValue(row, "Quantity").ToString());//获取数量
                    RetailPrice = Convert.ToDecimal(gridView1.GetRowCellValue(row, "RetailPriceUP").ToString());//获取实卖价
                    decimal temp = RetailPrice * Quantity;//计算金额


                    gridView1.SetRowCellValue(row, "Amount", temp.ToString("f2")); //计算金额

                    //店员折扣
                    temp = RetailPriceTmp * Convert.ToDecimal(gridView1.GetRowCellValue(row, "MarketPlaceDiscount"));
                    // BalancePrice is the rounded unit selling price times MarketPlaceDiscount,
                    // rounded to two places away from zero and not multiplied by quantity: 169 ×
                    // 0.8 gives 135.20.
                    gridView1.SetRowCellValue(row, "BalancePrice", Math.Round(temp, 2, MidpointRounding.AwayFromZero));//计算结算金额

                }
                else if (gridView1.FocusedColumn.FieldName == "RetailPriceUP")//实卖价列
                {
                    // Handles an edit of the selling price. valuea keeps the raw input for the
                    // RetailPrice ceiling, and value is the input rounded by the price option. The
                    // local RetailPrice hides the field of the same name, so this branch leaves
                    // the field unchanged.
                    decimal ZK = 0;
                    decimal valuea = Convert.ToDecimal(GenericObject.ConvertSBCCaseToDBCCase(GenericObject.ConvertToString(e.Value)));
                    decimal value = valuea;//获取输入值
                    decimal valueUnitPrice = Convert.ToDecimal(gridView1.GetRowCellValue(row, "UnitPrice"));
                    value = GetDiscountPriceByOptions(value);//根据配置选项获取实卖价
                    decimal RetailPrice = Convert.ToDecimal(gridView1.GetRowCellValue(row, "RetailPrice"));
                    // The implied discount comes from the rounded price. For example, input 150.6
                    // under option "2" becomes 151, and with RetailPrice 200 the discount is
                    // 0.755. A RetailPrice of 0 throws here, and the catch rejects the edit.
                    decimal ZheKou = value / RetailPrice;
                    e.Value = value;

                    if (curSaleType == "赠送" || gridView1.GetRowCellValue(row, "lSale").ToString().Trim() == "赠送" || gridView1.GetRowCellValue(row, "lSale").ToString().Trim() == "赠送退货")//如果是赠送，则不能改折扣
                    {
                        e.ErrorText = GetCaption("NoisShiMaiJia");
                        e.Valid = false;
                        return;
                    }

                    ClickCount += 5;
                    if (value < 0)//如果小于0，则抛出错误
                    {
                        e.ErrorText = GetCaption("ShiMaiJiaXiaoyuling");
                        e.Valid = false;
                        return;
                    }

                    if (!IsReturnGood(curSaleType) && curSaleType != "团购")
                    {
                        // A zero UnitPrice blocks the price edit, but only for sale types that are
                        // neither returns nor "团购".
                        if (valueUnitPrice == 0)
                        {
                            e.ErrorText = GetCaption("UnitPriceIsZero");
                            e.Valid = false;
                            return;
                        }

                        if (regentGeneric.GetOptions("DiscountPriceNotGtDpPrice") == "1")
                        {
                            // The raw input is compared with RetailPrice, while the rounded value
                            // is compared with UnitPrice. Under ceiling option "3", an input of
                            // 199.2 with RetailPrice 199.5 passes the first check, and its rounded
                            // value 200 is then compared with UnitPrice.
                            if (valuea > Convert.ToDecimal(gridView1.GetRowCellValue(row, "RetailPrice")))
                            {
                                e.ErrorText = GetCaption("DiscountPriceMoreThanRetailPrice");
                                e.Valid = false;
                                return;
                            }
                            if (value > valueUnitPrice)//如果折扣价格大于吊牌价，则不成功
                            {
                                e.ErrorText = GetCaption("ShiMaiJiaDayudiao");
                                e.Valid = false;
                                return;
                            }
                        }

                        // The same 0 ≤ discount < 5 range as the discount column is applied to the
                        // derived ratio.
                        if (ZheKou < 5 && ZheKou >= 0)//如果折扣大于等于0并且小于5，则通过
                        {

                        }
                        else
                        {
                            e.ErrorText = GetCaption("ZheKouXiaoyuLing");
                            e.Valid = false;
                            return;
                        }

                        if (!CheckRightDiscount(ZheKou, gridView1.GetFocusedRowCellValue("GoodsId").ToString(), e, false))
                        {
                            return;
                        }
                    }

                    // The derived discount is stored rounded to PosDiscountNum decimals. Amount
                    // becomes value × quantity, and BalancePrice becomes value ×
                    // MarketPlaceDiscount, rounded as in the discount branch.
                    gridView1.SetRowCellValue(row, "Discount", GetDiscountDigitByOptions(ZheKou));                    
                    Quantity = Convert.ToInt16(gridView1.GetRowCellValue(row, "Quantity").ToString());

                    ZK = value * Quantity;

                    gridView1.SetRowCellValue(row, "Amount", ZK.ToString("f2"));
                    
                    ZK = value * Convert.ToDecimal(gridView1.GetRowCellValue(row, "MarketPlaceDiscount"));
                    gridView1.SetRowCellValue(row, "BalancePrice", Math.Round(ZK, 2, MidpointRounding.AwayFromZero));
                }
                else if (gridView1.FocusedColumn.FieldName == "Quantity")//数量列
                {
                    // SaleType is the current lSale of the row, while curSaleType was read before
                    // the edit. Quantity is parsed with Convert.ToInt32, so a fractional entry
                    // such as "1.5" throws into the catch.
                    string SaleType = gridView1.GetRowCellValue(row, "lSale").ToString().Trim();//获取销售方式

                    //数量，要为整数
                    Quantity = Convert.ToInt32(GenericObject.ConvertSBCCaseToDBCCase(GenericObject.ConvertToString(e.Value)));                    
                    int a = Quantity;
                    e.Value = a; 
                    
                    // A gift row may not have a negative quantity.
                    if (SaleType == "赠送" && Quantity < 0)
                    {
                        e.ErrorText = GetCaption("QuantityIsWrong");
                        e.Valid = false;
                        return;
                    }
                    // This condition is false only when both the pre-edit and the current type are
                    // "赠送", so gift rows skip the sign check and the Amount recalculation.
                    if (curSaleType != "赠送" || SaleType != "赠送")
                    {
                        // "团购", "销售", "内购" and "定购" need a quantity ≥ 0, and return types need ≤
                        // 0; zero passes both. For example, "销售" with -1 is rejected, and a return
                        // with 2 is rejected.
                        if (((SaleType == "团购" || SaleType == "销售" || SaleType == "内购" || SaleType == "定购") && Quantity < 0) || (IsReturnGood(SaleType) && Quantity > 0))
                        {
                            e.ErrorText = GetCaption("QuantityIsWrong");
                            e.Valid = false;
                            return;
                        }
                        ClickCount += 1;//计入，how many times changed item's quantity 

                        RetailPrice = Convert.ToDecimal(gridView1.GetRowCellValue(row, "RetailPriceUP").ToString());
                        decimal temp = RetailPrice * Quantity;
                        gridView1.SetRowCellValue(row, "Amount", temp.ToString("f2"));//计算金额
                    }
                    //团购 销售 内购 赠送 定购 这几种情况时，才会检查库存
                    if (SaleType == "团购" || SaleType == "销售" || SaleType == "内购" || SaleType == "赠送" || SaleType == "定购")
                    {
                        if (!IsAllowMinusStock())
                        {

                            string GoodsSid = gridView1.GetRowCellValue(row, "GoodsId").ToString();
                            string ColorSid = gridView1.GetRowCellValue(row, "ColorId").ToString();
                            string GoodsLong = gridView1.GetRowCellValue(row, "GoodsLong").ToString();
                            string GoodsSize = gridView1.GetRowCellValue(row, "GoodsSize").ToString();
                            string FieldName = regentGeneric.GetSizeFieldName(GoodsSid, GoodsSize);

                            // ReturnID of regentGeneric is checked right after GetSizeFieldName; a
                            // value ≤ 0 rejects the edit because the size did not resolve to a
                            // field.
                            if (regentGeneric.ReturnID <= 0)
                            {
                                e.ErrorText = GetCaption("SizeIsWrong");
                                e.Valid = false;
                                return;
                            }

                            int Stock;
                            // An IsSaveToTempTable value of "1" selects the Ex variant of the
                            // stock query; both variants take the same shop, goods, color, length
                            // and size field.
                            if (regentGeneric.GetOptions("IsSaveToTempTable").Trim() == "1")
                            {
                                Stock = regentModule.GetCustomerStockByGoodsEx(lblShopID.Text, GoodsSid, ColorSid, GoodsLong, FieldName);
                            }
                            else
                            {
                                Stock = regentModule.GetCustomerStockByGoods(lblShopID.Text, GoodsSid, ColorSid, GoodsLong, FieldName);
                            }


                            // Stock of zero or less rejects the edit whatever quantity was
                            // entered, and the stock figure is added to the message.
                            if (Stock <= 0)
                            {
                                e.ErrorText = GetCaption("NotAllowMinusStock") + Stock.ToString();
                                e.Valid = false;
                                return;
                            }

                            //加上表格内相同款的数量
                            int Qty1 = 0;
                            // Adds the quantities of the other rows with the same goods, color,
                            // length and size. The comma-wrapped list makes the type match exact,
                            // and "定购" is not in it. For example, with stock 5, other rows holding
                            // 3 and a new entry of 3, the total 6 > 5 is rejected and the message
                            // shows 5 and 6.
                            for (int i = 0; i < gridView1.RowCount; i++)
                            {
                                if ((i != row)
                                    && (gridView1.GetRowCellValue(i, "GoodsId").ToString() == GoodsSid)
                                    && (gridView1.GetRowCellValue(i, "ColorId").ToString() == ColorSid)
                                    && (gridView1.GetRowCellValue(i, "GoodsLong").ToString() == GoodsLong)
                                    && (gridView1.GetRowCellValue(i, "GoodsSize").ToString() == GoodsSize)
                                    && (",团购,销售,内购,赠送,".IndexOf("," + gridView1.GetRowCellValue(i, "lSale").ToString().Trim() + ",") != -1))
                                {
                                    Qty1 = Qty1 + Convert.ToInt32(gridView1.GetRowCellValue(i, "Quantity"));
                                }
                            }
                            if (Stock < Qty1 + a)
                            {
                                e.ErrorText = GetCaption("NotAllowMinusStock") + Stock.ToString() + " " + GetCaption("ThisBill") + (Qty1 + a).ToString();
                                e.Valid = false;
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                e.Valid = false;
                GenericObject.WriteTextLog("Catch Function(gridView1_ValidatingEditor):\n" + ex.Message);
            }
        }
        
        
        //检查权限折扣
        private bool CheckRightDiscount(decimal curDiscount, string goodsID, BaseContainerValidateEditorEventArgs e, bool IsOnlyInputOneTime)
        {
            // Offline mode skips the permission check and accepts any discount.
            if (GenericObject.IsOffline)
            {
                return true;
            }
            decimal _RightDiscount;
            // A _UserRightDiscount of -1 means no authorized minimum is cached yet, so the current
            // user's minimum is fetched. Once an authorization has succeeded, that user's minimum
            // is used for every later edit instead.
            if (_UserRightDiscount == -1)
            {
                _RightDiscount = regentModule.GetUserDiscount(MainConsole.globalRegent.UserID);
            }
            else
            {
                _RightDiscount = _UserRightDiscount;
            }

            // A failed lookup shows the module's message and returns e.Valid unchanged, so it does
            // not reject the edit by itself.
            if (regentModule.ReturnID < 0)
            {
                MessageBox.Show(regentModule.ReturnMessage, GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return e.Valid;
            }

            //折扣小于维护的折扣时弹出授权
            if (curDiscount < _RightDiscount)
            {
                if (_UserRightDiscount == -1 || !IsOnlyInputOneTime)
                {
                    PosConfirmUserDiscount FormConfirmUserDiscount = new PosConfirmUserDiscount();
                    FormConfirmUserDiscount.ShowDialog();
                    if (FormConfirmUserDiscount.DialogResult == DialogResult.OK)
                    {
                        // The authorizing user's minimum replaces the threshold and is cached.
                        // That user must also have access to the goods, and when both checks fail,
                        // the later message overwrites the earlier ErrorText.
                        _RightDiscount = regentModule.GetUserDiscount(FormConfirmUserDiscount.UserNo);
                        _UserRightDiscount = _RightDiscount;//记录第一次读取到的折扣权限
                        if (!regentGeneric.IsExistGoods(FormConfirmUserDiscount.UserNo, goodsID))
                        {
                            e.Valid = false;
                            e.ErrorText = GetCaption("NoAccessRightOfGoods");
                        }

                        if (curDiscount < _RightDiscount)
                        {
                            e.Valid = false;
                            e.ErrorText = GetCaption("InvalidRightDiscount");
                        }
                    }
                    else
                    { 
                        e.Valid = false;
                        e.ErrorText = GetCaption("InvalidRightDiscount");
                    }
                }
                else
                {
                    e.Valid = false;
                    e.ErrorText = GetCaption("InvalidRightDiscount");
                }
            }
            // Returns e.Valid, which may already be false from an earlier step of the validation.
            return e.Valid;
        }
        
        /// <summary>
        /// Returns true when offline, and also when no customer record is found. The record is
        /// fetched for lblShopID.Text on the first call and cached in _CurrCustomerInfo, so later
        /// calls reuse it even if that label changes.
        /// </summary>
        private bool IsAllowMinusStock()
        {
            if (GenericObject.IsOffline)
            {
                return true;
            }
            if (_CurrCustomerInfo == null)
            {
                _CurrCustomerInfo = regentGeneric.GetCustomer(lblShopID.Text);
            }
            if (_CurrCustomerInfo != null)
            {
                return _CurrCustomerInfo.AllowMinusStock;
            }
            return true;
        }
        //根据所配置的方式获取折扣
        private string GetDiscountDigitByOptions(decimal discount)
        {
            // A blank PosDiscountNum means zero decimals. With "2", a discount of 0.855 becomes
            // "0.86"; a value that is not a number throws from Convert.ToInt32.
            string PosDiscountNum = regentGeneric.GetOptions("PosDiscountNum");//获取折扣的小数位数

            PosDiscountNum = PosDiscountNum.Trim().Length <= 0 ? "0" : PosDiscountNum;

            return Math.Round(discount, Convert.ToInt32(PosDiscountNum), MidpointRounding.AwayFromZero).ToString();
        }

        private string GetDiscountPriceOptions()
        {
            string ss = "";
            // The option is read for the shop in GlobalRegent.GlobalRegentObject.ShopID, and a
            // blank value falls back to "0".
            ss = ChannelOptions.GetCustomerValue(GlobalRegent.GlobalRegentObject.ShopID, "Cust_GetDiscountPriceType").Trim();
            return ss == "" ? "0" : ss;
        }
        //根据所配置的方式获取实卖金额
        private decimal GetDiscountPriceByOptions(decimal price)
        {
            string ss = "";

            ss = GetDiscountPriceOptions();


            decimal backValue = 0;
            // Price modes, shown for 12.34 and 12.5: "0" and "6" leave the price unchanged; "1"
            // floors (12, 12); "2" adds 0.5 and truncates (12, 13); "3" takes the ceiling (13,
            // 13); "4" takes the ceiling at one decimal (12.4, 12.5); "5" floors at one decimal
            // (12.3, 12.5). Any other option value returns 0.
            switch (ss)
            {
                case "":
                    backValue = price;
                    break;
                case "0":
                    backValue = price;
                    break;
                case "1":
                    backValue = Math.Floor(price);
                    break;
                case "2":
                    backValue = (int)(price + 0.5m);
                    break;
                case "3":
                    backValue = Math.Ceiling(price);
                    break;
                case "4":
                    backValue = Math.Ceiling(price * 10) / 10;
                    break;
                case "5":
                    backValue = Math.Floor(price * 10) / 10;
                    break;
                case "6":
                    //价格不必处理，只需要获取price
                    backValue = price;
                    break;

            }
            return backValue;
        }
        
		
        private void OpenVip()
        {
            // The VIP dialog receives lblVIPCode and txtRemark. OK applies the card with true and
            // logs the swipe, and No applies it with false.
            OnOpenWork();

            PosVIP PosVIP = new PosVIP(lblVIPCode, txtRemark, MainConsole.globalRegent.LanguageID, this.MainConsole.globalRegent);
            PosVIP.Language = MainConsole.globalRegent.LanguageID;
            DialogResult rdlt = PosVIP.ShowDialog();
            if (DialogResult.OK == rdlt)
            {
                VIPCustomer(true, PosVIP.VipCode, PosVIP.sRemark, PosVIP.IDiscount, PosVIP.StrZkz, PosVIP.DiscountInDiscount);
                
                Regent.GenericBusiness.Utility.WriteSysLog(MainConsole.globalRegent.UserID, ModuleName, "刷VIP卡", "", "");
            }
            else if (DialogResult.No == rdlt)
            {
                VIPCustomer(false, PosVIP.VipCode, PosVIP.sRemark, PosVIP.IDiscount, PosVIP.StrZkz, PosVIP.DiscountInDiscount);
            }
            // _VipGrade is taken from the dialog whatever the result, including Cancel.
            _VipGrade = PosVIP.VipGrade;
        }
        //挂单
        private void OpenHangsList()
        {
            // The hold-list dialog gets the grid's bound table. OK stores the bill under
            // frm.NumbID, Yes recalls a held bill through HangsListXML.EndXmlToFile(), and Cancel
            // does nothing. Each of the first two results is logged.
            OnOpenWork();

            PosHangsList frm = new PosHangsList((DataTable)dataGridViewRegent1.DataSource, MainConsole.globalRegent.LanguageID, true);
            frm.QuickBook = true;
            DialogResult rdlt = frm.ShowDialog();
            if (DialogResult.Cancel == rdlt)
            { }
            else if (DialogResult.OK == rdlt)
            {
                sHangsList(frm.NumbID);
                Regent.GenericBusiness.Utility.WriteSysLog(MainConsole.globalRegent.UserID, ModuleName, "挂单(挂入)", "", "");
            }
            else if (DialogResult.Yes == rdlt)
            {
                eHangsList(HangsListXML.EndXmlToFile(), frm.NumbID);
                Regent.GenericBusiness.Utility.WriteSysLog(MainConsole.globalRegent.UserID, ModuleName, "挂单(挂出)", "", "");
            }
        }
        //结算确认
        private void OpenSaveCheck()
        {
            #region
            // Stops when the tool at LastRight denies the right. PostEditor commits the active
            // cell, which runs gridView1_ValidatingEditor, and any column or editor error stops
            // checkout before rows with zero quantity are removed.
            if (!((PosSpeakForButtonTools)this[ToolsPosition.LastRight]).CheckRight) return;
            this.gridView1.PostEditor();
            if (this.gridView1.HasColumnErrors || (this.gridView1.ActiveEditor != null && this.gridView1.ActiveEditor.ErrorText != "")) return;
            //将数量为零的行删除
            ClearZeroQuantity();

            if (this.gridView1.RowCount < 1)
            {
                XtraMessageBox.Show(GetCaption("MeiDanMai"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            //必填店员
            string MustBuisnessManID = regentGeneric.GetOptions("MustBuisnessManID");
            if (MustBuisnessManID.Trim() == "1")
            {
                // Collects the 1-based numbers of rows with no salesman. For example, empty rows 1
                // and 3 give "1 3 " followed by the caption.
                string ErrorLineNumberList = "";
                bool HasEmptySalesMan = false;
                for (int n = 0; n < this.gridView1.RowCount; n++)
                {
                    if (gridView1.GetRowCellValue(n, "BuisnessMan").ToString().Trim() == "")
                    {
                        ErrorLineNumberList = ErrorLineNumberList + (n + 1).ToString() + " ";
                        HasEmptySalesMan = true;
                    }
                }

                if (HasEmptySalesMan)
                {
                    ErrorLineNumberList = ErrorLineNumberList + GetCaption("HangYingYeYuanms");

                    XtraMessageBox.Show(ErrorLineNumberList, GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }
            //必填店员
            this.gridView1.UpdateCurrentRow();
            DataTable DtBack = null;
            bool GiftPayMethodIsAll = false;
            decimal GiftCheck = 0;
            bool PayJifen = false;

            GetAmount();
            // The payment dialog receives the total text, the shop, the VIP code and the locals
            // GiftCheck and PayJifen.
            PosCheck frmpc = new PosCheck(txtTotalAmount.Text, MainConsole.globalRegent.ShopID, this.MainConsole.globalRegent.LanguageID, GiftCheck, PayJifen, lblVIPCode.Trim(), this.MainConsole.globalRegent, null, 0);
            DialogResult rlt = frmpc.ShowDialog();
            if (DialogResult.Cancel == rlt)
            {
                if (DtBack != null && GiftPayMethodIsAll)
                {
                    this.dataGridViewRegent1.DataSource = DtBack;
                    GetAmount();
                }
            }
            else
            {
                DtBack = null;
                DtDetail = null;
                //VIP用户才计算积分
                if (Regent.Common.Utility.IsUserVipIntetral(lblVIPCode))
                {
                    DtDetail = CalDetailIntegral(GiftCheck, GiftPayMethodIsAll, frmpc.IntegralExchangeAmount, frmpc.IntegralRate);
                }
                else
                {
                    DtDetail = (DataTable)dataGridViewRegent1.DataSource;
                }
                if (!DtDetail.Columns.Contains("Integral"))
                {
                    DtDetail.Columns.Add("Integral", typeof(string));
                }

                //获取结算时间
                DateTime dtNow = regentGeneric.GetServerDate();
                //前台时间也是据此来算的
                _CheckDateTime = Convert.ToDateTime(MainConsole.globalRegent.ShopDate);
                _CheckDateTime = _CheckDateTime.Subtract(_CheckDateTime.TimeOfDay);
                _CheckDateTime = _CheckDateTime.Add(dtNow.TimeOfDay);
                // Baocun is cleared so that, after Join, it holds only what Save wrote: "不成功" or
                // "无法连接" on failure, otherwise the bill number. Join blocks the UI thread until
                // Save finishes.
                Baocun = "";
                timerUpLoad.Stop();
                Thread th = new Thread(new ParameterizedThreadStart(Save));
                th.Start(frmpc);
                th.Join();
                //数据保存不成功
                if (Baocun == "不成功" || Baocun == "无法连接")
                {
                    MessageBox.Show(ShopSalesSpeakFor.ReturnMessage, GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
                else
                {
                    // On success the bill number is shown and logged, and the bill is printed with
                    // the dialog's table and the value of frmpc.cheng.
                    lblPrevBillNo.Text = Baocun;
                    Regent.GenericBusiness.Utility.WriteSysLog(this.MainConsole.globalRegent.UserID, ModuleName, "结算", "", Baocun);
                    this.Cursor = Cursors.WaitCursor;
                    this.PrintSaleBill(Baocun, frmpc.dt, frmpc.cheng);
                    this.Cursor = Cursors.Default;
                    // The thread has already finished at the first Join, so this one returns at
                    // once.
                    th.Join();
                    // After the controls are reset, the console closes and the module is opened
                    // again by name, which gives a new bill.
                    NewControl();
                    //结算完毕后，关闭该销售窗口，打开一张新的销售单
                    this.MainConsole.Close();
                    Regent.Generic.EventManager.OnOpenFormByTreeNodeTextEvent(PosQuickSpeakFor.ModuleName, false);
                }
            }
            #endregion
        }
        
    }

}
