// Replaces the back-end server's module web service (Regent.Generic.WebServiceRegentModule, not the
// real proxy): stock, VIP discounts and points, downloads, shop orders and uploaded sales, answered
// from the server store (ServerStore) and the arguments; a receipt of a sale not uploaded yet comes from the
// console's local store.
// ReturnID: > 0 found / done, 0 not found, < 0 failure (ReturnMessage says why).
using System;
using System.Data;
using System.Linq;
using Regent.Generic.WsRegentModule;
using Regent.LocalBusiness;

namespace Regent.Generic.WsRegentModule
{
    public class SalesMan
    {
        public string SalesManId = "", SalesManName = "";
    }

    public enum OrderType { 销售单 }
}

namespace Regent.Generic
{
    public class WebServiceRegentModule : WebServiceProxy
    {
        const int PageSize = 100;

        /// <summary>Shop stock less open transfer requests out of the shop, in one size field.</summary>
        public int GetCustomerUsableStockQuantityByCustomerID(string customerId, string goodsNo, string colorId, string goodsLong, string sizeFieldName)
        {
            if (!Online()) return 0;
            return Db.Usable(customerId, goodsNo, colorId, goodsLong, sizeFieldName);
        }

        public int GetCustomerStockByGoods(string customerId, string goodsNo, string colorId, string goodsLong, string sizeFieldName)
        {
            if (!Online()) return 0;
            return Db.Stock("ShopStock", "Customer_ID", customerId, goodsNo, colorId, goodsLong, sizeFieldName);
        }

        /// <summary>The same stock: uploaded sales reach the stock at once here, temp-table mode or not.</summary>
        public int GetCustomerStockByGoodsEx(string customerId, string goodsNo, string colorId, string goodsLong, string sizeFieldName)
        {
            return GetCustomerStockByGoods(customerId, goodsNo, colorId, goodsLong, sizeFieldName);
        }

        /// <summary>Table 0 warehouses (Warehouse_No, Warehouse_Na, Quantity), table 1 other shops (Customer_ID, Abbrev, Region, Quantity) holding the item.</summary>
        public DataSet GetUsableStockByCustomerRepOfficeID(string userId, string customerId, string barcode, string goodsNo, string colorId, string goodsLong, string size)
        {
            DataSet ds = new DataSet();
            DataTable w = ds.Tables.Add("Warehouse"), c = ds.Tables.Add("Customer");
            w.Columns.Add("Warehouse_No"); w.Columns.Add("Warehouse_Na"); w.Columns.Add("Quantity", typeof(int));
            c.Columns.Add("Customer_ID"); c.Columns.Add("Abbrev"); c.Columns.Add("Region"); c.Columns.Add("Quantity", typeof(int));
            if (!Online()) return ds;
            DataRow b = string.IsNullOrEmpty(goodsNo) ? Db.First("Barcodes", "Barcode", barcode) : null;
            if (b != null) { goodsNo = Db.S(b, "Goods_No"); colorId = Db.S(b, "ColorID"); goodsLong = Db.S(b, "Long"); size = Db.S(b, "Size"); }
            string field = Db.FieldName(goodsNo, size);
            if (field == "") return Set(-1, ds, "货号或尺码不存在：" + goodsNo + " " + size);
            foreach (DataRow r in ServerStore.Table("Warehouses").Rows)
            {
                int q = Db.Stock("WarehouseStock", "Warehouse_No", Db.S(r, "Warehouse_No"), goodsNo, colorId, goodsLong, field);
                if (q > 0) w.Rows.Add(Db.S(r, "Warehouse_No"), Db.S(r, "Warehouse_Na"), q);
            }
            foreach (DataRow r in ServerStore.Table("Shops").Rows)
            {
                int q = Db.Eq(Db.S(r, "Customer_ID"), customerId) ? 0 : Db.Usable(Db.S(r, "Customer_ID"), goodsNo, colorId, goodsLong, field);
                if (q > 0) c.Rows.Add(Db.S(r, "Customer_ID"), Db.S(r, "Abbrev"), Db.S(r, "Region"), q);
            }
            return Set(w.Rows.Count + c.Rows.Count > 0 ? 1 : 0, ds);
        }

        /// <summary>The lowest discount the user may give; ReturnID -1 for an unknown user.</summary>
        public decimal GetUserDiscount(string userId)
        {
            if (!Online()) return 1;
            DataRow r = Db.First("Users", "UserID", userId);
            return r == null ? Set(-1, 1m, "用户不存在：" + userId) : Db.D(r, "Discount");
        }

