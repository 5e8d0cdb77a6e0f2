/*
 * Exercises console features outside the sale flow: the goods picture shortcut, screen lock and
 * password change, the on-screen keyboard, closing with and without admin rights, the offline
 * check, and the clock and report links. Timers and link events are fired directly through
 * Pos.Raise instead of waiting or clicking. Dialogs are answered by handlers queued before the
 * step that opens them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Regent.Generic;
using Regent.PosOne;
using Regent.Windows;
using Xunit;

namespace Dorvitec.PosQuickSpeakFor.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void CtrlOneShowsTheFocusedLinesPicture()
        {
            using (Pos pos = new Pos(p =>
            {
                // Setup writes a 4 by 4 image into the server folder and points G1001's picture
                // path at it, so Ctrl+1 on the scanned line should show an image of that same
                // size.
                using (Bitmap b = new Bitmap(4, 4)) b.Save(Path.Combine(ServerStore.Folder, "g1001.png"));
                p.Set("Goods", "Goods_No", "G1001", "PicturePath", "g1001.png");
            }))
            {
                pos.SaleType("销售");
                pos.Scan("1001011");
                Size shown = Size.Empty;
                Pos.Expect<FormGoodsPicture>(f => { shown = f.picGoods.Image.Size; f.Close(); });
                pos.Key(Keys.Control | Keys.D1);
                pos.AllAnswered();
                Assert.Equal(new Size(4, 4), shown);
            }
        }

        [Fact]
        public void LockScreenAndChangePassword()
        {
            using (Pos pos = new Pos())
            {
                // The handlers are queued in order: the wrong password 000 draws a message and the
                // lock dialog comes up again, then 123 unlocks it.
                Pos.Expect<FormLock>(f => { f.txtPassword.Text = "000"; f.btnOK.PerformClick(); });
                Pos.ExpectMessage();
                Pos.Expect<FormLock>(f => { f.txtPassword.Text = "123"; f.btnOK.PerformClick(); });
                pos.Key(Keys.Control | Keys.D0);
                // Ctrl+M changes user 0001's password from 123 to 321, and the change is checked
                // in the server's user table.
                Pos.Expect<FormModifyPwd>(f => { f.txtOldPwd.Text = "123"; f.txtNewPwd.Text = f.txtConfirmPwd.Text = "321"; f.btnOK.PerformClick(); });
                pos.Key(Keys.Control | Keys.M);
                pos.AllAnswered();
                Assert.Equal("321", pos.Server("Users").Rows.Cast<System.Data.DataRow>().Single(r => r["UserID"].ToString() == "0001")["Password"]);
            }
        }

        [Fact]
        public void OnScreenKeyboardTypesIntoTheFieldLastPointedAt()
        {
            using (Pos pos = new Pos())
            {
                LinkLabel link = pos.Get<LinkLabel>("lnkKeyboard");
                pos.Module.ActiveControl = pos.Get<Control>("txtBarCode");
                // The mouse move over the link comes before the click while the barcode box is
                // active, so the pad that opens types into that box: pressing 1 then 0 gives 10.
                Pos.Raise(link, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 1, 1, 0));
                Pos.Raise(link, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(link.Links[0]));
                ScreenKeyboard.ScreenKeyboard pad = Application.OpenForms.OfType<ScreenKeyboard.ScreenKeyboard>().Single();
                Assert.True(pad.TopMost);
                pad.Press("1");
                pad.Press("0");
                Assert.Equal("10", pos.Get<Control>("txtBarCode").Text);
            }
        }

        [Fact]
        public void CloseClosesTheConsoleAndAdminCloseNeedsSystem()
        {
            using (Pos pos = new Pos())
            {
                // The admin close prompt opens with SYSTEM filled in. User 9001 is then refused
                // with a no-permission message, and the console stays open.
                Pos.Expect<PosConfirmUserDiscount>(f => { Assert.Equal("SYSTEM", f.txtUserNo.Text); f.txtUserNo.Text = "9001"; f.txtPassword.Text = "456"; f.btnOK.PerformClick(); });
                Pos.ExpectMessage();
                Pos.Click(pos.Get<Control>("lblAdminClose"));
                pos.AllAnswered();
                Assert.Equal("该用户没有退出POS系统的权限", Pos.LastMessage);
                pos.Button("Close");
                // A plain close needs no prompt; Pump lets the pending close run so that the
                // console is disposed.
                Pos.Pump();
                Assert.True(pos.Console.IsDisposed);
            }
        }

        [Fact]
        public void OfflineTurnsServerControlsOff()
        {
            using (Pos pos = new Pos())
            {
                // IsOffline is static and shared by every test, so it is set back at the end. A
                // tick of the offline timer disables the server-bound buttons and the Ctrl+1
                // label, while Cash stays enabled.
                GenericObject.IsOffline = true;
                Pos.Raise(pos.Get<Timer>("timerCheckOffline"), "OnTick", EventArgs.Empty);
                Assert.False(pos.Tools.GetButtonEnabled("Upload"));
                Assert.False(pos.Tools.GetButtonEnabled("VIPCard"));
                Assert.True(pos.Tools.GetButtonEnabled("Cash"));
                Assert.False(pos.Get<Control>("lblCtrl1").Enabled);
                // F4, which opens the VIP login in other tests, is pressed here with no dialog
                // expected.
                pos.Key(Keys.F4);
                pos.AllAnswered();
                GenericObject.IsOffline = false;
            }
        }

        [Fact]
        public void ClockTicksAndReportLinkOpensTheConsoleMenu()
        {
            using (Pos pos = new Pos())
            {
                // The label is cleared first, so only the tick can have written the date and time
                // it then holds.
                pos.Get<Control>("lblNow").Text = "";
                Pos.Raise(pos.Get<Timer>("timerDisplayTime"), "OnTick", EventArgs.Empty);
                Assert.Equal(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString(), pos.Get<Control>("lblNow").Text);
                LinkLabel report = pos.Get<LinkLabel>("lblReportList");
                // The report link opens the console's context menu, which is then closed so it
                // does not linger.
                Pos.Raise(report, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(report.Links[0]));
                Assert.True(pos.Console.ContextMenuStrip.Visible);
                pos.Console.ContextMenuStrip.Close();
            }
        }
    }
}
