// Stand-in for the POS console's local store (Regent.LocalBusiness): day balances, downloaded barcodes/goods/salesmen,
// local settings and the shop's channel options; not the real console.
// Files: daybalance.xml (DayBalance: Customer_ID, BalanceDate, ReserveMoney, dealed), barcodes.xml (Barcodes),
// goods.xml (Goods), salesmen.xml (Salesmen) as downloaded, settings.xml (Settings: Name, Value).
using System;
using System.Collections.Generic;
using System.Data;
using Regent.Generic;

namespace Regent.LocalBusiness
{
    public class PosDayBalanceBusiness
    {
        private const string File = "daybalance.xml";

        private static DataTable Balances(DataSet ds)
        {
            return LocalStore.Table(ds, "DayBalance", "Customer_ID", "BalanceDate:DateTime", "ReserveMoney:Decimal", "dealed");
        }

        private static List<DataRow> Find(DataTable t, string shopId, DateTime date)
        {
            return LocalStore.Rows(t, x => LocalStore.Str(x["Customer_ID"]) == shopId && Convert.ToDateTime(x["BalanceDate"]).Date == date.Date);
        }

        public DataTable GetPosDayBalanceDateDataTable(string shopId)
        {
            DataTable t = Balances(LocalStore.Load(File));
            return LocalStore.Copy(t, LocalStore.Rows(t, x => LocalStore.Str(x["Customer_ID"]) == shopId));
        }

        public bool IsDealed(string shopId, DateTime balanceDate)
        {
            return Find(Balances(LocalStore.Load(File)), shopId, balanceDate).Exists(x => LocalStore.Str(x["dealed"]) == "1");
        }

        public void DeletePosDayBalanceDate(string shopId, DateTime balanceDate)
        {
            Change(shopId, balanceDate, (t, rows) => rows.ForEach(r => t.Rows.Remove(r)));
        }

        /// <summary>Records the closing date when it is not stored yet (reserve money 0, not dealt).</summary>
        public void WritePosDayBalanceDate(string shopId, DateTime balanceDate)
        {
            Change(shopId, balanceDate, (t, rows) => { if (rows.Count == 0) t.Rows.Add(shopId, balanceDate.Date, 0m, "0"); });
        }

        /// <summary>Records the day closing with its reserve money, not dealt (the closing dialog).</summary>
        public void WritePosDayBalanceDate(string shopId, DateTime balanceDate, decimal reserveMoney)
        {
            Change(shopId, balanceDate, (t, rows) =>
            {
                rows.ForEach(r => t.Rows.Remove(r));
                t.Rows.Add(shopId, balanceDate.Date, reserveMoney, "0");
            });
        }

        public void DealPosDayBalance(string shopId, DateTime balanceDate)
        {
            Change(shopId, balanceDate, (t, rows) => rows.ForEach(r => r["dealed"] = "1"));
        }

        private static void Change(string shopId, DateTime date, Action<DataTable, List<DataRow>> change)
        {
            DataSet ds = LocalStore.Load(File);
            DataTable t = Balances(ds);
            change(t, Find(t, shopId, date));
            LocalStore.Save(File, ds);
        }
    }

    public class BarcodeBusiness
    {
        public long GetMaxBarcodeTimestamp() { return LocalStore.MaxTimestamp("barcodes.xml", "Barcodes"); }
        public void WriteBarcode(DataSet page) { LocalStore.WritePage("barcodes.xml", "Barcodes", page, "Barcode"); }
    }

    public class GoodsBusiness
    {
        public long GetMaxGoodsTimestamp() { return LocalStore.MaxTimestamp("goods.xml", "Goods"); }
        public void WriteGoods(DataSet page) { LocalStore.WritePage("goods.xml", "Goods", page, "Goods_No"); }
    }

    public class BuisnessManBusiness
    {
        public long GetMaxBuisnessManTimestamp() { return LocalStore.MaxTimestamp("salesmen.xml", "Salesmen"); }
        public void WriteBuisnessMan(DataSet page) { LocalStore.WritePage("salesmen.xml", "Salesmen", page, "SalesManId", "Customer_ID"); }

        /// <summary>The downloaded salesmen (SalesManId, SalesManName, Customer_ID, ...), empty when none.</summary>
        public DataTable GetBuisnessMan()
        {
            return LocalStore.Table(LocalStore.Load("salesmen.xml"), "Salesmen", "SalesManId", "SalesManName", "Customer_ID");
        }
    }

    /// <summary>Local settings of this machine (PrintSaleBill, POSPrintSaleBillCount, POSShowKeyboard).</summary>
    public class GenericBusiness
    {
        public object GetValue(string key, object defaultValue)
        {
            DataTable t = LocalStore.Table(LocalStore.Load("settings.xml"), "Settings", "Name", "Value");
            List<DataRow> rows = LocalStore.Rows(t, x => LocalStore.Str(x["Name"]) == key);
            return rows.Count == 0 || rows[0]["Value"] == DBNull.Value ? defaultValue : rows[0]["Value"];
        }
    }

    public static class ChannelOptions
    {
        /// <summary>The shop's channel option (server table ShopOptions), "" when absent or unreachable.</summary>
        public static string GetCustomerValue(string shopId, string key)
        {
            try
            {
                if (!ServerStore.IsReachable) return "";
                List<DataRow> rows = LocalStore.Rows(ServerStore.Table("ShopOptions"),
                    x => LocalStore.Str(x["Customer_ID"]) == shopId && LocalStore.Str(x["Name"]) == key);
                return rows.Count == 0 ? "" : LocalStore.Str(rows[0]["Value"]);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