        /// <summary>The VIP card's discount (its grade's when the card has none); 1 for an unknown card.</summary>
        public decimal GetVipDiscount2(string vipMode, string customerId, string vipCode, string goodsNo, string colorId, string goodsLong, string size)
        {
            if (!Online()) return 1;
            DataRow v = Db.First("VipCards", "VipCode", vipCode);
            if (v == null) return Set(0, 1m, "会员卡不存在：" + vipCode);
            decimal d = Db.D(v, "Discount");
            if (d <= 0) d = Db.D(Db.First("VipGrades", "VipGrade", Db.S(v, "VipGrade")), "Discount");
            return d <= 0 ? 1 : d;
        }

        /// <summary>Point rules for the card's grade, shop, goods and date, the most specific first (Integral, IntegralMultiple).</summary>
        public DataSet GetIntegralByVipIntegralSet(string vipCode, string customerId, DateTime date, string goodsNo)
        {
            DataSet ds = new DataSet();
            DataTable t = ServerStore.Table("VipIntegralSet").Clone();
            ds.Tables.Add(t);
            if (!Online()) return ds;
            DataRow v = Db.First("VipCards", "VipCode", vipCode);
            if (v == null) return Set(0, ds, "会员卡不存在：" + vipCode);
            foreach (DataRow r in Db.Best("VipIntegralSet", "Goods_No", goodsNo, "VipGrade", Db.S(v, "VipGrade"), "Customer_ID", customerId))
                if ((!(r["BeginDate"] is DateTime) || (DateTime)r["BeginDate"] <= date.Date) && (!(r["EndDate"] is DateTime) || (DateTime)r["EndDate"] >= date.Date))
                    t.ImportRow(r);
            return Set(t.Rows.Count > 0 ? 1 : 0, ds);
        }

        /// <summary>Money per point of the card's grade; 0 when the card earns no points.</summary>
        public decimal GetVipIntegralByCheck(DateTime date, string customerId, string vipCode, string goodsNo, string colorId, string goodsLong, string size, decimal retailPriceUP, decimal discount, bool isPromo)
        {
            if (!Online()) return 0;
            DataRow v = Db.First("VipCards", "VipCode", vipCode);
            if (v == null || !Db.B(v, "IsIntegral")) return Set(0, 0m, v == null ? "会员卡不存在：" + vipCode : "该会员卡不积分");
            return Db.D(Db.First("VipGrades", "VipGrade", Db.S(v, "VipGrade")), "IntegralBase");
        }

        static DataSet Page(string table, long timestamp)
        {
            DataTable src = ServerStore.Table(table), t = src.Clone();
            long last = long.MinValue;
            foreach (DataRow r in src.Rows.Cast<DataRow>().Where(r => Db.D(r, "Timestamp") > timestamp).OrderBy(r => Db.D(r, "Timestamp")))
            {
                long ts = (long)Db.D(r, "Timestamp");
                if (t.Rows.Count >= PageSize && ts != last) break;   // rows of one timestamp stay on one page
                t.ImportRow(r);
                last = ts;
            }
            DataSet ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }

        /// <summary>The next page of barcodes newer than the timestamp, with their colour names, packed with RegentZip.</summary>
        public byte[] GetBarcodeDataSetByTimestamp(long timestamp)
        {
            Online();
            DataSet ds = Page("Barcodes", timestamp);
            ds.Tables[0].Columns.Add("ColorName");
            foreach (DataRow r in ds.Tables[0].Rows) r["ColorName"] = Db.S(Db.First("Colors", "ColorID", Db.S(r, "ColorID")), "ColorName");
            return RegentZip.ZIP.CompressDS(ds);
        }

        public byte[] GetGoodsDataSetByTimestamp(long timestamp)
        {
            Online();
            return RegentZip.ZIP.CompressDS(Page("Goods", timestamp));
        }

        public DataSet GetBuisnessManDataSetByTimestamp(long timestamp)
        {
            Online();
            return Page("Salesmen", timestamp);
        }

        /// <summary>Saves a direct restock order (table 0 header, table 1 lines) and returns its new number.</summary>
        public string TrSaveShopOrders(DataSet data)
        {
            if (!Online()) return "";
            string err = Check(data, "Customer_ID", null);
            if (err != "") return Set(-1, "", err);
            string no = Db.NextNo("ShopOrders", "Order_No", "BH");
            Db.Append("ShopOrders", data.Tables[0], "Order_No", no);
            Db.Append("ShopOrdersDetail", data.Tables[1], "Order_No", no);
            try { Db.Commit("ShopOrders", "ShopOrdersDetail"); }
            catch (Exception ex) { return Set(-1, "", ex.Message); }
            return no;
        }

