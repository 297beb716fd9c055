// Stand-in for the DbLogin client library: its change-password dialog.
using System.Collections;
using System.Windows.Forms;

namespace DbLoginLib
{
    /// <summary>
    /// Changes the user's password after checking the old one; the new one is typed twice.
    /// </summary>
    public class frmChangePassword : LoginDialog
    {
        private readonly TextBox _old = Secret();
        private readonly TextBox _new = Secret();
        private readonly TextBox _confirm = Secret();

        public frmChangePassword(Hashtable parameters) : base("Change password", true)
        {
            AddRow("User:", Value(parameters["UserName"]));
            AddRow("Old password:", _old);
            AddRow("New password:", _new);
            AddRow("Confirm new password:", _confirm);
        }

        protected override DialogResult Accept()
        {
            if (_old.Text != LoginService.UserValue("password"))
            {
                Error.Text = "The old password is wrong.";
                return DialogResult.None;
            }
            if (_new.Text.Length == 0 || _new.Text != _confirm.Text)
            {
                Error.Text = "The new password is empty or the two entries differ.";
                return DialogResult.None;
            }
            if (_new.Text == _old.Text)
            {
                return DialogResult.Cancel;
            }
            LoginService.User.SetAttributeValue("password", _new.Text);
            return DialogResult.OK;
        }
    }
}
