// Replaces the back-end server's generic web service (Regent.Generic.WebServiceRegentGeneric, not the
// real proxy): every call answers from the server store (ServerStore) and its arguments; while the store
// can't be reached, the scan path answers from what Download wrote to the console's local store.
// ReturnID: > 0 found, 0 not found, < 0 failure (ReturnMessage says why).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Regent.Generic.WsRegentGeneric;
using Regent.LocalBusiness;

namespace Regent.Generic.WsRegentGeneric
{
    public class Goods2
    {
        public string Barcode = "", GoodsId = "", GoodsName = "", ColorId = "", ColorName = "", GoodsLong = "", GoodsSize = "", Brand = "", Reserve1 = "";
        public decimal UnitPrice, RetailPrice;
        public bool SpecPrice;
    }

    public class Customer
    {
        public string Customer_ID = "", Abbrev = "", Region = "";
        public bool AllowMinusStock;
    }

    public class CustomerVip
    {
        public string VipCode = "", VipName = "", Mobile = "", VipGrade = "", Remark = "", Customer_ID = "";
        public decimal Discount, DiscountInDiscount, Integral;
        public bool IsIntegral;
    }

    public class CustomerGoodsPrice
    {
        public string Customer_ID = "", Goods_No = "";
        public decimal BuPrice;
    }

    public class Property
    {
        public string key = "", value = "";
    }
}

namespace Regent.Generic
{
    public class WebServiceRegentGeneric : WebServiceProxy
    {
        public bool CanConnected() { return Online(); }

        public DateTime GetServerDate()
        {
            Online();   // this machine is the server; when the store is away the answer is only the local clock
            return DateTime.Now;
        }

        public string GetOptions(string name)
        {
            if (!Online()) return "";
            DataRow r = Db.First("Options", "Name", name);
            return r == null ? Set(0, "") : Db.S(r, "Value");
        }

        public Property[] GetLocaleString(string module, string languageId)
        {
            if (!Online()) return new Property[0];
            var texts = new Dictionary<string, string>();
            foreach (DataRow r in Db.Where("LocaleStrings", "Module", module, "LanguageID", ""))
                texts[Db.S(r, "Key")] = Db.S(r, "Value");
            if (!string.IsNullOrEmpty(languageId))
                foreach (DataRow r in Db.Where("LocaleStrings", "Module", module, "LanguageID", languageId))
                    texts[Db.S(r, "Key")] = Db.S(r, "Value");
            return Set(texts.Count > 0 ? 1 : 0, texts.Select(kv => new Property { key = kv.Key, value = kv.Value }).ToArray());
        }

        public bool IsLocked(string name)
        {
            if (!Online()) return false;
            return Db.First("Locks", "Name", name) != null;
        }

        /// <summary>The downloaded row of the local store's file and table whose column holds the value; null when none.</summary>
        static DataRow Local(string file, string table, string column, string value)
        {
            DataTable t = LocalStore.Table(LocalStore.Load(file), table, column);
            return LocalStore.Rows(t, r => Db.Eq(LocalStore.Str(r[column]), value)).FirstOrDefault();
        }

        /// <summary>The barcode's row: from the server store online, else from the downloaded barcodes.</summary>
        static DataRow Barcode(bool online, string barcode)
        {
            return online ? Db.First("Barcodes", "Barcode", barcode) : Local("barcodes.xml", "Barcodes", "Barcode", barcode);
        }

        Goods2 MakeGoods(DataRow g, string barcode, string color, string lng, string size, string colorName = null)
        {
            return new Goods2
            {
                Barcode = barcode, GoodsId = Db.S(g, "Goods_No"), GoodsName = Db.S(g, "GoodsName"), ColorId = color,
                ColorName = colorName ?? Db.S(Db.First("Colors", "ColorID", color), "ColorName"), GoodsLong = lng, GoodsSize = size,
                UnitPrice = Db.D(g, "UnitPrice"), RetailPrice = Db.D(g, "RetailPrice"), SpecPrice = Db.B(g, "SpecPrice"),
                Brand = Db.S(g, "Brand"), Reserve1 = Db.S(g, "Reserve1"),
            };
        }

