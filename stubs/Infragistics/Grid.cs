// Stand-in for the Infragistics UltraGrid control: shows a list, DataTable or UltraDataSource in
// a DataGridView it hosts, keeping the grid object model, selection, editing and events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinDataSource;

namespace Infragistics.Win.UltraWinGrid
{
    public class UltraGrid : Control, ISupportInitialize
    {
        /// <summary>How one column of the source is read and written.</summary>
        internal class Field
        {
            public string Name;
            public Type Type;
            public Func<object, object> Get;
            public Action<object, object> Set;
        }

        private readonly GridView _view;
        private readonly List<UltraGridRow> _shown = new List<UltraGridRow>();
        private readonly Dictionary<UltraGridColumn, string> _filters = new Dictionary<UltraGridColumn, string>();
        private object _dataSource;
        private bool _initializing, _readPending;
        private int _syncing, _readVersion;
        private UltraGridRow _filterRow, _lastActive;
        private UltraGridColumn _sortColumn;
        private bool _sortDescending;
        private char? _pendingChar;
        private Control _editingControl;

        public UltraGrid()
        {
            _view = new GridView(this)
            {
                Dock = DockStyle.Fill,
                VirtualMode = true,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                AllowUserToOrderColumns = true,
                AllowUserToResizeRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                EditMode = DataGridViewEditMode.EditProgrammatically,
                BackgroundColor = SystemColors.Window,
                ShowCellErrors = true,
                ShowRowErrors = true,
                ShowCellToolTips = true
            };
            DisplayLayout = new UltraGridLayout(this);
            Selected = new Selected(this);
            _view.CellValueNeeded += View_CellValueNeeded;
            _view.CellValuePushed += View_CellValuePushed;
            _view.CellFormatting += View_CellFormatting;
            _view.CellClick += View_CellClick;
            _view.CellDoubleClick += View_CellDoubleClick;
            _view.CurrentCellChanged += View_CurrentCellChanged;
            _view.SelectionChanged += View_SelectionChanged;
            _view.EditingControlShowing += View_EditingControlShowing;
            _view.CellEndEdit += View_CellEndEdit;
            _view.ColumnDisplayIndexChanged += (s, e) => ColumnMoved();
            _view.ColumnWidthChanged += (s, e) => { if (MouseButtons != MouseButtons.None) ColumnMoved(); };
            _view.ColumnHeaderMouseClick += View_ColumnHeaderMouseClick;
            // Only MouseDown from the hosted view is passed on, plus key presses through
            // ViewKeyPress. The grid's other mouse and key events don't fire while the view has
            // the pointer or focus, unlike Infragistics.
            _view.MouseDown += (s, e) => OnMouseDown(e);
            Controls.Add(_view);
        }

        public UltraGridLayout DisplayLayout { get; private set; }
        public RowsCollection Rows { get; } = new RowsCollection();
        public Selected Selected { get; private set; }
        public GridKeyActionMappings KeyActionMappings { get; } = new GridKeyActionMappings();

        public event DoubleClickRowEventHandler DoubleClickRow;
        public event AfterSelectChangeEventHandler AfterSelectChange;
        public event AfterColPosChangedEventHandler AfterColPosChanged;
        public event InitializeLayoutEventHandler InitializeLayout;
        public event InitializeRowEventHandler InitializeRow;
        public event BeforeExitEditModeEventHandler BeforeExitEditMode;
        public event BeforeUltraGridPerformActionEventHandler BeforePerformAction;
        public event CellEventHandler CellChange;
        public event ClickCellEventHandler ClickCell;
        public event EventHandler AfterRowActivate;

