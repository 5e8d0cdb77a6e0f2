/*
 * Uploads locally stored POS data to the server and handles the till screen's keys, labels, timers
 * and grid setup. Upload first syncs day-balance dates and then sends pending checks one by one.
 * It reports through the _IsUploadSuccess, _IsUploadSuccessNoError and _UploadReturnMessage
 * fields, which DoUpload reads after calling it. CalDetailIntegral computes per-line VIP integral
 * on a copy of the goods grid's table. InitSaleStatusList builds the ordered _SaleStatusList that
 * ChangeSaleStatus cycles through on F12. KeyDownFromConsole maps function keys and Ctrl/Alt
 * combinations to dialogs and actions, and several double-click handlers re-send those keys.
 */
using System;
using System.Data;
using System.Drawing;
using System.Runtime.Remoting;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using Regent.Common;
using Regent.Generic;
using Regent.PosOne;
using Regent.Windows;
namespace Dorvitec.PosQuickSpeakFor
{
    public partial class PosQuickSpeakFor : AreaWorkBase
    {
        /// <summary>
        /// Passing an empty string uploads every check still waiting locally; any other value
        /// uploads only the check with that local ID. Day-balance dates are always synced first,
        /// whichever form is used.
        /// </summary>
        private void Upload(object curLocalCheckID)
        {
            // A call made while another upload is still running returns at once and leaves the
            // result fields as the earlier run set them.
            if (this._IsRuningUpload)
            {
                return;
            }
            else 
            {
				// Returning here, before the flag is set, means the finally block below has
				// nothing to restore. The result fields also keep their previous values.
				if (GenericObject.IsOffline)
				{
					//当前是离线状态，无法使用Web Service
					return;
				}

                // From here on, the running flag and the disabled upload button are restored in
                // the finally block, also when a call in between throws.
                this._IsRuningUpload = true;
                ((PosSpeakForButtonTools)this[ToolsPosition.Top]).SetUploadButton(false);
                EventManager.OnUpdateStatusBarEvent(this.GetCaption("SynchroData"), true);
                try
                {
                    DataTable dtBalanceDate, dtCheckDetail, dtPayment, dtTokenCoil, dtVipAmount;
                    string curCheckID = "";
                    string IsSuccess = "";

                    // The result fields are reset on each run. _IsUploadSuccess turns false for
                    // "nothing to upload" too, while _IsUploadSuccessNoError turns false only on
                    // real failures, and that second flag is the one DoUpload uses.
                    this._IsUploadSuccess = true;
                    this._UploadReturnMessage = "";
                    this._IsUploadSuccessNoError = true;

                    bool isExist = true;

                    //上传结账记录
                    DataTable dtBalance = this._LocalPosDayBalance.GetPosDayBalanceDateDataTable(this.MainConsole.globalRegent.ShopID);
                    DataRow curBalanceRow = null;
                    // Local balance dates not yet dealed are written to the server and deleted
                    // locally only when ReturnID is non-negative. A failed write is kept for the
                    // next run, while dates already dealed are deleted without being sent.
                    for (int i = 0; i < dtBalance.Rows.Count; i++)
                    {
                        curBalanceRow = dtBalance.Rows[i];

                        if (!this._LocalPosDayBalance.IsDealed(this.MainConsole.globalRegent.ShopID, Convert.ToDateTime(curBalanceRow["BalanceDate"])))
                        {
                            regentGeneric.WritePosBalanceDate2(this.MainConsole.globalRegent.ShopID, Convert.ToDateTime(curBalanceRow["BalanceDate"]), GenericObject.ConvertToDecimal(curBalanceRow["ReserveMoney"]));
                            if (regentGeneric.ReturnID >= 0)
                            {
                                this._LocalPosDayBalance.DeletePosDayBalanceDate(this.MainConsole.globalRegent.ShopID, Convert.ToDateTime(curBalanceRow["BalanceDate"]));
                            }
                        }
                        else
                        {
                            this._LocalPosDayBalance.DeletePosDayBalanceDate(this.MainConsole.globalRegent.ShopID, Convert.ToDateTime(curBalanceRow["BalanceDate"]));
                        }

                    }

                    // The server's current balance date is stored locally and marked dealed at
                    // once. The loop above then deletes it on the next run instead of writing it
                    // back. DateTime.MinValue means the server returned no date.
                    DateTime balanceDate = regentGeneric.GetPosBalaceDate(this.MainConsole.globalRegent.ShopID);
                    if (regentGeneric.ReturnID >= 0)
                    {
                        if (!balanceDate.Equals(DateTime.MinValue))
                        {
                            this._LocalPosDayBalance.WritePosDayBalanceDate(this.MainConsole.globalRegent.ShopID, balanceDate);
                            this._LocalPosDayBalance.DealPosDayBalance(this.MainConsole.globalRegent.ShopID, balanceDate);
                        }
                    }

                    // ToString() is used so that both the empty-string form from DoUpload and a
                    // check ID passed as an object can be compared.
                    if (curLocalCheckID.ToString() == "")
                    {
                        dtBalanceDate = this._LocalCheck.GetToDealCheckList(this.MainConsole.globalRegent.ShopID);
                    }
                    else
                    {
                        dtBalanceDate = this._LocalCheck.GetCheck(curLocalCheckID.ToString());
                    }

                    if (dtBalanceDate.Rows.Count > 0)
                    {
                        //上传零售单记录
                        foreach (DataRow row in dtBalanceDate.Rows)
                        {
                            // The manual number together with Customer_ID is what the server-side
                            // duplicate checks below look up.
                            string manualNum = row["Manual_ID"].ToString();
                            curCheckID = row["CheckID"].ToString();
                            dtCheckDetail = this._LocalCheck.GetCheckDetail(curCheckID);
                            dtPayment = this._LocalCheck.GetPayment(curCheckID);
                            dtTokenCoil = this._LocalCheck.GetCheckTokenCoil(curCheckID);
                            dtVipAmount = this._LocalCheck.GetCheckVipAmount(curCheckID);
                            // A check with no detail rows is only logged; it still goes through
                            // the duplicate check and upload below.
                            if (dtCheckDetail.Rows.Count == 0)
                            {
                                GenericObject.WriteTextLog("dtCheckDetail table 没有记录");
                            }

                            // The IsSaveToTempTable option picks the Ex variant of the lookup. The
                            // option is re-read at each use rather than cached.
                            if (regentGeneric.GetOptions("IsSaveToTempTable").Trim() == "1")
                            {
                                isExist = this.regentModule.IsExistsShopSalesByManualId2Ex(manualNum, row["Customer_ID"].ToString());
                            }
                            else
                            {
                                isExist = this.regentModule.IsExistsShopSalesByManualId2(manualNum, row["Customer_ID"].ToString());
                            }

                            // A check the server already has is marked dealed locally without
                            // being sent again. A retry after an earlier partial upload therefore
                            // does not create a duplicate sale.
                            if (isExist)
                            {
                                GenericObject.WriteTextLog("手工单号重复.   ManualID:" + curCheckID);
                                this._LocalCheck.DealCheck(curCheckID);
                            }
                            else
                            {
                                // A DBNull or any value other than "1" in dealed counts as not yet
                                // uploaded.
                                if (row["dealed"] == System.DBNull.Value || row["dealed"].ToString().Trim() != "1")
                                {
                                    // The condition reduces to this: in temp-table mode, always
                                    // send; otherwise send only while "Check" is not locked.
                                    if (regentGeneric.GetOptions("IsSaveToTempTable").Trim() == "1" ||
                                        (regentGeneric.GetOptions("IsSaveToTempTable").Trim() != "1" && !regentGeneric.IsLocked("Check")))
                                    {
                                        // Business2 reports its outcome as a string. Either of the
                                        // two failure strings stops the whole loop, so this check
                                        // and every later one stay pending for the next upload.
                                        IsSuccess = ShopSalesSpeakFor.Business2(dtCheckDetail, dtPayment, row, dtTokenCoil, dtVipAmount, this._DsSpeakFor);
                                        if (IsSuccess == "不成功" || IsSuccess == "无法连接")
                                        {
                                            this._IsUploadSuccess = false;
                                            this._IsUploadSuccessNoError = false;
                                            this._UploadReturnMessage = ShopSalesSpeakFor.ReturnMessage;
                                            GenericObject.WriteTextLog(this._UploadReturnMessage + "   ManualID:" + curCheckID);
                                            break;
                                        }
                                        // After a send, the check is marked dealed only if the
                                        // server now shows it. A send that reported success but
                                        // left no record is retried on a later run.
                                        if (regentGeneric.GetOptions("IsSaveToTempTable").Trim() == "1")
                                        {
                                            isExist = this.regentModule.IsExistsShopSalesByManualId2Ex(manualNum, row["Customer_ID"].ToString());
                                        }
                                        else
                                        {
                                            isExist = this.regentModule.IsExistsShopSalesByManualId2(manualNum, row["Customer_ID"].ToString());
                                        }
                                        if (isExist)
                                        {
                                            this._LocalCheck.DealCheck(curCheckID);
                                        }
                                    }
                                    else
                                    {
                                        // A locked "Check" stops the remaining uploads with the
                                        // UploadFailed caption instead of skipping just this
                                        // check.
                                        this._IsUploadSuccess = false;
                                        this._IsUploadSuccessNoError = false;
                                        this._UploadReturnMessage = this.GetCaption("UploadFailed");
                                        GenericObject.WriteTextLog(this._UploadReturnMessage + "   ManualID:" + curCheckID);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No pending rows leaves _IsUploadSuccessNoError true, so DoUpload still
                        // treats the upload as successful.
                        this._IsUploadSuccess = false;
                        this._UploadReturnMessage = this.GetCaption("NoRecordUpload");
                    }
                }
                finally
                {
                    // This runs even when a call above throws. The exception still reaches the
                    // caller after the button and status bar are reset.
                    this._IsRuningUpload = false;

                    ((PosSpeakForButtonTools)this[ToolsPosition.Top]).SetUploadButton(true);

                    EventManager.OnUpdateStatusBarEvent(this.GetCaption("BeReady"), false);
                }
            }
        }

        /// <summary>
        /// The method works on a copy of the grid's table, so the grid itself is unchanged. The
        /// copy's view is sorted by Discount descending, and the integral exchange amount is used
        /// up against rows in that order. Each row's result goes into the added Integral column,
        /// which holds rounded numbers or negative redemption values despite being a string column.
        /// </summary>
        private DataTable CalDetailIntegral(decimal discountAmount, bool isPromo, decimal integralExchangeAmount, decimal integralRate)
        {
            DataTable tmpGoods = ((DataTable)this.dataGridViewRegent1.DataSource).Copy();
            tmpGoods.DefaultView.Sort = "Discount DESC";
            tmpGoods.Columns.Add("Integral", typeof(string));

            //计算未折扣总金额
            decimal totalGoodsWithOutDiscount = 0;
            foreach (DataRow row in tmpGoods.Rows)
            {
                // This total uses list price times quantity, so it is the pre-discount amount used
                // to derive the overall discount ratio.
                totalGoodsWithOutDiscount = totalGoodsWithOutDiscount + GenericObject.ConvertToDecimal(row["UnitPrice"]) * GenericObject.ConvertToInt(row["Quantity"]);
            }

            decimal curDiscount = 0;
            if (totalGoodsWithOutDiscount != 0)
            {
                if (discountAmount != 0)
                {
                    // For example, a 200 list total, a txtTotalAmount of 180 and a discountAmount
                    // of 20 give (180 - 20) / 200 = 0.8. The ratio stays 0 when either the list
                    // total or discountAmount is 0, and it is only used in the per-check integral
                    // fallback below.
                    curDiscount = (GenericObject.ConvertToDecimal(this.txtTotalAmount.Text) - discountAmount) /
                                  totalGoodsWithOutDiscount;
                }
            }

            decimal curIntegral = 0;
            decimal curMultiple = 1;
            decimal curIntegralExchange = integralExchangeAmount;
            decimal curIntegralAmount = 0;
            decimal curExchangeIntegral = 0;
            decimal sign = 1;

            foreach (DataRowView baseRowView in tmpGoods.DefaultView)
            {
                DataRow curRow = baseRowView.Row;

                // Rows of type "换购" get the negated redemption integral of their goods. They skip
                // the exchange-amount logic, so they neither consume nor affect the remaining
                // exchange amount.
                if (GenericObject.ConvertToString(curRow["lSale"]).Trim() == "换购")
                {
                    curExchangeIntegral = regentGeneric.GetRedemptionIntegral(GenericObject.ConvertToString(curRow["GoodsId"]));
                    curRow["Integral"] = -curExchangeIntegral;
                    continue;
                }
                // A VIP integral setting for the goods takes precedence. In the fallback branch,
                // curMultiple is not set, so it keeps whatever value the last row with a setting
                // gave it, starting at 1.
                DataSet dsIntegral = this.regentModule.GetIntegralByVipIntegralSet(this.lblVIPCode, this.MainConsole.globalRegent.ShopID, Convert.ToDateTime(this.MainConsole.globalRegent.ShopDate), curRow["GoodsID"].ToString());
                if (dsIntegral != null && dsIntegral.Tables.Count > 0 && dsIntegral.Tables[0].Rows.Count > 0)
                {
                    curIntegral = GenericObject.ConvertToDecimal(dsIntegral.Tables[0].Rows[0]["Integral"]);
                    curMultiple = GenericObject.ConvertToDecimal(dsIntegral.Tables[0].Rows[0]["IntegralMultiple"]);
                }
                else
                {
                    curIntegral = this.regentModule.GetVipIntegralByCheck(Convert.ToDateTime(this.MainConsole.globalRegent.ShopDate), this.MainConsole.globalRegent.ShopID, this.lblVIPCode, curRow["GoodsID"].ToString(), curRow["ColorID"].ToString(),
                        curRow["GoodsLong"].ToString(), curRow["GoodsSize"].ToString(), GenericObject.ConvertToDecimal(curRow["RetailPriceUP"]), curDiscount, isPromo);
                }

                // The remaining exchange amount is subtracted from this row's amount. A row
                // smaller than the remainder gives a negative value, and sign then carries that
                // negative into the result.
                curIntegralAmount = GenericObject.ConvertToDecimal(curRow["Amount"]) - curIntegralExchange;
                // 负库存处理
                if (curIntegralAmount != 0)
                {
                    // sign is +1 or -1 here, and 0 below when the row amount exactly equals the
                    // remaining exchange amount.
                    sign = Math.Abs(curIntegralAmount) / curIntegralAmount;
                }
                else
                {
                    sign = 0;
                }

                curIntegralAmount = Math.Abs(curIntegralAmount);
                if (curIntegralAmount > 0)
                {
                    if (curIntegral == 0)
                    {
                        curRow["Integral"] = 0;
                    }
                    else
                    {
                        // For example, with exchange 50 and a first row Amount of 80, the base is
                        // 30. With an integral setting of 10, multiple 1 and rate 1, the row gets
                        // 30 / 10 * 1 * 1 = 3.00. From then on the exchange amount is zero for
                        // every later row.
                        curRow["Integral"] = Math.Round(curIntegralAmount / curIntegral * curMultiple * integralRate, 2, MidpointRounding.AwayFromZero) * sign;
                    }

                    curIntegralExchange = 0;
                }
                else
                {
                    // This branch is reached only when Amount equals the remaining exchange amount
                    // or both are zero. The remainder then drops to zero, and this row's Integral
                    // is left unset.
                    curIntegralExchange = curIntegralExchange - GenericObject.ConvertToDecimal(curRow["Amount"]);
                }
            }

            return tmpGoods;
        }

        /// <summary>
        /// 保存零售单
        /// </summary>
        /// <param name="obj"></param>
        private void Save(object obj)
        {
            // Any exception, including a failed cast of obj, is shown to the user in the catch
            // below rather than passed to the caller.
            try
            {
                PosCheck curPosCheck = (Regent.PosOne.PosCheck)obj;

                if (!regentGeneric.IsLocked("Check"))
                {
                    // The check is saved with _CheckDateTime moved back one day. The returned
                    // status is kept in Baocun for other code to read.
                    Baocun = ShopSalesSpeakFor.Business2(this.DtDetail, curPosCheck.dt, this.MainConsole.globalRegent.ShopID, this.txtPosRemark.Text,
                        this.MainConsole.globalRegent.UserID, this.lblVIPCode, curPosCheck.cheng, curPosCheck.Tokdt, this.MainConsole.globalRegent.UserShift, curPosCheck.dataTableVipPayment, this.MainConsole.globalRegent.Machine,
                        this._CheckDateTime.AddDays(-1), "", this._DsSpeakFor, curPosCheck.IntegralExchange);

                    // For VIPs who earn integral, the server's current grade is compared with
                    // _VipGrade, which holds the grade from before the sale, so an upgrade caused
                    // by this sale is announced.
                    if (Regent.Common.Utility.IsUserVipIntetral(this.lblVIPCode))
                    {
                        Regent.Generic.WsRegentGeneric.CustomerVip curVip = regentGeneric.GetCustomerVip(this.lblVIPCode);
                        if (curVip != null)
                        {
                            if (!this._VipGrade.Trim().Equals(curVip.VipGrade.Trim(), StringComparison.OrdinalIgnoreCase))
                            {
                                MessageBox.Show("VIP等级已经升级", this.GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }

                    // _VipGrade is cleared after each unlocked save, whether or not a grade
                    // comparison took place.
                    this._VipGrade = "";
                }
                else
                {
                    MessageBox.Show(this.GetCaption("UploadFailed"), this.GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            catch (Exception ex)
            {
                string strError = LanguageManager.GetLanguage("ApplicationStar", "Error");
                ExceptionManager.ShowMessage(ex.Message, strError, ex.ToString());
            }
        }

        /// <summary>
        /// The order of entries here is the order that F12 cycles through. The list is cleared
        /// first so that repeated calls do not add duplicates.
        /// </summary>
        private void InitSaleStatusList()
        {
            this._SaleStatusList.Clear();
            SaleObject obj = new SaleObject();

            // This entry uses the literal as its display name instead of a caption lookup.
            obj.SaleType = "定购";
            obj.SaleTypeName = "定购";
            obj.GridStyle = "Caramel";

            this._SaleStatusList.Add(obj);

            //销售
            obj = new SaleObject();
            obj.SaleType = "销售";
            obj.SaleTypeName = this.GetCaption("Sale1");
            obj.GridStyle = "Caramel";

            this._SaleStatusList.Add(obj);

            // The object is created before the right check. Without the SwitchPresent right it is
            // simply dropped and the list skips that sale type.
            obj = new SaleObject();
            if (this.MainConsole.globalRegent.RightListObject.IsHaveModuleRight("SwitchPresent") == true)
            {
                //赠送
                obj.SaleType = "赠送";
                obj.SaleTypeName = this.GetCaption("Sale2");
                obj.GridStyle = "Blue";
                this._SaleStatusList.Add(obj);
            }

            //团购
            obj = new SaleObject();
            obj.SaleType = "团购";
            obj.SaleTypeName = this.GetCaption("Sale3");
            obj.GridStyle = "The Asphalt World";
            this._SaleStatusList.Add(obj);

            obj = new SaleObject();
            // The SwitchBack right adds four return types at once. With both rights the list has 9
            // entries, and with neither it has 4.
            if (this.MainConsole.globalRegent.RightListObject.IsHaveModuleRight("SwitchBack") == true)
            {
                //团退
                obj.SaleType = "团退";
                obj.SaleTypeName = this.GetCaption("Sale4");
                obj.GridStyle = "Lilian";
                this._SaleStatusList.Add(obj);

                //退货
                obj = new SaleObject();
                obj.SaleType = "退货";
                obj.SaleTypeName = this.GetCaption("Sale5");
                obj.GridStyle = "Money Twins";
                this._SaleStatusList.Add(obj);

                // 赠送退货
                obj = new SaleObject();
                obj.SaleType = "赠送退货";
                obj.SaleTypeName = this.GetCaption("SalePresentReturn");
                obj.GridStyle = "Lilian";
                this._SaleStatusList.Add(obj);

                //内购退货
                obj = new SaleObject();
                obj.SaleType = "内购退货";
                obj.SaleTypeName = this.GetCaption("SaleInternalReturn");
                obj.GridStyle = "Lilian";
                this._SaleStatusList.Add(obj);
            }

            //内购
            obj = new SaleObject();
            obj.SaleType = "内购";
            obj.SaleTypeName = this.GetCaption("Sale6");
            obj.GridStyle = "iMaginary";
            this._SaleStatusList.Add(obj);

        }

        /// <summary>
        /// The cycling below runs only when the user answers Yes, after the console has been closed
        /// and the module form reopened. Answering No leaves everything unchanged.
        /// </summary>
        private void ChangeSaleStatus()
        {
            if (MessageBox.Show("是否退出并返回到正常POS销售界面?", "",MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                this.MainConsole.Close();
                EventManager.OnOpenFormByTreeNodeTextEvent(ModuleName, true);
            }
            else
            {
                return;
            }

            int curIndex = 0;
            int nextIndex = 0;
            SaleObject obj;
            //先找当前的索引
            for (int i = 0; i < this._SaleStatusList.Count; i++)
            {
                obj = (SaleObject)this._SaleStatusList[i];
                if (obj.SaleTypeName.Equals(this.lablSale.Text))
                {
                    curIndex = i;
                    break;
                }
            }

            nextIndex = curIndex + 1;
            // The index wraps around. With 9 entries, moving on from index 8 goes back to index 0.
            if (nextIndex > this._SaleStatusList.Count - 1)
            {
                nextIndex = 0;
            }

            obj = (SaleObject)this._SaleStatusList[nextIndex];
            // The sale type, the label text and the grid skin are switched together, so each sale
            // type gets its own grid style.
            curSaleType = obj.SaleType;
            this.lablSale.Text = obj.SaleTypeName;
            this.dataGridViewRegent1.LookAndFeel.SkinName = obj.GridStyle;
        }


        #region 窗体事件

        /// <summary>
        /// Keys are matched by their KeyCode name, and apart from F12 each test runs independently.
        /// Any exception from the opened dialogs or actions is shown in a message box instead of
        /// propagating.
        /// </summary>
        public override void KeyDownFromConsole(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode.ToString() == "F12")
                {
                    ChangeSaleStatus();
                    return;
                }

                if (e.KeyCode.ToString() == "F2")
                {
                    // F2 is ignored unless the toolbar's Cash button is both enabled and visible,
                    // so the key follows the same rules as the button.
                    if (!((PosSpeakForButtonTools)this[ToolsPosition.Top]).GetButtonEnabled("Cash") || !((PosSpeakForButtonTools)this[ToolsPosition.Top]).GetButtonVisible("Cash")) return;

                    this.OpenSaveCheck();
                }
                if (e.KeyCode.ToString() == "F4")
                {
                    if (GenericObject.IsOffline)
                    {
                        //当前是离线状态，无法使用Web Service
                        return;
                    }
                    
                    this.OpenVip();
                }
                if (e.KeyCode.ToString() == "F3")
                {
                    this.OpenHangsList();
                }

                if (e.KeyCode.ToString() == "F6")
                {
                    // The day-balance dialog opens only after an upload without errors. A "No"
                    // answer closes the console with isClose cleared.
                    if (!this.DoUpload())
                    {
                        return;
                    }

                    PosDayBalance PDB = new PosDayBalance(MainConsole.globalRegent);
                    DialogResult tag = PDB.ShowDialog();
                    if (DialogResult.No == tag)
                    {
                        this.isClose = false;
                        this.MainConsole.Close();
                    }
                }

                if (e.KeyCode.ToString() == "F5")
                {
                    // Cancel does nothing. "No" clears with mode 1, and any other result clears
                    // with mode 2.
                    PosClear PC = new PosClear(this.MainConsole.globalRegent.LanguageID);
                    DialogResult result = PC.ShowDialog();
                    if (DialogResult.Cancel == result)
                    {
                        return;
                    }
                    else if (DialogResult.No == result)
                    {
                        this.ClearBind(1, null, "", null, null);
                    }
                    else
                    {
                        this.ClearBind(2, null, "", null, null);
                    }
                }

                if (e.KeyCode.ToString() == "F9")
                {
                    this.gridView1.Focus();
                    // Column 12 is outside the first 11 columns that Pos_Load makes read-only, so
                    // focus lands on a column that can be edited.
                    this.gridView1.FocusedColumn = this.gridView1.Columns[12];
                }
                if (e.KeyCode.ToString() == "F11")
                {
                    // F11 switches between barcode entry and goods/colour/length/size entry. The
                    // visibility of labelRegent11 is what records which mode is active.
                    if (!this.labelRegent11.Visible)
                    {
                        this.txtBarCode.Visible = true;
                        this.txtGoodsID.Visible = false;

                        this.comColor.Visible = false;
                        this.comLong.Visible = false;
                        this.comSize.Visible = false;
                        this.labelRegent11.Visible = true;
                        this.labelRegent15.Visible = false;
                        this.labelRegent16.Visible = false;
                        this.labelRegent17.Visible = false;
                        this.labelRegent18.Visible = false;

                        this.txtBarCode.Focus();
                        this.txtGoodsID.Text = "";
                        this.comColor.Text = "";
                        this.comLong.Text = "";
                        this.comSize.Text = "";
                        this.btnOkBarcode.Visible = true;
                        this.btnOkGoods.Visible = false;
                    }
                    else
                    {
                        this.txtBarCode.Visible = false;
                        this.txtGoodsID.Visible = true;

                        this.comColor.Visible = true;
                        this.comLong.Visible = true;
                        this.comSize.Visible = true;
                        this.labelRegent11.Visible = false;
                        this.labelRegent15.Visible = true;
                        this.labelRegent16.Visible = true;
                        this.labelRegent17.Visible = true;
                        this.labelRegent18.Visible = true;

                        this.txtGoodsID.Focus();
                        this.txtGoodsID.Text = "";
                        this.comColor.Text = "";
                        this.comLong.Text = "";
                        this.comSize.Text = "";
                        this.btnOkBarcode.Visible = false;
                        this.btnOkGoods.Visible = true;
                    }
                }
                if (e.KeyCode.ToString() == "F10")
                {
                    // labelRegent8 is enabled only with the RePrintPosBill right (see
                    // SetAccessRight), so this check also gates the key.
                    if (!this.labelRegent8.Enabled) return;

                    PrintBill PB = new Regent.PosOne.PrintBill(this.MainConsole.globalRegent);
                    PB.UserID = this.MainConsole.globalRegent.UserID;
                    PB.ShopID = this.MainConsole.globalRegent.ShopID;
                    PB.ShowInTaskbar = false;
                    PB.ShowDialog();
                }
                if (e.Alt && e.KeyCode == Keys.W)
                {
                    MessageBox.Show("很抱歉暂时还没做此模块");
                }
                if (e.Alt && e.KeyCode == Keys.X)
                {
                    this.MainConsole.Close();
                }

                if (e.Control && (e.KeyCode == Keys.NumPad0 || e.KeyCode == Keys.D0))
                {
                    // The label's Enabled state controls the shortcut, just as it does for F10.
                    if (!this.lblCtrl0.Enabled) return;
                    // OnOpenWork runs before the lock dialog is shown modally.
                    this.OnOpenWork();
                    Regent.PosOne.FormLock curForm = new Regent.PosOne.FormLock(this.MainConsole.globalRegent.LanguageID, this.MainConsole.globalRegent.UserID);
                    curForm.ShowDialog();
                }
                if (e.Control && e.KeyCode == Keys.M)
                {
                    if (!this.lblCtrlM.Enabled) return;
					if (GenericObject.IsOffline)
					{
						//当前是离线状态，无法使用Web Service
						return;
					}
					Regent.PosOne.FormModifyPwd curForm = new Regent.PosOne.FormModifyPwd(this.MainConsole.globalRegent.LanguageID, this.MainConsole.globalRegent.UserID);
                    curForm.ShowDialog();
                }
                if (e.Control && (e.KeyCode == Keys.D1 || e.KeyCode == Keys.NumPad1))
                {
                    if (!this.lblCtrl1.Enabled) return;
                    this.lblCtrl1_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion

        #region 控件事件

        /// <summary>
        /// Localized strings are loaded from the server's "Pos" locale set. Keys named
        /// labelDorvitecN set the text of labelRegentN. Unknown keys are ignored, and a control
        /// with no key keeps its designer text.
        /// </summary>
        private void ControlName()
        {
            this.props = regentGeneric.GetLocaleString("Pos", this.MainConsole.globalRegent.LanguageID);
            foreach (Regent.Generic.WsRegentGeneric.Property prop in this.props)
            {
                if (prop.key == "labelDorvitec1") this.labelRegent1.Text = prop.value;
                if (prop.key == "labelDorvitec2") this.labelRegent2.Text = prop.value;
                if (prop.key == "labelDorvitec5") this.labelRegent5.Text = prop.value;
                if (prop.key == "labelDorvitec7") this.labelRegent7.Text = prop.value;
                if (prop.key == "labelDorvitec9") this.labelRegent9.Text = prop.value;
                if (prop.key == "labelDorvitec11") this.labelRegent11.Text = prop.value;
                if (prop.key == "labelDorvitec12") this.labelRegent12.Text = prop.value;
                if (prop.key == "labelDorvitec13") this.labelRegent13.Text = prop.value;
                if (prop.key == "labelDorvitec15") this.labelRegent15.Text = prop.value;
                if (prop.key == "labelDorvitec16") this.labelRegent16.Text = prop.value;
                if (prop.key == "labelDorvitec17") this.labelRegent17.Text = prop.value;
                if (prop.key == "labelDorvitec18") this.labelRegent18.Text = prop.value;
                if (prop.key == "lblVIP") this.lblVIP.Text = prop.value;
                if (prop.key == "labFkes") this.labFkes.Text = prop.value;
                if (prop.key == "Ctrl0") this.lblCtrl0.Text = prop.value;
                if (prop.key == "CtrlM") this.lblCtrlM.Text = prop.value;
                if (prop.key == "RePrint") this.labelRegent8.Text = prop.value;
                if (prop.key == "lblPosRemark") this.lblPosRemark.Text = prop.value;
                if (prop.key == "lblManualIDCaption") this.lblManualIDCaption.Text = prop.value;
            }
        }

        private void SetAccessRight()
        {
            // Both the F10 key and the reprint label depend on this Enabled state.
            this.labelRegent8.Enabled = this.MainConsole.globalRegent.RightListObject.IsHaveModuleRight("RePrintPosBill");
        }

        private void SetTimer()
        {
            // Download and upload intervals are in minutes and the offline check is in seconds.
            // Empty options fall back to 2 minutes, 10 minutes and 30 seconds.
            string downloadGoodsDataTime = regentGeneric.GetOptions("DownloadGoodsDataTime");
            string uploadCheckDataTime = regentGeneric.GetOptions("UploadCheckDataTime");
            string checkOfflineIntervalTime = regentGeneric.GetOptions("CheckOfflineIntervalTime");
            if (downloadGoodsDataTime.Trim() == "") downloadGoodsDataTime = "2";
            if (uploadCheckDataTime.Trim() == "") uploadCheckDataTime = "10";
            if (checkOfflineIntervalTime.Trim() == "") checkOfflineIntervalTime = "30";
            // For example, an upload setting of "10" gives 10 * 60 * 1000 = 600000 ms. A value
            // that is not numeric makes Convert.ToInt32 throw, and Pos_Load catches that.
            this.timerDownload.Interval = Convert.ToInt32(downloadGoodsDataTime) * 60 * 1000;
            this.timerUpLoad.Interval = Convert.ToInt32(uploadCheckDataTime) * 60 * 1000;
            this.timerCheckOffline.Interval = Convert.ToInt32(checkOfflineIntervalTime) * 1000;
        }

        private void Pos_Load(object sender, EventArgs e)
        {
            try
            {
                this.SetControlStatus(GenericObject.IsOffline);
                this.SetTimer();

                this.SetAccessRight();

                this.NotViewAndPrint = regentGeneric.GetOptions("NotViewAndPrint");
                this.PosPrintView = regentGeneric.GetOptions("PosPrintView");

                // The sale status list must be built here, before F12 can cycle through it.
                this.InitSaleStatusList();

                this.SetGridViewCaptions(this.gridView1);
                this.lblNow.Text = this.getDatetimeNow();
                //隐藏BarCode、原价列
                this.gridView1.Columns["Barcode"].Visible = false;
                this.gridView1.Columns["SpecPrice"].Visible = false;

                // The first 11 grid columns are made read-only, along with Amount if it exists.
                for (int i = 0; i < 11; i++)
                {
                    this.gridView1.Columns[i].OptionsColumn.AllowEdit = false;
                }
                if (this.gridView1.Columns.ColumnByFieldName("Amount") != null)
                        this.gridView1.Columns.ColumnByFieldName("Amount").OptionsColumn.AllowEdit = false;

                this.gridView1.Columns.ColumnByFieldName("MarketPlaceDiscount").Visible = false;

                bool showBalancePrice = regentGeneric.GetOptions("PosShowBalancePrice").Trim() == "1";
                DevExpress.XtraGrid.Columns.GridColumn gridPriceColumn = this.gridView1.Columns.ColumnByFieldName("BalancePrice");
                // The BalancePrice column is shown only when the PosShowBalancePrice option is
                // "1".
                gridPriceColumn.Visible = showBalancePrice;

                //是否可以显示单价
                this.gridView1.Columns.ColumnByFieldName("UnitPrice").Visible=this.MainConsole.globalRegent.RightListObject.IsHaveModuleRight("ShowDpPrice") &&      !(regentGeneric.GetOptions("NotShowDpPrice").Trim() == "1");

                this.SetGridDisplayFormat();

                this.txtBarCode.Focus();

                // Local data is kept for 5 days unless LocalDataKeepDays is set. Dealed checks are
                // then purged with a cutoff of the server date minus that many days, for example 5
                // days back from the server's date.
                string localKeepDays = regentGeneric.GetOptions("LocalDataKeepDays");
                int numLocalKeepDays = 5;
                if (!string.IsNullOrEmpty(localKeepDays))
                {
                    numLocalKeepDays = GenericObject.ConvertToInt(localKeepDays);
                }
                DateTime serverDate = regentGeneric.GetServerDate();
                this._LocalCheck.DeleteDealedCheck(serverDate.AddDays(0 - numLocalKeepDays).Date);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// The upload timer is stopped here and not restarted in this method. Upload runs
        /// synchronously, and the answer is true whenever _IsUploadSuccessNoError is set, including
        /// when there was nothing to upload.
        /// </summary>
        private bool DoUpload()
        {
            bool blResult = false;

            WaitDialogForm dlg = new WaitDialogForm();

            this.timerUpLoad.Stop();
            try
            {
                this.Cursor = Cursors.WaitCursor;

                dlg.Caption = this.GetCaption("SynchroData");

                this.Upload("");

                dlg.Caption = this.GetCaption("BeReady");

                dlg.Close();

                this.Cursor = Cursors.Default;
            }
            finally
            {
                dlg.Close();
            }

            if (!this._IsUploadSuccessNoError)
            {
                MessageBox.Show(this._UploadReturnMessage, this.GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Information);

                blResult = false;
            }
            else
            {
                blResult = true;
            }

            return blResult;
        }

        private void panelRegent4_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the sale-type areas simulates an F12 key press, so they work the
            // same way as the key.
            SendKeys.Send("{F12}");
        }

        private void labelRegent14_DoubleClick(object sender, EventArgs e)
        {
            SendKeys.Send("{F12}");
        }

        private void lablSale_DoubleClick(object sender, EventArgs e)
        {
            SendKeys.Send("{F12}");
        }

        private void labFkes_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking this label simulates an F11 key press, which toggles the entry mode.
            SendKeys.Send("{F11}");
        }

        private void labelRegent8_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking this label simulates an F10 key press, so it is also subject to the
            // reprint right.
            SendKeys.Send("{F10}");
        }

        /// <summary>
        /// Rows with lSale "退货" are drawn in red and rows with "赠送" in blue. All other sale types
        /// keep the grid's default colour.
        /// </summary>
        private void gridView1_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e.RowHandle != -1)
            {
                string status = this.gridView1.GetDataRow(e.RowHandle)["lSale"].ToString();
                if (status == "退货")
                {
                    e.Appearance.ForeColor = Color.Red;
                }
                else if (status == "赠送")
                {
                    e.Appearance.ForeColor = Color.Blue;
                }
            }
        }

        #endregion

    }
}