        /// <summary>The goods a barcode stands for (offline: from the downloaded barcodes and goods); an empty item with ReturnID 0 when the barcode is unknown.</summary>
        public Goods2 GetGoods2ByBarcode2(string barcode, string customerId)
        {
            bool online = Online();
            DataRow b = Barcode(online, barcode);
            DataRow g = b == null ? null : online ? Db.Goods(Db.S(b, "Goods_No")) : Local("goods.xml", "Goods", "Goods_No", Db.S(b, "Goods_No"));
            if (g == null) return Set(0, new Goods2(), "条码不存在：" + barcode);
            return Set(1, MakeGoods(g, Db.S(b, "Barcode"), Db.S(b, "ColorID"), Db.S(b, "Long"), Db.S(b, "Size"), online ? null : Db.S(b, "ColorName")));
        }

        /// <summary>The goods of a goods number, colour, length and size (with its barcode when one is kept).</summary>
        public Goods2 GetGoods2ByDetail(string goodsNo, string customerId, string colorId, string goodsLong, string size)
        {
            if (!Online()) return new Goods2();
            DataRow g = Db.Goods(goodsNo);
            if (g == null) return Set(0, new Goods2(), "货号不存在：" + goodsNo);
            DataRow gc = Db.First("GoodsColors", "Goods_No", goodsNo, "ColorID", colorId, "Long", goodsLong);
            if (gc == null) return Set(0, new Goods2(), "该货号没有此颜色或内长：" + colorId + " " + goodsLong);
            if (Db.FieldName(goodsNo, size) == "") return Set(0, new Goods2(), "该货号没有此尺码：" + size);
            string sz = Db.SizeList(goodsNo).First(s => Db.Eq(s, size));
            DataRow b = Db.First("Barcodes", "Goods_No", goodsNo, "ColorID", colorId, "Long", goodsLong, "Size", size);
            return MakeGoods(g, Db.S(b, "Barcode"), Db.S(gc, "ColorID"), Db.S(gc, "Long"), sz);
        }

        /// <summary>The size's field name in the goods' size class, e.g. "S3".</summary>
        public string GetSizeFieldName(string goodsNo, string size)
        {
            if (!Online()) return "";
            if (Db.Goods(goodsNo) == null) return Set(0, "", "货号不存在：" + goodsNo);
            string f = Db.FieldName(goodsNo, size);
            return f == "" ? Set(0, "", "尺码不存在：" + size) : f;
        }

        /// <summary>Whether the goods exists and the user may sell it.</summary>
        public bool IsExistGoods(string userId, string goodsNo)
        {
            if (!Online()) return false;
            bool ok = Db.Goods(goodsNo) != null && Db.First("UserGoods", "UserID", userId, "Goods_No", goodsNo) != null;
            return Set(ok ? 1 : 0, ok);
        }

        /// <summary>Whether the barcode exists and the user may sell its goods; offline, whether it was downloaded.</summary>
        public bool IsExistBarcode(string userId, string barcode)
        {
            bool online = Online();
            DataRow b = Barcode(online, barcode);
            if (b == null) return Set(0, false, "条码不存在：" + barcode);
            return online ? IsExistGoods(userId, Db.S(b, "Goods_No")) : Set(1, true);
        }

        public Customer GetCustomer(string customerId)
        {
            if (!Online()) return null;
            DataRow r = Db.First("Shops", "Customer_ID", customerId);
            if (r == null) return Set<Customer>(0, null, "店铺不存在：" + customerId);
            return new Customer { Customer_ID = Db.S(r, "Customer_ID"), Abbrev = Db.S(r, "Abbrev"), Region = Db.S(r, "Region"), AllowMinusStock = Db.B(r, "AllowMinusStock") };
        }

        /// <summary>The shop's last day balance; DateTime.MinValue when it has none.</summary>
        public DateTime GetPosBalaceDate(string customerId)
        {
            if (!Online()) return DateTime.MinValue;
            var dates = Db.Where("PosBalance", "Customer_ID", customerId).Where(r => r["BalanceDate"] is DateTime).Select(r => (DateTime)r["BalanceDate"]).ToList();
            return dates.Count == 0 ? Set(0, DateTime.MinValue) : dates.Max();
        }

