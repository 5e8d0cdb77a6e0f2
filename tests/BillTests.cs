/*
 * Drives the point-of-sale console end to end through the Pos helper: each test opens a fresh
 * console, picks a sale type, scans barcodes or presses keys and buttons, then checks the grid,
 * the labels, the server tables and the print folder. Any dialog a step will open is answered by a
 * handler queued with Pos.Expect or Pos.ExpectMessage before that step, and AllAnswered follows
 * once those dialogs should be done. The cases cover VIP repricing, parking and recalling bills,
 * checkout with upload and printing, a required salesman, offline sales, download, day closing and
 * reprint.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Regent.LocalBusiness;
using Regent.PosOne;
using Regent.Windows;
using Xunit;

namespace Dorvitec.PosQuickSpeakFor.Tests
{
    public class BillTests
    {
        [Fact]
        public void VipCardRepricesTheLines()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                // Scanning 1001011 gives one line; F4 then opens the VIP login, which this handler
                // answers with card V0001 and its password, so the handler must be queued before
                // the key is pressed.
                Pos.Expect<PosVIP>(f => { f.txtVipCode.Text = "V0001"; f.txtPassword.Text = "123"; f.btnOK.PerformClick(); });
                pos.Key(Keys.F4);
                pos.AllAnswered();
                // The card's 0.9 discount reprices the line: this barcode's balance price of 199
                // times 0.9 gives 179.1.
                Assert.Equal(0.9m, pos.Cell(0, "Discount"));
                Assert.Equal(179.1m, pos.Cell(0, "Amount"));
                Assert.Equal("V0001", pos.Module.lblVIPCode);
                string info = null;
                // The handler copies the inquiry text into a local so the assertion can still run
                // after the dialog has been closed.
                Pos.Expect<PosVipInquire>(f => { f.txtVipCode.Text = "V0001"; f.btnQuery.PerformClick(); info = f.txtInfo.Text; f.btnClose.PerformClick(); });
                pos.Button("VipInquire");
                pos.AllAnswered();
                Assert.Contains("赵会员", info);
            }
        }

        [Fact]
        public void RecallingTheSecondParkedBillShowsItsOwnTotal()
        {
            using (Pos pos = new Pos())
            {
                // Each pass parks one bill: F3 opens the parked-bills list, OK parks the current
                // bill, a message follows, and the grid is left empty.
                foreach (string barcode in new[] { "1001011", "1002011" })
                {
                    pos.SaleType("销售");
                    pos.Scan(barcode);
                    Pos.Expect<PosHangsList>(f => f.btnOK.PerformClick());
                    Pos.ExpectMessage();
                    pos.Key(Keys.F3);
                    Assert.Equal(0, pos.Lines.Rows.Count);
                }
                // With both bills parked, F3 lists them and index 1 recalls the second one, so the
                // G1002 line and its 269 total come back rather than the first bill's.
                Pos.Expect<PosHangsList>(f => { f.lstBills.SelectedIndex = 1; f.btnYes.PerformClick(); });
                pos.Key(Keys.F3);
                pos.AllAnswered();
                Assert.Equal("G1002", pos.Cell(0, "GoodsId"));
                Assert.Equal("269", pos.Get<Control>("txtTotalAmount").Text);
                Assert.Equal("销售", pos.Get<Control>("lablSale").Text);
            }
        }

        [Fact]
        public void CheckoutStoresUploadsPrintsAndOpensANewBill()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1003011");
                Pos.Expect<PosVIP>(f => { f.txtVipCode.Text = "V0001"; f.txtPassword.Text = "123"; f.btnOK.PerformClick(); });
                pos.Key(Keys.F4);
                // Checkout pays 400 against the VIP line.
                pos.Checkout("400");
                pos.AllAnswered();
                string billNo = pos.Get<Control>("lblPrevBillNo").Text;
                DataRow sale = pos.Server("ShopSales").Rows.Cast<DataRow>().Single();
                Assert.Equal(billNo, sale["Manual_ID"]);
                // The earned points land on the detail row and are added to the card: 571.8 on the
                // card is 71.8 more than it held before, so its balance was 500 beforehand.
                Assert.Equal(71.8m, Convert.ToDecimal(pos.Server("ShopSalesDetail").Rows[0]["Integral"]));
                Assert.Equal(571.8m, pos.Server("VipCards").Rows[0]["Integral"]);
                // No bill is left waiting for upload, since the sale went straight to the server.
                Assert.Equal(0, new CheckBusiness().GetToDealCheckList("A001").Rows.Count);
                // Exactly one print file is expected, and it holds the customer copy text.
                Assert.Contains("顾客联", File.ReadAllText(Directory.GetFiles(Path.Combine(pos.Dir, "print")).Single()));
                // Checkout disposes the console; Reopened brings up a new one with an empty bill.
                Assert.True(pos.Console.IsDisposed);
                pos.Reopened();
                Assert.Equal(0, pos.Lines.Rows.Count);
            }
        }

        [Fact]
        public void RequiredSalesmanBlocksCheckout()
        {
            // The option makes a salesman mandatory. With none set, the F2 checkout stops at a
            // message starting with "1 " and nothing reaches the server's sales table.
            using (Pos pos = new Pos(p => p.Option("MustBuisnessManID", "1")))
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                Pos.ExpectMessage();
                pos.Key(Keys.F2);
                pos.AllAnswered();
                Assert.StartsWith("1 ", Pos.LastMessage);
                Assert.Empty(pos.Server("ShopSales").Rows);
            }
        }

        [Fact]
        public void OfflineSaleStaysLocalUntilUpload()
        {
            using (Pos pos = new Pos())
            {
                // Download comes first so that the barcode and goods data are in the local store
                // before the server folder is pointed at a path that does not exist.
                pos.Button("Download");
                string server = Regent.Generic.ServerStore.Folder;
                Regent.Generic.ServerStore.Folder = Path.Combine(pos.Dir, "unreachable");
                pos.SaleType("销售");
                Pos.ExpectMessage();
                // An unknown barcode draws the not-found message, while 1001011 is still found
                // locally with its colour and its 199 price.
                pos.Scan("1009999");
                pos.Scan("1001011");
                Assert.Equal("该条码不存在或者没有该条码的权限", Pos.LastMessage);
                Assert.Equal("黑色", pos.Cell(0, "ColorName"));
                Assert.Equal(199m, Convert.ToDecimal(pos.Cell(0, "BalancePrice")));
                // The server is back before the console checks again: the sale stays local, the receipt comes from it.
                Regent.Generic.ServerStore.Folder = server;
                pos.Checkout();
                pos.Reopened();
                pos.AllAnswered();
                Assert.Empty(pos.Lines.Rows);
                Assert.Contains("1001011", File.ReadAllText(Directory.GetFiles(Path.Combine(pos.Dir, "print")).Single()));
                // The receipt is printed from local data and one bill waits in the local upload
                // list, while the server's sales table is still empty.
                Assert.Equal(1, new CheckBusiness().GetToDealCheckList("A001").Rows.Count);
                Assert.Empty(pos.Server("ShopSales").Rows);
                // An answer that breaks off mid-upload is shown, and the next upload runs.
                string broken = Path.Combine(server, "PosBalance.xml");
                // A truncated XML answer in the server folder makes the first upload fail with a
                // message and leaves the server table empty. Once the file is deleted, the next
                // upload succeeds and clears the waiting list.
                File.WriteAllText(broken, "<PosBalance>");
                Regent.Generic.ServerStore.Folder = server;
                Pos.ExpectMessage();
                pos.Button("Upload");
                File.Delete(broken);
                Regent.Generic.ServerStore.Folder = server;
                Assert.Empty(pos.Server("ShopSales").Rows);
                Pos.ExpectMessage();
                pos.Button("Upload");
                pos.AllAnswered();
                Assert.Equal("上传成功", Pos.LastMessage);
                Assert.Single(pos.Server("ShopSales").Rows);
                Assert.Equal(0, new CheckBusiness().GetToDealCheckList("A001").Rows.Count);
            }
        }

        [Fact]
        public void DownloadFillsTheLocalStore()
        {
            using (Pos pos = new Pos())
            {
                pos.Button("Download");
                // The expected maxima come from the seeded server data: a highest barcode
                // timestamp of 24, a highest goods timestamp of 3, and three salesmen.
                Assert.Equal(24, new BarcodeBusiness().GetMaxBarcodeTimestamp());
                Assert.Equal(3, new GoodsBusiness().GetMaxGoodsTimestamp());
                Assert.Equal(3, new BuisnessManBusiness().GetBuisnessMan().Rows.Count);
            }
        }

        [Fact]
        public void DayClosingWritesTheBalanceAndLogsInAgain()
        {
            using (Pos pos = new Pos())
            {
                // The day-closing dialog is answered with a reserve of 100, and the single local
                // balance row for shop A001 must then hold that amount.
                Pos.Expect<PosDayBalance>(f => { f.txtReserveMoney.Text = "100"; Pos.Press(f, "btnYes"); });
                pos.Button("Balance");
                pos.AllAnswered();
                DataRow balance = new PosDayBalanceBusiness().GetPosDayBalanceDateDataTable("A001").Rows.Cast<DataRow>().Single();
                Assert.Equal(100m, Convert.ToDecimal(balance["ReserveMoney"]));
                // Closing the day disposes the console; after Reopened, the new console is logged
                // in to A001 again.
                Assert.True(pos.Console.IsDisposed);
                pos.Reopened();
                Assert.Equal("A001", pos.Console.globalRegent.ShopID);
                Assert.False(pos.Console.IsDisposed);
            }
        }

        [Fact]
        public void ReceiptPreviewAndReprint()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                int previewRows = -1;
                // The preview should list one row for the one scanned line. previewRows starts at
                // -1, so a preview that never opens fails the check.
                Pos.Expect<Regent.Print.PrintPreviewForm>(f => { previewRows = f.Data.Tables[0].Rows.Count; f.btnClose.PerformClick(); });
                pos.Button("OpenReceipt");
                Assert.Equal(1, previewRows);
                pos.Checkout();
                pos.Reopened();
                string billNo = pos.Server("ShopSales").Rows[0]["Manual_ID"].ToString();
                // F10 reprints by the bill number taken from the uploaded sale. This leaves two
                // files in the print folder: the checkout receipt and the reprint.
                Pos.Expect<PrintBill>(f => { f.txtBillNo.Text = billNo; f.btnOK.PerformClick(); });
                pos.Key(Keys.F10);
                pos.AllAnswered();
                Assert.Equal(2, Directory.GetFiles(Path.Combine(pos.Dir, "print")).Length);
            }
        }
    }
}
