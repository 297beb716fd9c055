// Stand-in for the shared Infragistics.Win types (appearance, value lists, UI elements, enums)
// that the forms use, on plain Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }
    public enum AutoCompleteMode { Default, Append }
    public enum ButtonDisplayStyle { Default, Never, Always }
    public enum DropDownStyle { Default, DropDownList }
    public enum GradientAlignment { Default, Element }
    public enum GradientStyle { Default, Horizontal, Vertical }
    public enum HAlign { Default, Left, Center, Right }
    public enum HeaderStyle { Default, WindowsXPCommand }
    public enum TextFlowDirection { Horizontal }
    public enum TextTrimming { Default, EllipsisCharacter }
    public enum UIElementBorderStyle { Default, None, Inset, Solid }

    [Flags]
    public enum SpecialKeys { Shift = 1, Ctrl = 2, Alt = 4, All = 7 }

    /// <summary>
    /// Colours and alignment of a grid part; BackColor and TextHAlign are honoured by the grid.
    /// </summary>
    public class Appearance
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public string TextHAlignAsString { get; set; }
        public object Image { get; set; }
        public HAlign TextHAlign { get; set; }
    }

    /// <summary>
    /// Masked editor a grid column may use; ExpectedType is the type the cell value converts to.
    /// </summary>
    public class EditorWithMask
    {
        public Type ExpectedType { get; set; }
    }

    public class TextOrientationInfo
    {
        public TextOrientationInfo(int degrees, TextFlowDirection flowDirection)
        {
        }
    }

    public class Margins
    {
        public int Left { get; set; }
    }

    /// <summary>
    /// A hit-test element: the grid's main element finds the element under a point, whose
    /// context is the grid row there (or null).
    /// </summary>
    public class UIElement
    {
        private readonly Func<Point, object> _hitTest;
        private readonly object _context;

        internal UIElement(Func<Point, object> hitTest, object context)
        {
            _hitTest = hitTest;
            _context = context;
        }

        public UIElement ElementFromPoint(Point point)
        {
            return _hitTest == null ? null : new UIElement(null, _hitTest(point));
        }

        public object GetContext(Type type)
        {
            return _context != null && type.IsInstanceOfType(_context) ? _context : null;
        }
    }

    /// <summary>
    /// One entry of a combo: the value behind it, the text shown and the bound list item.
    /// </summary>
    public class ValueListItem
    {
        internal ValueListItem(object dataValue, string displayText, object listObject)
        {
            DataValue = dataValue;
            DisplayText = displayText;
            ListObject = listObject;
        }

        public object DataValue { get; private set; }
        public object ListObject { get; private set; }
        internal string DisplayText { get; private set; }

        public override string ToString()
        {
            return DisplayText;
        }
    }

    public class ValueList
    {
        internal readonly List<ValueListItem> Items = new List<ValueListItem>();

        public ValueListItem FindByDataValue(object dataValue)
        {
            return Items.Find(i => Equals(i.DataValue, dataValue));
        }
    }

    public class ValueListItemsCollection : IEnumerable
    {
        private readonly Action _changed;

        internal ValueListItemsCollection(Action changed)
        {
            _changed = changed;
        }

        public ValueList ValueList { get; } = new ValueList();

        public ValueListItem Add(object dataValue, string displayText)
        {
            ValueListItem item = new ValueListItem(dataValue, displayText, null);
            Add(item);
            return item;
        }

        internal void Add(ValueListItem item)
        {
            ValueList.Items.Add(item);
            _changed();
        }

        internal void Clear()
        {
            ValueList.Items.Clear();
            _changed();
        }

        public int IndexOf(ValueListItem item)
        {
            return ValueList.Items.IndexOf(item);
        }

        public IEnumerator GetEnumerator()
        {
            return ValueList.Items.GetEnumerator();
        }
    }
}

namespace Infragistics.Win.Layout
{
    /// <summary>
    /// Logical cell of a child in the grid-bag layout: column OriginX, row OriginY.
    /// </summary>
    public class GridBagConstraint
    {
        public int OriginX { get; set; }
        public int OriginY { get; set; }
    }
}

namespace Infragistics.Win.UltraWinMaskedEdit
{
    public enum MaskMode { Raw, IncludeLiterals }
}

namespace Infragistics.Win.AppStyling.Runtime
{
    /// <summary>
    /// Application styling; the forms use no style set, so it changes nothing.
    /// </summary>
    public class InboxControlStyler : Component, ISupportInitialize
    {
        public InboxControlStyler(IContainer container)
        {
            container?.Add(this);
        }

        public void SetStyleSettings(Control control, InboxControlStyleSettings settings)
        {
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class InboxControlStyleSettings
    {
        public InboxControlStyleSettings(string styleSetName, DefaultableBoolean useAppStyling)
        {
        }
    }
}
