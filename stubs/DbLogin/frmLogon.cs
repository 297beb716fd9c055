// Stand-in for the DbLogin client library: its sign-in dialog.
using System.Windows.Forms;

namespace DbLoginLib
{
    internal class frmLogon : LoginDialog
    {
        private readonly TextBox _userName = new TextBox();
        private readonly TextBox _password = Secret();

        public frmLogon(string userName) : base("DbLogin", true)
        {
            _userName.Text = userName;
            AddRow("User name:", _userName);
            AddRow("Password:", _password);
        }

        public string UserName
        {
            get { return _userName.Text.Trim(); }
        }

        public string Password
        {
            get { return _password.Text; }
        }

        protected override DialogResult Accept()
        {
            return DialogResult.OK;
        }
    }
}
