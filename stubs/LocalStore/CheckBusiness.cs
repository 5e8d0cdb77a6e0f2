// Stand-in for the POS console's local sales store (Regent.LocalBusiness.CheckBusiness); not the real console.
// File checks.xml: table Check (one row per sale: CheckID, Manual_ID, Customer_ID, CheckDate, Machine, ..., dealed
// "0"/"1") and tables CheckDetail, Payment, TokenCoil, VipAmount, Customer, Warehouse, each row with its CheckID.
using System;
using System.Collections.Generic;
using System.Data;

namespace Regent.LocalBusiness
{
    public class CheckBusiness
    {
        private const string File = "checks.xml";
        private static readonly string[] Children = { "CheckDetail", "Payment", "TokenCoil", "VipAmount", "Customer", "Warehouse" };

        /// <summary>Stores a sale (tables Check with one row, and its children) not dealt; returns its new CheckID.</summary>
        public string WriteCheck(DataSet sale)
        {
            DataSet ds = LocalStore.Load(File);
            DataTable head = Head(ds);
            int max = 0;
            foreach (DataRow r in head.Rows)
            {
                int n;
                if (int.TryParse(LocalStore.Str(r["CheckID"]), out n)) max = Math.Max(max, n);
            }
            string checkId = (max + 1).ToString();
            LocalStore.Append(head, sale.Tables["Check"], "CheckID", checkId);
            head.Rows[head.Rows.Count - 1]["dealed"] = "0";
            foreach (string name in Children)
            {
                if (sale.Tables.Contains(name))
                    LocalStore.Append(LocalStore.Table(ds, name, "CheckID"), sale.Tables[name], "CheckID", checkId);
            }
            LocalStore.Save(File, ds);
            return checkId;
        }

        /// <summary>Quantity of one item on the shop's stored sales not yet dealt (selling types only).</summary>
        public int GetLocalCheckQuantity(string shopId, string goodsId, string colorId, string goodsLong, string goodsSize)
        {
            DataSet ds = LocalStore.Load(File);
            DataTable detail = LocalStore.Table(ds, "CheckDetail", "CheckID", "GoodsId", "ColorId", "GoodsLong", "GoodsSize", "lSale", "Quantity:Decimal");
            HashSet<string> open = new HashSet<string>();
            foreach (DataRow r in Pending(Head(ds), shopId)) open.Add(LocalStore.Str(r["CheckID"]));
            decimal qty = 0;
            foreach (DataRow r in LocalStore.Rows(detail, x => open.Contains(LocalStore.Str(x["CheckID"]))))
            {
                if (LocalStore.Str(r["GoodsId"]) == goodsId && LocalStore.Str(r["ColorId"]) == colorId
                    && LocalStore.Str(r["GoodsLong"]) == goodsLong && LocalStore.Str(r["GoodsSize"]) == goodsSize
                    && ",团购,销售,内购,赠送,".IndexOf("," + LocalStore.Str(r["lSale"]) + ",") != -1
                    && r["Quantity"] != DBNull.Value)
                {
                    qty += Convert.ToDecimal(r["Quantity"]);
                }
            }
            return (int)qty;
        }

        public DataTable GetToDealCheckList(string shopId)
        {
            DataSet ds = LocalStore.Load(File);
            DataTable head = Head(ds);
            return LocalStore.Copy(head, Pending(head, shopId));
        }

        public DataTable GetCheck(string checkId) { return Part("Check", checkId); }
        public DataTable GetCheckDetail(string checkId) { return Part("CheckDetail", checkId); }
        public DataTable GetPayment(string checkId) { return Part("Payment", checkId); }
        public DataTable GetCheckTokenCoil(string checkId) { return Part("TokenCoil", checkId); }
        public DataTable GetCheckVipAmount(string checkId) { return Part("VipAmount", checkId); }

        /// <summary>The stored order split of a sale: tables Customer and Warehouse.</summary>
        public DataSet GetCheckSpeakFor(string checkId)
        {
            DataSet split = new DataSet();
            split.Tables.Add(Part("Customer", checkId));
            split.Tables.Add(Part("Warehouse", checkId));
            return split;
        }

        public void DealCheck(string checkId)
        {
            DataSet ds = LocalStore.Load(File);
            foreach (DataRow r in LocalStore.Rows(Head(ds), x => LocalStore.Str(x["CheckID"]) == checkId))
                r["dealed"] = "1";
            LocalStore.Save(File, ds);
        }

        /// <summary>Removes one stored sale and its rows.</summary>
        public void DeleteCheck(string checkId)
        {
            Delete(x => LocalStore.Str(x["CheckID"]) == checkId);
        }

        /// <summary>Removes the dealt sales dated before the given day.</summary>
        public void DeleteDealedCheck(DateTime before)
        {
            Delete(x => LocalStore.Str(x["dealed"]) == "1" && x["CheckDate"] != DBNull.Value && Convert.ToDateTime(x["CheckDate"]) < before);
        }

        /// <summary>The highest Manual_ID stored for the shop and machine on that day, "" when none.</summary>
        public string GetMaxCheckId(string shopId, string machine, DateTime checkDate)
        {
            DataSet ds = LocalStore.Load(File);
            string max = "";
            foreach (DataRow r in LocalStore.Rows(Head(ds), x => LocalStore.Str(x["Customer_ID"]) == shopId
                && LocalStore.Str(x["Machine"]) == machine && x["CheckDate"] != DBNull.Value
                && Convert.ToDateTime(x["CheckDate"]).Date == checkDate.Date))
            {
                string id = LocalStore.Str(r["Manual_ID"]);
                if (id.Length > max.Length || (id.Length == max.Length && string.CompareOrdinal(id, max) > 0)) max = id;
            }
            return max;
        }

        private static DataTable Head(DataSet ds)
        {
            return LocalStore.Table(ds, "Check", "CheckID", "Manual_ID", "Customer_ID", "CheckDate:DateTime", "Machine", "dealed");
        }

        private static List<DataRow> Pending(DataTable head, string shopId)
        {
            return LocalStore.Rows(head, x => LocalStore.Str(x["Customer_ID"]) == shopId && LocalStore.Str(x["dealed"]) != "1");
        }

        private static DataTable Part(string name, string checkId)
        {
            DataSet ds = LocalStore.Load(File);
            DataTable t = LocalStore.Table(ds, name, "CheckID");
            DataTable c = LocalStore.Copy(t, LocalStore.Rows(t, x => LocalStore.Str(x["CheckID"]) == checkId));
            c.TableName = name;
            return c;
        }

        private static void Delete(Func<DataRow, bool> match)
        {
            DataSet ds = LocalStore.Load(File);
            DataTable head = Head(ds);
            HashSet<string> ids = new HashSet<string>();
            foreach (DataRow r in LocalStore.Rows(head, match))
            {
                ids.Add(LocalStore.Str(r["CheckID"]));
                head.Rows.Remove(r);
            }
            if (ids.Count == 0) return;
            foreach (string name in Children)
            {
                if (!ds.Tables.Contains(name)) continue;
                foreach (DataRow r in LocalStore.Rows(ds.Tables[name], x => ids.Contains(LocalStore.Str(x["CheckID"]))))
                    ds.Tables[name].Rows.Remove(r);
            }
            LocalStore.Save(File, ds);
        }
    }
}
