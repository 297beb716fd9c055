using System;
using System.Drawing;
using System.Windows.Forms;

namespace DbArchiveIndexMgr.Presentation
{
    /// <summary>
    /// Dialog with two text entries, by default the archive server's name and port (callers
    /// relabel it for a user name and password). Cancel puts back the values it opened with.
    /// </summary>
    public class SettingsInputForm : Form
    {
        private readonly GroupBox _groupBox = new GroupBox();
        private readonly Label _label1 = new Label();
        private readonly Label _label2 = new Label();
        private readonly TextBox _input1 = new TextBox();
        private readonly TextBox _input2 = new TextBox();
        private readonly Button _ok = new Button();
        private readonly Button _cancel = new Button();
        private string _original1 = string.Empty;
        private string _original2 = string.Empty;
        private bool _okProcess;

        public SettingsInputForm()
        {
            Text = "Server Configuration";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(330, 140);

            _groupBox.Text = "Archive server";
            _groupBox.SetBounds(10, 8, 310, 86);
            _label1.Text = "Server name:";
            _label1.SetBounds(10, 24, 100, 20);
            _input1.SetBounds(115, 22, 180, 20);
            _label2.Text = "Port:";
            _label2.SetBounds(10, 52, 100, 20);
            _input2.SetBounds(115, 50, 180, 20);
            _groupBox.Controls.AddRange(new Control[] { _label1, _input1, _label2, _input2 });

            _ok.Text = "OK";
            _ok.SetBounds(164, 104, 75, 25);
            _ok.Click += new EventHandler(Ok_Click);
            _cancel.Text = "Cancel";
            _cancel.SetBounds(245, 104, 75, 25);
            _cancel.DialogResult = DialogResult.Cancel;
            AcceptButton = _ok;
            CancelButton = _cancel;
            Controls.AddRange(new Control[] { _groupBox, _ok, _cancel });
        }

        /// <summary>
        /// True when the dialog was closed with OK.
        /// </summary>
        public bool OKProcess
        {
            get { return _okProcess; }
        }

        public TextBox Input1
        {
            get { return _input1; }
        }

        public TextBox Input2
        {
            get { return _input2; }
        }

        public string GroupBoxText
        {
            set { _groupBox.Text = value; }
        }

        public string Label1
        {
            set { _label1.Text = value; }
        }

        public string Label2
        {
            set { _label2.Text = value; }
        }

        /// <summary>
        /// Takes the entries' current texts as the values the dialog opens with.
        /// </summary>
        public void SetOriginalInputValue()
        {
            SetOriginalInputValue(_input1.Text, _input2.Text);
        }

        /// <summary>
        /// Fills the entries with the given values and takes them as the values the dialog opens
        /// with.
        /// </summary>
        public void SetOriginalInputValue(string input1, string input2)
        {
            _input1.Text = _original1 = input1;
            _input2.Text = _original2 = input2;
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            _okProcess = true;
            DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (!_okProcess)
            {
                _input1.Text = _original1;
                _input2.Text = _original2;
            }
            base.OnFormClosed(e);
        }
    }
}
