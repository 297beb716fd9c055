using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DBQuery.BusinessEntity;
using DBQuery.Common;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace DbArchiveIndexMgr.Presentation
{
    /// <summary>
    /// One search row for a field: its caption, the search operation and the value, typed as
    /// text ("low,high" for a range). The full-text field "FTS" has no operation.
    /// </summary>
    public class SearchFieldPanel : UserControl
    {
        /// <summary>
        /// The order here is the order in the drop-down, and index 0 (equals) is the one each panel
        /// starts on.
        /// </summary>
        private static readonly KeyValuePair<int, string>[] Operations =
        {
            new KeyValuePair<int, string>((int)SearchOperations.SO_EQ, ConstantData.EQUALS),
            new KeyValuePair<int, string>((int)SearchOperations.SO_NE, ConstantData.NOT_EQUALS),
            new KeyValuePair<int, string>((int)SearchOperations.SO_LT, ConstantData.LESS),
            new KeyValuePair<int, string>((int)SearchOperations.SO_LE, ConstantData.LESS_OR_EQUALS),
            new KeyValuePair<int, string>((int)SearchOperations.SO_GT, ConstantData.GREATER),
            new KeyValuePair<int, string>((int)SearchOperations.SO_GE, ConstantData.GREATER_OR_EQUALS),
            new KeyValuePair<int, string>((int)SearchOperations.SO_BEGINS, ConstantData.BEGIN),
            new KeyValuePair<int, string>((int)SearchOperations.SO_NOT_BEGINS, ConstantData.NOT_BEGIN),
            new KeyValuePair<int, string>((int)SearchOperations.SO_CONTAINS, ConstantData.CONTAINS),
            new KeyValuePair<int, string>((int)SearchOperations.SO_NOT_CONTAINS, ConstantData.NOT_CONTAINS),
            new KeyValuePair<int, string>((int)SearchOperations.SO_INRANGE, ConstantData.IN_RANGE)
        };

        private readonly Field _field;
        private readonly UltraLabel _label = new UltraLabel();
        private readonly UltraComboEditor _operations;
        private readonly UltraTextEditor _value = new UltraTextEditor();

        public event OnEnterKeyPressed EnterKeyPressed;

        /// <summary>
        /// The full-text field "FTS" gets no operation list, so _operations stays null for it and
        /// every use must check for that.
        /// </summary>
        public SearchFieldPanel(Field field)
        {
            _field = field;
            _label.AutoSize = true;
            _label.Text = field.FieldDisplayName;
            Controls.Add(_label);

            if (field.FieldName != "FTS")
            {
                // Items are the (code, word) pairs: DataValue is the SearchOperations code.
                _operations = new UltraComboEditor();
                _operations.DataSource = new List<KeyValuePair<int, string>>(Operations);
                // "Key" and "Value" are the KeyValuePair property names the binding reads, so they
                // must match those names exactly.
                _operations.ValueMember = "Key";
                _operations.DisplayMember = "Value";
                _operations.SelectedIndex = 0;
                _operations.Width = 120;
                Controls.Add(_operations);
            }

            _value.Width = 150;
            // Only string fields with a positive length are capped. Other types, and a length of
            // 0, leave the editor unlimited.
            if (field.FieldType == (int)FieldTypes.FT_STRING && field.FieldMaxLen > 0)
            {
                _value.MaxLength = field.FieldMaxLen;
            }
            // Enter is handled here, on the value editor, so it works only while the value has
            // focus.
            _value.KeyDown += new KeyEventHandler(Value_KeyDown);
            Controls.Add(_value);
        }

        public Field FieldInfo
        {
            get { return _field; }
        }

        public UltraLabel FieldLabel
        {
            get { return _label; }
        }

        /// <summary>
        /// The operation list; null for the full-text field.
        /// </summary>
        public UltraComboEditor SearchOperationsControl
        {
            get { return _operations; }
        }

        public string SearchValue
        {
            get { return _value.Text; }
            set { _value.Text = value; }
        }

        /// <summary>
        /// Places caption, operation and value side by side and sizes the panel to fit them.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            // The row height is the taller of the value editor and the operation list. The label
            // is then centred on it: a height of 22 and a label of 15 put the label at Padding.Top
            // + 3, since integer division gives 7 / 2 = 3.
            int height = Math.Max(_value.Height, _operations != null ? _operations.Height : 0);
            _label.Location = new Point(Padding.Left, Padding.Top + (height - _label.Height) / 2);
            // 3 pixels between caption, operation and value.
            int x = _label.Right + 3;
            if (_operations != null)
            {
                _operations.SetBounds(x, Padding.Top, _operations.Width, height);
                x = _operations.Right + 3;
            }
            _value.Location = new Point(x, Padding.Top);
            // The panel is sized from its contents, so a wider caption widens the whole panel.
            Size = new Size(_value.Right + Padding.Right, Padding.Top + height + Padding.Bottom);
        }

        private void Value_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && EnterKeyPressed != null)
            {
                // Enter is suppressed only when someone listens. Without a handler it reaches the
                // editor as a normal key press.
                e.SuppressKeyPress = true;
                EnterKeyPressed();
            }
        }
    }
}
