// Stand-in for the DbLogin client library: the plain layout its dialogs share.
using System.Windows.Forms;

namespace DbLoginLib
{
    /// <summary>
    /// A dialog of labelled rows and OK (and Cancel) buttons. OK closes with the result of
    /// Accept; DialogResult.None keeps the dialog open.
    /// </summary>
    public abstract class LoginDialog : Form
    {
        private readonly TableLayoutPanel _rows = new TableLayoutPanel();
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel();
        protected readonly Label Error = new Label();

        protected LoginDialog(string title, bool withCancel)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _rows.ColumnCount = 2;
            _rows.AutoSize = true;
            _rows.Padding = new Padding(8);
            Controls.Add(_rows);

            Button ok = new Button();
            ok.Text = "OK";
            ok.Click += delegate { DialogResult = Accept(); };
            AcceptButton = ok;
            _buttons.AutoSize = true;
            _buttons.Controls.Add(ok);
            if (withCancel)
            {
                Button cancel = new Button();
                cancel.Text = "Cancel";
                cancel.DialogResult = DialogResult.Cancel;
                CancelButton = cancel;
                _buttons.Controls.Add(cancel);
            }
            Error.AutoSize = true;
            Error.ForeColor = System.Drawing.Color.Red;
        }

        /// <summary>
        /// The error text and the buttons go below the rows the dialog added.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            _rows.Controls.Add(Error);
            _rows.SetColumnSpan(Error, 2);
            _rows.Controls.Add(_buttons);
            _rows.SetColumnSpan(_buttons, 2);
            base.OnLoad(e);
        }

        protected abstract DialogResult Accept();

        protected void AddRow(string caption, Control control)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            control.Width = 220;
            _rows.Controls.Add(label);
            _rows.Controls.Add(control);
        }

        protected static Label Value(object text)
        {
            Label label = new Label();
            label.Text = text + string.Empty;
            label.AutoSize = true;
            return label;
        }

        protected static TextBox Secret()
        {
            TextBox box = new TextBox();
            box.UseSystemPasswordChar = true;
            return box;
        }
    }
}