        /// <summary>Checks a two-table document: known shop(s), known goods and sizes, positive quantities,
        /// and (when fromShop is given) no more than the sending shop's usable stock. "" when fine.</summary>
        internal static string Check(DataSet data, string shopCol, string fromCol)
        {
            if (data == null || data.Tables.Count < 2 || data.Tables[0].Rows.Count == 0 || data.Tables[1].Rows.Count == 0) return "单据数据不完整";
            DataRow h = data.Tables[0].Rows[0];
            foreach (string col in new[] { shopCol, fromCol })
                if (col != null && Db.First("Shops", "Customer_ID", Db.S(h, col)) == null) return "店铺不存在：" + Db.S(h, col);
            if (fromCol != null && Db.Eq(Db.S(h, shopCol), Db.S(h, fromCol))) return "调出店铺与调入店铺相同";
            foreach (DataRow d in data.Tables[1].Rows)
            {
                string goods = Db.S(d, "Goods_No"), color = Db.S(d, "ColorID"), lng = Db.S(d, "Long"), field = Db.FieldName(goods, Db.S(d, "Size"));
                if (field == "" || Db.First("GoodsColors", "Goods_No", goods, "ColorID", color, "Long", lng) == null)
                    return "货品不存在：" + goods + " " + color + " " + lng + " " + Db.S(d, "Size");
                if (Db.I(d, "Quantity") <= 0) return "数量必须大于0";
                if (fromCol != null && Db.I(d, "Quantity") > Db.Usable(Db.S(h, fromCol), goods, color, lng, field))
                    return "调出店铺库存不足：" + Db.S(h, fromCol) + " " + goods;
            }
            return "";
        }

        static readonly string[,] SaleTables =
        {
            { "Check", "ShopSales" }, { "CheckDetail", "ShopSalesDetail" }, { "Payment", "ShopSalesPayment" },
            { "TokenCoil", "ShopSalesTokenCoil" }, { "VipAmount", "ShopSalesVipAmount" },
            { "Customer", "ShopSalesSpeakForCustomer" }, { "Warehouse", "ShopSalesSpeakForWarehouse" },
        };

        /// <summary>Receives an uploaded sale (tables Check, CheckDetail, Payment, TokenCoil, VipAmount, Customer,
        /// Warehouse): stores it, takes its lines off the shop's stock, books the points on the VIP card, and
        /// returns the server's bill number. A manual bill number already stored for the shop is refused.</summary>
        public string UploadShopSales(DataSet sale)
        {
            if (!Online()) return "";
            DataTable head = sale == null ? null : sale.Tables["Check"];
            if (head == null || head.Rows.Count == 0) return Set(-1, "", "零售单数据不完整");
            DataRow h = head.Rows[0];
            string manual = Db.S(h, "Manual_ID"), shop = Db.S(h, "Customer_ID"), vip = Db.S(h, "VipCode");
            if (manual == "") return Set(-1, "", "没有手工单号");
            if (Db.First("Shops", "Customer_ID", shop) == null) return Set(-1, "", "店铺不存在：" + shop);
            if (Db.First("ShopSales", "Manual_ID", manual, "Customer_ID", shop) != null) return Set(-1, "", "手工单号已存在：" + manual);
            DataTable lines = sale.Tables["CheckDetail"];
            var rows = lines == null ? new DataRow[0] : lines.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted).ToArray();
            foreach (DataRow d in rows)
                if (Db.FieldName(Db.S(d, "GoodsId"), Db.S(d, "GoodsSize")) == "")
                    return Set(-1, "", "货品不存在：" + Db.S(d, "GoodsId") + " " + Db.S(d, "GoodsSize"));

