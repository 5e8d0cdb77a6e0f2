// Stand-in for the POS console's utility libraries (Regent.Common.Utility and
// Regent.GenericBusiness.Utility); not the real console.
using System;
using System.Data;
using Regent.Generic;

namespace Regent.Common
{
    public static class Utility
    {
        /// <summary>A scanned barcode as the store keeps it: trimmed, full-width to half-width, upper case.</summary>
        public static string GetBarcodeByOption(string barcode)
        {
            return GenericObject.ConvertSBCCaseToDBCCase(barcode ?? "").Trim().ToUpperInvariant();
        }

        /// <summary>The sale's print data made ready for a receipt: the "Check" header gets the
        /// PaperRemarks column (the copy's mark) when the data lacks it.</summary>
        public static DataSet MergePringData(DataSet ds)
        {
            if (ds == null || !ds.Tables.Contains("Check")) return ds;
            DataTable check = ds.Tables["Check"];
            if (!check.Columns.Contains("PaperRemarks"))
            {
                check.Columns.Add("PaperRemarks", typeof(string)).DefaultValue = "";
                foreach (DataRow r in check.Rows) r["PaperRemarks"] = "";
            }
            return ds;
        }

        /// <summary>The VIP card exists on the server and earns points (VipCards.IsIntegral).</summary>
        public static bool IsUserVipIntetral(string vipCode)
        {
            string code = (vipCode ?? "").Trim();
            if (code == "") return false;
            try
            {
                foreach (DataRow r in ServerStore.Table("VipCards").Rows)
                    if (string.Equals(GenericObject.ConvertToString(r["VipCode"]).Trim(), code, StringComparison.OrdinalIgnoreCase))
                        return GenericObject.ConvertToBoolean(r["IsIntegral"]);
            }
            catch (Exception ex) { GenericObject.WriteTextLog("IsUserVipIntetral: " + ex.Message); }
            return false;
        }
    }
}

namespace Regent.GenericBusiness
{
    public static class Utility
    {
        /// <summary>Appends "user, module, action, a, b" to SysLog.txt in GenericObject.LogFolder.</summary>
        public static void WriteSysLog(string user, string module, string action, string a, string b)
        {
            GenericObject.AppendLog("SysLog.txt", string.Join("\t", user, module, action, a, b));
        }
    }
}
