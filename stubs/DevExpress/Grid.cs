// Small replacement of the DevExpress grid types the module uses (GridControl, GridView, GridColumn, their options,
// events and event arguments), built on WinForms (not DevExpress): the GridControl hosts a DataGridView showing the
// bound DataTable's DefaultView; the GridView reads and writes the table's rows itself.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid
{
    public class GridControlNavigator { public string Name { get; set; } = ""; }

    public class ViewRepositoryCollection : Collection<BaseView>
    {
        public void AddRange(BaseView[] views) { foreach (BaseView v in views) if (!Contains(v)) Add(v); }
    }

    /// <summary>The grid: a DataGridView shown by its MainView.</summary>
    public class GridControl : UserControl, ISupportInitialize
    {
        public const int InvalidRowHandle = int.MinValue;
        internal readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AllowUserToResizeRows = false,
            AllowUserToOrderColumns = false, MultiSelect = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect,
            EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2, BackgroundColor = SystemColors.Window, RowHeadersWidth = 24
        };
        BaseView mainView;
        object dataSource;

        public GridControl()
        {
            Controls.Add(Grid);
            Size = new Size(400, 200);
            DataGridView g = Grid;   // the DataGridView's events go to the main view
            g.CurrentCellChanged += (s, e) => View?.CheckFocus();
            g.CellBeginEdit += (s, e) => View?.OnCellBeginEdit(e);
            g.EditingControlShowing += (s, e) => View?.OnEditingControlShowing(e);
            g.CellValidating += (s, e) => View?.OnCellValidating(e);
            g.CellEndEdit += (s, e) => View?.OnCellEndEdit(e);
            g.CellParsing += (s, e) => e.ParsingApplied = !(g.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn);
            g.DataError += (s, e) => e.ThrowException = false;
            g.CurrentCellDirtyStateChanged += (s, e) => View?.OnCheckToggled();
            g.CellContentClick += (s, e) => View?.OnCheckToggled();
            g.CellFormatting += (s, e) => View?.OnCellFormatting(e);
            g.CellMouseClick += (s, e) => View?.OnCellMouseClick(e);
            g.CellMouseDoubleClick += (s, e) => { if (e.RowIndex >= 0 && e.ColumnIndex >= 0) View?.RaiseDoubleClick(); };
        }

        GridView View => mainView as GridView;

        public BaseView MainView
        {
            get { return mainView; }
            set
            {
                if (mainView == value) return;
                mainView?.Detach();
                mainView = value;
                Grid.Rows.Clear();
                Grid.Columns.Clear();
                if (value == null) return;
                if (!ViewCollection.Contains(value)) ViewCollection.Add(value);
                value.Attach(this);
            }
        }

        public BaseView DefaultView => mainView;
        public ViewRepositoryCollection ViewCollection { get; } = new ViewRepositoryCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public GridControlNavigator EmbeddedNavigator { get; } = new GridControlNavigator();

        /// <summary>A DataTable (or DataView); setting it (again) rebinds the view and raises DataSourceChanged.</summary>
        public object DataSource
        {
            get { return dataSource; }
            set { dataSource = value; mainView?.Bind(); OnDataSourceChanged(EventArgs.Empty); }
        }

        public event EventHandler DataSourceChanged;
        protected virtual void OnDataSourceChanged(EventArgs e) => DataSourceChanged?.Invoke(this, e);
        public void RefreshDataSource() => mainView?.Bind();

        /// <summary>
        /// Only a DataTable or DataView is shown. Any other source, such as a BindingSource or a
        /// List&lt;T&gt;, gives no rows here, whereas DevExpress binds to those as well.
        /// </summary>
        internal DataView GetDataView() => dataSource is DataTable ? ((DataTable)dataSource).DefaultView : dataSource as DataView;

        protected override void OnGotFocus(EventArgs e) { base.OnGotFocus(e); Grid.Focus(); }
        /// <summary>
        /// These do nothing in this stub. DevExpress defers layout and data updates between
        /// BeginInit and EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GridColumnSummaryItem
    {
        internal GridColumn Column;
        public SummaryItemType SummaryType { get; set; } = SummaryItemType.None;

        /// <summary>Computed over the view's rows from the column's field (no footer shows it).</summary>
        public object SummaryValue
        {
            get
            {
                GridView v = Column?.View;
                SummaryItemType type = SummaryType;
                // A Custom summary gives null here. In DevExpress its value comes from the view's
                // CustomSummaryCalculate event, which is never raised in this stub.
                if (v == null || type == SummaryItemType.None || type == SummaryItemType.Custom) return null;
                var values = Enumerable.Range(0, v.RowCount).Select(i => v.GetRowCellValue(i, Column.FieldName)).Where(o => o != null && !(o is DBNull)).ToList();
                if (type == SummaryItemType.Count) return values.Count;
                var nums = values.Select(o => o is bool ? ((bool)o ? 1m : 0m) : Convert.ToDecimal(o)).ToList();
                if (type == SummaryItemType.Sum) return nums.Sum();
                if (nums.Count == 0) return null;
                return type == SummaryItemType.Min ? nums.Min() : type == SummaryItemType.Max ? nums.Max() : nums.Average();
            }
        }
    }
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        bool allowEdit = true, readOnly;
        readonly GridColumn owner;
        internal OptionsColumn(GridColumn owner) { this.owner = owner; }
        public bool AllowEdit { get { return allowEdit; } set { allowEdit = value; owner.Changed(false); } }
        public bool ReadOnly { get { return readOnly; } set { readOnly = value; owner.Changed(false); } }
    }

    /// <summary>A column of the view, showing the field FieldName of the bound table (hidden until Visible, as designed columns are).</summary>
    public class GridColumn
    {
        string fieldName = "", caption = "";
        bool visible;
        RepositoryItem columnEdit;
        internal DataGridViewColumn DgvColumn;

        public GridColumn()
        {
            OptionsColumn = new OptionsColumn(this);
            SummaryItem = new GridColumnSummaryItem { Column = this };
            DisplayFormat.Changed += delegate { View?.Invalidate(); };
        }

        public GridView View { get; internal set; }
        public string Name { get; set; } = "";
        public string FieldName { get { return fieldName; } set { fieldName = value ?? ""; Changed(true); } }
        public string Caption { get { return caption; } set { caption = value ?? ""; Changed(false); } }
        public bool Visible { get { return visible; } set { visible = value; Changed(false); } }
        internal Type ColumnType => View == null ? typeof(object) : View.FieldType(fieldName);
        public OptionsColumn OptionsColumn { get; private set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();
        public RepositoryItem ColumnEdit { get { return columnEdit; } set { columnEdit = value; Changed(true); } }
        public ShowButtonModeEnum ShowButtonMode { get; set; }
        public GridColumnSummaryItem SummaryItem { get; private set; }

        internal bool IsCheck => columnEdit is RepositoryItemCheckEdit || (columnEdit == null && ColumnType == typeof(bool));
        internal void Changed(bool structural) => View?.ColumnChanged(this, structural);
        public override string ToString() => caption.Length > 0 ? caption : fieldName;
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        readonly GridView view;
        internal GridColumnCollection(GridView view) { this.view = view; }
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName);
        public GridColumn ColumnByFieldName(string fieldName) => this.FirstOrDefault(c => string.Equals(c.FieldName, fieldName, StringComparison.OrdinalIgnoreCase));
        public void AddRange(GridColumn[] columns) { foreach (GridColumn c in columns) Add(c); }
        protected override void InsertItem(int index, GridColumn item) { base.InsertItem(index, item); item.View = view; view.ColumnsChanged(); }
        protected override void RemoveItem(int index) { this[index].View = null; base.RemoveItem(index); view.ColumnsChanged(); }
        protected override void ClearItems() { foreach (GridColumn c in this) c.View = null; base.ClearItems(); view.ColumnsChanged(); }
    }
}

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways, ShowForFocusedRow, ShowForFocusedCell, ShowOnlyInEditor }
    public enum ShowFilterPanelMode { Default, ShowAlways, Never }

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value) { RowHandle = rowHandle; Column = column; Value = value; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public class FocusedRowChangedEventArgs : EventArgs
    {
        public FocusedRowChangedEventArgs(int prevFocusedRowHandle, int focusedRowHandle) { PrevFocusedRowHandle = prevFocusedRowHandle; FocusedRowHandle = focusedRowHandle; }
        public int PrevFocusedRowHandle { get; }
        public int FocusedRowHandle { get; }
    }

    public class FocusedColumnChangedEventArgs : EventArgs
    {
        public FocusedColumnChangedEventArgs(GridColumn prevFocusedColumn, GridColumn focusedColumn) { PrevFocusedColumn = prevFocusedColumn; FocusedColumn = focusedColumn; }
        public GridColumn PrevFocusedColumn { get; }
        public GridColumn FocusedColumn { get; }
    }

    /// <summary>Raised for each data cell before it is shown: the colours and font set in Appearance are the cell's.</summary>
    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(int rowHandle, GridColumn column, object cellValue, string displayText) { RowHandle = rowHandle; Column = column; CellValue = cellValue; DisplayText = displayText; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; }
        public string DisplayText { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
    }

    /// <summary>The argument type of a preview-row handler the module declares; preview rows are not shown, so nothing raises one.</summary>
    public class RowObjectCustomDrawEventArgs : EventArgs
    {
        public RowObjectCustomDrawEventArgs(int rowHandle) { RowHandle = rowHandle; }
        public int RowHandle { get; }
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);
    public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
    public delegate void FocusedColumnChangedEventHandler(object sender, FocusedColumnChangedEventArgs e);
    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    public abstract class BaseView : Component, ISupportInitialize
    {
        GridControl grid;
        public string Name { get; set; } = "";
        /// <summary>Designers set both GridControl.MainView and this; either links the two.</summary>
        public GridControl GridControl { get { return grid; } set { if (value != null && value.MainView == null) value.MainView = this; else grid = value; } }
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        /// <summary>
        /// Click is raised only for clicks on a data cell, through the GridControl's
        /// CellMouseClick. The DevExpress view's Click also fires for clicks on headers or empty
        /// space.
        /// </summary>
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
        internal void RaiseDoubleClick() => DoubleClick?.Invoke(this, EventArgs.Empty);
        internal void Attach(GridControl g) { grid = g; OnAttach(); }
        internal abstract void OnAttach();
        internal abstract void Detach();
        internal abstract void Bind();
        public void Focus() => grid?.Grid.Focus();
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public class ViewOptions
    {
        internal event EventHandler Changed;
        protected void Set<T>(ref T field, T value) { field = value; Changed?.Invoke(this, EventArgs.Empty); }
    }

    public class GridOptionsView : ViewOptions
    {
        bool autoWidth = true;
        public bool ColumnAutoWidth { get { return autoWidth; } set { Set(ref autoWidth, value); } }
        /// <summary>
        /// ShowGroupPanel, ShowFooter and ShowFilterPanelMode are stored only, and this stub draws
        /// no group panel, footer or filter panel. DevExpress shows the group panel by default and
        /// shows summaries in a footer when ShowFooter is true.
        /// </summary>
        public bool ShowGroupPanel { get; set; } = true;
        public bool ShowFooter { get; set; }
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
    }

    public class GridOptionsBehavior : ViewOptions
    {
        bool editable = true;
        public bool Editable { get { return editable; } set { Set(ref editable, value); } }
        /// <summary>
        /// Of the EditorShowMode values, only Click is acted on: OnCellMouseClick opens the editor
        /// on a single click. FocusLeaveOnTab is stored only.
        /// </summary>
        public EditorShowMode EditorShowMode { get; set; }
        public bool FocusLeaveOnTab { get; set; }
    }

    /// <summary>
    /// AllowFilter is stored only. This stub puts no filter buttons in the column headers, which
    /// DevExpress shows by default.
    /// </summary>
    public class GridOptionsCustomization { public bool AllowFilter { get; set; } = true; }

    public class GridOptionsNavigation
    {
        /// <summary>
        /// Both options are stored only, so Enter and Tab keep the DataGridView's own behaviour. In
        /// DevExpress, EnterMoveNextColumn makes Enter move focus to the next cell.
        /// </summary>
        public bool EnterMoveNextColumn { get; set; }
        public bool UseTabKey { get; set; } = true;
    }

    /// <summary>
    /// The grid view. Row handle = row index in the bound table's DefaultView. An edited cell is posted (leaving the cell,
    /// PostEditor, UpdateCurrentRow, a check box toggle) through ValidatingEditor: a valid value is stored in the row and
    /// CellValueChanged follows; an invalid one is not stored and keeps the editor open with ErrorText on the cell.
    /// </summary>
    public class GridView : BaseView
    {
        DataGridView dgv;
        DataView data;
        int busy;                 // > 0 while an edit is posted: PostEditor and nested posts do nothing
        bool syncing, suppress;   // changes made here to the DataGridView raise no view events
        int focusedRow = GridControl.InvalidRowHandle, wantRow = -1, validatingRow;
        DataRow focusedDataRow;
        GridColumn focusedColumn, validatingColumn;
        bool validating;
        object editingValue;
        string errorText = "", editStartText;
        DataGridViewCell errorCell;
        TextEdit editorInfo;
        readonly HashSet<Control> hooked = new HashSet<Control>();

        public GridView()
        {
            Columns = new GridColumnCollection(this);
            EventHandler apply = delegate { ApplyOptions(); };
            OptionsView.Changed += apply;
            OptionsBehavior.Changed += apply;
        }

        public GridView(GridControl grid) : this() { GridControl = grid; }

        public GridColumnCollection Columns { get; }
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsCustomization OptionsCustomization { get; } = new GridOptionsCustomization();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();

        public event BaseContainerValidateEditorEventHandler ValidatingEditor;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event FocusedRowChangedEventHandler FocusedRowChanged;
        public event FocusedColumnChangedEventHandler FocusedColumnChanged;
        public event RowCellCustomDrawEventHandler CustomDrawCell;

        // ---- rows and cells ----

        public int RowCount => data == null ? 0 : data.Count;
        public DataRow GetDataRow(int rowHandle) => data != null && rowHandle >= 0 && rowHandle < data.Count ? data[rowHandle].Row : null;
        public object GetRowCellValue(int rowHandle, GridColumn column) => column == null ? null : GetRowCellValue(rowHandle, column.FieldName);
        public object GetFocusedRowCellValue(string fieldName) => GetRowCellValue(FocusedRowHandle, fieldName);
        public object GetFocusedRowCellValue(GridColumn column) => GetRowCellValue(FocusedRowHandle, column);
        public void SetRowCellValue(int rowHandle, GridColumn column, object value) { if (column != null) SetRowCellValue(rowHandle, column.FieldName, value); }
        internal Type FieldType(string field) => data != null && data.Table.Columns.Contains(field) ? data.Table.Columns[field].DataType : typeof(object);

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            DataRow r = GetDataRow(rowHandle);
            return r != null && fieldName != null && r.Table.Columns.Contains(fieldName) ? r[fieldName] : null;
        }

        /// <summary>Stores the value in the row (no validation) and raises CellValueChanged.</summary>
        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            DataRow r = GetDataRow(rowHandle);
            if (r == null || fieldName == null || !r.Table.Columns.Contains(fieldName)) return;
            Store(r, fieldName, value);
            GridColumn c = Columns[fieldName];
            if (c != null) CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, c, r[fieldName]));
        }

        static void Store(DataRow r, string field, object value)
        {
            string s = value as string;
            if (value == null || (s != null && s.Trim().Length == 0 && r.Table.Columns[field].DataType != typeof(string))) value = DBNull.Value;
            r[field] = value;
        }

        public void DeleteRow(int rowHandle)
        {
            DataRow r = GetDataRow(rowHandle);
            if (r == null) return;
            EndEditQuiet();
            // The DataRow is removed from its table outright, so an existing row leaves no Deleted
            // state for GetChanges or an adapter update. DevExpress deletes through the bound
            // DataView, which marks such a row Deleted.
            r.Table.Rows.Remove(r);
        }

        void PopulateColumns()
        {
            syncing = true;
            try
            {
                Columns.Clear();
                if (data != null) foreach (DataColumn c in data.Table.Columns) Columns.Add(new GridColumn { FieldName = c.ColumnName, Name = "col" + c.ColumnName, Visible = true });
            }
            finally { syncing = false; }
            SyncAll();
        }

        // ---- focus ----

        public int FocusedRowHandle
        {
            get
            {
                if (validating) return validatingRow;
                if (dgv?.CurrentCell != null && dgv.CurrentCell.RowIndex < RowCount) return dgv.CurrentCell.RowIndex;
                if (wantRow >= 0 && wantRow < RowCount) return wantRow;
                return RowCount > 0 ? 0 : GridControl.InvalidRowHandle;
            }
            set
            {
                if (value < 0 || value >= RowCount) return;
                wantRow = value;
                MoveTo(value, FocusedColumn);
                CheckFocus();
            }
        }

        public GridColumn FocusedColumn
        {
            get
            {
                if (validating) return validatingColumn;
                GridColumn c = dgv?.CurrentCell == null ? null : ColumnOf(dgv.CurrentCell.ColumnIndex);
                return c ?? (focusedColumn?.View == this ? focusedColumn : Columns.FirstOrDefault(x => x.Visible));
            }
            set
            {
                if (value == null || value.View != this) return;
                if (dgv?.CurrentCell != null) MoveTo(dgv.CurrentCell.RowIndex, value);
                else if (value != focusedColumn)
                {
                    GridColumn prev = focusedColumn;
                    focusedColumn = value;
                    FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prev, value));
                }
                CheckFocus();
            }
        }

        public void MoveNext() { int h = FocusedRowHandle; if (h >= 0 && h + 1 < RowCount) FocusedRowHandle = h + 1; }

        /// <summary>Focus moved by code: the open edit is posted, or dropped when refused, and the cell becomes current.</summary>
        void MoveTo(int row, GridColumn c)
        {
            if (dgv == null || row >= dgv.Rows.Count) return;
            if (c == null || c.DgvColumn == null || !c.Visible) c = Columns.FirstOrDefault(x => x.Visible && x.DgvColumn != null);
            if (c == null || dgv.CurrentCell == dgv.Rows[row].Cells[c.DgvColumn.Index]) return;
            if (!PostEditor()) EndEditQuiet();
            try { dgv.CurrentCell = dgv.Rows[row].Cells[c.DgvColumn.Index]; } catch (InvalidOperationException) { }
        }

        GridColumn ColumnOf(int index) => dgv != null && index >= 0 && index < dgv.Columns.Count ? dgv.Columns[index].Tag as GridColumn : null;

        /// <summary>Raises FocusedRowChanged / FocusedColumnChanged when the focused row (or its data row) or column moved.</summary>
        internal void CheckFocus()
        {
            if (syncing || dgv == null) return;
            int h = FocusedRowHandle, prev = focusedRow;
            DataRow r = GetDataRow(h);
            GridColumn c = dgv.CurrentCell == null ? null : ColumnOf(dgv.CurrentCell.ColumnIndex), prevCol = focusedColumn;
            bool rowChanged = h != focusedRow || r != focusedDataRow;
            focusedRow = h;
            focusedDataRow = r;
            if (c != null) focusedColumn = c;
            if (rowChanged) FocusedRowChanged?.Invoke(this, new FocusedRowChangedEventArgs(prev, h));
            if (c != null && c != prevCol) FocusedColumnChanged?.Invoke(this, new FocusedColumnChangedEventArgs(prevCol, c));
        }

        // ---- editing ----

        public object EditingValue => validating ? editingValue : dgv != null && dgv.IsCurrentCellInEditMode ? EditorValue(dgv.CurrentCell) : null;
        public bool HasColumnErrors { get { DropStaleError(); return errorText.Length > 0; } }
        public bool UpdateCurrentRow() => PostEditor();

        /// <summary>The open cell editor (null when no cell is edited); its ErrorText is the refused value's error.</summary>
        public BaseEdit ActiveEditor
        {
            get
            {
                // Unlike DevExpress, this is not the cell's in-place editor. It is a separate
                // TextEdit whose only meaningful value is ErrorText; its EditValue and Text do not
                // follow the cell.
                if (!validating && (dgv == null || !dgv.IsCurrentCellInEditMode)) return null;
                DropStaleError();
                if (editorInfo == null) editorInfo = new TextEdit();
                editorInfo.ErrorText = errorText;
                return editorInfo;
            }
        }

        /// <summary>Posts the edited cell (validation first) and closes the editor; false when the value was refused.</summary>
        public bool PostEditor()
        {
            if (busy > 0 || dgv == null || !dgv.IsCurrentCellInEditMode) return true;
            DataGridViewCell cell = dgv.CurrentCell;
            GridColumn c = ColumnOf(cell.ColumnIndex);
            if (c != null && IsEditDirty() && !PostCell(cell, c)) return false;
            EndEditQuiet();
            return true;
        }

        public void BestFitColumns()
        {
            if (dgv == null) return;
            foreach (DataGridViewColumn d in dgv.Columns)
            {
                if (!d.Visible) continue;
                int w = Math.Max(20, d.GetPreferredWidth(DataGridViewAutoSizeColumnMode.AllCells, true));
                if (OptionsView.ColumnAutoWidth) d.FillWeight = Math.Min(w, 2000); else d.Width = w;
            }
        }

        bool CanEdit(GridColumn c) => OptionsBehavior.Editable && c.OptionsColumn.AllowEdit && !c.OptionsColumn.ReadOnly && (c.ColumnEdit == null || !c.ColumnEdit.ReadOnly);
        static bool ToBool(object o) => o is CheckState ? (CheckState)o == CheckState.Checked : o is bool && (bool)o;
        object EditorValue(DataGridViewCell cell) => cell is DataGridViewCheckBoxCell ? ToBool(cell.EditedFormattedValue) : dgv.EditingControl != null ? dgv.EditingControl.Text : cell.EditedFormattedValue;

        bool IsEditDirty()
        {
            DataGridViewCell cell = dgv.CurrentCell;
            if (cell is DataGridViewCheckBoxCell) return ToBool(cell.EditedFormattedValue) != ToBool(GetRowCellValue(cell.RowIndex, ColumnOf(cell.ColumnIndex)));
            return dgv.IsCurrentCellDirty || (dgv.EditingControl != null && editStartText != null && dgv.EditingControl.Text != editStartText);
        }

        /// <summary>Posts the edited cell; a check box's new value is announced first by CellValueChanging.</summary>
        bool PostCell(DataGridViewCell cell, GridColumn c)
        {
            object value = EditorValue(cell);
            if (cell is DataGridViewCheckBoxCell)
            {
                busy++;
                // CellValueChanging is raised only for check box cells, at the moment of posting.
                // DevExpress raises it each time the in-place editor's value changes, in any
                // column.
                try { CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(cell.RowIndex, c, value)); }
                finally { busy--; }
            }
            return Post(cell.RowIndex, c, value);
        }

        /// <summary>Validates and stores one edited value: ValidatingEditor, then (stored) CellValueChanged.</summary>
        bool Post(int row, GridColumn c, object value)
        {
            DataRow r = GetDataRow(row);
            if (r == null || !r.Table.Columns.Contains(c.FieldName)) return true;
            busy++;
            try
            {
                var e = new BaseContainerValidateEditorEventArgs(value);
                validating = true; validatingRow = row; validatingColumn = c; editingValue = value;
                try { ValidatingEditor?.Invoke(this, e); }
                finally { validating = false; editingValue = null; }
                if (e.Valid)
                {
                    try { Store(r, c.FieldName, e.Value); }
                    catch (Exception ex) { e.Valid = false; if (string.IsNullOrEmpty(e.ErrorText)) e.ErrorText = ex.Message; }
                }
                // A refused value only sets the cell's ErrorText here. DevExpress then raises
                // InvalidValueException, whose default handling shows a message to the user.
                SetError(row, c, e.Valid ? "" : string.IsNullOrEmpty(e.ErrorText) ? "Invalid value" : e.ErrorText);
                if (e.Valid) CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(row, c, GetRowCellValue(row, c)));
                return e.Valid;
            }
            finally { busy--; }
        }

        void SetError(int row, GridColumn c, string text)
        {
            if (errorCell?.DataGridView != null && errorCell.RowIndex >= 0) errorCell.ErrorText = "";
            errorCell = null;
            errorText = text;
            if (text.Length == 0 || c?.DgvColumn == null || row >= dgv.Rows.Count) return;
            errorCell = dgv.Rows[row].Cells[c.DgvColumn.Index];
            errorCell.ErrorText = text;
        }

        /// <summary>An error belongs to the open editor: once that editor is gone (e.g. Escape) the error is dropped.</summary>
        void DropStaleError()
        {
            if (errorText.Length > 0 && !validating && busy == 0 && (dgv == null || !dgv.IsCurrentCellInEditMode)) SetError(0, null, "");
        }

        /// <summary>Closes the DataGridView's editor without storing (Post stores), then shows the row's values.</summary>
        void EndEditQuiet()
        {
            if (dgv == null || !dgv.IsCurrentCellInEditMode) return;
            int row = dgv.CurrentCell.RowIndex;
            suppress = true;
            try { dgv.CancelEdit(); dgv.EndEdit(); }
            catch (InvalidOperationException) { }
            finally { suppress = false; }
            SetError(row, null, "");
            SyncRow(row);
        }

        // ---- keeping the DataGridView in step ----

        internal override void OnAttach()
        {
            dgv = GridControl.Grid;
            ApplyOptions();
            Bind();
        }

        internal override void Detach()
        {
            if (data != null) data.ListChanged -= OnListChanged;
            data = null;
            dgv = null;
            foreach (GridColumn c in Columns) c.DgvColumn = null;
        }

        internal override void Bind()
        {
            if (dgv == null) return;
            EndEditQuiet();
            if (data != null) data.ListChanged -= OnListChanged;
            data = GridControl.GetDataView();
            if (data != null) data.ListChanged += OnListChanged;
            if (data != null && Columns.Count == 0) PopulateColumns(); else SyncAll();
        }

        void OnListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.ItemChanged && dgv.Rows.Count == RowCount && e.NewIndex >= 0 && e.NewIndex < RowCount) SyncRow(e.NewIndex);
            else SyncAll();
        }

        internal void ColumnsChanged() { if (!syncing) SyncAll(); }
        internal void Invalidate() => dgv?.Invalidate();

        internal void ColumnChanged(GridColumn c, bool structural)
        {
            if (dgv == null || syncing) return;
            if (structural) SyncAll(); else ApplyColumn(c);
        }

        /// <summary>Makes the DataGridView's columns and rows match the view's columns and the bound rows.</summary>
        void SyncAll()
        {
            if (dgv == null) return;
            bool was = syncing;
            syncing = true;
            try
            {
                for (int i = dgv.Columns.Count - 1; i >= 0; i--)
                {
                    GridColumn g = dgv.Columns[i].Tag as GridColumn;
                    if (g != null && g.View == this && g.DgvColumn == dgv.Columns[i] && g.IsCheck == dgv.Columns[i] is DataGridViewCheckBoxColumn) continue;
                    if (g != null && g.DgvColumn == dgv.Columns[i]) g.DgvColumn = null;
                    dgv.Columns.RemoveAt(i);
                }
                foreach (GridColumn c in Columns)
                {
                    if (c.DgvColumn == null)
                    {
                        DataGridViewColumn d = c.IsCheck ? (DataGridViewColumn)new DataGridViewCheckBoxColumn() : new DataGridViewTextBoxColumn();
                        d.ValueType = c.IsCheck ? typeof(bool) : typeof(object);
                        // Columns never sort in this stub. A DevExpress grid sorts by a header
                        // click unless sorting is turned off.
                        d.SortMode = DataGridViewColumnSortMode.NotSortable;
                        d.MinimumWidth = 5;
                        d.Tag = c;
                        dgv.Columns.Add(c.DgvColumn = d);
                    }
                    ApplyColumn(c);
                }
                int n = dgv.Columns.Count == 0 ? 0 : RowCount;
                while (dgv.Rows.Count > n) dgv.Rows.RemoveAt(dgv.Rows.Count - 1);
                if (dgv.Rows.Count < n) dgv.Rows.Add(n - dgv.Rows.Count);
                for (int r = 0; r < n; r++) SyncRow(r);
                if (n > 0 && dgv.CurrentCell == null) MoveTo(Math.Min(Math.Max(focusedRow, 0), n - 1), focusedColumn);
            }
            finally { syncing = was; }
            CheckFocus();
        }

        void SyncRow(int r)
        {
            DataRow row = GetDataRow(r);
            if (row == null || r >= dgv.Rows.Count) return;
            bool was = syncing;
            syncing = true;
            try
            {
                foreach (GridColumn c in Columns)
                {
                    DataGridViewCell cell = c.DgvColumn == null ? null : dgv.Rows[r].Cells[c.DgvColumn.Index];
                    if (cell == null || cell.IsInEditMode) continue;
                    object v = row.Table.Columns.Contains(c.FieldName) ? row[c.FieldName] : null;
                    v = c.IsCheck ? ToBool(v) : (object)Convert.ToString(v);   // text cells hold text: Mono parses edits by the value's type
                    if (!Equals(cell.Value, v)) cell.Value = v;
                }
            }
            finally { syncing = was; }
        }

        void ApplyColumn(GridColumn c)
        {
            DataGridViewColumn d = c.DgvColumn;
            if (d == null) return;
            d.Name = c.FieldName;
            d.HeaderText = c.ToString();
            if (d.Visible != c.Visible) try { d.Visible = c.Visible; } catch (InvalidOperationException) { }
            d.ReadOnly = !CanEdit(c);
            Type t = c.ColumnType;
            if (t.IsPrimitive && t != typeof(bool) || t == typeof(decimal)) d.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
        }

        void ApplyOptions()
        {
            if (dgv == null) return;
            dgv.AutoSizeColumnsMode = OptionsView.ColumnAutoWidth ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
            foreach (GridColumn c in Columns) ApplyColumn(c);
        }

        // ---- DataGridView events (forwarded by the GridControl) ----

        internal void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            GridColumn c = ColumnOf(e.ColumnIndex);
            if (c == null || !CanEdit(c) || e.RowIndex < 0 || e.RowIndex >= RowCount) e.Cancel = true;
            editStartText = null;
        }

        /// <summary>A combo column (ColumnEdit RepositoryItemComboBox) stays free text; its items are offered by AutoComplete.</summary>
        internal void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            TextBox tb = e.Control as TextBox;
            if (tb == null) return;
            editStartText = tb.Text;
            if (hooked.Add(tb)) tb.VisibleChanged += delegate { if (!tb.Visible) DropStaleError(); };
            // Of a column's ColumnEdit, only the combo items and ReadOnly are used. A
            // RepositoryItemTextEdit mask is not applied to the cell editor here, unlike
            // DevExpress, whose in-place editor follows the mask.
            var combo = (dgv.CurrentCell == null ? null : ColumnOf(dgv.CurrentCell.ColumnIndex))?.ColumnEdit as RepositoryItemComboBox;
            if (combo == null) { tb.AutoCompleteMode = AutoCompleteMode.None; return; }
            var src = new AutoCompleteStringCollection();
            foreach (object o in combo.Items) src.Add(Convert.ToString(o));
            tb.AutoCompleteCustomSource = src;
            tb.AutoCompleteSource = AutoCompleteSource.CustomSource;
            tb.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
        }

        internal void OnCellValidating(DataGridViewCellValidatingEventArgs e)
        {
            if (suppress || syncing || busy > 0 || !dgv.IsCurrentCellInEditMode || !IsEditDirty()) return;
            GridColumn c = ColumnOf(e.ColumnIndex);
            if (c != null && !PostCell(dgv.CurrentCell, c)) e.Cancel = true;
        }

        internal void OnCellEndEdit(DataGridViewCellEventArgs e)
        {
            editStartText = null;
            if (suppress) return;
            if (errorText.Length > 0) SetError(0, null, "");
            SyncRow(e.RowIndex);
        }

        /// <summary>A check box toggle is posted at once.</summary>
        internal void OnCheckToggled()
        {
            DataGridViewCell cell = dgv?.CurrentCell;
            GridColumn c = cell is DataGridViewCheckBoxCell ? ColumnOf(cell.ColumnIndex) : null;
            if (suppress || syncing || busy > 0 || c == null || !CanEdit(c) || !IsEditDirty()) return;
            bool ok = PostCell(cell, c);
            suppress = true;
            try { if (dgv.IsCurrentCellInEditMode) { if (ok) dgv.CommitEdit(DataGridViewDataErrorContexts.Commit); else dgv.CancelEdit(); } }
            catch (InvalidOperationException) { }
            finally { suppress = false; }
            SyncRow(cell.RowIndex);
        }

        /// <summary>Shows the cell's display text (DisplayFormat) and applies what CustomDrawCell sets.</summary>
        internal void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            GridColumn c = ColumnOf(e.ColumnIndex);
            if (c == null || e.RowIndex < 0 || e.RowIndex >= RowCount) return;
            object v = GetRowCellValue(e.RowIndex, c);
            string text = c.IsCheck ? null : c.DisplayFormat.GetDisplayText(v);
            if (text != null) { e.Value = text; e.FormattingApplied = true; }
            // DevExpress raises CustomDrawCell while painting and lets the handler draw the cell
            // itself. Here it runs during formatting, so only Appearance and DisplayText take
            // effect, and check columns keep their box.
            if (CustomDrawCell == null) return;
            var a = new RowCellCustomDrawEventArgs(e.RowIndex, c, v, text);
            CustomDrawCell(this, a);
            a.Appearance.ApplyTo(e.CellStyle);
            if (text != null && a.DisplayText != text) e.Value = a.DisplayText;
        }

        internal void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            RaiseClick();
            GridColumn c = ColumnOf(e.ColumnIndex);
            if (dgv != null && OptionsBehavior.EditorShowMode == EditorShowMode.Click && c != null && CanEdit(c) && !c.IsCheck && !dgv.IsCurrentCellInEditMode) dgv.BeginEdit(true);
        }
    }
}
