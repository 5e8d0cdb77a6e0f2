// Replaces the back-end server's business agents (Torvoza.Fgs.Agent, Torvoza.Eip.BusinessCommon; not
// the real ones) and its data-set packing (RegentZip): answered from the server store (ServerStore).
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Regent.Generic;

namespace Torvoza.Fgs.Agent
{
    public static class Generic
    {
        /// <summary>Rows of a server table; whereText is a filter of the form " AND Col = 'x' AND ...".</summary>
        public static DataSet GetTableData(string table, string fields, string whereText)
        {
            DataTable src = ServerStore.Table(table), t = src.Clone();
            string filter = (whereText ?? "").Trim();
            if (filter.StartsWith("AND ", StringComparison.OrdinalIgnoreCase)) filter = filter.Substring(4);
            foreach (DataRow r in src.Select(filter)) t.ImportRow(r);
            if (!string.IsNullOrWhiteSpace(fields) && fields.Trim() != "*")
                t = new DataView(t).ToTable(table, false, fields.Split(',').Select(f => f.Trim()).ToArray());
            DataSet ds = new DataSet();
            ds.Tables.Add(t);
            return ds;
        }
    }

    public static class ShopApplyOut
    {
        /// <summary>Of the last TrSave: 1 saved, -1 refused (ReturnMessage says why).</summary>
        public static int ReturnID { get; private set; }
        public static string ReturnMessage { get; private set; } = "";

        /// <summary>Saves a transfer request (table 0: ToutShop sends to TinShop; table 1: lines) and returns its
        /// new number; "" when the store can't take it.</summary>
        public static string TrSave(DataSet data)
        {
            ReturnMessage = ServerStore.IsReachable ? WebServiceRegentModule.Check(data, "TinShop", "ToutShop") : Db.NoServer;
            ReturnID = ReturnMessage == "" ? 1 : -1;
            if (ReturnID < 0) return "";
            string no = Db.NextNo("ShopApplyOut", "Apply_No", "DB");
            Db.Append("ShopApplyOut", data.Tables[0], "Apply_No", no);
            Db.Append("ShopApplyOutDetail", data.Tables[1], "Apply_No", no);
            try { Db.Commit("ShopApplyOut", "ShopApplyOutDetail"); }
            catch (Exception ex) { ReturnID = -1; ReturnMessage = ex.Message; return ""; }
            return no;
        }
    }
}

namespace Torvoza.Eip
{
    public static class BusinessCommon
    {
        public static string GetSizeClassByGoodsNo(string goodsNo) { return Db.SizeClass(goodsNo); }

        /// <summary>The sizes of the goods' size class, in order.</summary>
        public static string[] GoodsGetSizeList(string goodsNo) { return Db.SizeList(goodsNo); }

        /// <summary>Whether the size is discontinued for that goods, colour and length.</summary>
        public static bool CheckGoodsSizeCancelBySize(string goodsNo, string colorId, string goodsLong, string size, string sizeClass)
        {
            string field = Db.S(Db.First("SizeClasses", "SizeClass", sizeClass, "Size", size), "SizeFieldName");
            return field != "" && Db.Where("GoodsSizeCancelDetail", "Goods_No", goodsNo, "ColorID", colorId, "Long", goodsLong).Any(r => Db.I(r, field) == 1);
        }
    }
}

namespace RegentZip
{
    public static class ZIP
    {
        /// <summary>A data set (with its schema) as gzip-packed XML.</summary>
        public static byte[] CompressDS(DataSet ds)
        {
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress)) ds.WriteXml(gz, XmlWriteMode.WriteSchema);
                return ms.ToArray();
            }
        }

        public static DataSet DecompressDS(byte[] data)
        {
            var ds = new DataSet();
            using (var gz = new GZipStream(new MemoryStream(data), CompressionMode.Decompress)) ds.ReadXml(gz, XmlReadMode.ReadSchema);
            return ds;
        }
    }
}
