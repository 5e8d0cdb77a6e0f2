/*
 * Drives the point-of-sale quick-sale module through the Pos helper, which opens it on a fresh
 * copy of the demo data. The tests scan barcodes, press keys and edit grid cells, then read the
 * bound line table, the totals boxes and the recorded message texts. Every modal dialog a step
 * opens must be queued with Expect or ExpectMessage before that step, because a timer answers the
 * dialogs while their modal loops run. AllAnswered then checks that every queued answer was used
 * and that no unexpected form appeared.
 */
using System.Linq;
using System.Windows.Forms;
using Regent.PosOne;
using Xunit;

namespace Dorvitec.PosQuickSpeakFor.Tests
{
    public class SaleTests
    {
        [Fact]
        public void F12SwitchesTheSaleTypeInTheSameModule()
        {
            // Disposing closes every open form and deletes the temporary data folder, so each test
            // starts from unchanged demo data.
            using (Pos pos = new Pos())
            {
                PosQuickSpeakFor module = pos.Module;
                pos.SaleType("销售");
                pos.SaleType("团购");
                // The same module instance stays in the console across sale-type switches, rather
                // than a new module being opened.
                Assert.Same(module, pos.Module);
                Assert.False(pos.Console.IsDisposed);
            }
        }

        [Fact]
        public void ScanAddsLineWithPricesAndTotals()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                Assert.Equal(1, pos.Lines.Rows.Count);
                Assert.Equal("G1001", pos.Cell(0, "GoodsId"));
                Assert.Equal(199m, pos.Cell(0, "RetailPriceUP"));
                Assert.Equal(0.95m, pos.Cell(0, "MarketPlaceDiscount"));
                // BalancePrice comes from the demo data; it is not derived from 199 × 0.95.
                Assert.Equal(120m, pos.Cell(0, "BalancePrice"));
                Assert.Equal("199", pos.Get<Control>("txtTotalAmount").Text);
                Assert.Equal("1", pos.Get<Control>("txtQuantity").Text);
                // The answer is queued before the unknown barcode is scanned, since that scan
                // opens the message box.
                Pos.ExpectMessage();
                pos.Scan("999");
                pos.AllAnswered();
                Assert.Equal("该条码不存在或者没有该条码的权限", Pos.LastMessage);
                Assert.Equal(1, pos.Lines.Rows.Count);
            }
        }

        [Fact]
        public void GiftAndReturnLinesGetTheirFixedQuantityAndAmount()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("赠送");
                pos.Scan("1001011");
                pos.SaleType("退货");
                pos.Scan("1002011");
                // The gift line keeps quantity 1 but has zero amount and zero balance price.
                Assert.Equal(new object[] { 1m, 0m, 0m }, new[] { pos.Cell(0, "Quantity"), pos.Cell(0, "Amount"), pos.Cell(0, "BalancePrice") });
                // The return line is negated: quantity −1 and amount −1 × 269 = −269. The quantity
                // box then sums 1 + (−1) = 0.
                Assert.Equal(new object[] { -1m, -269m }, new[] { pos.Cell(1, "Quantity"), pos.Cell(1, "Amount") });
                Assert.Equal("0", pos.Get<Control>("txtQuantity").Text);
            }
        }

        [Fact]
        public void PriceRoundingOptionAppliesToDiscountedPrice()
        {
            // The option is written before the module opens, so the module reads it when it loads.
            // With value 1, the discounted price is rounded: 199 × 0.85 = 169.15 becomes 169.
            using (Pos pos = new Pos(p => p.Set("ShopOptions", "Name", "Cust_GetDiscountPriceType", "Value", "1")))
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                pos.EditCell(0, "Discount", "0.85");
                Assert.Equal(169m, pos.Cell(0, "RetailPriceUP"));
                Assert.Equal(169m, pos.Cell(0, "Amount"));
            }
        }

        [Fact]
        public void SellingPastUsableStockCountsTheBillAndUnuploadedSales()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1001014");
                // The offline checkout leaves that sale unuploaded, so it still counts against
                // usable stock in the next bill.
                pos.CheckoutOffline();
                pos.SaleType("销售");
                // Usable 2, one unuploaded: the bill takes the one left, the scanned unit counting too.
                pos.Scan("1001014");
                Pos.ExpectMessage();
                pos.Scan("1001014");
                Assert.Equal("不允许负库存，可用库存：2 本单数量：1", Pos.LastMessage);
                // The same by goods number, colour, length and size.
                pos.Key(Keys.F11);
                Pos.ExpectMessage();
                pos.Enter("txtGoodsID", "G1001");
                pos.Enter("comColor", "01：黑色");
                pos.Enter("comLong", "00");
                pos.Enter("comSize", "XL");
                pos.AllAnswered();
                Assert.Equal(1, pos.Lines.Rows.Count);
                Assert.Equal("不允许负库存，可用库存：2 本单数量：1", Pos.LastMessage);
            }
        }

        [Fact]
        public void GridEditsFollowRangePriceAndStockRules()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                pos.EditCell(0, "Discount", "0.85");
                // Without the rounding option: 199 × 0.85 = 169.15.
                Assert.Equal(169.15m, pos.Cell(0, "RetailPriceUP"));
                Assert.Equal(169.15m, pos.Cell(0, "Amount"));
                pos.EditCell(0, "Discount", "-0.1");
                // −0.1 is outside the allowed range, so the editor shows an error and the cell
                // keeps 0.85.
                Assert.Equal("折扣必须大于等于0且小于5", pos.Grid.ActiveEditor.ErrorText);
                Assert.Equal(0.85m, pos.Cell(0, "Discount"));
                // The edited price is not accepted; the cell keeps the discounted price.
                pos.EditCell(0, "RetailPriceUP", "250");
                Assert.Equal(169.15m, pos.Cell(0, "RetailPriceUP"));
                pos.EditCell(0, "Quantity", "9");
                Assert.StartsWith("不允许负库存", pos.Grid.ActiveEditor.ErrorText);
                pos.EditCell(0, "Quantity", "2");
                // Amount 2 × 169.15 = 338.30, shown with two decimals in the total box.
                Assert.Equal(338.30m, pos.Cell(0, "Amount"));
                Assert.Equal("338.30", pos.Get<Control>("txtTotalAmount").Text);
            }
        }

        [Fact]
        public void DiscountBelowTheCashiersRightNeedsASupervisor()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                // The first confirmation gives the cashier's own credentials, whose right does not
                // cover 0.7, so the edit is rejected.
                Pos.Expect<PosConfirmUserDiscount>(f => { f.txtUserNo.Text = "0001"; f.txtPassword.Text = "123"; f.btnOK.PerformClick(); });
                pos.EditCell(0, "Discount", "0.7");
                Assert.Equal("折扣超出了您的权限", pos.Grid.ActiveEditor.ErrorText);
                Pos.Expect<PosConfirmUserDiscount>(f => { f.txtUserNo.Text = "9001"; f.txtPassword.Text = "456"; f.btnOK.PerformClick(); });
                pos.EditCell(0, "Discount", "0.6");
                pos.AllAnswered();
                Assert.Equal(0.6m, pos.Cell(0, "Discount"));
                // The second user's confirmation lets 0.6 through: 199 × 0.6 = 119.4.
                Assert.Equal(119.4m, pos.Cell(0, "RetailPriceUP"));
            }
        }

        [Fact]
        public void FailedRightLookupShowsTheServersMessage()
        {
            // Renaming user 0001 in the server's Users table makes the cashier's right lookup
            // fail, so the server's message is shown instead.
            using (Pos pos = new Pos(p => p.Server("Users").Rows.Cast<System.Data.DataRow>().First(r => r["UserID"].ToString() == "0001")["UserID"] = "0009"))
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                Pos.ExpectMessage();
                pos.EditCell(0, "Discount", "0.9");
                pos.AllAnswered();
                Assert.Equal("用户不存在：0001", Pos.LastMessage);
            }
        }

        [Fact]
        public void GroupDiscountCanBecomeTheWholeBills()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("团购");
                pos.Scan("1001011");
                pos.Scan("1002011");
                // Answering Yes spreads the first line's discount to the other lines, and also to
                // lines scanned afterwards.
                Pos.ExpectMessage(DialogResult.Yes);
                pos.EditCell(0, "Discount", "0.9");
                pos.AllAnswered();
                Assert.Equal(0.9m, pos.Cell(1, "Discount"));
                Assert.Equal(269m * 0.9m, pos.Cell(1, "RetailPriceUP"));
                pos.Scan("1003011");
                Assert.Equal(0.9m, pos.Cell(2, "Discount"));
            }
        }

        [Fact]
        public void F5CancelsTheFocusedLineOrTheWholeBill()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                pos.Scan("1002011");
                // Answering No removes only the focused line, the last one scanned, so G1001
                // remains.
                Pos.Expect<PosClear>(f => f.btnNo.PerformClick());
                Pos.ExpectMessage(DialogResult.Yes);
                pos.Key(Keys.F5);
                Assert.Equal(1, pos.Lines.Rows.Count);
                Assert.Equal("G1001", pos.Cell(0, "GoodsId"));
                Pos.Expect<PosClear>(f => f.btnYes.PerformClick());
                Pos.ExpectMessage(DialogResult.Yes);
                pos.Key(Keys.F5);
                pos.AllAnswered();
                Assert.Equal(0, pos.Lines.Rows.Count);
                // Clearing the whole bill also resets the sale-type label.
                Assert.Equal("定购", pos.Get<Control>("lablSale").Text);
            }
        }
    }
}
