// Stand-in for the POS console's local store (Regent.LocalBusiness); not the real console.
// Each store is one XML DataSet file (with its schema) in a folder on this machine. Kept beside the server
// stand-in, whose proxies answer from the downloaded data and the unuploaded sales while offline.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;

namespace Regent.LocalBusiness
{
    public static class LocalStore
    {
        private static string _Folder;
        private static readonly object _Sync = new object();

        /// <summary>The local store's folder: setting LocalData (default "LocalData"), relative to the program.</summary>
        public static string Folder
        {
            get
            {
                if (_Folder == null)
                {
                    string f = ConfigurationManager.AppSettings["LocalData"];
                    Folder = string.IsNullOrEmpty(f) ? "LocalData" : f;
                }
                return _Folder;
            }
            set { _Folder = value == null ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, value); }
        }

        public static DataSet Load(string file)
        {
            lock (_Sync)
            {
                DataSet ds = new DataSet("LocalStore");
                string path = Path.Combine(Folder, file);
                if (File.Exists(path))
                {
                    ds.ReadXml(path, XmlReadMode.ReadSchema);
                }
                return ds;
            }
        }

        public static void Save(string file, DataSet ds)
        {
            lock (_Sync)
            {
                Directory.CreateDirectory(Folder);
                string path = Path.Combine(Folder, file);
                ds.WriteXml(path + ".tmp", XmlWriteMode.WriteSchema);
                if (File.Exists(path)) File.Delete(path);
                File.Move(path + ".tmp", path);
            }
        }

        /// <summary>The table, created when missing; a column "Name:Type" is typed (System.Type), else string.</summary>
        public static DataTable Table(DataSet ds, string name, params string[] columns)
        {
            DataTable t = ds.Tables.Contains(name) ? ds.Tables[name] : ds.Tables.Add(name);
            foreach (string c in columns)
            {
                string[] p = c.Split(':');
                if (!t.Columns.Contains(p[0]))
                    t.Columns.Add(p[0], p.Length > 1 ? Type.GetType("System." + p[1]) : typeof(string));
            }
            return t;
        }

        public static string Str(object o)
        {
            return Convert.ToString(o).Trim();
        }

        public static List<DataRow> Rows(DataTable t, Func<DataRow, bool> match)
        {
            List<DataRow> list = new List<DataRow>();
            if (t == null) return list;
            foreach (DataRow r in t.Rows)
                if (r.RowState != DataRowState.Deleted && match(r)) list.Add(r);
            return list;
        }

        /// <summary>A detached copy (same columns) holding the given rows.</summary>
        public static DataTable Copy(DataTable t, IEnumerable<DataRow> rows)
        {
            DataTable c = t.Clone();
            foreach (DataRow r in rows) c.ImportRow(r);
            return c;
        }

        /// <summary>Appends the live rows of src to target (adding missing columns) and sets column key to value.</summary>
        public static void Append(DataTable target, DataTable src, string key, object value)
        {
            if (src == null) return;
            foreach (DataColumn c in src.Columns)
                if (!target.Columns.Contains(c.ColumnName)) target.Columns.Add(c.ColumnName, c.DataType);
            foreach (DataRow r in Rows(src, x => true))
            {
                DataRow n = target.NewRow();
                foreach (DataColumn c in src.Columns)
                    if (r[c] != DBNull.Value) n[c.ColumnName] = r[c];
                if (key != null) n[key] = value;
                target.Rows.Add(n);
            }
        }

        /// <summary>Writes the first table of a downloaded page, a row replacing the stored one with the same keys.</summary>
        public static void WritePage(string file, string table, DataSet page, params string[] keys)
        {
            if (page == null || page.Tables.Count == 0 || page.Tables[0].Rows.Count == 0) return;
            DataSet ds = Load(file);
            DataTable t = Table(ds, table);
            DataTable src = page.Tables[0];
            Dictionary<string, DataRow> index = new Dictionary<string, DataRow>();
            keys = Array.FindAll(keys, k => src.Columns.Contains(k));
            bool keyed = keys.Length > 0;
            if (keyed && t.Rows.Count > 0 && Array.TrueForAll(keys, k => t.Columns.Contains(k)))
                foreach (DataRow r in t.Rows) index[Key(r, keys)] = r;
            foreach (DataRow r in Rows(src, x => true))
            {
                DataRow old;
                if (keyed && index.TryGetValue(Key(r, keys), out old)) t.Rows.Remove(old);
            }
            Append(t, src, null, null);
            Save(file, ds);
        }

        private static string Key(DataRow r, string[] keys)
        {
            return string.Join("\u0001", Array.ConvertAll(keys, k => Str(r[k])));
        }

        /// <summary>The highest Timestamp stored in the table, -1 when it holds nothing.</summary>
        public static long MaxTimestamp(string file, string table)
        {
            DataSet ds = Load(file);
            long max = -1;
            if (!ds.Tables.Contains(table) || !ds.Tables[table].Columns.Contains("Timestamp")) return max;
            foreach (DataRow r in ds.Tables[table].Rows)
                if (r["Timestamp"] != DBNull.Value) max = Math.Max(max, Convert.ToInt64(r["Timestamp"]));
            return max;
        }
    }
}
