// Stand-in for the Infragistics editors (text, date/time, numeric, currency, combo, calendar
// combo) and the status bar, on plain Windows Forms controls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinSchedule.CalendarCombo;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraTextEditor : TextBox, ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    /// <summary>Time/date entry; as a grid editor it marks a column as time of day.</summary>
    public class UltraDateTimeEditor : UltraTextEditor
    {
        public char PromptChar { get; set; }
        public string MaskInput { get; set; }
        /// <summary>
        /// DateTime and Value are only stored here and never reach the shown text. In Infragistics
        /// they are the value the editor shows and edits.
        /// </summary>
        public DateTime DateTime { get; set; }
        public object Value { get; set; }
        /// <summary>
        /// The button styles and SpinWrap are stored only. This editor is a plain text box with no
        /// drop-down or spin buttons, unlike Infragistics.
        /// </summary>
        public ButtonDisplayStyle DropDownButtonDisplayStyle { get; set; }
        public ButtonDisplayStyle SpinButtonDisplayStyle { get; set; }
        public bool SpinWrap { get; set; }
    }

    /// <summary>Number entry; as a grid editor it limits typing to numbers.</summary>
    public class UltraNumericEditor : UltraTextEditor
    {
    }

    /// <summary>Amount entry; as a grid editor it limits typing to decimal numbers.</summary>
    public class UltraCurrencyEditor : UltraTextEditor
    {
        public bool AlwaysInEditMode { get; set; }
        /// <summary>
        /// MaskInput, MaxValue and MinValue are stored only. Nothing masks the text or keeps the
        /// amount within range here, unlike Infragistics.
        /// </summary>
        public string MaskInput { get; set; }
        public decimal MaxValue { get; set; }
        public decimal MinValue { get; set; }
    }

    /// <summary>
    /// A drop-down list of items (data value, text); items come from Items.Add or from a bound
    /// DataSource (ValueMember/DisplayMember), whose list items are the items' ListObject.
    /// ValueChanged is raised only when the selection changes.
    /// </summary>
    public class UltraComboEditor : ComboBox, ISupportInitialize
    {
        private object _dataSource;
        private string _valueMember, _displayMember;
        private int _lastIndex = -1;
        private bool _filling;

        public UltraComboEditor()
        {
            base.DropDownStyle = ComboBoxStyle.DropDownList;
            Items = new ValueListItemsCollection(FillBox);
        }

        public new ValueListItemsCollection Items { get; private set; }
        /// <summary>
        /// Stored only: the box always stays a drop-down list, so free typing is never possible. In
        /// Infragistics, DropDown lets the user type text.
        /// </summary>
        public new DropDownStyle DropDownStyle { get; set; }

        public event EventHandler ValueChanged;

        public new ValueListItem SelectedItem
        {
            get { return base.SelectedItem as ValueListItem; }
            set { base.SelectedItem = value; }
        }

        public new object DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; Bind(); }
        }

        public new string ValueMember
        {
            get { return _valueMember; }
            set { _valueMember = value; Bind(); }
        }

        public new string DisplayMember
        {
            get { return _displayMember; }
            set { _displayMember = value; Bind(); }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (!_filling && SelectedIndex != _lastIndex)
            {
                _lastIndex = SelectedIndex;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Bind()
        {
            IList list = _dataSource is IListSource ? ((IListSource)_dataSource).GetList() : _dataSource as IList;
            _filling = true;
            Items.Clear();
            foreach (object item in list ?? new object[0])
            {
                Items.Add(new ValueListItem(Member(item, _valueMember), Convert.ToString(Member(item, _displayMember)), item));
            }
            _filling = false;
            FillBox();
        }

        private static object Member(object item, string name)
        {
            PropertyDescriptor property = string.IsNullOrEmpty(name) ? null : TypeDescriptor.GetProperties(item).Find(name, true);
            return property != null ? property.GetValue(item) : item;
        }

        /// <summary>Shows the items, keeping the selected one when it is still there.</summary>
        private void FillBox()
        {
            if (_filling)
            {
                return;
            }
            object selected = base.SelectedItem;
            _filling = true;
            BeginUpdate();
            base.Items.Clear();
            foreach (ValueListItem item in Items)
            {
                base.Items.Add(item);
            }
            EndUpdate();
            base.SelectedItem = selected != null && base.Items.Contains(selected) ? selected : null;
            _filling = false;
            OnSelectedIndexChanged(EventArgs.Empty);
        }
    }
}