        /// <summary>A list, an IListSource such as a DataTable, or an UltraDataSource.</summary>
        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                UltraDataSource old = _dataSource as UltraDataSource;
                if (old != null)
                {
                    old.Changed -= DataSource_Changed;
                }
                _dataSource = value;
                UltraDataSource source = value as UltraDataSource;
                if (source != null)
                {
                    source.Changed += DataSource_Changed;
                }
                if (!_initializing)
                {
                    DataBind();
                }
            }
        }

        /// <summary>The row of the active cell, or null.</summary>
        public UltraGridRow ActiveRow => _view.CurrentCell == null ? null : RowAt(_view.CurrentCell.RowIndex);

        public UltraGridCell ActiveCell
        {
            get
            {
                DataGridViewCell current = _view.CurrentCell;
                UltraGridRow row = current == null ? null : RowAt(current.RowIndex);
                return row == null ? null : row.Cells[(UltraGridColumn)_view.Columns[current.ColumnIndex].Tag];
            }
            set
            {
                if (value == null)
                {
                    _view.CurrentCell = null;
                }
                else
                {
                    ActivateRow(value.Row, value.Column);
                }
            }
        }

        /// <summary>Re-reads the data source: columns, rows, then InitializeLayout and InitializeRow.</summary>
        public void DataBind()
        {
            _syncing++;
            try
            {
                if (_view.IsCurrentCellInEditMode)
                {
                    _view.CancelEdit();
                    _view.EndEdit();
                }
                UltraGridBand band = DisplayLayout.Bands[0];
                IList items;
                List<Field> fields = ReadFields(out items);
                foreach (UltraGridColumn column in band.Columns.List)
                {
                    column.Field = null;
                }
                List<UltraGridColumn> added = new List<UltraGridColumn>();
                foreach (Field field in fields)
                {
                    UltraGridColumn column = band.Columns[field.Name];
                    if (column == null)
                    {
                        column = new UltraGridColumn(field.Name) { Band = band };
                        band.Columns.List.Add(column);
                    }
                    column.Field = field;
                }
                Rows.List.Clear();
                foreach (object item in items)
                {
                    Rows.List.Add(new UltraGridRow(this, item, true) { Index = Rows.List.Count });
                }
                ColumnsChanged(false);
                InitializeLayout?.Invoke(this, new InitializeLayoutEventArgs(DisplayLayout));
                foreach (UltraGridRow row in Rows.List)
                {
                    InitializeRow?.Invoke(this, new InitializeRowEventArgs(row));
                }
                if (_sortColumn != null && band.Columns.List.Contains(_sortColumn))
                {
                    SortRows();
                }
                RebuildShown();
            }
            finally
            {
                _syncing--;
            }
        }

        public bool PerformAction(UltraGridAction action, bool shift, bool control)
        {
            BeforeUltraGridPerformActionEventArgs e = new BeforeUltraGridPerformActionEventArgs(action);
            BeforePerformAction?.Invoke(this, e);
            if (e.Cancel)
            {
                return false;
            }
            DataGridViewCell current = _view.CurrentCell;
            if (action == UltraGridAction.BelowCell)
            {
                if (current == null || current.RowIndex + 1 >= _view.RowCount)
                {
                    return false;
                }
                _view.CurrentCell = _view[current.ColumnIndex, current.RowIndex + 1];
                return true;
            }
            // Every action other than BelowCell ends here and only enters edit mode on the active
            // cell; shift and control are ignored. Infragistics carries out each action as named,
            // such as moving, selecting or leaving edit mode.
            if (!CanEdit(ActiveCell) || _view.IsCurrentCellInEditMode)
            {
                return false;
            }
            char? typed = action == UltraGridAction.EnterEditModeWithCharacter ? _pendingChar : null;
            _view.BeginEdit(typed == null);
            TextBox box = _view.EditingControl as TextBox;
            if (typed != null && box != null)
            {
                box.Text = typed.ToString();
                box.SelectionStart = box.Text.Length;
            }
            return true;
        }

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            ApplyLayout();
            if (_dataSource != null)
            {
                DataBind();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            _view.Focus();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UltraDataSource source = _dataSource as UltraDataSource;
            if (source != null && source.Version != _readVersion && !_initializing)
            {
                DataBind();
            }
        }

        private List<Field> ReadFields(out IList items)
        {
            List<Field> fields = new List<Field>();
            UltraDataSource source = _dataSource as UltraDataSource;
            if (source != null)
            {
                _readVersion = source.Version;
                items = new ArrayList();
                foreach (UltraDataRow row in source.Rows)
                {
                    items.Add(row);
                }
                foreach (UltraDataColumn column in source.Band.Columns)
                {
                    string key = column.Key;
                    fields.Add(new Field
                    {
                        Name = key,
                        Type = column.DataType,
                        Get = r => ((UltraDataRow)r).GetCellValue(key),
                        Set = (r, v) => { ((UltraDataRow)r).SetCellValue(key, v); _readVersion = source.Version; }
                    });
                }
                return fields;
            }
            IListSource listSource = _dataSource as IListSource;
            items = listSource != null ? listSource.GetList() : _dataSource as IList ?? new ArrayList();
            ITypedList typed = items as ITypedList;
            Type itemType = items.GetType().GetProperty("Item", new[] { typeof(int) })?.PropertyType;
            PropertyDescriptorCollection properties = typed != null ? typed.GetItemProperties(null)
                : TypeDescriptor.GetProperties(itemType != null && itemType != typeof(object) ? itemType
                    : items.Count > 0 ? items[0].GetType() : typeof(object));
            foreach (PropertyDescriptor property in properties)
            {
                // Lists inside items would be child bands; only band 0 is shown.
                if (property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType))
                {
                    continue;
                }
                PropertyDescriptor p = property;
                fields.Add(new Field
                {
                    Name = p.Name,
                    Type = p.PropertyType,
                    Get = p.GetValue,
                    Set = p.IsReadOnly ? null : (Action<object, object>)p.SetValue
                });
            }
            return fields;
        }

        private void DataSource_Changed(object sender, EventArgs e)
        {
            if (_readPending || !IsHandleCreated)
            {
                return;
            }
            _readPending = true;
            BeginInvoke((MethodInvoker)delegate
            {
                _readPending = false;
                UltraDataSource source = _dataSource as UltraDataSource;
                if (source != null && source.Version != _readVersion)
                {
                    DataBind();
                }
            });
        }

        /// <summary>Makes view columns for new band columns (or all of them when the band changed).</summary>
        internal void ColumnsChanged(bool bandReplaced)
        {
            if (_initializing && !bandReplaced)
            {
                return;
            }
            _syncing++;
            if (bandReplaced)
            {
                _view.Columns.Clear();
            }
            foreach (UltraGridColumn column in DisplayLayout.Bands[0].Columns.List)
            {
                if (column.View == null || column.View.DataGridView != _view)
                {
                    // Every column is a text column here, so a Boolean field shows as text.
                    // Infragistics shows a check box for it.
                    column.View = new DataGridViewTextBoxColumn
                    {
                        Name = column.Key,
                        Tag = column,
                        ValueType = typeof(string),
                        SortMode = DataGridViewColumnSortMode.Programmatic
                    };
                    _view.Columns.Add(column.View);
                    ApplyColumn(column);
                }
            }
            _syncing--;
            ApplyLayout();
        }

        internal void ApplyColumn(UltraGridColumn column)
        {
            DataGridViewColumn view = column.View;
            if (view == null || view.DataGridView != _view)
            {
                return;
            }
            _syncing++;
            view.HeaderText = column.Header.Caption;
            view.Visible = !column.Hidden;
            view.MinimumWidth = Math.Max(2, column.MinWidth);
            if (column.StoredWidth > 0 && view.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
            {
                view.Width = column.StoredWidth;
            }
            int position = column.Header.VisiblePosition;
            if (position != view.DisplayIndex && position >= 0 && position < _view.Columns.Count)
            {
                view.DisplayIndex = position;
            }
            _syncing--;
            ApplyAutoFit();
        }

        /// <summary>Carries the layout and override settings over to the view.</summary>
        internal void ApplyLayout()
        {
            if (_view == null || DisplayLayout == null)
            {
                return;
            }
            _view.RowHeadersVisible = Setting(o => o.RowSelectors) != DefaultableBoolean.False;
            SelectType select = Setting(o => o.SelectTypeRow);
            _view.MultiSelect = select == SelectType.Extended || select == SelectType.Default;
            ApplyAutoFit();
            if ((Setting(o => o.AllowRowFiltering) == DefaultableBoolean.True) != (_shown.Count > 0 && !_shown[0].IsDataRow))
            {
                _filters.Clear();
                RebuildShown();
            }
        }

        private void ApplyAutoFit()
        {
            AutoFitStyle fit = DisplayLayout.AutoFitStyle;
            DataGridViewColumn last = null;
            foreach (DataGridViewColumn view in _view.Columns)
            {
                if (view.Visible && (last == null || view.DisplayIndex > last.DisplayIndex))
                {
                    last = view;
                }
            }
            _syncing++;
            foreach (DataGridViewColumn view in _view.Columns)
            {
                bool fill = fit == AutoFitStyle.ResizeAllColumns || (fit == AutoFitStyle.ExtendLastColumn && view == last);
                if (!fill && view.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
                {
                    // A column that was the last one gives back the width filling gave it.
                    int stored = ((UltraGridColumn)view.Tag).StoredWidth;
                    view.Width = stored > 0 ? stored : 100;
                }
                else if (fill)
                {
                    // Mono shares the width out again only when the mode changes, not when a column is hidden.
                    view.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
                }
                view.AutoSizeMode = fill ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.None;
            }
            _syncing--;
        }

        private T Setting<T>(Func<UltraGridOverride, T> get)
        {
            T band = get(DisplayLayout.Bands[0].Override);
            return Convert.ToInt32(band) != 0 ? band : get(DisplayLayout.Override);
        }

        /// <summary>Lays out the shown rows: the filter row (when filtering is on) and the rows that pass the filters.</summary>
        private void RebuildShown()
        {
            _syncing++;
            if (_view.IsCurrentCellInEditMode)
            {
                _view.EndEdit();
            }
            _shown.Clear();
            if (Setting(o => o.AllowRowFiltering) == DefaultableBoolean.True)
            {
                _shown.Add(_filterRow ?? (_filterRow = new UltraGridRow(this, null, false)));
            }
            foreach (UltraGridRow row in Rows.List)
            {
                bool match = true;
                foreach (KeyValuePair<UltraGridColumn, string> filter in _filters)
                {
                    match &= string.IsNullOrEmpty(filter.Value)
                        || row.Cells[filter.Key].DisplayText.StartsWith(filter.Value, StringComparison.CurrentCultureIgnoreCase);
                }
                if (match)
                {
                    _shown.Add(row);
                }
            }
            _view.RowCount = 0;
            if (_view.Columns.Count > 0)
            {
                _view.RowCount = _shown.Count;
            }
            // Selection and the active cell are dropped on every rebuild, so sorting, filtering or
            // re-reading loses them. Infragistics keeps the active and selected rows across a
            // sort.
            _view.ClearSelection();
            _view.CurrentCell = null;
            _lastActive = null;
            _syncing--;
            _view.Invalidate();
        }

        private void SortRows()
        {
            UltraGridColumn column = _sortColumn;
            List<UltraGridRow> rows = Rows.List;
            Comparison<UltraGridRow> compare = (a, b) =>
            {
                object x = a.Cells[column].Value, y = b.Cells[column].Value;
                int result = x is DBNull || x == null ? (y is DBNull || y == null ? 0 : -1)
                    : y is DBNull || y == null ? 1
                    : x is string ? string.Compare((string)x, Convert.ToString(y), StringComparison.CurrentCultureIgnoreCase)
                    : Comparer.Default.Compare(x, y);
                return _sortDescending ? -result : result;
            };
            // A stable sort keeps rows with equal values in their source order.
            List<UltraGridRow> sorted = new List<UltraGridRow>(rows);
            sorted.Sort((a, b) => compare(a, b) != 0 ? compare(a, b) : a.Index.CompareTo(b.Index));
            rows.Clear();
            rows.AddRange(sorted);
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].Index = i;
            }
            foreach (DataGridViewColumn view in _view.Columns)
            {
                view.HeaderCell.SortGlyphDirection = view.Tag != column ? SortOrder.None
                    : _sortDescending ? SortOrder.Descending : SortOrder.Ascending;
            }
        }

        internal UltraGridRow RowAt(int viewIndex)
        {
            return viewIndex >= 0 && viewIndex < _shown.Count ? _shown[viewIndex] : null;
        }

        internal object RowAtPoint(Point point)
        {
            return RowAt(_view.HitTest(point.X, point.Y).RowIndex);
        }

        private UltraGridCell CellAt(int rowIndex, int columnIndex)
        {
            UltraGridRow row = RowAt(rowIndex);
            return row == null || columnIndex < 0 ? null : row.Cells[(UltraGridColumn)_view.Columns[columnIndex].Tag];
        }

        internal string EditingText(UltraGridCell cell)
        {
            DataGridViewCell current = _view.CurrentCell;
            return _view.IsCurrentCellInEditMode && _view.EditingControl != null && current != null
                && CellAt(current.RowIndex, current.ColumnIndex) == cell ? _view.EditingControl.Text : null;
        }

        private CellClickAction ClickAction(UltraGridColumn column)
        {
            return column.CellClickAction != CellClickAction.Default ? column.CellClickAction : Setting(o => o.CellClickAction);
        }

        private bool CanEdit(UltraGridCell cell)
        {
            if (cell == null || !Enabled)
            {
                return false;
            }
            if (!cell.Row.IsDataRow)
            {
                return true;
            }
            return Setting(o => o.AllowUpdate) != DefaultableBoolean.False
                && cell.Column.CellActivation == Activation.AllowEdit && cell.Row.Activation == Activation.AllowEdit
                && cell.Activation == Activation.AllowEdit && ClickAction(cell.Column) != CellClickAction.RowSelect;
        }

        private static bool IsDisabled(UltraGridCell cell)
        {
            return cell.Row.IsDataRow && (cell.Row.Activation == Activation.Disabled
                || cell.Column.CellActivation == Activation.Disabled || cell.Activation == Activation.Disabled);
        }

        internal bool IsSelected(UltraGridRow row)
        {
            int index = _shown.IndexOf(row);
            return index >= 0 && _view.Rows[index].Selected;
        }

        internal void Select(UltraGridRow row, bool selected)
        {
            int index = _shown.IndexOf(row);
            if (index >= 0)
            {
                _view.Rows[index].Selected = selected;
            }
        }

        internal void ClearSelection()
        {
            _view.ClearSelection();
        }

        internal List<UltraGridRow> SelectedRows()
        {
            List<UltraGridRow> rows = new List<UltraGridRow>();
            foreach (DataGridViewRow view in _view.SelectedRows)
            {
                UltraGridRow row = RowAt(view.Index);
                if (row != null && row.IsDataRow)
                {
                    rows.Add(row);
                }
            }
            rows.Sort((a, b) => _shown.IndexOf(a).CompareTo(_shown.IndexOf(b)));
            return rows;
        }

        /// <summary>Moves the active cell to the row (a disabled row cannot be activated).</summary>
        internal void ActivateRow(UltraGridRow row, UltraGridColumn column)
        {
            int index = _shown.IndexOf(row);
            if (index < 0 || row.Activation == Activation.Disabled)
            {
                return;
            }
            DataGridViewColumn view = column != null && column.View != null && column.View.Visible ? column.View : null;
            foreach (DataGridViewColumn candidate in _view.Columns)
            {
                if (view == null || (column == null && candidate.Visible && candidate.DisplayIndex < view.DisplayIndex))
                {
                    view = candidate.Visible ? candidate : view;
                }
            }
            if (view != null)
            {
                _view.CurrentCell = _view[view.Index, index];
            }
        }

        /// <summary>Key handling ahead of the view: key action mappings, F2, Escape in edit mode, Enter outside it.</summary>
        internal bool ProcessGridKey(Keys keyData)
        {
            UltraGridState state = _view.IsCurrentCellInEditMode ? UltraGridState.InEdit : 0;
            foreach (GridKeyActionMapping mapping in KeyActionMappings)
            {
                if (mapping.Matches(keyData, state))
                {
                    PerformAction(mapping.ActionCode, false, false);
                    return true;
                }
            }
            if (state == 0 && keyData == Keys.F2)
            {
                return PerformAction(UltraGridAction.EnterEditMode, false, false);
            }
            if (state != 0 && keyData == Keys.Escape)
            {
                _view.CancelEdit();
                _view.EndEdit();
                // Raised only after the edit has been cancelled, so nothing a handler does can
                // keep the cell in edit mode.
                BeforeExitEditMode?.Invoke(this, new BeforeExitEditModeEventArgs());
                return true;
            }
            // Enter stays on its row. Escape is a dialog key to the view: taking it here would drop its
            // character, so it is left to go on; the grid's KeyPress reports both.
            return state == 0 && keyData == Keys.Enter;
        }

        internal void ViewKeyPress(KeyPressEventArgs e)
        {
            OnKeyPress(e);
            if (!e.Handled && !char.IsControl(e.KeyChar) && !_view.IsCurrentCellInEditMode && CanEdit(ActiveCell))
            {
                _pendingChar = e.KeyChar;
                PerformAction(UltraGridAction.EnterEditModeWithCharacter, false, false);
                _pendingChar = null;
                e.Handled = true;
            }
        }

        private void View_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            UltraGridCell cell = CellAt(e.RowIndex, e.ColumnIndex);
            if (cell != null)
            {
                string filter;
                e.Value = cell.Row.IsDataRow ? cell.DisplayText : _filters.TryGetValue(cell.Column, out filter) ? filter : null;
            }
        }

        private void View_CellValuePushed(object sender, DataGridViewCellValueEventArgs e)
        {
            UltraGridCell cell = CellAt(e.RowIndex, e.ColumnIndex);
            if (cell == null)
            {
                return;
            }
            if (!cell.Row.IsDataRow)
            {
                _filters[cell.Column] = e.Value as string;
                BeginInvoke((MethodInvoker)RebuildShown);
                return;
            }
            cell.SetValue(e.Value);
        }

        private void View_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            UltraGridCell cell = CellAt(e.RowIndex, e.ColumnIndex);
            if (cell == null)
            {
                return;
            }
            if (!cell.Row.IsDataRow)
            {
                e.CellStyle.BackColor = SystemColors.Info;
                return;
            }
            // Tooltips and data errors are carried to the view cell as it is drawn.
            DataGridViewRow viewRow = _view.Rows[e.RowIndex];
            IDataErrorInfo info = ErrorInfo(cell.Row);
            string error = info != null ? info[cell.Column.Key] ?? string.Empty : string.Empty;
            if (viewRow.Cells[e.ColumnIndex].ErrorText != error)
            {
                viewRow.Cells[e.ColumnIndex].ErrorText = error;
            }
            string rowError = info != null ? info.Error ?? string.Empty : string.Empty;
            if (viewRow.ErrorText != rowError)
            {
                viewRow.ErrorText = rowError;
            }
            if (viewRow.Cells[e.ColumnIndex].ToolTipText != (cell.ToolTipText ?? string.Empty))
            {
                viewRow.Cells[e.ColumnIndex].ToolTipText = cell.ToolTipText ?? string.Empty;
            }
            if (!cell.Row.Appearance.BackColor.IsEmpty)
            {
                e.CellStyle.BackColor = cell.Row.Appearance.BackColor;
            }
            if (IsDisabled(cell))
            {
                e.CellStyle.ForeColor = SystemColors.GrayText;
            }
            HAlign align = cell.Column.CellAppearance.TextHAlign;
            if (align != HAlign.Default)
            {
                e.CellStyle.Alignment = align == HAlign.Right ? DataGridViewContentAlignment.MiddleRight
                    : align == HAlign.Center ? DataGridViewContentAlignment.MiddleCenter : DataGridViewContentAlignment.MiddleLeft;
            }
        }

        /// <summary>The bound item's data errors, when the layout shows them.</summary>
        private IDataErrorInfo ErrorInfo(UltraGridRow row)
        {
            // Only RowsAndCells shows errors here. Infragistics also shows them for RowsOnly and
            // CellsOnly.
            return Setting(o => o.SupportDataErrorInfo) == SupportDataErrorInfo.RowsAndCells ? row.ListObject as IDataErrorInfo : null;
        }

        private void View_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            UltraGridCell cell = CellAt(e.RowIndex, e.ColumnIndex);
            if (cell == null)
            {
                return;
            }
            CellClickAction action = ClickAction(cell.Column);
            if (!_view.IsCurrentCellInEditMode && ActiveCell == cell && CanEdit(cell)
                && (action == CellClickAction.EditAndSelectText || action == CellClickAction.Default || !cell.Row.IsDataRow))
            {
                _view.BeginEdit(true);
            }
            ClickCell?.Invoke(this, new ClickCellEventArgs());
            _view.Invalidate();
        }

        private void View_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            UltraGridRow row = RowAt(e.RowIndex);
            if (row != null && row.IsDataRow)
            {
                DoubleClickRow?.Invoke(this, new DoubleClickRowEventArgs(row));
            }
        }

        private void View_CurrentCellChanged(object sender, EventArgs e)
        {
            UltraGridRow row = ActiveRow;
            if (row != _lastActive && _syncing == 0)
            {
                _lastActive = row;
                if (row != null)
                {
                    AfterRowActivate?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void View_SelectionChanged(object sender, EventArgs e)
        {
            if (_syncing == 0)
            {
                AfterSelectChange?.Invoke(this, new AfterSelectChangeEventArgs());
            }
        }

        private void View_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (_editingControl != null)
            {
                _editingControl.TextChanged -= Editor_TextChanged;
                _editingControl.KeyPress -= Editor_KeyPress;
            }
            _editingControl = e.Control;
            e.Control.TextChanged += Editor_TextChanged;
            e.Control.KeyPress += Editor_KeyPress;
        }

        private void Editor_TextChanged(object sender, EventArgs e)
        {
            if (_syncing == 0 && _view.IsCurrentCellInEditMode && ActiveCell != null && ActiveCell.Row.IsDataRow)
            {
                CellChange?.Invoke(this, new CellEventArgs());
                _view.InvalidateRow(_view.CurrentCell.RowIndex);
            }
        }

        private void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            UltraGridCell cell = ActiveCell;
            string allowed = cell != null && cell.Row.IsDataRow ? cell.InputChars : null;
            if (allowed != null && !char.IsControl(e.KeyChar) && allowed.IndexOf(e.KeyChar) < 0)
            {
                e.Handled = true;
            }
        }

        private void View_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            UltraGridRow row = RowAt(e.RowIndex);
            if (_syncing == 0 && row != null && row.IsDataRow)
            {
                // Raised after the view has already left edit mode, and nothing is read back from
                // the arguments. A handler can't cancel the exit, as Infragistics allows before it
                // happens.
                BeforeExitEditMode?.Invoke(this, new BeforeExitEditModeEventArgs());
                _view.Invalidate();
            }
        }

        /// <summary>A column was moved or resized by the user.</summary>
        private void ColumnMoved()
        {
            if (_syncing == 0)
            {
                AfterColPosChanged?.Invoke(this, new AfterColPosChangedEventArgs());
            }
        }

        private void View_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            HeaderClickAction action = DisplayLayout.Override.HeaderClickAction;
            // A click sorts by this one column only, even under SortMulti, and a repeat click
            // flips the direction. Under SortMulti, Infragistics keeps several sort columns.
            if (e.Button != MouseButtons.Left || (action != HeaderClickAction.SortSingle && action != HeaderClickAction.SortMulti))
            {
                return;
            }
            UltraGridColumn column = (UltraGridColumn)_view.Columns[e.ColumnIndex].Tag;
            _sortDescending = column == _sortColumn && !_sortDescending;
            _sortColumn = column;
            SortRows();
            RebuildShown();
        }

        /// <summary>The hosted view; hands keys and typed characters to the grid first.</summary>
        private sealed class GridView : DataGridView
        {
            private readonly UltraGrid _grid;

            public GridView(UltraGrid grid)
            {
                _grid = grid;
                DoubleBuffered = true;
            }

            /// <summary>Keys while the view itself has focus (not editing).</summary>
            protected override bool ProcessDataGridViewKey(KeyEventArgs e)
            {
                return (!IsCurrentCellInEditMode && _grid.ProcessGridKey(e.KeyData)) || base.ProcessDataGridViewKey(e);
            }

            /// <summary>Keys reaching the cell editor.</summary>
            protected override bool ProcessKeyPreview(ref Message m)
            {
                return ((m.Msg == 0x100 || m.Msg == 0x104) && IsCurrentCellInEditMode && _grid.ProcessGridKey((Keys)(int)m.WParam | ModifierKeys))
                    || base.ProcessKeyPreview(ref m);
            }

            protected override void OnKeyPress(KeyPressEventArgs e)
            {
                _grid.ViewKeyPress(e);
                if (!e.Handled)
                {
                    base.OnKeyPress(e);
                }
            }
        }
    }
}