            string bill = Db.NextNo("ShopSales", "BillNo", "XS");
            var tables = new System.Collections.Generic.List<string> { "ShopStock", "VipCards" };
            for (int i = 0; i < SaleTables.GetLength(0); i++)
                if (sale.Tables.Contains(SaleTables[i, 0]))
                {
                    Db.Append(SaleTables[i, 1], sale.Tables[SaleTables[i, 0]], "BillNo", bill, "Manual_ID", manual, "Customer_ID", shop);
                    tables.Add(SaleTables[i, 1]);
                }
            foreach (DataRow d in rows)
                if (Db.S(d, "lSale") != "定购")   // order lines are sent from other shops or warehouses
                    Db.AddStock(shop, Db.S(d, "GoodsId"), Db.S(d, "ColorId"), Db.S(d, "GoodsLong"), Db.FieldName(Db.S(d, "GoodsId"), Db.S(d, "GoodsSize")), -Db.I(d, "Quantity"));
            DataRow card = vip == "" ? null : Db.First("VipCards", "VipCode", vip);
            if (card != null && Db.B(card, "IsIntegral"))
            {
                // points earned by the lines, less points paid with (VipAmount)
                decimal spent = sale.Tables.Contains("VipAmount") ? sale.Tables["VipAmount"].Rows.Cast<DataRow>()
                    .Where(r => r.RowState != DataRowState.Deleted && (Db.S(r, "VipCode") == "" || Db.Eq(Db.S(r, "VipCode"), vip))).Sum(r => Db.D(r, "Integral")) : 0;
                card["Integral"] = Db.D(card, "Integral") + rows.Sum(d => Db.D(d, "Integral")) - spent;
                decimal now = Db.D(Db.First("VipGrades", "VipGrade", Db.S(card, "VipGrade")), "MinIntegral");
                DataRow up = ServerStore.Table("VipGrades").Rows.Cast<DataRow>()
                    .Where(g => Db.D(g, "MinIntegral") <= Db.D(card, "Integral") && Db.D(g, "MinIntegral") > now)
                    .OrderByDescending(g => Db.D(g, "MinIntegral")).FirstOrDefault();
                if (up != null)
                {
                    card["VipGrade"] = Db.S(up, "VipGrade");
                    if (Db.D(up, "Discount") > 0 && (Db.D(card, "Discount") <= 0 || Db.D(up, "Discount") < Db.D(card, "Discount"))) card["Discount"] = Db.D(up, "Discount");
                }
            }
            try { Db.Commit(tables.ToArray()); }
            catch (Exception ex) { return Set(-1, "", ex.Message); }
            return bill;
        }

        public bool IsExistsShopSalesByManualId2(string manualId, string customerId)
        {
            if (!Online()) return false;
            bool found = Db.First("ShopSales", "Manual_ID", manualId, "Customer_ID", customerId) != null;
            return Set(found ? 1 : 0, found);
        }

        /// <summary>The same answer: there is no separate temp table here.</summary>
        public bool IsExistsShopSalesByManualId2Ex(string manualId, string customerId)
        {
            return IsExistsShopSalesByManualId2(manualId, customerId);
        }

        /// <summary>Print data of a stored sale (by manual or server bill number; a sale the server doesn't hold, by its
        /// manual number from the local store): table "Check" (header + PaperRemarks) and "CheckDetail" (its lines);
        /// an empty "Check" when unknown.</summary>
        public DataSet GetShopSalesForSizeVertical(string billNo, OrderType type)
        {
            DataSet ds = new DataSet();
            DataTable check = ServerStore.Table("ShopSales").Clone(), detail = ServerStore.Table("ShopSalesDetail").Clone();
            check.TableName = "Check";
            detail.TableName = "CheckDetail";
            if (!check.Columns.Contains("PaperRemarks")) check.Columns.Add("PaperRemarks", typeof(string));
            ds.Tables.Add(check);
            ds.Tables.Add(detail);
            DataRow h = Online() ? Db.Where("ShopSales", "Manual_ID", billNo).Concat(Db.Where("ShopSales", "BillNo", billNo)).LastOrDefault() : null;
            if (h == null) return LocalSale(billNo, ds);
            check.ImportRow(h);
            foreach (DataRow d in Db.Where("ShopSalesDetail", "BillNo", Db.S(h, "BillNo"))) detail.ImportRow(d);
            return ds;
        }

        /// <summary>The sale of that manual number in the local store (file checks.xml), put into the print tables.</summary>
        DataSet LocalSale(string manualId, DataSet ds)
        {
            DataSet local = LocalStore.Load("checks.xml");
            DataTable head = LocalStore.Table(local, "Check", "CheckID", "Manual_ID"), lines = LocalStore.Table(local, "CheckDetail", "CheckID");
            DataRow h = LocalStore.Rows(head, r => LocalStore.Str(r["Manual_ID"]) == manualId).LastOrDefault();
            if (h == null) return Set(0, ds, "单据不存在：" + manualId);
            LocalStore.Append(ds.Tables["Check"], LocalStore.Copy(head, new[] { h }), "PaperRemarks", "");
            LocalStore.Append(ds.Tables["CheckDetail"], LocalStore.Copy(lines, LocalStore.Rows(lines, r => LocalStore.Str(r["CheckID"]) == LocalStore.Str(h["CheckID"]))), null, null);
            return Set(1, ds);
        }
    }
}