        public void WritePosBalanceDate2(string customerId, DateTime balanceDate, decimal reserveMoney)
        {
            if (!Online()) return;
            if (Db.First("Shops", "Customer_ID", customerId) == null) { Set(-1, 0, "店铺不存在：" + customerId); return; }
            DataTable t = ServerStore.Table("PosBalance");
            DataRow r = Db.Where("PosBalance", "Customer_ID", customerId).FirstOrDefault(x => x["BalanceDate"].Equals(balanceDate.Date))
                        ?? t.Rows.Add(customerId, balanceDate.Date);
            r["ReserveMoney"] = reserveMoney;
            try { Db.Commit("PosBalance"); }
            catch (Exception ex) { Set(-1, 0, ex.Message); }
        }

        public CustomerVip GetCustomerVip(string vipCode)
        {
            if (!Online()) return null;
            DataRow r = Db.First("VipCards", "VipCode", vipCode);
            if (r == null) return Set<CustomerVip>(0, null, "会员卡不存在：" + vipCode);
            return new CustomerVip
            {
                VipCode = Db.S(r, "VipCode"), VipName = Db.S(r, "VipName"), Mobile = Db.S(r, "Mobile"), VipGrade = Db.S(r, "VipGrade"),
                Remark = Db.S(r, "Remark"), Customer_ID = Db.S(r, "Customer_ID"), Discount = Db.D(r, "Discount"),
                DiscountInDiscount = Db.D(r, "DiscountInDiscount"), Integral = Db.D(r, "Integral"), IsIntegral = Db.B(r, "IsIntegral"),
            };
        }

        /// <summary>Points a goods costs when taken in exchange for points; 0 when it can't be.</summary>
        public decimal GetRedemptionIntegral(string goodsNo)
        {
            if (!Online()) return 0;
            DataRow r = Db.First("RedemptionGoods", "Goods_No", goodsNo);
            return r == null ? Set(0, 0m) : Db.D(r, "Integral");
        }

        /// <summary>The goods' picture file (relative paths are under the store folder); "" when none.</summary>
        public string GetGoodsPictureUrl(string goodsNo)
        {
            if (!Online()) return "";
            string p = Db.S(Db.Goods(goodsNo), "PicturePath");
            if (p == "") return Set(0, "");
            return Uri.IsWellFormedUriString(p, UriKind.Absolute) ? p : Path.Combine(ServerStore.Folder, p);
        }

        /// <summary>The shop's settlement price of the goods; -1 where none is kept.</summary>
        public decimal GetBalancePriceByRetail(string customerId, string goodsNo, string colorId, string goodsLong, string size)
        {
            if (!Online()) return -1;
            DataRow r = Db.Where("CustomerGoodsPrice", "Customer_ID", customerId, "Goods_No", goodsNo).FirstOrDefault(x => Db.S(x, "BalancePrice") != "");
            return r == null ? Set(0, -1m) : Db.D(r, "BalancePrice");
        }

        /// <summary>The shop's market-place discount for the goods (by goods, brand or category); 1 when none, and offline (no rule is kept locally). ReturnID 1 = success.</summary>
        public decimal GetMarketPlaceDiscount(string goodsId, string customerId, string categoryDiscount, string brand)
        {
            if (!Online()) return Set(1, 1m);
            if (Db.First("Shops", "Customer_ID", customerId) == null) return Set(-1, 1m, "店铺不存在：" + customerId);
            DataRow r = Db.Best("MarketPlaceDiscount", "Goods_No", goodsId, "Reserve1", categoryDiscount, "Brand", brand, "Customer_ID", customerId).FirstOrDefault();
            return r == null ? 1m : Db.D(r, "Discount");
        }

        /// <summary>The shop's buying price of the goods; null when none is kept.</summary>
        public CustomerGoodsPrice GetPriceByBatch(string customerId, string goodsNo)
        {
            if (!Online()) return null;
            DataRow r = Db.Where("CustomerGoodsPrice", "Customer_ID", customerId, "Goods_No", goodsNo).FirstOrDefault(x => Db.S(x, "BuPrice") != "");
            if (r == null) return Set<CustomerGoodsPrice>(0, null, "没有该货品的进货价：" + goodsNo);
            return new CustomerGoodsPrice { Customer_ID = Db.S(r, "Customer_ID"), Goods_No = Db.S(r, "Goods_No"), BuPrice = Db.D(r, "BuPrice") };
        }
    }
}
