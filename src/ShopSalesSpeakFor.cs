/*
 * Saves a retail sale locally and uploads it to the server. The first Business2 overload totals
 * the detail rows into a new header. It packs header, details, payments, coupons, VIP payments and
 * split rows into one "Sale" DataSet through NewSale, writes it through CheckBusiness and, when
 * online, passes it to Send. The second overload rebuilds that DataSet from an already stored
 * check row and sends it. Send's three outcomes (a bill number, "不成功", "无法连接") decide whether the
 * local check is deleted, passed to DealCheck or left as stored. Failure text goes to the static
 * ReturnMessage, which both public methods clear first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Regent.Generic;
using Regent.LocalBusiness;

namespace Dorvitec.PosQuickSpeakFor
{
    /// <summary>
    /// 零售单保存与上传：先存本地，在线时马上上传；离线的单据留在本地，等上传时再送服务器。
    /// </summary>
    public class ShopSalesSpeakFor
    {
        /// <summary>
        /// 上次失败的原因
        /// </summary>
        public static string ReturnMessage = "";

        /// <summary>
        /// 保存零售单（结算）：表头、明细（含 Integral）、付款、券、VIP 付款和这些明细的配货拆分存入本地，
        /// 用新的手工单号；在线时马上上传。返回手工单号，失败时返回 "不成功"，原因在 ReturnMessage。
        /// manualId 为空时生成新单号。
        /// </summary>
        public static string Business2(DataTable dtDetail, DataTable dtPayment, string shopId, string remark, string userId,
            string vipCode, string change, DataTable dtTokenCoil, string shift, DataTable dtVipPayment, string machine,
            DateTime checkDate, string manualId, DataSet dsSpeakFor, decimal integralExchange)
        {
            // Cleared so that a message from an earlier sale is not read as this one's.
            ReturnMessage = "";
            CheckBusiness localCheck = new CheckBusiness();
            string checkId;
            DataSet sale;
            try
            {
                if (string.IsNullOrEmpty(manualId))
                {
                    // A null or blank manualId gets the next number for this shop, machine and
                    // business date.
                    manualId = NewManualId(localCheck, shopId, machine, checkDate);
                }

                DataTable head = new DataTable("Check");
                head.Columns.Add("CheckID", typeof(string));
                head.Columns.Add("Manual_ID", typeof(string));
                head.Columns.Add("Customer_ID", typeof(string));
                head.Columns.Add("CheckDate", typeof(DateTime));
                head.Columns.Add("Operator", typeof(string));
                head.Columns.Add("VipCode", typeof(string));
                head.Columns.Add("Amount", typeof(decimal));
                head.Columns.Add("Quantity", typeof(decimal));
                head.Columns.Add("Change", typeof(decimal));
                head.Columns.Add("Shift", typeof(string));
                head.Columns.Add("Machine", typeof(string));
                head.Columns.Add("Remark", typeof(string));
                head.Columns.Add("IntegralExchange", typeof(decimal));

                decimal amount = 0, quantity = 0;
                foreach (DataRow dr in dtDetail.Rows)
                {
                    // Reading fields of a Deleted row throws, so rows removed but not yet accepted
                    // are skipped. Example: live rows with Amount 30 and 20 plus one deleted row
                    // give amount 50.
                    if (dr.RowState == DataRowState.Deleted) continue;
                    amount += GenericObject.ConvertToDecimal(dr["Amount"]);
                    quantity += GenericObject.ConvertToDecimal(dr["Quantity"]);
                }
                decimal changeAmount;
                // Change text that does not parse leaves changeAmount at 0 rather than failing the
                // sale; "12.50" gives 12.50.
                decimal.TryParse(change, NumberStyles.Number, CultureInfo.InvariantCulture, out changeAmount);
                // CheckID stays blank until the local write assigns one.
                head.Rows.Add("", manualId, shopId, checkDate, userId, vipCode, amount, quantity, changeAmount, shift, machine, remark, integralExchange);

                sale = NewSale(head, dtDetail, dtPayment, dtTokenCoil, dtVipPayment, dsSpeakFor);
                checkId = localCheck.WriteCheck(sale);
                // The id from the local write is put into the header copy inside sale, so the
                // uploaded header carries the same local id.
                sale.Tables["Check"].Rows[0]["CheckID"] = checkId;
            }
            catch (Exception ex)
            {
                ReturnMessage = ex.Message;
                GenericObject.WriteTextLog(ex.ToString());
                return "不成功";
            }

            //离线：留在本地，上传时再送
            if (GenericObject.IsOffline)
            {
                return manualId;
            }

            // Send still tests the connection itself, because IsOffline may be out of date.
            string result = Send(sale);
            if (result == "不成功")
            {
                //服务器拒收：本地也不留，收银员可改单后重新结算
                localCheck.DeleteCheck(checkId);
                return result;
            }
            // DealCheck is called only after the server accepted the sale. After "无法连接" the stored
            // check is left as WriteCheck wrote it, as in the offline case, and the cashier still
            // gets the manual number.
            if (result != "无法连接")
            {
                localCheck.DealCheck(checkId);
            }
            return manualId;
        }

        /// <summary>
        /// 上传一张本地零售单（表头行、明细、付款、券、VIP 付款、配货拆分）。失败时返回 "不成功" 或 "无法连接"。
        /// 拆分取本地存的那一份；没有时取 dsSpeakFor 里这些明细的行。
        /// </summary>
        public static string Business2(DataTable dtCheckDetail, DataTable dtPayment, DataRow row, DataTable dtTokenCoil,
            DataTable dtVipAmount, DataSet dsSpeakFor)
        {
            ReturnMessage = "";
            // Clone copies only the columns, so the header holds just this one row even when the
            // row's table has others.
            DataTable head = row.Table.Clone();
            head.TableName = "Check";
            head.ImportRow(row);

            // Split rows saved with the check take precedence. Only when both its Customer and
            // Warehouse tables are empty is the caller's dsSpeakFor used, and NewSale then keeps
            // only rows matching this check's detail IDs.
            DataSet split = new CheckBusiness().GetCheckSpeakFor(GenericObject.ConvertToString(row["CheckID"]));
            if (split.Tables["Customer"].Rows.Count + split.Tables["Warehouse"].Rows.Count == 0)
            {
                split = dsSpeakFor;
            }
            return Send(NewSale(head, dtCheckDetail, dtPayment, dtTokenCoil, dtVipAmount, split));
        }

        /// <summary>
        /// 店铺 + 机器 + 日期 + 4 位流水号，流水号接本地当天最大的单号。
        /// </summary>
        private static string NewManualId(CheckBusiness localCheck, string shopId, string machine, DateTime checkDate)
        {
            string prefix = shopId + machine + checkDate.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            string max = localCheck.GetMaxCheckId(shopId, machine, checkDate);
            int seq = 0;
            // The stored maximum is continued only when it is this prefix followed by exactly four
            // characters. Example: prefix P and max P0007 give P0008, while no earlier number or
            // another format starts again at P0001.
            if (max.StartsWith(prefix) && max.Length == prefix.Length + 4)
            {
                int.TryParse(max.Substring(prefix.Length), out seq);
            }
            return prefix + (seq + 1).ToString("0000");
        }

        /// <summary>
        /// Every table is copied under a fixed name, so the server receives the same table names
        /// whatever the caller's tables are called.
        /// </summary>
        private static DataSet NewSale(DataTable head, DataTable detail, DataTable payment, DataTable tokenCoil, DataTable vipAmount, DataSet split)
        {
            DataSet sale = new DataSet("Sale");
            sale.Tables.Add(CopyRows(head, "Check", null));
            sale.Tables.Add(CopyRows(detail, "CheckDetail", null));
            sale.Tables.Add(CopyRows(payment, "Payment", null));
            sale.Tables.Add(CopyRows(tokenCoil, "TokenCoil", null));
            sale.Tables.Add(CopyRows(vipAmount, "VipAmount", null));

            //只带这张单明细的配货拆分
            List<string> ids = new List<string>();
            // Without an ID column in the details the id list stays empty, so Customer and
            // Warehouse go out with their columns but no rows.
            if (sale.Tables["CheckDetail"].Columns.Contains("ID"))
            {
                foreach (DataRow dr in sale.Tables["CheckDetail"].Rows)
                {
                    ids.Add(GenericObject.ConvertToString(dr["ID"]).Trim());
                }
            }
            foreach (string name in new string[] { "Customer", "Warehouse" })
            {
                DataTable t = split != null && split.Tables.Contains(name) ? split.Tables[name] : null;
                sale.Tables.Add(CopyRows(t, name, ids));
            }
            return sale;
        }

        /// <summary>
        /// 复制表的行（删除的行不带）；ids 不为空时只带 ID 在其中的行。
        /// </summary>
        private static DataTable CopyRows(DataTable source, string name, List<string> ids)
        {
            // A null source yields an empty, column-less table under the given name.
            DataTable copy = source == null ? new DataTable() : source.Clone();
            copy.TableName = name;
            if (source == null) return copy;
            foreach (DataRow dr in source.Rows)
            {
                if (dr.RowState == DataRowState.Deleted) continue;
                // A non-null ids list drops every row of a table without an ID column and every
                // row whose trimmed ID is not listed. A null list copies every live row.
                if (ids != null && (!source.Columns.Contains("ID") || !ids.Contains(GenericObject.ConvertToString(dr["ID"]).Trim()))) continue;
                copy.ImportRow(dr);
            }
            return copy;
        }

        /// <summary>
        /// 送服务器。成功返回服务器的单号（没有时返回手工单号）。
        /// </summary>
        private static string Send(DataSet sale)
        {
            try
            {
                // Any exception in this block, including one during upload, is reported as "无法连接"
                // like an unreachable server, so Business2 keeps the local check instead of
                // deleting it.
                if (!new WebServiceRegentGeneric().CanConnected())
                {
                    ReturnMessage = "无法连接服务器";
                    return "无法连接";
                }
                WebServiceRegentModule module = new WebServiceRegentModule();
                string billNo = module.UploadShopSales(sale);
                // A negative ReturnID means the server refused the sale; the module's message is
                // passed on through ReturnMessage.
                if (module.ReturnID < 0)
                {
                    ReturnMessage = module.ReturnMessage;
                    return "不成功";
                }
                // When the server returns no bill number, the header's Manual_ID is returned in
                // its place.
                return string.IsNullOrEmpty(billNo) ? GenericObject.ConvertToString(sale.Tables["Check"].Rows[0]["Manual_ID"]) : billNo;
            }
            catch (Exception ex)
            {
                ReturnMessage = ex.Message;
                GenericObject.WriteTextLog(ex.ToString());
                return "无法连接";
            }
        }
    }
}
