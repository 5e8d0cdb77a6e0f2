// Replaces the back-end server (not the real one): its tables live as one XML file per table in a
// folder on this machine (setting ServerData). Rows are elements, columns attributes; column types
// come from the schema below or from the file's "cols" attribute (written on every save).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Regent.Generic
{
    public static class ServerStore
    {
        const string Sizes = ",S1:i,S2:i,S3:i,S4:i,S5:i,S6:i,S7:i,S8:i,S9:i,S10:i";
        // Column types of the tables the server keeps (s string, i int, l long, d decimal, b bool, t date).
        static readonly Dictionary<string, string> Schema = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "Users", "UserID,UserName,Password,Customer_ID,Discount:d" },
            { "UserRights", "UserID,RightName" },
            { "UserGoods", "UserID,Goods_No" },
            { "Shops", "Customer_ID,Abbrev,Region,AllowMinusStock:b" },
            { "ShopOptions", "Customer_ID,Name,Value" },
            { "Options", "Name,Value" },
            { "LocaleStrings", "Module,LanguageID,Key,Value" },
            { "Locks", "Name,Operator" },
            { "Salesmen", "SalesManId,SalesManName,Customer_ID,Timestamp:l" },
            { "Goods", "Goods_No,GoodsName,HelpCode,UnitPrice:d,RetailPrice:d,SizeClass,Brand,Reserve1,SpecPrice:b,PicturePath,Timestamp:l" },
            { "Colors", "ColorID,ColorName" },
            { "GoodsColors", "Goods_No,ColorID,Long" },
            { "SizeClasses", "SizeClass,SizeFieldName,Size" },
            { "Barcodes", "Barcode,Goods_No,ColorID,Long,Size,Timestamp:l" },
            { "GoodsSizeCancelDetail", "Goods_No,ColorID,Long" + Sizes },
            { "Warehouses", "Warehouse_No,Warehouse_Na" },
            { "ShopStock", "Customer_ID,Goods_No,ColorID,Long" + Sizes },
            { "WarehouseStock", "Warehouse_No,Goods_No,ColorID,Long" + Sizes },
            { "CustomerGoodsPrice", "Customer_ID,Goods_No,BuPrice:d,BalancePrice:d" },
            { "MarketPlaceDiscount", "Customer_ID,Goods_No,Brand,Reserve1,Discount:d" },
            { "VipCards", "VipCode,VipName,Mobile,Discount:d,DiscountInDiscount:d,VipGrade,Remark,Integral:d,Customer_ID,IsIntegral:b,Password" },
            { "VipGrades", "VipGrade,MinIntegral:d,Discount:d,IntegralBase:d" },
            { "VipIntegralSet", "Customer_ID,Goods_No,VipGrade,BeginDate:t,EndDate:t,Integral:d,IntegralMultiple:d" },
            { "RedemptionGoods", "Goods_No,Integral:d" },
            { "PosBalance", "Customer_ID,BalanceDate:t,ReserveMoney:d" },
        };
        static readonly Dictionary<string, Type> Codes = new Dictionary<string, Type>
        {
            { "s", typeof(string) }, { "i", typeof(int) }, { "l", typeof(long) }, { "d", typeof(decimal) },
            { "b", typeof(bool) }, { "t", typeof(DateTime) }, { "f", typeof(double) },
        };
        static readonly Dictionary<string, DataTable> cache = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
        static string folder;

        /// <summary>The store folder; relative paths resolve against the program's folder. Setting it drops the cache.</summary>
        public static string Folder
        {
            get
            {
                if (folder == null)
                {
                    string s = ConfigurationManager.AppSettings["ServerData"];
                    folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(s) ? "ServerData" : s);
                }
                return folder;
            }
            set
            {
                lock (cache) { folder = value == null ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, value); cache.Clear(); }
            }
        }

        public static bool IsReachable { get { return Directory.Exists(Folder); } }

        /// <summary>The table, loaded once; an empty typed table when the store can't be reached.</summary>
        public static DataTable Table(string name)
        {
            lock (cache)
            {
                DataTable t;
                if (cache.TryGetValue(name, out t)) return t;
                t = Load(name);
                if (IsReachable) cache[name] = t;
                return t;
            }
        }

        public static void Save(string name)
        {
            DataTable t = Table(name);
            XElement root = new XElement(XmlConvert.EncodeLocalName(name),
                new XAttribute("cols", string.Join(",", t.Columns.Cast<DataColumn>().Select(c => c.ColumnName + ":" + Code(c.DataType)))));
            foreach (DataRow r in t.Rows)
            {
                if (r.RowState == DataRowState.Deleted) continue;
                XElement e = new XElement("r");
                foreach (DataColumn c in t.Columns)
                    if (!(r[c] is DBNull)) e.Add(new XAttribute(XmlConvert.EncodeLocalName(c.ColumnName), Format(r[c])));
                root.Add(e);
            }
            root.Save(Path.Combine(Folder, name + ".xml"));
            t.AcceptChanges();
        }

        static DataTable Load(string name)
        {
            DataTable t = new DataTable(name);
            string cols;
            AddColumns(t, Schema.TryGetValue(name, out cols) ? cols : null);
            string path = Path.Combine(Folder, name + ".xml");
            if (File.Exists(path))
            {
                XElement root = XElement.Load(path);
                AddColumns(t, (string)root.Attribute("cols"));
                foreach (XElement e in root.Elements())
                {
                    DataRow r = t.NewRow();
                    foreach (XAttribute a in e.Attributes())
                    {
                        string col = XmlConvert.DecodeName(a.Name.LocalName);
                        if (!t.Columns.Contains(col)) t.Columns.Add(col);
                        r[col] = Parse(a.Value, t.Columns[col].DataType);
                    }
                    t.Rows.Add(r);
                }
            }
            t.AcceptChanges();
            return t;
        }

        static void AddColumns(DataTable t, string cols)
        {
            if (string.IsNullOrEmpty(cols)) return;
            foreach (string c in cols.Split(','))
            {
                string[] p = c.Split(':');
                if (t.Columns.Contains(p[0])) continue;
                Type type;
                if (p.Length < 2 || !Codes.TryGetValue(p[1], out type)) type = p.Length < 2 ? typeof(string) : Type.GetType(p[1]) ?? typeof(string);
                t.Columns.Add(p[0], type);
            }
        }

        static string Code(Type type)
        {
            foreach (var kv in Codes) if (kv.Value == type) return kv.Key;
            return type.FullName;
        }

        static object Parse(string v, Type type)
        {
            if (type == typeof(string)) return v;
            if (v.Trim() == "") return DBNull.Value;
            if (type == typeof(bool)) return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (type == typeof(DateTime)) return DateTime.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(v);
        }

        static string Format(object v)
        {
            if (v is DateTime) return ((DateTime)v).ToString(((DateTime)v).TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture);
            if (v is bool) return (bool)v ? "1" : "0";
            return TypeDescriptor.GetConverter(v.GetType()).ConvertToInvariantString(v);
        }
    }

    /// <summary>Look-ups over the store shared by the server's replacement classes.</summary>
    /// <summary>What both proxies share: every call sets ReturnID (> 0 found, 0 not found, < 0 failure) and ReturnMessage.</summary>
    public class WebServiceProxy
    {
        public int ReturnID { get; private set; }
        public string ReturnMessage { get; private set; } = "";

        internal T Set<T>(int id, T value, string message = "") { ReturnID = id; ReturnMessage = message; return value; }

        internal bool Online()
        {
            if (ServerStore.IsReachable) { Set(1, 0); return true; }
            Set(-1, 0, Db.NoServer);
            return false;
        }
    }

    internal static class Db
    {
        internal static string NoServer { get { return "无法连接服务器（" + ServerStore.Folder + "）"; } }

        internal static bool Eq(string a, string b)
        {
            return string.Equals((a ?? "").Trim(), (b ?? "").Trim(), StringComparison.OrdinalIgnoreCase);
        }

        internal static string S(DataRow r, string col)
        {
            return r == null || !r.Table.Columns.Contains(col) || r[col] is DBNull ? "" : Convert.ToString(r[col], CultureInfo.InvariantCulture).Trim();
        }

        internal static decimal D(DataRow r, string col)
        {
            decimal d;
            return decimal.TryParse(S(r, col), NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        internal static int I(DataRow r, string col) { return (int)Math.Round(D(r, col)); }

        internal static bool B(DataRow r, string col) { string s = S(r, col); return s == "1" || Eq(s, "true"); }

        /// <summary>Rows of a store table whose columns equal the given values (pairs of column, value).</summary>
        internal static IEnumerable<DataRow> Where(string table, params string[] kv)
        {
            return ServerStore.Table(table).Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted && Match(r, kv));
        }

        internal static DataRow First(string table, params string[] kv) { return Where(table, kv).FirstOrDefault(); }

        internal static bool Match(DataRow r, string[] kv)
        {
            for (int i = 0; i + 1 < kv.Length; i += 2) if (!Eq(S(r, kv[i]), kv[i + 1])) return false;
            return true;
        }

        /// <summary>Rows whose listed columns are empty (any) or equal the values, the most specific first
        /// (a value given in an earlier column outweighs any in later ones).</summary>
        internal static List<DataRow> Best(string table, params string[] kv)
        {
            int n = kv.Length / 2;
            return ServerStore.Table(table).Rows.Cast<DataRow>()
                .Where(r => Enumerable.Range(0, n).All(i => S(r, kv[2 * i]) == "" || Eq(S(r, kv[2 * i]), kv[2 * i + 1])))
                .OrderByDescending(r => Enumerable.Range(0, n).Sum(i => S(r, kv[2 * i]) == "" ? 0 : 1 << (n - i))).ToList();
        }

        internal static DataRow Goods(string goodsNo) { return First("Goods", "Goods_No", goodsNo); }

        internal static string SizeClass(string goodsNo) { return S(Goods(goodsNo), "SizeClass"); }

        internal static string[] SizeList(string goodsNo)
        {
            DataRow g = Goods(goodsNo);
            return g == null ? new string[0] : Where("SizeClasses", "SizeClass", S(g, "SizeClass")).Select(r => S(r, "Size")).ToArray();
        }

        /// <summary>The size's field name ("S3") in the goods' size class, "" when the size isn't in it.</summary>
        internal static string FieldName(string goodsNo, string size)
        {
            DataRow g = Goods(goodsNo);
            return g == null ? "" : S(First("SizeClasses", "SizeClass", S(g, "SizeClass"), "Size", size), "SizeFieldName");
        }

        /// <summary>Stock of one owner (shop or warehouse) for a goods/colour/length in one size field.</summary>
        internal static int Stock(string table, string ownerCol, string owner, string goods, string color, string lng, string field)
        {
            return Where(table, ownerCol, owner, "Goods_No", goods, "ColorID", color, "Long", lng).Sum(r => I(r, field));
        }

        /// <summary>Shop stock less what the shop's open transfer requests will send out.</summary>
        internal static int Usable(string shop, string goods, string color, string lng, string field)
        {
            int promised = 0;
            foreach (DataRow h in Where("ShopApplyOut", "ToutShop", shop))
                foreach (DataRow d in Where("ShopApplyOutDetail", "Apply_No", S(h, "Apply_No"), "Goods_No", goods, "ColorID", color, "Long", lng))
                    if (Eq(FieldName(goods, S(d, "Size")), field)) promised += I(d, "Quantity");
            return Stock("ShopStock", "Customer_ID", shop, goods, color, lng, field) - promised;
        }

        internal static void AddStock(string shop, string goods, string color, string lng, string field, int delta)
        {
            DataTable t = ServerStore.Table("ShopStock");
            DataRow r = First("ShopStock", "Customer_ID", shop, "Goods_No", goods, "ColorID", color, "Long", lng);
            if (!t.Columns.Contains(field)) return;
            if (r == null) r = t.Rows.Add(shop, goods, color, lng);
            r[field] = I(r, field) + delta;
        }

        /// <summary>A new document number: prefix, today's date and a running number.</summary>
        internal static string NextNo(string table, string col, string prefix)
        {
            string head = prefix + DateTime.Now.ToString("yyyyMMdd");
            int max = ServerStore.Table(table).Rows.Cast<DataRow>().Select(r => S(r, col))
                .Where(s => s.StartsWith(head)).Select(s => { int n; int.TryParse(s.Substring(head.Length), out n); return n; })
                .DefaultIfEmpty(0).Max();
            return head + (max + 1).ToString("0000");
        }

        /// <summary>Appends a caller's rows to a store table, adding columns it lacks, with extra column/value pairs.</summary>
        internal static void Append(string table, DataTable src, params string[] kv)
        {
            if (src == null) return;
            DataTable t = ServerStore.Table(table);
            foreach (DataColumn c in src.Columns) if (!t.Columns.Contains(c.ColumnName)) t.Columns.Add(c.ColumnName, c.DataType);
            for (int i = 0; i < kv.Length; i += 2) if (!t.Columns.Contains(kv[i])) t.Columns.Add(kv[i]);
            foreach (DataRow r in src.Rows)
            {
                if (r.RowState == DataRowState.Deleted) continue;
                DataRow n = t.NewRow();
                foreach (DataColumn c in src.Columns) Set(n, c.ColumnName, r[c]);
                for (int i = 0; i + 1 < kv.Length; i += 2) Set(n, kv[i], kv[i + 1]);
                t.Rows.Add(n);
            }
        }

        static void Set(DataRow r, string col, object v)
        {
            try { r[col] = v is string && (string)v == "" && r.Table.Columns[col].DataType != typeof(string) ? DBNull.Value : v; }
            catch (Exception) { r[col] = DBNull.Value; }
        }

        /// <summary>Writes the tables, or drops their unsaved changes when a write fails.</summary>
        internal static void Commit(params string[] tables)
        {
            try { foreach (string t in tables) ServerStore.Save(t); }
            catch { foreach (string t in tables) ServerStore.Table(t).RejectChanges(); throw; }
        }
    }
}
