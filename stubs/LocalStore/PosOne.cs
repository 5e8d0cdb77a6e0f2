// Stand-in for the POS console's dictionary and parked-bill files (Regent.PosOne.Dictionary, Regent.PosOne.HangsListXML);
// not the real console. Salesmen come from the local store's downloaded ones when present, else from the server store;
// colours, lengths and sizes from the server store. Parked bills: hangs.xml in the local store folder.
using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.XtraEditors;
using Regent.Generic;
using Regent.Generic.WsRegentModule;
using Regent.LocalBusiness;

namespace Regent.PosOne
{
    public class Dictionary
    {
        private static DataTable Server(string name)
        {
            try
            {
                return ServerStore.IsReachable ? ServerStore.Table(name) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static List<DataRow> Goods(string table, string goodsNo)
        {
            return LocalStore.Rows(Server(table), x => LocalStore.Str(x["Goods_No"]) == goodsNo);
        }

        public SalesMan[] GetSalesManListByCustomer(string shopId)
        {
            DataTable t = new BuisnessManBusiness().GetBuisnessMan();
            if (t.Rows.Count == 0) t = Server("Salesmen");
            List<SalesMan> list = new List<SalesMan>();
            foreach (DataRow r in LocalStore.Rows(t, x => !x.Table.Columns.Contains("Customer_ID") || LocalStore.Str(x["Customer_ID"]) == shopId))
                list.Add(new SalesMan { SalesManId = LocalStore.Str(r["SalesManId"]), SalesManName = LocalStore.Str(r["SalesManName"]) });
            return list.ToArray();
        }

        /// <summary>The name of the shop's salesman with that code, null when unknown.</summary>
        public string GetSalesManByCustomer(string code, string shopId)
        {
            foreach (SalesMan man in GetSalesManListByCustomer(shopId))
                if (string.Equals(man.SalesManId, code.Trim(), StringComparison.OrdinalIgnoreCase)) return man.SalesManName;
            return null;
        }

        /// <summary>The goods number's colours as "id：name".</summary>
        public void GetDictColor(ComboBoxEdit box, string goodsNo)
        {
            List<DataRow> colors = LocalStore.Rows(Server("Colors"), x => true);
            Fill(box, goodsNo, "ColorID", id =>
            {
                DataRow c = colors.Find(x => LocalStore.Str(x["ColorID"]) == id);
                return id + "：" + (c == null ? "" : LocalStore.Str(c["ColorName"]));
            });
        }

        public void GetDictLong(ComboBoxEdit box, string goodsNo)
        {
            Fill(box, goodsNo, "Long", id => id);
        }

        /// <summary>The sizes of the goods number's size class, in the class's order.</summary>
        public void GetDictSize(ComboBoxEdit box, string goodsNo)
        {
            box.Properties.Items.Clear();
            if (ServerStore.IsReachable) box.Properties.Items.AddRange(Torvoza.Eip.BusinessCommon.GoodsGetSizeList(goodsNo));
        }

        private static void Fill(ComboBoxEdit box, string goodsNo, string column, Func<string, string> text)
        {
            box.Properties.Items.Clear();
            List<string> seen = new List<string>();
            foreach (DataRow r in Goods("GoodsColors", goodsNo))
            {
                string id = LocalStore.Str(r[column]);
                if (id == "" || seen.Contains(id)) continue;
                seen.Add(id);
                box.Properties.Items.Add(text(id));
            }
        }
    }

    /// <summary>Parked bills: per bill a table NumbID+"01" (the grid's lines) and NumbID+"02" (header row).</summary>
    public static class HangsListXML
    {
        private const string File = "hangs.xml";

        public static bool WriteXmlToFile(DataTable bill, string numbId, string shopId, string vipCode, decimal discount,
            string remark, string userId, string totalAmount)
        {
            try
            {
                DataSet ds = LocalStore.Load(File);
                if (bill == null || string.IsNullOrEmpty(numbId) || ds.Tables.Contains(numbId + "01")) return false;
                DataTable lines = LocalStore.Copy(bill, LocalStore.Rows(bill, x => true));
                lines.TableName = numbId + "01";
                ds.Tables.Add(lines);
                DataTable head = LocalStore.Table(ds, numbId + "02", "挂单号", "店铺", "VIP卡号", "折扣:Decimal", "备注", "操作员", "总金额", "挂单时间:DateTime");
                head.Rows.Add(numbId, shopId, vipCode, discount, remark, userId, totalAmount, DateTime.Now);
                LocalStore.Save(File, ds);
                return true;
            }
            catch (Exception ex)
            {
                GenericObject.WriteTextLog(ex.ToString());
                return false;
            }
        }

        /// <summary>All parked bills.</summary>
        public static DataSet EndXmlToFile()
        {
            return LocalStore.Load(File);
        }

        public static void WriteXmlFile(DataSet ds)
        {
            LocalStore.Save(File, ds);
        }
    }
}