namespace Infragistics.Win.UltraWinSchedule
{
    /// <summary>Date entry with a drop-down calendar; as a grid editor it marks a column as dates.</summary>
    public class UltraCalendarCombo : DateTimePicker, ISupportInitialize
    {
        public UltraCalendarCombo()
        {
            Format = DateTimePickerFormat.Short;
        }

        public bool AllowMonthPopup { get; set; }
        public bool AutoSelect { get; set; }
        public DateButtonsCollection DateButtons { get; } = new DateButtonsCollection();
        public int NonAutoSizeHeight { get; set; }
        /// <summary>
        /// Stored only: a DateTimePicker always shows a date, so this label never appears.
        /// Infragistics shows it when the value is null.
        /// </summary>
        public string NullDateLabel { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class DateButtonsCollection
    {
        private int _count;

        public int Add(DateButton button)
        {
            // The button is dropped and only a running index is returned, so no date buttons
            // appear. Infragistics shows them on the drop-down calendar.
            return _count++;
        }
    }
}

namespace Infragistics.Win.UltraWinSchedule.CalendarCombo
{
    public class DateButton
    {
    }
}

namespace Infragistics.Win.UltraWinStatusBar
{
    public enum PanelSizingMode { Default, Automatic, Spring }

    /// <summary>A status bar (docked at the bottom) drawing its panels left to right.</summary>
    public class UltraStatusBar : Control
    {
        public UltraStatusBar()
        {
            Panels = new StatusPanelsCollection(this);
            Dock = DockStyle.Bottom;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public StatusPanelsCollection Panels { get; private set; }
        /// <summary>
        /// Stored only: no size grip is drawn whatever its value, unlike Infragistics.
        /// </summary>
        public DefaultableBoolean SizeGripVisible { get; set; }
        protected override Size DefaultSize => new Size(200, 23);

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int[] widths = new int[Panels.List.Count];
            int used = 0, springs = 0;
            for (int i = 0; i < widths.Length; i++)
            {
                UltraStatusPanel panel = Panels.List[i];
                widths[i] = panel.SizingMode == PanelSizingMode.Spring ? 0
                    : panel.SizingMode == PanelSizingMode.Automatic ? TextRenderer.MeasureText(panel.Text ?? "", Font).Width + 8
                    : panel.Width > 0 ? panel.Width : 100;
                widths[i] = Math.Max(widths[i], panel.MinWidth);
                used += widths[i];
                springs += panel.SizingMode == PanelSizingMode.Spring ? 1 : 0;
            }
            int x = 0;
            for (int i = 0; i < widths.Length; i++)
            {
                UltraStatusPanel panel = Panels.List[i];
                int width = panel.SizingMode == PanelSizingMode.Spring ? Math.Max(widths[i], (Width - used) / springs) : widths[i];
                Rectangle bounds = new Rectangle(x, 1, Math.Max(1, width - 2), Height - 2);
                ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.SunkenOuter);
                TextRenderer.DrawText(e.Graphics, panel.Text, Font, Rectangle.Inflate(bounds, -3, 0), ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
                x += width;
            }
        }
    }

    public class StatusPanelsCollection
    {
        private readonly UltraStatusBar _bar;
        internal readonly System.Collections.Generic.List<UltraStatusPanel> List = new System.Collections.Generic.List<UltraStatusPanel>();

        internal StatusPanelsCollection(UltraStatusBar bar)
        {
            _bar = bar;
        }

        public UltraStatusPanel this[int index] => List[index];
        /// <summary>
        /// A key with no panel gives null in this stub, unlike Infragistics, which throws for an
        /// unknown key.
        /// </summary>
        public UltraStatusPanel this[string key] => List.Find(p => p.Key == key);

        public void AddRange(UltraStatusPanel[] panels)
        {
            foreach (UltraStatusPanel panel in panels)
            {
                panel.Bar = _bar;
                List.Add(panel);
            }
            _bar.Invalidate();
        }
    }

    public class UltraStatusPanel
    {
        private string _text;

        internal UltraStatusBar Bar { get; set; }
        public string Key { get; set; }
        public PanelSizingMode SizingMode { get; set; }
        public int MinWidth { get; set; }
        public int Width { get; set; }

        public string Text
        {
            get { return _text; }
            set { _text = value; Bar?.Invalidate(); }
        }
    }
}
