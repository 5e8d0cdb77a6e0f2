/*
 * Handles the control events of a point-of-sale order screen. On-screen labels forward keystrokes
 * through SendKeys, so the form's own shortcut handling does the work. txtGoodsID either resolves
 * an "sm" salesman shorthand into the grid or accepts a goods number and rebinds the colour,
 * length and size combos. Colour and length then narrow the size list, and a valid size calls
 * GoodsBind. Several methods read or rewrite the DataTable bound to dataGridViewRegent1, and
 * timers drive the clock and the online/offline state of menus and buttons. DownloadAll pulls
 * barcodes, goods and salesmen into local stores page by page by timestamp.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using DevExpress.XtraGrid.Views.Grid;

using Regent.Common;
using Regent.Generic;
using Regent.GenericBusiness;
using Regent.Windows;
using Regent.Report;
using Regent.Report.Define;
using Regent.PosOne;
using ScreenKeyboard;
using System.Collections.Generic;
using Regent.LocalBusiness;

namespace Dorvitec.PosQuickSpeakFor
{
	/// <summary>
	/// Pos 的摘要说明。
	/// </summary>
	public partial class PosQuickSpeakFor : Regent.Windows.AreaWorkBase
	{
        #region 加载和初始化


        #endregion

        #region 辅助方法
        /// <summary>
        /// Each time a row preview is painted, its row handle is written into lblShopName, so the
        /// label ends up showing the handle of the last preview drawn.
        /// </summary>
        private void gridView1_CustomDrawRowPreview(object sender, DevExpress.XtraGrid.Views.Base.RowObjectCustomDrawEventArgs e)
        {
            lblShopName.Text = e.RowHandle.ToString();
        }

        private void lblCtrl0_DoubleClick(object sender, EventArgs e)
        {
            // SendKeys queues Ctrl+Shift+0 to the active window, so whatever shortcut handler the
            // form has for that combination runs as if the keys were pressed; the click handler
            // sends the same keys.
            SendKeys.Send("^+0");
        }
        private void lblCtrl0_Click(object sender, EventArgs e)
        {
            SendKeys.Send("^+0");
        }
        private void lblCtrlM_DoubleClick(object sender, EventArgs e)
        {
            // Sends the same Ctrl+Shift+M combination as lblCtrlM_Click, so a click and a double
            // click reach one shortcut path.
            SendKeys.Send("^+M");
        }

        //显示数字键盘
        private void lnkKeyboard_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The keyboard form is reused unless none exists yet or it has been disposed.
            // _PrevControl, recorded by lnkKeyboard_MouseMove, is handed over only when a new form
            // is built, so a reused form keeps the control it was first given.
            if (frmScreenKeyboard == null || frmScreenKeyboard.IsDisposed)
                frmScreenKeyboard = new ScreenKeyboard.ScreenKeyboard(this, _PrevControl);
            // TopMost keeps the keyboard above the POS window, and Show opens it modelessly so the
            // user can keep working in the screen behind it.
            frmScreenKeyboard.TopMost = true;
            frmScreenKeyboard.Show();
        }

        //获取文本框的鼠标经过事件
        private void lnkKeyboard_MouseMove(object sender, MouseEventArgs e)
        {
            // ActiveControl is captured while the pointer is over the link, before a click can
            // move focus, so the keyboard is tied to the box the user was typing in.
            _PrevControl = this.ActiveControl;
        }

        private void Pos_VisibleChanged(object sender, EventArgs e)
        {

        }

        private void OnOpenWork()
        {
            // Closes any open keyboard and drops the reference, so the next link click builds a
            // fresh keyboard bound to the control active at that time.
            if (frmScreenKeyboard != null && !frmScreenKeyboard.IsDisposed)
                frmScreenKeyboard.Close();
            frmScreenKeyboard = null;
        }
        #endregion
        #region 事件处理

        #region 快捷键事件
        #region 小键盘控制按钮事件

        /// <summary>
        /// Forwarded as F10 so the button runs the same path as the function key.
        /// </summary>
        private void labelRegent8_Click(object sender, EventArgs e)
        {
            //清空
            SendKeys.Send("{F10}");
        }

        private void lblCtrlM_Click(object sender, EventArgs e)
        {
            //查明细
            SendKeys.Send("^+M");
        }

        private void labFkes_Click(object sender, EventArgs e)
        {
            //放大镜查会员资料
            SendKeys.Send("{F11}");
        }

        /// <summary>
        /// This panel, lablSale and labelRegent14 all send F12, so the three controls trigger one
        /// shared shortcut.
        /// </summary>
        private void panelRegent4_Click(object sender, EventArgs e)
        {
            //Enter
            SendKeys.Send("{F12}");
        }

        private void lablSale_Click(object sender, EventArgs e)
        {
            SendKeys.Send("{F12}");
        }

        private void labelRegent14_Click(object sender, EventArgs e)
        {
            SendKeys.Send("{F12}");
        }

        #endregion

        #endregion

   

        /// <summary>
        /// Runs when focus leaves the goods box. Input of the form "sm &lt;code&gt;" or "sm
        /// &lt;code&gt; &lt;digits&gt;" picks a salesman and fills the grid through SetgridView.
        /// Any other text is checked as a goods number and then feeds ComboBoxEditBind.
        /// </summary>
        private void txtGoodsID_Validating(object sender, CancelEventArgs e)
        {
            try
            {

                // Work is done only when EditValue differs from OldEditValue; otherwise the combos
                // keep their current contents.
                if (txtGoodsID.EditValue != txtGoodsID.OldEditValue)
                {
                    this.txtGoodsID.Text = Regent.Generic.GenericObject.ConvertSBCCaseToDBCCase(this.txtGoodsID.Text);
                    string GoodsIdStr = this.txtGoodsID.Text.Trim();
                    if (this.txtGoodsID.Text.Trim() != "")
                    {
                        // Splitting on a single space gives, for "sm A12 3", the parts "sm", "A12"
                        // and "3". Two spaces in a row yield an empty part, so "sm  A12" also has
                        // three parts, with "" as the code.
                        string[] arrStr = GoodsIdStr.Split(' ');
                        if (arrStr[0].ToLower() == "sm") //判断是否为SM 营业员简写
                        {
                            // Exactly three parts means a salesman code plus a count, and the
                            // third part must be all digits, e.g. "sm A12 3" passes and "sm A12 x"
                            // shows BuisnessManNumeral.
                            if (arrStr.Length == 3)
                            {
                                if (System.Text.RegularExpressions.Regex.IsMatch(arrStr[2], @"^[0-9]+$"))
                                {
                                    // The code is looked up for the current shop; a null result
                                    // means no match and leads to the NoisBuisnessMan message.
                                    string sm = dictionary.GetSalesManByCustomer(arrStr[1].Trim(), base.MainConsole.globalRegent.ShopID);
                                    if (sm != null)
                                    {
                                        this.lblBuisnessMan.Text = sm;
                                        SetgridView(sm, arrStr[2]);
                                        // The box is emptied after a match so the shorthand is not
                                        // later taken as a goods number.
                                        this.txtGoodsID.Text = "";
                                    }
                                    else
                                    {
                                        DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NoisBuisnessMan"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                        this.lblBuisnessMan.Text = "";
                                        this.txtGoodsID.Text = "";
                                        return;
                                    }
                                }
                                else
                                {
                                    DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("BuisnessManNumeral"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    this.txtGoodsID.Text = "";
                                    return;
                                }
                            }
                            else if (arrStr.Length <= 1)
                            {
                                // Split always returns at least one part, so this branch is
                                // reached only for a bare "sm"; the box is cleared silently and
                                // keeps focus.
                                this.txtGoodsID.Text = "";
                                this.txtGoodsID.Focus();
                                return;
                            }
                            else
                            {
                                // Two parts, or four and more, land here: "sm A12" and "sm A12 3
                                // x" both look up "A12" and call SetgridView with an empty second
                                // argument, ignoring any extra parts.
                                string sm = dictionary.GetSalesManByCustomer(arrStr[1].Trim(), base.MainConsole.globalRegent.ShopID);
                                if (sm != null)
                                {
                                    this.lblBuisnessMan.Text = sm;
                                    SetgridView(sm,"");
                                    this.txtGoodsID.Text = "";
                                    this.txtGoodsID.Focus();
                                }
                                else
                                {
                                    DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NoisBuisnessMan"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    this.lblBuisnessMan.Text = "";
                                    this.txtGoodsID.Text = "";
                                    return;
                                }
                            }
                         }
                        else
                        {
                            // Plain text is taken as a goods number and checked against the
                            // current user's ID, so a number the user may not use is rejected like
                            // an unknown one.
                            if (!regentGeneric.IsExistGoods(base.MainConsole.globalRegent.UserID, this.txtGoodsID.Text))
                            {
                                DevExpress.XtraEditors.XtraMessageBox.Show("该货号不存在或者没有该货号的权限", GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                this.txtGoodsID.Text = "";
                                this.txtGoodsID.Focus();
                                return;
                            }
                            // After a valid goods number the combos are rebound and their texts
                            // cleared, so a colour, length or size chosen for the previous goods
                            // cannot carry over.
                            labelRegent6.Text = "货号";
                            ComboBoxEditBind();
                            this.comColor.Text = "";
                            this.comLong.Text = "";
                            this.comSize.Text = "";
                        }
                    }
                    else
                    {
                        // An emptied goods box also empties all three combo lists, leaving nothing
                        // selectable until a new goods number is accepted.
                        this.comColor.Properties.Items.Clear();
                        this.comColor.Text = "";
                        this.comLong.Properties.Items.Clear();
                        this.comLong.Text = "";
                        this.comSize.Properties.Items.Clear();
                        this.comSize.Text = "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are only shown as a message. e.Cancel is never set in this handler,
                // so focus still leaves the box after an error.
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void comColor_Validating(object sender, CancelEventArgs e)
        {
            // Only a changed, non-empty colour is checked. The loop leaves i equal to Items.Count
            // when no trimmed item matches the trimmed text, and that case clears the text and
            // shows NotColor.
            if (this.comColor.EditValue != this.comColor.OldEditValue)
            {
                if (this.comColor.Text != "")
                {
                    int i;
                    for (i = 0; i < this.comColor.Properties.Items.Count; i++)
                    {
                        if (this.comColor.Text.Trim() == this.comColor.Properties.Items[i].ToString().Trim())
                        {
                            break;
                        }
                    }
                    if (i >= this.comColor.Properties.Items.Count)
                    {
                        this.comColor.Text = "";
                        DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NotColor"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.comColor.Focus();
                    }
                }
            }
            // The size list is rebuilt after every colour validation, whether or not the colour
            // changed or was accepted.
            RefreshSizeItems();
        }

        private void comLong_Validating(object sender, CancelEventArgs e)
        {
            // Unlike comColor_Validating, there is no EditValue check here, so any non-empty
            // length is matched against the list on every validation, using the same trimmed
            // linear search.
            if (this.comLong.Text != "")
            {
                int i;
                for (i = 0; i < this.comLong.Properties.Items.Count; i++)
                {
                    if (this.comLong.Text.Trim() == this.comLong.Properties.Items[i].ToString().Trim())
                    {
                        break;
                    }
                }
                if (i >= this.comLong.Properties.Items.Count)
                {
                    this.comLong.Text = "";
                    DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NotLong"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.comLong.Focus();
                }
            }
            RefreshSizeItems();
        }

        private void RefreshSizeItems()
        {
            // The size text is cleared first, so any size picked earlier is dropped even when one
            // of the early returns below leaves the item list unchanged.
            this.comSize.Text = "";

            if (GenericObject.IsOffline)
            {
                return;
            }
            string goodsNo = this.txtGoodsID.Text;
            if (string.IsNullOrWhiteSpace(goodsNo))
            {
                return;
            }
            // Only the part before the full-width colon is used as the colour code, e.g. "01：Red"
            // gives "01"; text without that colon is used whole.
            string colorNo = GenericObject.ConvertToString(this.comColor.Text.Split('：')[0]);
            if (string.IsNullOrWhiteSpace(colorNo))
            {
                return;
            }
            string longStr = GenericObject.ConvertToString(this.comLong.Text);
            if (string.IsNullOrWhiteSpace(longStr))
            {
                return;
            }
            // Starts from the full size list of the goods; each size for which
            // CheckGoodsSizeCancelBySize returns true for this goods, colour, length and size
            // class is taken out.
            string sizeClass = Torvoza.Eip.BusinessCommon.GetSizeClassByGoodsNo(goodsNo);
            string[] sizeList = Torvoza.Eip.BusinessCommon.GoodsGetSizeList(goodsNo);
            List<string> strSizeList = new List<string>(sizeList);
            // The loop runs backwards so that removing an entry does not shift the items still to
            // be visited. The entry is removed by its index, so a padded entry goes as well.
            for (int i = strSizeList.Count - 1; i >= 0; --i)
            {
                string size = GenericObject.ConvertToString(strSizeList[i]).Trim();
                if (Torvoza.Eip.BusinessCommon.CheckGoodsSizeCancelBySize(goodsNo, colorNo, longStr, size, sizeClass))
                {
                    strSizeList.RemoveAt(i);
                }
            }
            // The combo's items are replaced in one step with the sizes that remain, keeping the
            // order GoodsGetSizeList returned.
            this.comSize.Properties.Items.Clear();
            this.comSize.Properties.Items.AddRange(strSizeList);
        }

        private void comSize_Validating(object sender, CancelEventArgs e)
        {
            try
            {
                // An empty size is ignored. Otherwise goods, colour and length are checked in that
                // order, and the first one missing shows its message and takes focus.
                if (this.comSize.Text != "")
                {
                    if (this.txtGoodsID.Text.Trim() == "")
                    {
                        this.comSize.Text = "";
                        DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("InputGoodsNo"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.txtGoodsID.Focus();
                        return;
                    }
                    if (this.comColor.Text.Trim() == "")
                    {
                        this.comSize.Text = "";
                        DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("InputGoodsColor"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.comColor.Focus();
                        return;
                    }

                    if (this.comLong.Text.Trim() == "")
                    {
                        this.comLong.Text = "";
                        DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("InputLong"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.comLong.Focus();
                        return;
                    }

                    int i;
                    for (i = 0; i < this.comSize.Properties.Items.Count; i++)
                    {
                        if (this.comSize.Text.Trim() == this.comSize.Properties.Items[i].ToString().Trim())
                        {
                            break;
                        }
                    }
                    // A size found in the list calls GoodsBind, then selects the goods box text
                    // and focuses it, ready for the next item.
                    if (i < this.comSize.Properties.Items.Count)
                    {
                        GoodsBind();
                        this.txtGoodsID.SelectAll();
                        this.txtGoodsID.Focus();
                    }
                    else
                    {
                        // A size not in the list is cleared and focus stays on the size combo, so
                        // the user must pick again before moving on.
                        this.comSize.Text = "";
                        DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("NotSize"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        this.comSize.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        //查看图片
        private void lblCtrl1_Click(object sender, EventArgs e)
        {
            // Picture viewing needs the server, so nothing happens offline.
            if (GenericObject.IsOffline)
            {
                return;
            }
            // int.MinValue is the grid's invalid row handle, so this covers both an empty grid and
            // a grid with no focused row.
            if (this.gridView1.RowCount <= 0 || this.gridView1.FocusedRowHandle == int.MinValue)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("GoodsNull"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            string strGoodsId = this.gridView1.GetFocusedRowCellValue("GoodsId").ToString();
            string strGoodsName = this.gridView1.GetFocusedRowCellValue("GoodsName").ToString();

            // A null or empty path shows GoodsImagesNull. A path that ShowPicture cannot load
            // shows ImagesNull instead, and the form is discarded without being shown.
            string strFilePath = regentGeneric.GetGoodsPictureUrl(strGoodsId);

            if (strFilePath != null && strFilePath != "")
            {
                FormGoodsPicture FormGoodsPicture = new FormGoodsPicture();
                FormGoodsPicture.Text += "--" + GetCaption("GoodsId") + "：" + strGoodsId + "(" + strGoodsName + ")";
                if (FormGoodsPicture.ShowPicture(strFilePath))
                {
                    // A system log entry with the goods ID is written only once the picture has
                    // loaded, just before the modal dialog opens; the form is disposed after it
                    // closes.
                    Regent.GenericBusiness.Utility.WriteSysLog(base.MainConsole.globalRegent.UserID, ModuleName, "查看货品图片", "", strGoodsId);
                    FormGoodsPicture.ShowDialog();
                    FormGoodsPicture.Dispose();
                }
                else
                {
                    DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("ImagesNull"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    FormGoodsPicture = null;
                }

            }
            else
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(GetCaption("GoodsImagesNull"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }
 

        #region 更新时间

        /// <summary>
        /// 返回系统当前时间
        /// </summary>
        /// <returns>返回时间格式：2007-09-09 09:09:09</returns>
        private string getDatetimeNow()
        {
            // Uses the current culture's short date and short time patterns, so the layout follows
            // the machine's regional settings.
            return DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
        }

        private void timerDisplayTime_Tick(object sender, EventArgs e)
        {
            // Each tick rewrites the clock label, so the shown time is only as fresh as the timer
            // interval.
            lblNow.Text = getDatetimeNow();
        }
        #endregion

        #region 报表菜单
        private void lblReportList_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The report menu belongs to the main console and is not shown offline; when the
            // console has no context menu, nothing happens.
            if (GenericObject.IsOffline)
            {
                return;
            }
            if (base.MainConsole.ContextMenuStrip != null)
            {
                ContextMenuStrip contextMenu = base.MainConsole.ContextMenuStrip;
                contextMenu.Show();
            }
        } 
        #endregion
        # endregion

        #region 功能函数

        private void gridView1_Click(object sender, EventArgs e)
        {
            // Clicks outside any column are ignored before the option is read.
            if (gridView1.FocusedColumn == null)
            {
                return;
            }
            bool isShowKeyboard = false;
            
            // The POSShowKeyboard local option defaults to false, so the on-screen keyboard pops
            // up from the grid only when that option is explicitly enabled.
            isShowKeyboard = Convert.ToBoolean(_LocalGeneric.GetValue("POSShowKeyboard", false));
            if (!isShowKeyboard)
            {
                return;
            }

            // Only the price and discount cells trigger the keyboard. The link handler ignores its
            // arguments, so nulls are passed, and focus is then handed back to the grid so the
            // cell stays in edit.
            if (gridView1.FocusedColumn.FieldName == "RetailPriceUP" || gridView1.FocusedColumn.FieldName == "Discount")
            {
                lnkKeyboard_LinkClicked(null, null);
                gridView1.Focus();
            }
           
        }

        /// <summary>
        /// 设置网络状态。
        /// </summary>
        /// <param name="isOffline"></param>
        private void SetControlStatus(bool isOffline)
        {
            ((PosSpeakForButtonTools)base[ToolsPosition.Bottom]).SetControlStatus(isOffline);
            // The bottom tool area is updated first and SetAccessRight runs next. The menu and the
            // lblCtrl1 and lblCtrlM buttons are set last, so for those controls the offline state
            // overrides whatever access rights set.
            SetAccessRight();
            if (isOffline)
            {
                //菜单控制。
                if (base.MainConsole.ContextMenuStrip != null)
                {
                    base.MainConsole.ContextMenuStrip.Enabled = false;
                }
                lblCtrl1.Enabled = false;
                lblCtrlM.Enabled = false;
            }
            else
            {
                //菜单控制。
                if (base.MainConsole.ContextMenuStrip != null)
                {
                    base.MainConsole.ContextMenuStrip.Enabled = true;
                }
                lblCtrl1.Enabled = true;
                lblCtrlM.Enabled = true;
            }
        }

        private void timerDownload_Tick(object sender, EventArgs e)
        {

        }

        private void DownloadAll()
        {
           
            DevExpress.Utils.WaitDialogForm waitDialog = new DevExpress.Utils.WaitDialogForm();
            // The download timer is stopped for the run and is not restarted anywhere in this
            // method.
            timerDownload.Stop();
            try
            {
                DataSet ds = null;
                long timestamp = -1;
                byte[] bt = null;

                // With no connection the method returns at once, and the finally block still
                // closes the wait dialog.
                if (!regentGeneric.CanConnected())
                {
                    return;
                }
                waitDialog.Caption = GetCaption("Downloading");
                //下载条形码
                while (ds == null || ds.Tables[0].Rows.Count > 0)
                {
                    // Each pass asks the server for barcode rows newer than the highest local
                    // timestamp and writes them locally. The loop ends when a page has no rows,
                    // and ds starts null to force the first pass. Example: local maximum 100, the
                    // server returns rows up to 150, they are written, the next request from 150
                    // returns none, and the loop stops.
                    timestamp = localBarcode.GetMaxBarcodeTimestamp();
                    // Sleep(0) gives up the rest of the thread's time slice between the steps of
                    // the download.
                    System.Threading.Thread.Sleep(0);
                    bt = regentModule.GetBarcodeDataSetByTimestamp(timestamp);
                    ds = RegentZip.ZIP.DecompressDS(bt);
                    System.Threading.Thread.Sleep(0);
                    localBarcode.WriteBarcode(ds);
                }
                System.Threading.Thread.Sleep(0);

                //下载货品表

                ds = null;

                while (ds == null || ds.Tables[0].Rows.Count > 0)
                {
                    // Goods are paged the same way, against the highest goods timestamp in the
                    // local store.
                    timestamp = localGoods.GetMaxGoodsTimestamp();
                    System.Threading.Thread.Sleep(0);
                    bt = regentModule.GetGoodsDataSetByTimestamp(timestamp);
                    ds = RegentZip.ZIP.DecompressDS(bt);
                    System.Threading.Thread.Sleep(0);
                    localGoods.WriteGoods(ds);
                }
                System.Threading.Thread.Sleep(0);


                ds = null;
                while (ds == null || ds.Tables[0].Rows.Count > 0)
                {
                    timestamp = localBuisnessMan.GetMaxBuisnessManTimestamp();
                    //get list
                    System.Threading.Thread.Sleep(0);
                    // Salesman data arrives as a DataSet directly, with no decompression step, but
                    // is paged by timestamp like the two tables above.
                    ds = regentModule.GetBuisnessManDataSetByTimestamp(timestamp);
                    System.Threading.Thread.Sleep(0);
                    localBuisnessMan.WriteBuisnessMan(ds);
                }
                waitDialog.Caption = GetCaption("DoloadLoadingCompleted");
            }
            finally
            {
                waitDialog.Close();
            }
        }

        #region 销售上传
        private string GetLatestCheckID(DateTime checkDate)
        {
            // The highest check ID is read from the local store for this shop, machine and date.
            return _LocalCheck.GetMaxCheckId(base.MainConsole.globalRegent.ShopID, base.MainConsole.globalRegent.Machine, checkDate);
        }

        private void timerUpLoad_Tick(object sender, EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// 定时检查是否在线状态。
        /// </summary>
        private void timerCheckOffline_Tick(object sender, EventArgs e)
        {
            // The timer is stopped while the status is applied and started again afterwards, so
            // the interval counts from the end of each update.
            timerCheckOffline.Stop();
            SetControlStatus(GenericObject.IsOffline);

            timerCheckOffline.Start();
        }

        private void SetGridDisplayFormat()
        {
            // Amount and unit price always show two decimals.
            gridView1.Columns["Amount"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gridView1.Columns["Amount"].DisplayFormat.FormatString = "n2";
            gridView1.Columns["RetailPriceUP"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            gridView1.Columns["RetailPriceUP"].DisplayFormat.FormatString = "n2";
            // The number of decimals for Discount comes from the PosDiscountNum option, e.g. an
            // option value of 3 gives the format "n3", so 0.85 shows as 0.850.
            string dicPosDiscountNum = regentGeneric.GetOptions("PosDiscountNum");
            gridView1.Columns["Discount"].DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;

            gridView1.Columns["Discount"].DisplayFormat.FormatString = "n" + dicPosDiscountNum;
        }

        private bool IsReturnGood(string saleStatus)
        {
            // Four sale statuses count as returns; any other value, including null, gives false.
            if (saleStatus == "退货" || saleStatus == "团退" || saleStatus == "赠送退货" || saleStatus == "内购退货")
	        {
                return true;
	        }
            return false;
        }

        /// <summary>
        /// Stores the new whole-order discount in _NewDiscountOfWhole and reprices only rows whose
        /// sale status is 团购. Example: RetailPrice 100 at discount 0.8 passes 80 to
        /// GetDiscountPriceByOptions. If that returns 80, quantity 2 gives Amount 160.00, and
        /// MarketPlaceDiscount 0.9 gives BalancePrice 72.00. GetAmount then runs over the changed
        /// table.
        /// </summary>
        private void UpdateDiscountOfWhole(decimal newDiscount)
        {
            DataTable dt = (DataTable)dataGridViewRegent1.DataSource;

            _NewDiscountOfWhole = newDiscount;
            foreach (DataRow dr in dt.Rows)
            {
                if (dr["lSale"].ToString().Trim() == "团购")
                {
                    dr["Discount"] = newDiscount;
                    dr["RetailPriceUP"] = GetDiscountPriceByOptions(GenericObject.ConvertToDecimal(dr["RetailPrice"]) *newDiscount);
                    // Quantity is converted to an integer, and both results are rounded to two
                    // places with midpoint values rounded away from zero.
                    dr["Amount"] = Math.Round(GenericObject.ConvertToDecimal(dr["RetailPriceUP"]) * GenericObject.ConvertToInt(dr["Quantity"]), 2, MidpointRounding.AwayFromZero);

                    dr["BalancePrice"] = Math.Round((GenericObject.ConvertToDecimal(dr["RetailPriceUP"])
                      * GenericObject.ConvertToDecimal(dr["MarketPlaceDiscount"])), 2, MidpointRounding.AwayFromZero);
                }
            }
            GetAmount();
        }

        private DataSet GetGoodsList()
        {
            // Builds a one-table DataSet holding each goods ID of the grid once, in order of first
            // appearance; for rows A, B and A the result is A and B.
            DataSet dsGoodsList = new DataSet();
            DataTable dt = new DataTable();
            DataTable dtLeft = (DataTable)this.dataGridViewRegent1.DataSource;
            dsGoodsList.Tables.Add(dt);
            dt.Columns.Add("Goods_No",typeof(string));

            foreach (DataRow dr in dtLeft.Rows)
            {
                // Single quotes in an ID are doubled so the Select filter expression stays valid,
                // e.g. O'K is looked up as 'O''K'.
                DataRow[] drArr = dt.Select("Goods_No = '" + dr["GoodsID"].ToString().Replace("'", "''") + "'");
                if (drArr.Length == 0)
                {
                    DataRow drNew = dt.NewRow();
                    dt.Rows.Add(drNew);
                    drNew["Goods_No"] = dr["GoodsID"];
                }
            }
            return dsGoodsList;
        }

        /// <summary>
        /// Every row must have a quantity of at most 1 and the status 销售. The first row that fails
        /// shows its message and returns false, and an empty table returns true.
        /// </summary>
        private bool CheckSalePromotion()
        {
            DataTable dt = (DataTable)dataGridViewRegent1.DataSource;
            foreach (DataRow dr in dt.Rows)
            {
                //促销数量是否为1，其它销售状态是否为销售
                if (GenericObject.ConvertToInt(dr["Quantity"]) > 1)
                {
                    System.Windows.Forms.MessageBox.Show(GetCaption("QuantityMustOne"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
                if (GenericObject.ConvertToString(dr["lSale"]) != "销售")
                {
                    System.Windows.Forms.MessageBox.Show(GetCaption("StatusMustSales"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return false;
                }
            }
            return true;
        }

        private void IsDownloadNewGoods()
        {
            // The check runs only online and only when the timestamp column exists.
            if (GenericObject.IsOffline)
            {
                return;
            }
            if (!GenericObject.IsHasTimestampColumn)
            {
                return;
            }

            DataSet ds = null;
            long timestamp = -1;
            byte[] bt = null;
            // One page of goods newer than the local maximum is fetched to see whether anything is
            // waiting. That page is not written here, and DownloadAll starts its own paging from
            // the local maximum.
            timestamp = localGoods.GetMaxGoodsTimestamp();          
            bt = regentModule.GetGoodsDataSetByTimestamp(timestamp);
            ds = RegentZip.ZIP.DecompressDS(bt);

            if (ds.Tables[0].Rows.Count > 0)
            {
                DialogResult result;
                result = MessageBox.Show("有新的货品没有下载到本地，请确认是否马上下载？", "询问", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    DownloadAll();
                }
            }

        }
        #endregion

 

        private void txtGoodsID_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter with an empty box opens the goods picker. In both branches Tab is sent, so
            // focus leaves the box and txtGoodsID_Validating processes the number.
            if (e.KeyData == Keys.Enter)
            {
                if (txtGoodsID.Text.Trim() == "")
                {
                    FormFilterTableGoods _frmFilterGoods = new FormFilterTableGoods(base.MainConsole.globalRegent);
                    _frmFilterGoods.FormID = "AcceptGoods";
                    _frmFilterGoods.Text = "货品选择";
                    _frmFilterGoods.FilterTagID = "货号或助记码";      
                    if (_frmFilterGoods.ShowDialog() == DialogResult.OK)
                    {
                        txtGoodsID.Text = _frmFilterGoods.DataRowReturn["GoodsID"].ToString().Trim();                       
                        SendKeys.Send("{Tab}");
                    }
                }
                else
                {
                    SendKeys.Send("{Tab}");
                }
            }
        }

        private void gridView1_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Edit settings apply to the whole Quantity column, so they are re-evaluated on every
            // row change. For 定购 rows, quantity cannot be typed and its button stays visible.
            if (GenericObject.ConvertToString(gridView1.GetRowCellValue(gridView1.FocusedRowHandle, "lSale")) == "定购")
            {
                gridView1.Columns["Quantity"].OptionsColumn.AllowEdit = false;
                gridView1.Columns["Quantity"].ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            }
            else
            {
                gridView1.Columns["Quantity"].OptionsColumn.AllowEdit = true;
                gridView1.Columns["Quantity"].ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.Default;
            }
        }

        private void gridView1_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking the quantity of a 定购 row opens PosSpeakForInfo for that row's ID,
            // using the shared _DsSpeakFor data.
            if (gridView1.FocusedColumn != null && gridView1.FocusedColumn.FieldName == "Quantity")
            {
                if (GenericObject.ConvertToString(gridView1.GetRowCellValue(gridView1.FocusedRowHandle, "lSale")) == "定购")
                {
                    string strCheckID;
                    strCheckID = GenericObject.ConvertToString(gridView1.GetRowCellValue(gridView1.FocusedRowHandle, "ID"));
                    PosSpeakForInfo _Form = new PosSpeakForInfo(_DsSpeakFor, base.MainConsole.globalRegent, strCheckID);
                    _Form.ShowDialog();
                    _Form.Dispose();
                }
            }
        }

        private void dataGridViewRegent1_DataSourceChanged(object sender, EventArgs e)
        {
            // The grid may rebuild its columns when the data source changes, so the ID column is
            // hidden again each time, if it exists.
            if (gridView1.Columns["ID"] != null)
            {
                gridView1.Columns["ID"].Visible = false;
            }
        }

        private void lblAdminClose_Click(object sender, EventArgs e)
        {
            // The confirm dialog is preset to the SYSTEM user. The application exits only when the
            // dialog returns OK and its UserNo is still SYSTEM, compared case-insensitively; any
            // other user gets a refusal message.
            PosConfirmUserDiscount _frmConfirm = new PosConfirmUserDiscount();
            _frmConfirm.UserNo = "SYSTEM";
            if (_frmConfirm.ShowDialog() == DialogResult.OK)
            {
                if (_frmConfirm.UserNo.Trim().Equals("SYSTEM", StringComparison.OrdinalIgnoreCase))
                {
                    Application.Exit();
                }
                else
                {
                    MessageBox.Show("该用户没有退出POS系统的权限", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }
        }

        private void btnOkBarcode_Click(object sender, EventArgs e)
        {
            // The button reuses the barcode box's key handler with a synthetic Enter and a null
            // sender, so clicking it and pressing Enter take one path.
            this.txtBarCode_KeyDown(null, new KeyEventArgs(Keys.Enter));
        }

        private void txtSalesman_Validating(object sender, CancelEventArgs e)
        {

        }

    }

}
