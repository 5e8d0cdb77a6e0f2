/*
 * Handles the salesman entry on this form, where pressing Enter looks up a salesman for the
 * current shop, then shows the result in a label and passes it to SetgridView, or warns and clears
 * the fields when nothing is found. A click handler moves keyboard focus to the first grid row's
 * RetailPriceUP cell.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Regent.Windows;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using Regent.PosOne;
using System.Data.OleDb;

namespace Dorvitec.PosQuickSpeakFor
{
    /// <summary>
    /// 速识
    /// </summary>
    public partial class PosQuickSpeakFor : AreaWorkBase
    {
        #region 事件

        /// <summary>
        /// 销售员查询
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtSalesman_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Only Enter triggers the lookup, using the trimmed input and the shop ID; a null
                // result means no match.
                string ret = dictionary.GetSalesManByCustomer(txtSalesman.Text.Trim(), MainConsole.globalRegent.ShopID);

                if (ret != null)
                {
                    this.lblBuisnessMan.Text = ret;

                    SetgridView(ret, "");

                    // The input box is cleared on success and on failure, so the next entry starts
                    // empty.
                    this.txtSalesman.Text = "";
                }
                else
                {
                    XtraMessageBox.Show(GetCaption("NoisBuisnessMan"), GetCaption("NoticeMessage"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    this.lblBuisnessMan.Text = "";
                    this.txtSalesman.Text = "";
                }
            }
        }

        /// <summary>
        /// 设置输入折扣价
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblSetFocusDisPrice_Click(object sender, EventArgs e)
        {
            // With no rows there is no row 0 to focus.
            if (gridView1.RowCount > 0)
            {
                dataGridViewRegent1.Select();
                gridView1.FocusedRowHandle = 0;
                gridView1.FocusedColumn = gridView1.Columns["RetailPriceUP"];
            }
        }


        #endregion

        protected override void Dispose(bool disposing)
        {
            // The base Dispose still runs whether or not components exist.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

    }
}
