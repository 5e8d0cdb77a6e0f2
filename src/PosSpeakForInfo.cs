/*
 * Shows one line's allocation in a read-only dialog. The constructor reduces the Customer and
 * Warehouse tables of the given DataSet to the rows whose ID equals the line's ID, binds each
 * result to its own grid, and stacks the grids vertically. It then relabels the known columns and
 * hides ID. The dialog closes only through a Cancel button, which Esc also triggers.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Regent.Generic;
using Regent.Windows;

namespace Dorvitec.PosQuickSpeakFor
{
    /// <summary>
    /// 查看一行定购明细的分配：店铺分配(表 Customer)和仓库分配(表 Warehouse)中 ID 等于该行 ID 的记录。
    /// </summary>
    public class PosSpeakForInfo : FormDialogRegent
    {
        /// <summary>
        /// These are filtered copies built by RowsOfLine, not the DataSet's own tables.
        /// </summary>
        public DataTable CustomerTable;
        public DataTable WarehouseTable;
        public DataGridViewRegent gridCustomer;
        public GridView viewCustomer;
        public DataGridViewRegent gridWarehouse;
        public GridView viewWarehouse;
        public ButtonRegent btnClose;

        public PosSpeakForInfo(DataSet dsSpeakFor, GlobalRegent globalRegent, string lineId)
        {
            // Language stays at its default when no GlobalRegent is passed.
            if (globalRegent != null) this.Language = globalRegent.LanguageID;
            CustomerTable = RowsOfLine(dsSpeakFor, "Customer", lineId);
            WarehouseTable = RowsOfLine(dsSpeakFor, "Warehouse", lineId);

            this.Text = "定购分配明细";
            this.ClientSize = new Size(600, 420);
            this.StartPosition = FormStartPosition.CenterParent;
            this.ShowInTaskbar = false;

            // Vertical layout: a label at 8, a grid from 28 to 188, a label at 198, and a grid
            // from 218 to 378. This leaves room for the close button from 384 to 412 inside the
            // 420-pixel client area.
            AddLabel("店铺分配：", 8);
            gridCustomer = AddGrid(CustomerTable, 28, out viewCustomer);
            AddLabel("仓库分配：", 198);
            gridWarehouse = AddGrid(WarehouseTable, 218, out viewWarehouse);

            btnClose = new ButtonRegent();
            btnClose.ButtonName = "";
            btnClose.Name = "btnClose";
            btnClose.Text = "关闭(&C)";
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(508, 384);
            btnClose.Size = new Size(84, 28);
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Controls.Add(btnClose);
            // With CancelButton set, Esc closes the dialog with DialogResult.Cancel, the same as
            // clicking the button.
            this.CancelButton = btnClose;

            // Runs after both grids are bound; SetCaptions skips any field the bound table lacks.
            SetCaptions(viewCustomer, "Customer_ID", "店铺编号", "Abbrev", "店铺名称");
            SetCaptions(viewWarehouse, "Warehouse_No", "仓库编号", "Warehouse_Na", "仓库名称");
        }

        /// <summary>
        /// 取出表中 ID 等于该行 ID 的记录（表缺少时为空表）。
        /// </summary>
        private static DataTable RowsOfLine(DataSet ds, string tableName, string lineId)
        {
            // A missing table yields an empty table with no columns, so its grid shows nothing and
            // SetCaptions finds no columns to change.
            if (ds == null || !ds.Tables.Contains(tableName)) return new DataTable(tableName);
            DataTable source = ds.Tables[tableName];
            // Clone copies only the schema, so ImportRow adds matching rows into a table of the
            // same shape.
            DataTable result = source.Clone();
            foreach (DataRow row in source.Rows)
            {
                // Deleted rows are skipped before ID is read, because reading a field of a deleted
                // row throws. The match compares string forms of the values. The source table must
                // have an ID column.
                if (row.RowState != DataRowState.Deleted && GenericObject.ConvertToString(row["ID"]) == lineId)
                    result.ImportRow(row);
            }
            return result;
        }

        private void AddLabel(string text, int top)
        {
            LabelRegent label = new LabelRegent();
            label.AutoSize = true;
            label.Location = new Point(8, top);
            label.Text = text;
            this.Controls.Add(label);
        }

        private DataGridViewRegent AddGrid(DataTable table, int top, out GridView view)
        {
            DataGridViewRegent grid = new DataGridViewRegent();
            view = new GridView();
            grid.MainView = view;
            grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { view });
            view.GridControl = grid;
            view.OptionsView.ShowGroupPanel = false;
            grid.Location = new Point(8, top);
            grid.Size = new Size(584, 160);
            grid.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.Controls.Add(grid);
            grid.DataSource = table;
            return grid;
        }

        private void SetCaptions(GridView view, string idField, string idCaption, string nameField, string nameCaption)
        {
            string[,] captions = new string[,]
            {
                { idField, idCaption }, { nameField, nameCaption }, { "Goods_No", "货号" }, { "ColorID", "颜色" },
                { "Long", "长度" }, { "Size", "尺码" }, { "Quantity", "数量" }
            };
            for (int i = 0; i < captions.GetLength(0); i++)
            {
                DevExpress.XtraGrid.Columns.GridColumn column = view.Columns.ColumnByFieldName(captions[i, 0]);
                // A field the table lacks returns null and is skipped; the caption text goes
                // through GetCaption.
                if (column != null) column.Caption = GetCaption(captions[i, 1]);
            }
            // 只读查看
            for (int i = 0; i < view.Columns.Count; i++) view.Columns[i].OptionsColumn.AllowEdit = false;
            // ID is hidden because, after the filter, every row holds the same ID as the selected
            // line.
            DevExpress.XtraGrid.Columns.GridColumn idColumn = view.Columns.ColumnByFieldName("ID");
            if (idColumn != null) idColumn.Visible = false;
        }
    }
}
