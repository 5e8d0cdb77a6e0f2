/*
 * Covers scanning into orders for other shops through the stock-distribution dialog that a scan
 * opens, where shops are ticked and quantities set, and through its order and transfer-request
 * buttons. Shops reads the dialog's private grid view through Pos.Field. The tests check the
 * console line, the split kept in the _DsSpeakFor data set, and the rows written to the server's
 * order and transfer tables.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Regent.Generic;
using Regent.PosOne;
using Regent.Windows;
using Xunit;

namespace Dorvitec.PosQuickSpeakFor.Tests
{
    public class OrderTests
    {
        /// <summary>
        /// Pos.Field reaches the grid by its field name, so a renamed field breaks every use of
        /// this helper.
        /// </summary>
        static GridView Shops(Form f) { return (GridView)Pos.Field(f, "gvCustomerDestributed"); }

        [Fact]
        public void OrderLineTakesPickedQuantityAndItsSplitWhichCancelRemoves()
        {
            using (Pos pos = new Pos())
            {
                Pos.Expect<PosStockDistributed>(f =>
                {
                    // The dialog lists shop A002 first. Ticking it with a quantity of 2 makes the
                    // scanned line's quantity 2 and its amount 2 × 199 = 398.
                    Assert.Equal("A002", Shops(f).GetRowCellValue(0, "Customer_ID"));
                    Pos.EditCell(Shops(f), 0, "IsSelect", true);
                    Pos.EditCell(Shops(f), 0, "SelectQuantity", "2");
                    Pos.Press(f, "btnOK");
                });
                pos.Scan("1001011");
                Assert.Equal(2m, pos.Cell(0, "Quantity"));
                Assert.Equal(398m, pos.Cell(0, "Amount"));
                DataSet split = pos.Get<DataSet>("_DsSpeakFor");
                // The split is kept per line ID in the Customer table, with its quantity stored as
                // the string "2".
                Assert.Equal("2", split.Tables["Customer"].Rows.Cast<DataRow>().Single(r => r["ID"].Equals(pos.Cell(0, "ID")))["Quantity"]);

                int shown = -1;
                Pos.Expect<PosSpeakForInfo>(f => { shown = f.CustomerTable.Rows.Count; f.btnClose.PerformClick(); });
                // Double-clicking the quantity cell shows the split, which holds one shop.
                Pos.DoubleClickCell(pos.Grid, 0, "Quantity");
                Assert.Equal(1, shown);

                // For the F5 clear, the handlers answer No on the clear dialog and then Yes on the
                // confirm message, and the line's split rows are removed as well.
                Pos.Expect<PosClear>(f => f.btnNo.PerformClick());
                Pos.ExpectMessage(DialogResult.Yes);
                pos.Key(Keys.F5);
                pos.AllAnswered();
                Assert.Equal(0, pos.Get<DataSet>("_DsSpeakFor").Tables["Customer"].Rows.Count);
            }
        }

        [Fact]
        public void DirectRestockSavesAnOrderOnTheServer()
        {
            using (Pos pos = new Pos())
            {
                Pos.Expect<PosStockDistributed>(f =>
                {
                    // In this dialog the order button is enabled, and pressing it leads on to the
                    // order form.
                    Assert.True(((Control)Pos.Field(f, "btnOrder")).Enabled);
                    Pos.Press(f, "btnOrder");
                });
                Pos.Expect<FormCreateOrder>(f =>
                {
                    // A lone minus sign, which the mask lets in, is refused.
                    ((Control)Pos.Field(f, "txtQuantity")).Text = "-";
                    Pos.Press(f, "btnOK");
                    ((Control)Pos.Field(f, "txtQuantity")).Text = "3";
                    Pos.Press(f, "btnOK");
                });
                // Two messages follow: the refusal of the lone minus sign, then the success
                // message carrying the server's order number. Messages keeps them in that order.
                Pos.ExpectMessage();
                Pos.ExpectMessage();
                pos.Scan("1003011");
                pos.AllAnswered();
                DataRow order = pos.Server("ShopOrders").Rows.Cast<DataRow>().Single();
                Assert.Equal(new[] { "请输入数量", "开单成功（单号：" + order["Order_No"] + ")" }, Pos.Messages);
                // The server detail stores 3 as an integer, while the console line holds 3m.
                Assert.Equal(3, pos.Server("ShopOrdersDetail").Rows[0]["Quantity"]);
                Assert.Equal(3m, pos.Cell(0, "Quantity"));
            }
        }

        [Fact]
        public void TransferRequestsForCheckedShopsReopenTheModule()
        {
            using (Pos pos = new Pos())
            {
                // G1003 has no buy price for this shop: the requests go without one.
                pos.Set("CustomerGoodsPrice", "Goods_No", "G1003", "BuPrice", DBNull.Value);
                // noServer is the exact message expected while the folder points at the
                // unreachable path.
                string server = ServerStore.Folder, unreachable = Path.Combine(pos.Dir, "unreachable"), noServer = "无法连接服务器（" + unreachable + "）";
                // A request the server can't take is shown and the dialog stays open.
                Pos.Expect<PosStockDistributed>(f =>
                {
                    Pos.EditCell(Shops(f), 0, "IsSelect", true);
                    Pos.EditCell(Shops(f), 1, "IsSelect", true);
                    // The folder is swapped only around the first press, so that press fails and
                    // the retry in the same dialog succeeds.
                    ServerStore.Folder = unreachable;
                    Pos.Press(f, "btnAllocation");
                    ServerStore.Folder = server;
                    Pos.Press(f, "btnAllocation");
                });
                Pos.ExpectMessage();
                Pos.ExpectMessage();
                pos.Scan("1003021");
                pos.AllAnswered();
                // One request is written for each ticked shop, A002 and B001, and the success
                // message joins their numbers with commas.
                string[] requests = pos.Server("ShopApplyOut").Rows.Cast<DataRow>().Select(r => r["Apply_No"].ToString()).ToArray();
                Assert.Equal(new[] { noServer, "开单成功（单号：" + string.Join(",", requests) + ")" }, Pos.Messages);
                Assert.Equal(new[] { "A002", "B001" }, pos.Server("ShopApplyOut").Rows.Cast<DataRow>().Select(r => r["ToutShop"].ToString()));
                // After the requests are made, the console is disposed and exactly one MainConsole
                // is open again.
                Assert.True(pos.Console.IsDisposed);
                Assert.Single(Application.OpenForms.OfType<MainConsole>());
            }
        }
    }
}
