// The start program. The module is a work area that the POS console loads; this program does the
// console's part and no more: it builds the session from the settings, opens the console stand-in
// with the module in it, and opens a fresh console with a fresh module when the module asks for
// itself again (EventManager.OnOpenFormByTreeNodeTextEvent).
using System;
using System.Configuration;
using System.Data;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Windows;

namespace Dorvitec.PosQuickSpeakFor.Start
{
    public static class Program
    {
        static ApplicationContext _Context;
        static MainConsole _Console;
        static bool _KeepOpen;

        static Program()
        {
            EventManager.OpenFormByTreeNodeText += OpenModule;
        }

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            _Context = new ApplicationContext();
            Open(Session());
            Application.Run(_Context);
        }

        /// <summary>
        /// 按设置建立登录信息：店铺、用户、班次、营业日期。
        /// </summary>
        public static GlobalRegent Session()
        {
            GlobalRegent g = new GlobalRegent();
            g.ShopID = Setting("ShopID");
            g.UserID = Setting("UserID");
            g.UserShift = Setting("UserShift");
            string shopDate = Setting("ShopDate");
            g.ShopDate = shopDate == "" ? DateTime.Today.ToString("yyyy-MM-dd") : shopDate;
            g.LanguageID = Setting("LanguageID");
            g.Machine = Setting("Machine");
            g.ShopName = Lookup("Shops", "Customer_ID", g.ShopID, "Abbrev");
            g.UserName = Lookup("Users", "UserID", g.UserID, "UserName");
            return g;
        }

        /// <summary>
        /// 打开控制台并在其中加载本模块。
        /// </summary>
        public static MainConsole Open(GlobalRegent session)
        {
            MainConsole console = new MainConsole(session);
            GenericObject.IsOffline = !console.wsGeneric.CanConnected();
            console.OpenWork(new PosQuickSpeakFor(console, console));
            console.FormClosing += delegate(object sender, FormClosingEventArgs e)
            {
                // 模块要求保留当前工作区（F12 切换销售类型）时不关闭。
                if (_KeepOpen) { e.Cancel = true; _KeepOpen = false; }
            };
            console.FormClosed += delegate
            {
                if (console.ReLogin) Open(Session());
                else if (_Console == console && _Context != null) _Context.ExitThread();
            };
            _Console = console;
            console.Show();
            return console;
        }

        static void OpenModule(string text, bool keepOpen)
        {
            if (keepOpen && _Console != null && !_Console.IsDisposed) _KeepOpen = true;
            else Open(_Console.globalRegent);
        }

        static string Setting(string key)
        {
            return ConfigurationManager.AppSettings[key] ?? "";
        }

        static string Lookup(string table, string keyColumn, string key, string column)
        {
            foreach (DataRow row in ServerStore.Table(table).Rows)
            {
                if (row[keyColumn].ToString() == key) return row[column].ToString();
            }
            return "";
        }
    }
}
