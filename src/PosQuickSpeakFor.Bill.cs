/*
 * Builds and edits a point-of-sale bill whose lines are rows of a DataTable bound to
 * dataGridViewRegent1, with the line quantity and amount totals shown in txtQuantity and
 * txtTotalAmount. GoodsBind turns the entry fields for goods id, colour, length and size into a
 * new row. The sale-type text in lablSale picks the path: "定购" opens a stock distribution dialog
 * whose data set is kept in _DsSpeakFor, four other types check usable stock first, and return
 * types make negative lines. Barcode entry either sets the salesman on rows or hands off to
 * BarCodeBind. The other methods reset the form, reprice rows for a VIP, park and restore bills
 * through XML, drop zero-quantity rows and print the bill.
 */
using Regent.Generic;
using Regent.Windows;
using Regent.LocalBusiness;
using Regent.Print;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Text.RegularExpressions;
using Regent.Report.Define;
using DevExpress.XtraGrid.Views.Grid;

namespace Dorvitec.PosQuickSpeakFor
{
    public partial class PosQuickSpeakFor : Regent.Windows.AreaWorkBase
    {
        /// <summary>
        /// 用于自动绑定数据
        /// </summary>
        private void GoodsBind()
        {
            // The goods id is read here because ClearControl empties the text box at the end of a
            // successful add, while sID is still needed for the market place discount below.
            string sID = this.txtGoodsID.Text.Trim();

            string shopid = this.lblShopID.Text.Trim();

            int iQuantity = 1;

            // The new GUID becomes the row's ID and is also given to PosStockDistributed, so the
            // distribution rows it writes into _DsSpeakFor carry the same id; ClearBind uses that
            // id to remove them with the line.
            string strID = System.Guid.NewGuid().ToString();

            // The colour text is split on the full-width colon '：'. For "A1：Red" the colour id is
            // "A1" and the name is "Red"; text with no colon gives the whole text as id and an
            // empty name.
            string[] colorstr = this.comColor.Text.Split('：');
            string strcolor = colorstr[0];
            string strlong = this.comLong.Text;
            string strsize = this.comSize.Text;
            // Once offline, the flag stays set here; the connection is tested again only while the
            // form still thinks it is online.
            if (!GenericObject.IsOffline)
            {
                GenericObject.IsOffline = !regentGeneric.CanConnected();
            }
            // Success of the lookup is reported through regentGeneric.ReturnID, not through gg, so
            // gg is only used after ReturnID is checked.
            Regent.Generic.WsRegentGeneric.Goods2 gg = regentGeneric.GetGoods2ByDetail(this.txtGoodsID.Text.Trim(),this.lblShopID.Text.Trim(), strcolor, strlong, strsize);
            if (regentGeneric.ReturnID > 0)
            {
                // For "定购" the dialog decides the outcome: OK replaces _DsSpeakFor and the
                // quantity with the dialog's values; No clears the entry, closes the console and
                // raises the open-module event; any other result leaves without adding a row.
                if (this.lablSale.Text == "定购")
                {
                    PosStockDistributed pstock = new PosStockDistributed(this._DsSpeakFor, "", gg.GoodsId.Trim(), colorstr[0], this.comLong.Text, this.comSize.Text, this.MainConsole.globalRegent, strID, gg.UnitPrice);
                    DialogResult result = pstock.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        this._DsSpeakFor = pstock.ReturnDataSet;
                        iQuantity = pstock.ReturnQuantity;
                    }
                    else if (result == DialogResult.No)
                    {
                        ClearControl();
                        this.MainConsole.Close();
                        Regent.Generic.EventManager.OnOpenFormByTreeNodeTextEvent(PosQuickSpeakFor.ModuleName, false);
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
                else if (this.lablSale.Text == "团购" || this.lablSale.Text == "销售" || this.lablSale.Text == "内购" || this.lablSale.Text == "赠送")
                {
                    // The stock check runs only when negative stock is not allowed. isSize
                    // collects the message, and each later failing check overwrites it, so the
                    // last failure found is the one shown.
                    if (!IsAllowMinusStock())
                    {
                        string isSize = "";
                        string goodsid = gg.GoodsId.ToString().Trim();
                        // The size text is mapped to a size field name for the stock query, and
                        // ReturnID from this call shows whether the size is valid. The grid and
                        // local-check comparisons below still use the raw size text.
                        string size = regentGeneric.GetSizeFieldName(goodsid, strsize);
                        if (regentGeneric.ReturnID <= 0)
                        {
                            isSize = GetCaption("SizeIsWrong");
                        }
                        //获取系统库存数量
                        int stock = regentModule.GetCustomerUsableStockQuantityByCustomerID(this.lblShopID.Text, goodsid, strcolor, strlong, size);
                        // Zero or negative usable stock blocks the line on its own, even before
                        // the bill's own quantities are counted.
                        if (stock <= 0)//商品库存数量小于0时
                        {
                            isSize = GetCaption("NotAllowMinusStock") + stock.ToString();
                        }
                        //获取单据明细表的库存数量
                        int goodsQuantity = 0;
                        // Sums quantities of rows on this bill with the same goods, colour, length
                        // and size whose sale type is one of the four listed. The list is wrapped
                        // in commas so IndexOf matches whole entries only; rows of type "定购" are
                        // not counted.
                        for (int i = 0; i < this.gridView1.RowCount; i++)
                        {
                            if (this.gridView1.GetRowCellValue(i, "GoodsId").ToString() == goodsid &&
                              this.gridView1.GetRowCellValue(i, "ColorId").ToString() == strcolor &&
                              this.gridView1.GetRowCellValue(i, "GoodsLong").ToString() == strlong &&
                              this.gridView1.GetRowCellValue(i, "GoodsSize").ToString() == strsize &&
                              ",团购,销售,内购,赠送,".IndexOf("," + this.gridView1.GetRowCellValue(i, "lSale").ToString().Trim() + ",") != -1)
                            {
                                goodsQuantity += Convert.ToInt32(this.gridView1.GetRowCellValue(i, "Quantity"));
                            }
                        }
                        int mylocalQuantity = 0;
                        mylocalQuantity = _LocalCheck.GetLocalCheckQuantity(this.lblShopID.Text, goodsid, strcolor, strlong, strsize);
                        // Stock is compared with the quantity already on this bill plus the
                        // locally checked quantity plus the new line's own quantity. Example:
                        // stock 5, bill 2, local 2 gives 5 < 5, which is false, so the line is
                        // added; with local 3 it is rejected.
                        if (stock < goodsQuantity + mylocalQuantity + iQuantity)//系统库存小于（单据明细表的库存+本地核对数量）时
                        {
                            isSize = GetCaption("NotAllowMinusStock") + stock.ToString() + " " + GetCaption("ThisBill") + goodsQuantity.ToString();
                        }
                        // Any non-empty message stops the add, so no row is created when any of
                        // the three checks fails.
                        if (isSize != "")
                        {
                            MessageBox.Show(isSize, GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                    }
                }
                // The table is taken from the grid each time, so the row goes into whatever table
                // is bound, including one restored by eHangsList.
                this.SaleTable = (System.Data.DataTable)this.dataGridViewRegent1.DataSource;
                System.Data.DataRow dr = SaleTable.NewRow();

                dr["ID"] = strID;
                dr["lSale"] = this.lablSale.Text.ToString().Trim();
                // curSaleType is set before the branches below, which read it to choose the
                // discount and how quantity and amount are filled.
                curSaleType = this.lablSale.Text.ToString().Trim();
                dr["GoodsId"] = gg.GoodsId.ToString().Trim();
                dr["GoodsName"] = gg.GoodsName.ToString().Trim();
                dr["ColorId"] = colorstr[0];
                dr["ColorName"] = colorstr.Length > 1 ? colorstr[1] : "";
                dr["GoodsLong"] = this.comLong.Text;
                dr["GoodsSize"] = this.comSize.Text;
                // Prices are rounded to two places with midpoints away from zero, so 12.345
                // becomes 12.35.
                dr["UnitPrice"] = Math.Round(gg.UnitPrice, 2, MidpointRounding.AwayFromZero);
                dr["RetailPrice"] = Math.Round(gg.RetailPrice, 2, MidpointRounding.AwayFromZero);
                dr["SpecPrice"] = gg.SpecPrice;
                // The VIP discount is the default; for "团购" it is replaced by the whole-bill
                // discount unless that is still -1, the unset value NewControl writes.
                decimal dDiscount = GetVipDiscount(dr);

                //团购时使用整单折扣
                if (this.curSaleType == "团购" && (this._NewDiscountOfWhole != -1)) dDiscount = this._NewDiscountOfWhole;

                // Example: retail price 200 with discount 0.8 passes 160 to
                // GetDiscountPriceByOptions, and its result is the discounted unit price.
                dr["RetailPriceUP"] = GetDiscountPriceByOptions(gg.RetailPrice * dDiscount);
                if (this.curSaleType == "赠送")
                {
                    // A gift line is one unit with zero discount, price and amount, whatever
                    // quantity the dialog returned.
                    dr["Quantity"] = 1;
                    dr["Discount"] = 0;
                    dr["RetailPriceUP"] = 0;
                    dr["Amount"] = 0;
                }
                else if (IsReturnGood(this.curSaleType))
                {
                    // Return lines are one unit taken back, whatever the dialog quantity.
                    dr["Quantity"] = -1;

                    if (this.curSaleType == "赠送退货")
                    {
                        // For "赠送退货" the line carries no value, matching the zero-value gift line
                        // it reverses.
                        dr["Discount"] = 0;
                        dr["RetailPriceUP"] = 0;
                        dr["Amount"] = 0;
                    }
                    else
                    {
                        dr["Discount"] = dDiscount;
                        // The amount is built as text with a leading minus sign before the rounded
                        // unit price, so a price of 160 gives an amount of minus 160.
                        dr["Amount"] = "-" + Math.Round(GenericObject.ConvertToDecimal(dr["RetailPriceUP"]), 2, MidpointRounding.AwayFromZero).ToString();
                    }
                }
                else
                {
                    dr["Discount"] = dDiscount;
                    dr["Quantity"] = iQuantity;
                    // Example: unit price 160 with quantity 2 gives an amount of 320, rounded to
                    // two places.
                    dr["Amount"] = Math.Round(GenericObject.ConvertToDecimal(dr["RetailPriceUP"]) * iQuantity, 2, MidpointRounding.AwayFromZero);
                }

                dr["BuisnessMan"] = this.lblBuisnessMan.Text;
                // sID is the goods id captured at the start, still valid here because the entry
                // fields are cleared only after the row is added.
                dr["MarketPlaceDiscount"] = GetMarketPlaceDiscount(sID, shopid, gg.Reserve1, gg.Brand);
                // The balance price receives the whole row, so Discount, RetailPriceUP and Amount
                // must be filled before this call.
                dr["BalancePrice"] = GetBalancePrice(dr, MainConsole.globalRegent.ShopID, this.curSaleType);

                SaleTable.Rows.Add(dr);


                this.dataGridViewRegent1.DataSource = SaleTable;
                // Totals are rebuilt from every row rather than adding the new line, skipping null
                // cells. Example: amounts 320 and -160 give 160. Each quantity is converted to a
                // 16-bit integer, so a value beyond that range throws.
                RetailPrice = 0;
                Quantity = 0;
                for (int i = 0; i < SaleTable.Rows.Count; i++)
                {
                    if (SaleTable.Rows[i]["Amount"] != System.DBNull.Value)
                    {
                        RetailPrice += System.Convert.ToDecimal(SaleTable.Rows[i]["Amount"]);
                    }
                    if (SaleTable.Rows[i]["Quantity"] != System.DBNull.Value)
                    {
                        Quantity += System.Convert.ToInt16(SaleTable.Rows[i]["Quantity"]);
                    }
                }
                this.txtQuantity.Text = Quantity.ToString();
                this.txtTotalAmount.Text = RetailPrice.ToString();
                this.dRetailPrice = this.txtTotalAmount.Text;
                // Focus moves to the last row, which is the line just added.
                this.gridView1.FocusedRowHandle = SaleTable.Rows.Count - 1;
                this.gridView1.BestFitColumns();
                // Only the entry fields are cleared, ready for the next item; the bill and
                // salesman stay.
                ClearControl();
            }
            else
            {
                string strReturnMessage = regentGeneric.ReturnMessage;
                // An empty message from the lookup is replaced with the generic not-a-goods-number
                // caption.
                if (strReturnMessage == "") strReturnMessage = GetCaption("isNotGoodsNO");
                DevExpress.XtraEditors.XtraMessageBox.Show(strReturnMessage, GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }


        /// <summary>
        /// 清空数据
        /// </summary>
        private void ClearControl()
        {
            // Clears the goods entry fields only; bill rows, totals and salesman are kept.
            this.txtBarCode.Text = "";
            this.txtGoodsID.Text = "";
            this.comColor.Text = "";
            this.comLong.Text = "";
            this.comSize.Text = "";
        }

        /// <summary>
        /// 页面清空
        /// </summary>
        private void NewControl()
        {
            this.txtBarCode.Text = "";
            this.lblBuisnessMan.Text = "";
            // Resets the whole bill: sale type back to "定购", a fresh empty table bound to the
            // grid, VIP cleared, totals zeroed and the discount fields back to their neutral
            // values (1 for the in-discount, -1 meaning unset for the two others).
            this.lablSale.Text = "定购";
            this.dataGridViewRegent1.LookAndFeel.SkinName = "Caramel";
            this.lblVIP.Visible = false;
            // The new table is created before NewDataTable and bound to the grid only after it, so
            // the grid receives the prepared table.
            this.SaleTable = new System.Data.DataTable();
            NewDataTable();
            this.dataGridViewRegent1.DataSource = SaleTable;
            this.labVIP.Text = "1";
            this.lblVIPCode = "";
            this.txtGoodsID.Text = "";
            this.comColor.Text = "";
            this.comLong.Text = "";
            this.comSize.Text = "";
            this.txtQuantity.Text = "0";
            this.txtTotalAmount.Text = "0.00";
            this.txtPosRemark.Text = "";
            this._DiscountInDiscount = 1;
            this._UserRightDiscount = -1;
            this._NewDiscountOfWhole = -1;
            SetSpeakForDataSet();
        }

        private void ReadOnlyEnd()
        {
        }

        /// <summary>
        /// 条码回车事件
        /// </summary>
        private void txtBarCode_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Any exception from this handler is shown in a message box instead of leaving the
            // event.
            try
            {
                // The barcode is normalised through GetBarcodeByOption on every key, before the
                // Enter check.
                string strBARCODE = Regent.Common.Utility.GetBarcodeByOption(this.txtBarCode.Text.Trim());

                if (e.KeyCode == System.Windows.Forms.Keys.Enter)
                {
                    if (this.txtBarCode.Text.Trim() != "")
                    {
                        // Input is split on spaces. "SM 0012 3" looks up the salesman for "0012"
                        // and sets it on grid row 3; "SM 0012" sets it on every row. Only "SM" or
                        // "sm" as the first token starts this path.
                        string[] strs = strBARCODE.Split(' ');
                        if (strs[0] == "SM" || strs[0] == "sm")
                        {
                            // Exactly three tokens is the single-row form; any other count of two
                            // or more falls to the all-rows branch, which reads only the second
                            // token.
                            if (strs.Length == 3)
                            {
                                // The row part must be digits only, so "3a" or "-1" is rejected
                                // with a message.
                                Regex reg = new Regex("^[0-9]+$"); //数字
                                if (reg.IsMatch(strs[2]))
                                {
                                    string BuisnessMan = dictionary.GetSalesManByCustomer(strs[1].Trim(), MainConsole.globalRegent.ShopID);
                                    // A null result means no salesman was found for the customer
                                    // code, and the label is cleared so no stale name remains.
                                    if (BuisnessMan != null)
                                    {
                                        this.lblBuisnessMan.Text = BuisnessMan;
                                        SetgridView(BuisnessMan, strs[2]);
                                        this.txtBarCode.Text = "";
                                    }
                                    else
                                    {
                                        DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NoisBuisnessMan"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                        this.txtBarCode.Text = "";
                                        this.lblBuisnessMan.Text = "";
                                        return;
                                    }
                                }
                                else
                                {
                                    DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("BuisnessManNumeral"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    this.txtBarCode.Text = "";
                                    return;
                                }
                            }
                            else
                            {
                                // A bare "SM" has no customer code, so it is rejected before
                                // strs[1] is read.
                                if (strs.Length < 2)
                                {
                                    DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NoisBuisnessMan"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    this.lblBuisnessMan.Text = "";
                                    this.txtBarCode.Text = "";
                                    return;
                                }
                                string BuisnessMan = dictionary.GetSalesManByCustomer(strs[1].Trim(), MainConsole.globalRegent.ShopID);
                                if (BuisnessMan != null)
                                {
                                    this.lblBuisnessMan.Text = BuisnessMan;
                                    SetgridView(BuisnessMan, "");
                                    this.txtBarCode.Text = "";
                                }
                                else
                                {
                                    DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NoisBuisnessMan"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    this.lblBuisnessMan.Text = "";
                                    this.txtBarCode.Text = "";
                                    return;
                                }
                            }
                        }
                        else
                        {
                            //系统产生的条码
                            string strSOURCE = Regent.Common.Utility.GetBarcodeByOption(this.txtBarCode.Text.Trim());
                            // Any input not starting with the SM token is treated as a goods
                            // barcode, which must exist and be permitted for the current user
                            // before it is bound.
                            if (!regentGeneric.IsExistBarcode(MainConsole.globalRegent.UserID, strSOURCE))
                            {
                                DevExpress.XtraEditors.XtraMessageBox.Show("该条码不存在或者没有该条码的权限", GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                this.txtBarCode.Text = "";
                                return;
                            }
                            this.labelRegent6.Text = "条码";//判断是文本输入还是扫描仪扫描
                            BarCodeBind();
                        }

                    }
                    else
                    {
                        // Pressing Enter on an empty box only shows a prompt.
                        DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("InputBarcode"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }

            }
            catch (System.Exception ef)
            {
                System.Windows.Forms.MessageBox.Show(ef.Message, "", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }
        }

        private void txtBarCode_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        /// <summary>
        /// 全单据赋点头人值
        /// </summary>
        private void SetgridView(string sBuisnessMan, string rowNumber)
        {
            // An empty row number means every row of the grid receives the salesman.
            if (rowNumber == "")
            {
                for (int i = 0; i < this.gridView1.RowCount; i++)
                {
                    this.gridView1.SetRowCellValue(i, "BuisnessMan", sBuisnessMan);
                }
            }
            else
            {
                // rowNumber is a 1-based row number from the barcode, so 1 is subtracted. Values
                // above 32767 overflow the 16-bit conversion, and numbers past the last row go to
                // a handle with no row.
                this.gridView1.SetRowCellValue(Convert.ToInt16(rowNumber) - 1, "BuisnessMan", sBuisnessMan);
            }
        }

        /// <summary>
        /// 货号回车
        /// </summary>
        private void txtGoodsID_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        /// <summary>
        /// 货号绑定下面数据
        /// </summary>
        private void ComboBoxEditBind()
        {
            // All three lists are cleared first so options of the previous goods are never left
            // behind.
            this.comColor.Properties.Items.Clear();
            this.comLong.Properties.Items.Clear();
            this.comSize.Properties.Items.Clear();
            //自动匹配下面选项
            dictionary.GetDictColor(this.comColor, this.txtGoodsID.Text.Trim());//绑定颜色
            // The colour list decides whether the goods id is accepted: with no colours, length
            // and size are not bound and the id is cleared with a message.
            if (this.comColor.Properties.Items.Count > 0)
            {
                dictionary.GetDictLong(this.comLong, this.txtGoodsID.Text.Trim());//绑定长度
                dictionary.GetDictSize(this.comSize, this.txtGoodsID.Text.Trim());//绑定尺码
                this.comColor.Focus();
            }
            else
            {
                this.txtGoodsID.Focus();
                this.txtGoodsID.Text = "";
                DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NotGoodsNo"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 绑定颜色回车
        /// </summary>
        private void comColor_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        /// <summary>
        /// 绑定长度回车
        /// </summary>
        private void comLong_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        /// <summary>
        /// 绑定尺码回车
        /// </summary>
        private void comSize_KeyPress(object sender, KeyPressEventArgs e)
        {
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="BillNo"></param>
        private void PrintSaleBill(string BillNo, DataTable dtPosCheck, string cheng)
        {
            //经理或以上权限不打印小票
            if (NotViewAndPrint.Trim() != "1")
            {
                // Printing needs both the customer option "Cust_PrintSmallNote" equal to "1" and
                // the local "PrintSaleBill" setting, which defaults to true when absent.
                bool blIfPrint = true;
                blIfPrint = Regent.LocalBusiness.ChannelOptions.GetCustomerValue(this.MainConsole.globalRegent.ShopID, "Cust_PrintSmallNote") == "1";

                //判断是否需要打印
                bool blIsPrintSaleBill = true;
                blIsPrintSaleBill = Convert.ToBoolean(_LocalGeneric.GetValue("PrintSaleBill", true));

                if (blIsPrintSaleBill && blIfPrint)
                {
                        ReportHelper.Operator = this.MainConsole.globalRegent.UserID;
                        ReportHelper.WebUser = "001";
                        ReportHelper.WebPassword = "YOUR_PASSWORD";
                        // The bill is fetched again by number in the size-vertical layout and
                        // merged before printing, so the printout reflects the saved bill, not the
                        // grid.
                        DataSet ds0 = regentModule.GetShopSalesForSizeVertical(BillNo, Regent.Generic.WsRegentModule.OrderType.销售单);

                        ds0 = Regent.Common.Utility.MergePringData(ds0);

                        // PosPrintView "1" shows a preview only; otherwise the bill is printed
                        // directly.
                        if (this.PosPrintView.Trim() == "1")
                        {
                            ModulePrint.ShowPrintPreview(Module.销售, "SizeVertical", ds0, "打印");
                        }
                        else
                        {

                            
                            int iPrintCount = 1;

                            // The copy count comes from local settings with 1 as the default; a
                            // count of 0 or less prints nothing.
                            iPrintCount = Convert.ToInt32(_LocalGeneric.GetValue("POSPrintSaleBillCount", 1));
                            for (int i = 1; i <= iPrintCount; i++)
                            {
                                // Example: with 2 copies, the first prints with PaperRemarks "顾客联"
                                // and the second with it blank. The data set needs a "Check" table
                                // with at least one row.
                                if (i == 1)
                                {

                                    ds0.Tables["Check"].Rows[0]["PaperRemarks"] = "顾客联";
                                }
                                else
                                {
                                    ds0.Tables["Check"].Rows[0]["PaperRemarks"] = "";
                                }
                                ModulePrint.DirectPrint(Module.销售, "SizeVertical", ds0);
                            }
                        }

                }
            }
        }

        



        /// <summary>
        /// 　全部清空
        /// </summary>
        public void ClearBind(int Icount, System.Data.DataTable dt, string cheng, System.Data.DataTable dt1, System.Data.DataTable dtVipPayment)
        {
            // Icount 1 removes the focused line after confirmation; any other value cancels the
            // whole bill. With an empty grid only a notice is shown.
            if (this.gridView1.RowCount > 0)
            {
                if (Icount == 1)
                {
                    if (System.Windows.Forms.DialogResult.Yes == DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("deletelines"), GetCaption("NoticeMessage"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk))
                    {
                        Regent.GenericBusiness.Utility.WriteSysLog(this.MainConsole.globalRegent.UserID, ModuleName, "取消单行记录", "", "");
                        // A "定购" line also has distribution rows in _DsSpeakFor keyed by the
                        // line's ID, the GUID set in GoodsBind; they are removed so they do not
                        // outlive the line.
                        if (this.gridView1.GetRowCellValue(this.gridView1.FocusedRowHandle, "lSale").ToString().Trim() == "定购")
                        {
                            string sID = Regent.Generic.GenericObject.ConvertToString(this.gridView1.GetRowCellValue(this.gridView1.FocusedRowHandle, "ID"));
                            // Select returns an array, so rows can be removed from the table while
                            // looping over it without disturbing the loop.
                            DataRow[] drsCust = this._DsSpeakFor.Tables["Customer"].Select("id = '" + sID + "'");
                            foreach (DataRow drCust in drsCust)
                            {
                                this._DsSpeakFor.Tables["Customer"].Rows.Remove(drCust);
                            }
                            drsCust = this._DsSpeakFor.Tables["Warehouse"].Select("id = '" + sID + "'");
                            foreach (DataRow drCust in drsCust)
                            {
                                this._DsSpeakFor.Tables["Warehouse"].Rows.Remove(drCust);
                            }
                        }
                        this.gridView1.DeleteRow(this.gridView1.FocusedRowHandle);
                        this.gridView1.MoveNext();
                        // After the delete, totals are recomputed by SumPrice while rows remain;
                        // removing the last row resets the whole form instead.
                        if (this.gridView1.RowCount > 0)
                        {
                            SumPrice();
                        }
                        else
                        {
                            NewControl();
                        }
                    }
                }
                else
                {
                    if (System.Windows.Forms.DialogResult.Yes == DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("QuXiaoDan"), GetCaption("NoticeMessage"), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Asterisk))
                    {
                        Regent.GenericBusiness.Utility.WriteSysLog(this.MainConsole.globalRegent.UserID, ModuleName, "取消单据", "", "");
                        // Cancelling the bill logs the action and resets everything, including
                        // _DsSpeakFor through NewControl.
                        NewControl();
                    }
                }
            }
            else
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NoisQuXiaoDan"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// vip折扣回调函数
        /// </summary>
        public void VIPCustomer(bool sType, string VipCode, string sRemark, decimal IDiscount, bool StrZkz, decimal DiscountInDiscount)
        {
            // When sType is true the VIP values are stored and every line is repriced; when false
            // the VIP labels and code are cleared but line values stay as they are.
            if (sType)
            {
                this.Discount = IDiscount;
                this.labVIP.Text = IDiscount.ToString();
                this.lblVIPCode = VipCode;
                this.txtRemark = sRemark;
                this._DiscountInDiscount = DiscountInDiscount;//套装内件自身折扣
                decimal dRETAIL;//零售价
                decimal DiscountVip;//按折扣折后价
                decimal balancePrice;

                for (int i = 0; i < this.gridView1.RowCount; i++)
                {
                    // Gift and return lines keep their values; only other lines are repriced with
                    // the new discount.
                    if (this.gridView1.GetRowCellValue(i, "lSale").ToString().Trim() != "赠送" && !IsReturnGood(this.gridView1.GetRowCellValue(i, "lSale").ToString().Trim()))
                    {
                        DiscountVip = GetVipDiscount(this.gridView1.GetDataRow(i));
                        dRETAIL = Convert.ToDecimal(this.gridView1.GetRowCellValue(i, "RetailPrice"));

                        // The same ClickCount assignment precedes each of the three cell writes;
                        // keep it in front of any write added here.
                        ClickCount = 10;
                        this.gridView1.SetRowCellValue(i, "Discount", DiscountVip);

                        ClickCount = 10;
                        this.gridView1.SetRowCellValue(i, "RetailPriceUP", GetDiscountPriceByOptions((dRETAIL * DiscountVip)));

                        ClickCount = 10;
                        // The amount is computed from the RetailPriceUP just written, so the order
                        // discount, price, amount matters. Example: retail 300 with discount 0.9
                        // passes 270 to the price rule; with quantity 2 the amount is twice that
                        // price.
                        this.gridView1.SetRowCellValue(i, "Amount", Math.Round((Convert.ToDecimal(this.gridView1.GetRowCellValue(i, "RetailPriceUP")) * Convert.ToDecimal(this.gridView1.GetRowCellValue(i, "Quantity"))), 2, MidpointRounding.AwayFromZero));

                        // Balance price is taken from the updated row and rounded to two places,
                        // so it is computed after the other three cells.
                        balancePrice = GetBalancePrice(this.gridView1.GetDataRow(i), MainConsole.globalRegent.ShopID, this.gridView1.GetRowCellValue(i, "lSale").ToString().Trim());
                        balancePrice = Math.Round(balancePrice, 2, MidpointRounding.AwayFromZero);
                        this.gridView1.SetRowCellValue(i, "BalancePrice", balancePrice);
                    }
                }
                this.lblVIP.Visible = true;
            }
            else
            {
                this.lblVIP.Visible = false;
                this.labVIP.Visible = false;
                this.labVIP.Text = "1";
                this.lblVIPCode = "";
                this.txtRemark = "";
            }
        }

        /// <summary>
        /// 挂单回调函数
        /// </summary>
        public void sHangsList(string NumbID) //挂单
        {
            //写入XML文件
            if (Regent.PosOne.HangsListXML.WriteXmlToFile((System.Data.DataTable)this.dataGridViewRegent1.DataSource, NumbID, this.MainConsole.globalRegent.ShopID, this.lblVIPCode, this.Discount, this.txtPosRemark.Text, this.MainConsole.globalRegent.UserID, this.txtTotalAmount.Text.Trim()))
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("GuaDanCheng"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                NewControl();
            }
            else
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("GuaDanShi"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 挂单回调函数
        /// </summary>
        public void eHangsList(System.Data.DataSet ds, string NumbID)
        {
            // A parked bill is stored as tables named with the bill number plus "01" for its lines
            // and "02" for its header fields.
            System.Data.DataTable dtBill = ds.Tables[NumbID + "01"];
            // The restored line table becomes the grid's data source directly, so later lines are
            // added to it.
            this.dataGridViewRegent1.DataSource = dtBill;
            this.lblBuisnessMan.Text = "";
            this.lablSale.Text = GetCaption("Sale1");
            int quantity = 0;
            // Quantities are summed from the text of each line using a 16-bit conversion; an empty
            // or non-numeric quantity throws.
            for (int i = 0; i < ds.Tables[NumbID + "01"].Rows.Count; i++)
            {
                quantity += Convert.ToInt16(ds.Tables[NumbID + "01"].Rows[i]["Quantity"].ToString().Trim());
            }
            this.txtQuantity.Text = quantity.ToString();
            System.Data.DataTable dtcheck = ds.Tables[NumbID + "02"];
            // The VIP label is shown only when the parked bill has a card number.
            if (dtcheck.Rows[0]["VIP卡号"].ToString().Trim() != "")
            {
                this.lblVIP.Visible = true;
            }
            this.txtTotalAmount.Text = dtcheck.Rows[0]["总金额"].ToString().Trim();
            this.labVIP.Text = dtcheck.Rows[0]["折扣"].ToString().Trim();
            this.lblVIPCode = dtcheck.Rows[0]["VIP卡号"].ToString().Trim();
            // The salesman comes from the first line, so the restored table needs at least one
            // row.
            this.lblBuisnessMan.Text = dtBill.Rows[0]["BuisnessMan"].ToString().Trim();
            // Both tables are removed and the rest of the data set is written back, so a restored
            // bill is no longer parked.
            ds.Tables.Remove(NumbID + "01");
            ds.Tables.Remove(NumbID + "02");
            Regent.PosOne.HangsListXML.WriteXmlFile(ds);
        }

        /// <summary>
        /// 清空为零的选项
        /// </summary>
        private void ClearZeroQuantity()
        {
            if (this.dataGridViewRegent1.DataSource != null)
            {
                // The check compares exact types, so only a plain DataTable as the data source is
                // cleaned.
                if (this.dataGridViewRegent1.DataSource.GetType().Equals(typeof(System.Data.DataTable)))
                {
                    System.Data.DataTable dt = (System.Data.DataTable)this.dataGridViewRegent1.DataSource;
                    DataRow[] foundRows = new DataRow[0];
                    // Rows with a null or zero quantity are collected first and removed in a
                    // second loop, because removing from dt.Rows while enumerating it would throw.
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (DBNull.Value.Equals(dr["Quantity"]) || Convert.ToInt32(dr["Quantity"]) == 0)
                        {
                            Array.Resize<DataRow>(ref foundRows, foundRows.Length + 1);
                            foundRows[foundRows.Length - 1] = dr;
                        }
                    }
                    foreach (DataRow dr in foundRows)
                    {
                        dt.Rows.Remove(dr);
                    }
                }
            }
        }
    }
}
