// Stand-in for the POS console's shared session and helper library (Regent.Generic: GlobalRegent,
// RightList, GenericObject, EventManager, LanguageManager, ExceptionManager); not the real console.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Regent.Generic
{
    /// <summary>The logged-in session: shop, user, shift, business date (yyyy-MM-dd), language, machine.</summary>
    public class GlobalRegent
    {
        /// <summary>The last session built (or the one the start program sets).</summary>
        public static GlobalRegent GlobalRegentObject;
        public static string VipMode = "";
        public static bool MiteNixMode;
        public static ScreenKeyboard.ScreenKeyboard FrmScreeKeyboard;

        public string ShopID = "", ShopName = "", UserID = "", UserName = "", UserShift = "", ShopDate = "", LanguageID = "", Machine = "";
        public RightList RightListObject { get; private set; }

        public GlobalRegent()
        {
            RightListObject = new RightList(this);
            GlobalRegentObject = this;
        }
    }

    /// <summary>The user's rights, from the server's table UserRights (UserID, RightName).</summary>
    public class RightList
    {
        readonly GlobalRegent _session;
        HashSet<string> _rights;
        string _rightsUser;

        public RightList(GlobalRegent session) { _session = session; }

        /// <summary>Read from the server when it is reachable; offline the rights last read for this user stand.</summary>
        public bool IsHaveModuleRight(string name)
        {
            string user = (_session.UserID ?? "").Trim();
            try
            {
                if (ServerStore.IsReachable)
                {
                    var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreach (DataRow r in ServerStore.Table("UserRights").Rows)
                        if (string.Equals(GenericObject.ConvertToString(r["UserID"]).Trim(), user, StringComparison.OrdinalIgnoreCase))
                            set.Add(GenericObject.ConvertToString(r["RightName"]).Trim());
                    _rights = set;
                    _rightsUser = user;
                }
            }
            catch (Exception ex) { GenericObject.WriteTextLog("IsHaveModuleRight: " + ex.Message); }
            return _rights != null && _rightsUser == user && _rights.Contains((name ?? "").Trim());
        }
    }

    public static class GenericObject
    {
        public static bool IsOffline;
        /// <summary>The server's goods/barcode tables carry a Timestamp column (paged download by timestamp).</summary>
        public static bool IsHasTimestampColumn = true;

        static string _logFolder;
        static readonly object _logLock = new object();
        /// <summary>Folder of TextLog.txt and SysLog.txt: [LocalData setting]/Log unless set.</summary>
        public static string LogFolder
        {
            get { return _logFolder ?? (_logFolder = Path.Combine(SettingFolder("LocalData"), "Log")); }
            set { _logFolder = value; }
        }

        internal static string SettingFolder(string key)
        {
            string v = ConfigurationManager.AppSettings[key];
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(v) ? key : v);
        }

        static string Text(object o)
        {
            return o == null || o is DBNull ? "" : ConvertSBCCaseToDBCCase(Convert.ToString(o, CultureInfo.InvariantCulture)).Trim();
        }

        public static decimal ConvertToDecimal(object o)
        {
            if (o == null || o is DBNull) return 0;
            if (!(o is string)) { try { return Convert.ToDecimal(o, CultureInfo.InvariantCulture); } catch { return 0; } }
            decimal d;
            string s = Text(o);
            return decimal.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out d)
                || decimal.TryParse(s, NumberStyles.Any, CultureInfo.CurrentCulture, out d) ? d : 0;
        }

        /// <summary>Whole numbers; a fraction is rounded (half away from zero).</summary>
        public static int ConvertToInt(object o)
        {
            try { return (int)Math.Round(ConvertToDecimal(o), MidpointRounding.AwayFromZero); } catch { return 0; }
        }

        public static string ConvertToString(object o)
        {
            return o == null || o is DBNull ? "" : o.ToString();
        }

        /// <summary>true, a non-zero number, "true"/"1"/"是"/"Y"; everything else false.</summary>
        public static bool ConvertToBoolean(object o)
        {
            if (o == null || o is DBNull) return false;
            if (o is bool) return (bool)o;
            string s = Text(o);
            bool b;
            if (bool.TryParse(s, out b)) return b;
            if (s == "是" || s.Equals("Y", StringComparison.OrdinalIgnoreCase)) return true;
            return ConvertToDecimal(s) != 0;
        }

        /// <summary>Full-width (SBC) letters, digits and signs to half-width (DBC); the ideographic space to a space.</summary>
        public static string ConvertSBCCaseToDBCCase(string s)
        {
            if (string.IsNullOrEmpty(s)) return s ?? "";
            var b = new StringBuilder(s.Length);
            foreach (char c in s)
                b.Append(c == '\u3000' ? ' ' : c >= '\uFF01' && c <= '\uFF5E' ? (char)(c - 0xFEE0) : c);
            return b.ToString();
        }

        public static void WriteTextLog(string text) { AppendLog("TextLog.txt", text); }

        internal static void AppendLog(string file, string text)
        {
            try
            {
                lock (_logLock)
                {
                    Directory.CreateDirectory(LogFolder);
                    File.AppendAllText(Path.Combine(LogFolder, file),
                        DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + text + Environment.NewLine, new UTF8Encoding(false));
                }
            }
            catch { } // a log never stops the till
        }
    }

    /// <summary>The console's event hub: the module asks the start program to open a work, or updates the status bar.</summary>
    public static class EventManager
    {
        public static event Action<string, bool> OpenFormByTreeNodeText;
        public static event Action<string, bool> UpdateStatusBar;
        public static string StatusText { get; private set; }

        public static void OnOpenFormByTreeNodeTextEvent(string text, bool b)
        {
            var h = OpenFormByTreeNodeText;
            if (h != null) h(text, b);
        }

        public static void OnUpdateStatusBarEvent(string text, bool busy)
        {
            StatusText = text;
            var h = UpdateStatusBar;
            if (h != null) h(text, busy);
        }
    }

    /// <summary>Console texts by section and key, from Captions/&lt;section&gt;.txt; else the key.</summary>
    public static class LanguageManager
    {
        public static string GetLanguage(string section, string key)
        {
            string t;
            return Regent.Windows.CaptionFile.Load(section, null).TryGetValue(key ?? "", out t) ? t : key;
        }
    }

    public static class ExceptionManager
    {
        /// <summary>Shows the message; the detail goes to the text log.</summary>
        public static void ShowMessage(string message, string title, string detail)
        {
            GenericObject.WriteTextLog(title + ": " + message + Environment.NewLine + detail);
            MessageBox.Show(message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
