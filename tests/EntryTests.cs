/*
 * Checks the ways a line gets its goods and salesman other than a plain barcode scan: typing a
 * goods number and choosing colour, length and size; the goods picker that an empty number opens;
 * and salesman codes that are scanned, typed or edited in the grid.
 */
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Regent.PosOne;
using Xunit;

namespace Dorvitec.PosQuickSpeakFor.Tests
{
    public class EntryTests
    {
        [Fact]
        public void GoodsNumberColourLengthAndSizeAddTheLine()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                // F11 shows the goods-number entry. The size list is checked only after colour and
                // length are entered, and at that point it holds just S, M and L.
                pos.Key(Keys.F11);
                Assert.True(pos.Get<Control>("txtGoodsID").Visible);
                pos.Enter("txtGoodsID", "G1002");
                Assert.Contains("02：白色", pos.Get<ComboBoxEdit>("comColor").Properties.Items.Cast<object>().Select(o => o.ToString()));
                pos.Enter("comColor", "02：白色");
                pos.Enter("comLong", "00");
                Assert.Equal(new[] { "S", "M", "L" }, pos.Get<ComboBoxEdit>("comSize").Properties.Items.Cast<object>().Select(o => o.ToString()));
                pos.Enter("comSize", "M");
                // The new line carries the colour code and name split out of the 02：白色 choice,
                // along with the goods' 269 amount.
                Assert.Equal(new object[] { "G1002", "02", "白色", "M", 269m }, new[] { pos.Cell(0, "GoodsId"), pos.Cell(0, "ColorId"), pos.Cell(0, "ColorName"), pos.Cell(0, "GoodsSize"), pos.Cell(0, "Amount") });
            }
        }

        [Fact]
        public void EnterOnAnEmptyGoodsNumberOpensThePicker()
        {
            using (Pos pos = new Pos())
            {
                pos.Key(Keys.F11);
                // Enter on an empty box opens the picker. The filter narrows it to the single
                // matching goods, and OK writes G1002 back into the box.
                Pos.Expect<FormFilterTableGoods>(f => { f.txtFilter.Text = "衬衫"; Assert.Single(f.Goods.Rows.Cast<System.Data.DataRow>()); f.btnOK.PerformClick(); });
                pos.Type("txtGoodsID", "");
                pos.AllAnswered();
                Assert.Equal("G1002", pos.Get<Control>("txtGoodsID").Text);
            }
        }

        [Fact]
        public void SalesmanCodesSetAllRowsOrOneRow()
        {
            using (Pos pos = new Pos())
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                pos.Scan("1002011");
                // A code scanned as SM 01 sets every line. The scan sm 02 2, in lower case and
                // followed by a line number, changes only the second line.
                pos.Scan("SM 01");
                Assert.Equal(new object[] { "张三", "张三" }, new[] { pos.Cell(0, "BuisnessMan"), pos.Cell(1, "BuisnessMan") });
                pos.Scan("sm 02 2");
                Assert.Equal(new object[] { "张三", "李四" }, new[] { pos.Cell(0, "BuisnessMan"), pos.Cell(1, "BuisnessMan") });
                // Typing into the salesman box changes the first line here. A grid edit accepts
                // either the code：name form or a bare code, while the unknown code 99 leaves an
                // error on the editor.
                pos.Type("txtSalesman", "02");
                Assert.Equal("李四", pos.Cell(0, "BuisnessMan"));
                pos.EditCell(1, "BuisnessMan", "01：张三");
                Assert.Equal("张三", pos.Cell(1, "BuisnessMan"));
                pos.EditCell(1, "BuisnessMan", "99");
                Assert.Equal("营业员不存在", pos.Grid.ActiveEditor.ErrorText);
                Pos.ExpectMessage();
                // Scanned instead, the unknown code draws the same message and leaves the salesman
                // label blank.
                pos.Scan("SM 99");
                pos.AllAnswered();
                Assert.Equal("营业员不存在", Pos.LastMessage);
                Assert.Equal("", pos.Get<Label>("lblBuisnessMan").Text);
            }
        }
    }
}
