// Stand-in for the Infragistics UltraWinGrid object model (layout, bands, columns, rows, cells,
// selection, key mappings, event arguments and enums) used by the forms' grids.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;
using Infragistics.Win.UltraWinEditors;
using Infragistics.Win.UltraWinMaskedEdit;
using Infragistics.Win.UltraWinSchedule;

namespace Infragistics.Win.UltraWinGrid
{
    /// <summary>
    /// Models the grid's layout as objects that report changes back to the owning UltraGrid.
    /// Setting AutoFitStyle, or RowSelectors, AllowUpdate, AllowRowFiltering, SelectTypeRow or
    /// CellClickAction on a layout or band Override, calls ApplyLayout. Column and header setters
    /// call ApplyColumn through the column's band and layout. Adding bands or columns calls
    /// ColumnsChanged. Rows and cells read and write through the grid: a cell's Value comes from
    /// the bound list item via the column's Field, and the grid, not the row, keeps selection.
    /// </summary>
    public enum Activation { AllowEdit, NoEdit, Disabled }
    public enum AllowAddNew { Default, No }
    public enum AllowMultiCellOperation { Default, None }
    public enum AutoFitStyle { None, ResizeAllColumns, ExtendLastColumn }
    public enum CellClickAction { Default, RowSelect, EditAndSelectText }
    public enum ColumnAutoSizeMode { Default, VisibleRows }
    public enum ColumnSizingArea { Default, EntireColumn }
    public enum ColumnStyle { Default, Double, Integer, Edit }
    public enum FilterUIType { Default, FilterRow }
    public enum HeaderClickAction { Default, Select, SortSingle, SortMulti }
    public enum RowSelectorHeaderStyle { Default, ColumnChooserButton }
    public enum ScrollBounds { ScrollToLastItem, ScrollToFill }
    public enum ScrollStyle { Default, Immediate }
    public enum SelectType { Default, None, Single, Extended }
    public enum ViewStyle { Default, SingleBand }
    public enum ViewStyleBand { Default, OutlookGroupBy }
    public enum UltraGridAction { BelowCell, EnterEditMode, EnterEditModeWithCharacter }
    public enum SiblingRow { Next }
    public enum SupportDataErrorInfo { None, RowsAndCells }

    [Flags]
    public enum UltraGridState { InEdit = 1 }

    public delegate void DoubleClickRowEventHandler(object sender, DoubleClickRowEventArgs e);
    public delegate void AfterSelectChangeEventHandler(object sender, AfterSelectChangeEventArgs e);
    public delegate void AfterColPosChangedEventHandler(object sender, AfterColPosChangedEventArgs e);
    public delegate void InitializeLayoutEventHandler(object sender, InitializeLayoutEventArgs e);
    public delegate void InitializeRowEventHandler(object sender, InitializeRowEventArgs e);
    public delegate void BeforeExitEditModeEventHandler(object sender, BeforeExitEditModeEventArgs e);
    public delegate void BeforeUltraGridPerformActionEventHandler(object sender, BeforeUltraGridPerformActionEventArgs e);
    public delegate void CellEventHandler(object sender, CellEventArgs e);
    public delegate void ClickCellEventHandler(object sender, ClickCellEventArgs e);

