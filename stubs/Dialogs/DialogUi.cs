// Small shared helpers for the stand-ins of the POS console's dialogs (Regent.PosOne); not the real console.
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Regent.Generic;
using Regent.Windows;

namespace Regent.PosOne
{
    internal static class DialogUi
    {
        const int Left = 12, Field = 130, Step = 30;

        public static Label AddLabel(FormDialogRegent f, string text, int row, int width = 110)
        {
            var l = new Label { Text = f.GetCaption(text), Location = new Point(Left, 15 + row * Step), Size = new Size(width, 20) };
            f.Controls.Add(l);
            return l;
        }

        public static TextBox AddBox(FormDialogRegent f, string caption, int row, bool password = false)
        {
            AddLabel(f, caption, row);
            var t = new TextBox { Location = new Point(Field, 12 + row * Step), Size = new Size(200, 22) };
            if (password) t.PasswordChar = '*';
            f.Controls.Add(t);
            return t;
        }

        public static Button AddButton(FormDialogRegent f, string text, int index, int row, EventHandler click)
        {
            var b = new Button { Text = f.GetCaption(text), Location = new Point(Left + index * 110, 12 + row * Step), Size = new Size(100, 26) };
            b.Click += click;
            f.Controls.Add(b);
            return b;
        }

        public static void Setup(FormDialogRegent f, string title, int rows, string languageId)
        {
            f.Language = languageId;
            f.Text = f.GetCaption(title);
            f.FormBorderStyle = FormBorderStyle.FixedDialog;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.MaximizeBox = f.MinimizeBox = false;
            f.ShowInTaskbar = false;
            f.ClientSize = new Size(360, 20 + rows * Step);
        }

        public static void Warn(string text)
        {
            MessageBox.Show(text, "提示", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>The server store's table, or null (after a message) when the server can't be reached.</summary>
        public static DataTable Server(string table)
        {
            if (!ServerStore.IsReachable) { Warn("无法连接服务器"); return null; }
            return ServerStore.Table(table);
        }

        /// <summary>First row whose column equals the value (trimmed, ignoring case).</summary>
        public static DataRow Find(DataTable t, string column, string value)
        {
            if (t == null || value == null || !t.Columns.Contains(column)) return null;
            value = value.Trim();
            foreach (DataRow r in t.Rows)
                if (r.RowState != DataRowState.Deleted && string.Equals(Convert.ToString(r[column]).Trim(), value, StringComparison.OrdinalIgnoreCase))
                    return r;
            return null;
        }

        public static DataRow User(string userId)
        {
            return Find(Server("Users"), "UserID", userId);
        }

        public static bool PasswordMatches(DataRow user, string typed)
        {
            return user != null && Convert.ToString(user["Password"]) == (typed ?? "");
        }

        public static string Text(DataRow r, string column)
        {
            return r != null && r.Table.Columns.Contains(column) ? Convert.ToString(r[column], CultureInfo.InvariantCulture).Trim() : "";
        }

        public static decimal Dec(object v)
        {
            decimal d;
            return v != null && v != DBNull.Value && decimal.TryParse(Convert.ToString(v, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out d) ? d : 0m;
        }

        /// <summary>What the cashier typed as an amount: empty is 0, anything else must be a number.</summary>
        public static bool Amount(TextBox t, out decimal d)
        {
            d = 0;
            return t.Text.Trim() == "" || decimal.TryParse(t.Text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out d);
        }

        public static string Money(decimal d)
        {
            return d.ToString("0.00", CultureInfo.InvariantCulture);
        }
    }
}