    public class DoubleClickRowEventArgs : EventArgs
    {
        internal DoubleClickRowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; private set; }
    }

    /// <summary>
    /// Carries no data in this stub, unlike Infragistics, whose AfterSelectChangeEventArgs tells
    /// through Type what kind of item the selection change was about.
    /// </summary>
    public class AfterSelectChangeEventArgs : EventArgs
    {
    }

    public class AfterColPosChangedEventArgs : EventArgs
    {
    }

    public class InitializeLayoutEventArgs : EventArgs
    {
        internal InitializeLayoutEventArgs(UltraGridLayout layout) { Layout = layout; }
        public UltraGridLayout Layout { get; private set; }
    }

    public class InitializeRowEventArgs : EventArgs
    {
        internal InitializeRowEventArgs(UltraGridRow row) { Row = row; }
        public UltraGridRow Row { get; private set; }
    }

    public class BeforeExitEditModeEventArgs : EventArgs
    {
    }

    public class BeforeUltraGridPerformActionEventArgs : CancelEventArgs
    {
        internal BeforeUltraGridPerformActionEventArgs(UltraGridAction action) { UltraGridAction = action; }
        public UltraGridAction UltraGridAction { get; private set; }
    }

    /// <summary>
    /// Carries no Cell in this stub, unlike Infragistics, whose CellEventArgs gives the cell the
    /// event concerns.
    /// </summary>
    public class CellEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Carries no Cell in this stub, unlike Infragistics, whose ClickCellEventArgs gives the
    /// clicked cell.
    /// </summary>
    public class ClickCellEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Display settings of the grid; Bands[0] always exists, Override settings reach the view.
    /// </summary>
    public class UltraGridLayout
    {
        private AutoFitStyle _autoFitStyle;

        internal UltraGridLayout(UltraGrid grid)
        {
            Grid = grid;
            Override = new UltraGridOverride(grid.ApplyLayout);
            Bands = new BandsCollection(this);
            BandsSerializer = new BandsSerializer(Bands);
            UIElement = new UIElement(grid.RowAtPoint, null);
        }

        internal UltraGrid Grid { get; private set; }
        public BandsCollection Bands { get; private set; }
        public BandsSerializer BandsSerializer { get; private set; }
        public UltraGridOverride Override { get; private set; }
        public UIElement UIElement { get; private set; }
        public GroupByBox GroupByBox { get; } = new GroupByBox();
        public ColScrollRegionsCollection ColScrollRegions { get; } = new ColScrollRegionsCollection();
        public UIElementBorderStyle BorderStyle { get; set; }
        public DefaultableBoolean CaptionVisible { get; set; }
        public int MaxColScrollRegions { get; set; }
        public int MaxRowScrollRegions { get; set; }
        public ScrollBounds ScrollBounds { get; set; }
        public ScrollStyle ScrollStyle { get; set; }
        public ViewStyle ViewStyle { get; set; }
        public ViewStyleBand ViewStyleBand { get; set; }
        public Appearance Appearance { get; set; }

        public AutoFitStyle AutoFitStyle
        {
            get { return _autoFitStyle; }
            set { _autoFitStyle = value; Grid.ApplyLayout(); }
        }
    }

    /// <summary>
    /// Behaviour defaults of a layout or band; the band's setting wins over the layout's.
    /// </summary>
    public class UltraGridOverride
    {
        private readonly Action _changed;
        private DefaultableBoolean _rowSelectors, _allowUpdate, _allowRowFiltering;
        private SelectType _selectTypeRow;
        private CellClickAction _cellClickAction;

        internal UltraGridOverride(Action changed)
        {
            _changed = changed;
        }

        public DefaultableBoolean RowSelectors { get { return _rowSelectors; } set { _rowSelectors = value; _changed(); } }
        public DefaultableBoolean AllowUpdate { get { return _allowUpdate; } set { _allowUpdate = value; _changed(); } }
        public DefaultableBoolean AllowRowFiltering { get { return _allowRowFiltering; } set { _allowRowFiltering = value; _changed(); } }
        public SelectType SelectTypeRow { get { return _selectTypeRow; } set { _selectTypeRow = value; _changed(); } }
        public CellClickAction CellClickAction { get { return _cellClickAction; } set { _cellClickAction = value; _changed(); } }
        public HeaderClickAction HeaderClickAction { get; set; }
        public SupportDataErrorInfo SupportDataErrorInfo { get; set; }
        public SelectType SelectTypeCol { get; set; }
        public SelectType SelectTypeCell { get; set; }
        public Appearance ActiveCellAppearance { get; set; }
        public Appearance ActiveRowAppearance { get; set; }
        public Appearance CardAreaAppearance { get; set; }
        public Appearance CellAppearance { get; set; }
        public Appearance GroupByRowAppearance { get; set; }
        public Appearance HeaderAppearance { get; set; }
        public Appearance TemplateAddRowAppearance { get; set; }
        public Appearance RowAppearance { get; set; }
        public DefaultableBoolean AllowGroupBy { get; set; }
        public DefaultableBoolean AllowDelete { get; set; }
        public AllowAddNew AllowAddNew { get; set; }
        public AllowMultiCellOperation AllowMultiCellOperations { get; set; }
        public UIElementBorderStyle BorderStyleCell { get; set; }
        public UIElementBorderStyle BorderStyleRow { get; set; }
        public int CellPadding { get; set; }
        public ColumnAutoSizeMode ColumnAutoSizeMode { get; set; }
        public ColumnSizingArea ColumnSizingArea { get; set; }
        public HeaderStyle HeaderStyle { get; set; }
        public FilterUIType FilterUIType { get; set; }
        public RowSelectorHeaderStyle RowSelectorHeaderStyle { get; set; }
    }

    public class GroupByBox
    {
        public Appearance Appearance { get; set; }
        public Appearance BandLabelAppearance { get; set; }
        public Appearance PromptAppearance { get; set; }
        public UIElementBorderStyle BorderStyle { get; set; }
        public bool Hidden { get; set; }
    }

    public class ColScrollRegion
    {
        /// <summary>
        /// The extent is ignored here, unlike Infragistics, where it sets the width of the new
        /// column scroll region.
        /// </summary>
        public ColScrollRegion(int extent)
        {
        }
    }

    public class ColScrollRegionsCollection
    {
        private int _count;

        /// <summary>
        /// Keeps no region and only returns a running count, so adding changes nothing on screen,
        /// unlike Infragistics, which adds the region to the grid.
        /// </summary>
        public int Add(ColScrollRegion region)
        {
            return _count++;
        }
    }

    public class BandsCollection
    {
        private readonly UltraGridLayout _layout;
        private UltraGridBand _band;

        internal BandsCollection(UltraGridLayout layout)
        {
            _layout = layout;
        }

        /// <summary>Only band 0 exists (single-band view); it is made on first use.</summary>
        public UltraGridBand this[int index]
        {
            get
            {
                if (index != 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }
                if (_band == null)
                {
                    Set(new UltraGridBand("", -1));
                }
                return _band;
            }
        }

        internal void Set(UltraGridBand band)
        {
            _band = band;
            band.Layout = _layout;
            _layout.Grid.ColumnsChanged(true);
        }
    }

    public class BandsSerializer
    {
        private readonly BandsCollection _bands;

        internal BandsSerializer(BandsCollection bands)
        {
            _bands = bands;
        }

        public void Add(UltraGridBand band)
        {
            _bands.Set(band);
        }
    }

    public class BandHeader
    {
        public TextOrientationInfo TextOrientation { get; set; }
    }

    public class UltraGridBand
    {
        /// <summary>
        /// Key and parentIndex are ignored and the band has no Key, unlike Infragistics, which
        /// keeps the key on the band.
        /// </summary>
        public UltraGridBand(string key, int parentIndex)
        {
            Columns = new ColumnsCollection(this);
            Override = new UltraGridOverride(() => Layout?.Grid.ApplyLayout());
        }

        internal UltraGridLayout Layout { get; set; }
        public ColumnsCollection Columns { get; private set; }
        public UltraGridOverride Override { get; private set; }
        public BandHeader Header { get; } = new BandHeader();
        public bool Expandable { get; set; }
    }

    public class ColumnsCollection : IEnumerable
    {
        private readonly UltraGridBand _band;
        internal readonly List<UltraGridColumn> List = new List<UltraGridColumn>();

        internal ColumnsCollection(UltraGridBand band)
        {
            _band = band;
        }

        /// <summary>
        /// A missing key gives null in this stub, unlike Infragistics, which throws; Exists depends
        /// on this null, and the cells indexer turns it into an ArgumentException.
        /// </summary>
        public UltraGridColumn this[string key] => List.Find(c => string.Equals(c.Key, key, StringComparison.OrdinalIgnoreCase));
        public UltraGridColumn this[int index] => List[index];

        public bool Exists(string key)
        {
            return this[key] != null;
        }

        public UltraGridColumn Add(string key, string caption)
        {
            UltraGridColumn column = new UltraGridColumn(key);
            column.Header.Caption = caption;
            AddRange(new object[] { column });
            return column;
        }

        public void AddRange(object[] columns)
        {
            foreach (UltraGridColumn column in columns)
            {
                column.Band = _band;
                List.Add(column);
            }
            _band.Layout?.Grid.ColumnsChanged(false);
        }

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    public class ColumnHeader
    {
        private readonly UltraGridColumn _column;
        private string _caption;
        private int _visiblePosition;

        internal ColumnHeader(UltraGridColumn column)
        {
            _column = column;
        }

        public string Caption
        {
            get { return _caption ?? _column.Key; }
            set { _caption = value; _column.Apply(); }
        }

        /// <summary>Place of the column among the shown columns, left to right.</summary>
        public int VisiblePosition
        {
            get { return _column.View != null ? _column.View.DisplayIndex : _visiblePosition; }
            set { _visiblePosition = value; _column.Apply(); }
        }
    }

    /// <summary>
    /// A band column: its key names the bound property or data column; the rest is how its cells
    /// show and edit.
    /// </summary>
    public class UltraGridColumn
    {
        private bool _hidden;
        private int _width, _minWidth;

        public UltraGridColumn(string key) : this(key, 0)
        {
        }

        public UltraGridColumn(string key, int index)
        {
            Key = key;
            Header = new ColumnHeader(this);
        }

        internal UltraGridBand Band { get; set; }
        internal DataGridViewColumn View { get; set; }
        internal UltraGrid.Field Field { get; set; }
        internal bool HasPosition { get; private set; }

        public string Key { get; private set; }
        public ColumnHeader Header { get; private set; }
        public Appearance CellAppearance { get; } = new Appearance();
        public Activation CellActivation { get; set; }
        public CellClickAction CellClickAction { get; set; }
        public DefaultableBoolean SupportDataErrorInfo { get; set; }
        public Control EditorControl { get; set; }
        public ColumnStyle Style { get; set; }
        public EditorWithMask Editor { get; set; }
        public MaskMode MaskDisplayMode { get; set; }
        public char PromptChar { get; set; }
        public AutoCompleteMode AutoCompleteMode { get; set; }

        public bool Hidden
        {
            get { return _hidden; }
            set { _hidden = value; Apply(); }
        }

        public int Width
        {
            get { return View != null ? View.Width : _width; }
            set { _width = value; Apply(); }
        }

        public int MinWidth
        {
            get { return _minWidth; }
            set { _minWidth = value; Apply(); }
        }

        internal int StoredWidth => _width;

        internal void Apply()
        {
            Band?.Layout?.Grid.ApplyColumn(this);
        }
    }

    public class RowsCollection : IEnumerable
    {
        internal readonly List<UltraGridRow> List = new List<UltraGridRow>();

        public int Count => List.Count;
        public UltraGridRow this[int index] => List[index];

        public IEnumerator GetEnumerator()
        {
            return List.GetEnumerator();
        }
    }

    /// <summary>
    /// A grid row: a bound list item (data row) or the filter row (no list item).
    /// </summary>
    public class UltraGridRow
    {
        private readonly UltraGrid _grid;
        private Activation _activation;

        internal UltraGridRow(UltraGrid grid, object listObject, bool isDataRow)
        {
            _grid = grid;
            ListObject = listObject;
            IsDataRow = isDataRow;
            Cells = new CellsCollection(this);
        }

        internal UltraGrid Grid => _grid;
        internal int Index { get; set; }
        public object ListObject { get; private set; }
        public bool IsDataRow { get; private set; }
        public CellsCollection Cells { get; private set; }
        public Appearance Appearance { get; } = new Appearance();

        public Activation Activation
        {
            get { return _activation; }
            set { _activation = value; _grid.Invalidate(true); }
        }

        public bool Selected
        {
            get { return _grid.IsSelected(this); }
            set { _grid.Select(this, value); }
        }

        public void Activate()
        {
            _grid.ActivateRow(this, null);
        }

        public bool HasNextSibling()
        {
            return IsDataRow && Index + 1 < _grid.Rows.Count;
        }

        public UltraGridRow GetSibling(SiblingRow sibling)
        {
            return HasNextSibling() ? _grid.Rows[Index + 1] : null;
        }
    }

    public class CellsCollection
    {
        private readonly UltraGridRow _row;
        private readonly Dictionary<UltraGridColumn, UltraGridCell> _cells = new Dictionary<UltraGridColumn, UltraGridCell>();

        internal CellsCollection(UltraGridRow row)
        {
            _row = row;
        }

        public UltraGridCell this[string key] => this[_row.Grid.DisplayLayout.Bands[0].Columns[key]];
        public UltraGridCell this[int index] => this[_row.Grid.DisplayLayout.Bands[0].Columns[index]];

        internal UltraGridCell this[UltraGridColumn column]
        {
            get
            {
                if (column == null)
                {
                    throw new ArgumentException("No such column.");
                }
                UltraGridCell cell;
                if (!_cells.TryGetValue(column, out cell))
                {
                    cell = new UltraGridCell(_row, column);
                    _cells[column] = cell;
                }
                return cell;
            }
        }
    }

    /// <summary>
    /// A cell: Value is the bound value as typed by the source, Text what is shown or being typed.
    /// </summary>
    public class UltraGridCell
    {
        private object _value;

        internal UltraGridCell(UltraGridRow row, UltraGridColumn column)
        {
            Row = row;
            Column = column;
        }

        internal UltraGridRow Row { get; private set; }
        public UltraGridColumn Column { get; private set; }
        public Activation Activation { get; set; }
        public string ToolTipText { get; set; }
        public Control EditorControl { get; set; }
        public ColumnStyle Style { get; set; }

        public object Value
        {
            get
            {
                UltraGrid.Field source = Column.Field;
                return source != null && Row.ListObject != null ? source.Get(Row.ListObject) : _value;
            }
        }

        public string Text => Row.Grid.EditingText(this) ?? DisplayText;

        internal Control Editor => EditorControl ?? (Style == ColumnStyle.Default ? Column.EditorControl : null);

        internal string DisplayText
        {
            get
            {
                object value = Value;
                if (value == null || value is DBNull)
                {
                    return string.Empty;
                }
                if (value is DateTime)
                {
                    DateTime date = (DateTime)value;
                    return Editor is UltraDateTimeEditor ? date.ToLongTimeString()
                        : date.TimeOfDay == TimeSpan.Zero ? date.ToShortDateString() : date.ToString();
                }
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        /// <summary>Characters the cell's editor accepts, or null for any.</summary>
        internal string InputChars
        {
            get
            {
                NumberFormatInfo number = CultureInfo.CurrentCulture.NumberFormat;
                ColumnStyle style = Style != ColumnStyle.Default ? Style : Column.Style;
                Control editor = Editor;
                if (editor is UltraCalendarCombo)
                {
                    return "0123456789" + CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
                }
                if (editor is UltraDateTimeEditor)
                {
                    return "0123456789 AaPpMm" + CultureInfo.CurrentCulture.DateTimeFormat.TimeSeparator;
                }
                if (style == ColumnStyle.Integer)
                {
                    return "0123456789-";
                }
                if (style == ColumnStyle.Double || editor is UltraCurrencyEditor || editor is UltraNumericEditor)
                {
                    return "0123456789-" + number.NumberDecimalSeparator + number.NumberGroupSeparator;
                }
                return null;
            }
        }

        /// <summary>Writes an edited value back to the list item, converted to the bound type.</summary>
        internal void SetValue(object input)
        {
            UltraGrid.Field field = Column.Field;
            if (field == null || Row.ListObject == null)
            {
                _value = input;
                return;
            }
            if (field.Set == null)
            {
                return;
            }
            string text = input is DBNull || input == null ? string.Empty : input as string;
            Type type = Nullable.GetUnderlyingType(field.Type) ?? field.Type;
            object value = input is DBNull ? text : input;
            if (text != null && type != typeof(string) && type != typeof(object))
            {
                if (text.Length == 0)
                {
                    value = Row.ListObject is DataRowView ? (object)DBNull.Value : null;
                }
                else
                {
                    try
                    {
                        value = Convert.ChangeType(text, type, CultureInfo.CurrentCulture);
                    }
                    catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
                    {
                        return;
                    }
                }
            }
            field.Set(Row.ListObject, value);
            (Row.ListObject as IEditableObject)?.EndEdit();
        }
    }

    public class Selected
    {
        internal Selected(UltraGrid grid)
        {
            Rows = new SelectedRowsCollection(grid);
        }

        public SelectedRowsCollection Rows { get; private set; }
    }

    /// <summary>The selected data rows, top to bottom.</summary>
    public class SelectedRowsCollection : IEnumerable
    {
        private readonly UltraGrid _grid;

        internal SelectedRowsCollection(UltraGrid grid)
        {
            _grid = grid;
        }

        public int Count => _grid.SelectedRows().Count;
        public UltraGridRow this[int index] => _grid.SelectedRows()[index];

        public void Clear()
        {
            _grid.ClearSelection();
        }

        public int Add(UltraGridRow row)
        {
            row.Selected = true;
            return _grid.SelectedRows().IndexOf(row);
        }

        public IEnumerator GetEnumerator()
        {
            return _grid.SelectedRows().GetEnumerator();
        }
    }

    /// <summary>
    /// A key that performs a grid action when the grid's state and the modifier keys match.
    /// </summary>
    public class GridKeyActionMapping
    {
        public GridKeyActionMapping(Keys keyCode, UltraGridAction actionCode, UltraGridState stateDisallowed,
            UltraGridState stateRequired, SpecialKeys specialKeysDisallowed, SpecialKeys specialKeysRequired)
        {
            KeyCode = keyCode;
            ActionCode = actionCode;
            StateDisallowed = stateDisallowed;
            StateRequired = stateRequired;
            SpecialKeysDisallowed = specialKeysDisallowed;
            SpecialKeysRequired = specialKeysRequired;
        }

        internal Keys KeyCode { get; private set; }
        internal UltraGridAction ActionCode { get; private set; }
        internal UltraGridState StateDisallowed { get; private set; }
        internal UltraGridState StateRequired { get; private set; }
        internal SpecialKeys SpecialKeysDisallowed { get; private set; }
        internal SpecialKeys SpecialKeysRequired { get; private set; }

        internal bool Matches(Keys keyData, UltraGridState state)
        {
            SpecialKeys special = ((keyData & Keys.Shift) != 0 ? SpecialKeys.Shift : 0)
                | ((keyData & Keys.Control) != 0 ? SpecialKeys.Ctrl : 0)
                | ((keyData & Keys.Alt) != 0 ? SpecialKeys.Alt : 0);
            return (keyData & Keys.KeyCode) == KeyCode
                && (state & StateRequired) == StateRequired && (state & StateDisallowed) == 0
                && (special & SpecialKeysRequired) == SpecialKeysRequired && (special & SpecialKeysDisallowed) == 0;
        }
    }

    public class GridKeyActionMappings : IEnumerable
    {
        private readonly List<GridKeyActionMapping> _mappings = new List<GridKeyActionMapping>();

        public int Add(GridKeyActionMapping mapping)
        {
            _mappings.Add(mapping);
            return _mappings.Count - 1;
        }

        public IEnumerator GetEnumerator()
        {
            return _mappings.GetEnumerator();
        }
    }
}
