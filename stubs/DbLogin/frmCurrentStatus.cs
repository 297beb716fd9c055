// Stand-in for the DbLogin client library: its current-status dialog.
using System.Collections;
using System.Windows.Forms;

namespace DbLoginLib
{
    /// <summary>
    /// Shows the user, the current and default environment and language.
    /// </summary>
    public class frmCurrentStatus : LoginDialog
    {
        public frmCurrentStatus(Hashtable parameters) : base("Current status", false)
        {
            AddRow("User:", Value(parameters["UserName"]));
            AddRow("Environment:", Value(parameters["CurEnvName"]));
            AddRow("Default environment:", Value(parameters["DefaultEnvName"]));
            AddRow("Language:", Value(parameters["CurrLanguage"]));
            AddRow("Default language:", Value(parameters["DefaultLanguage"]));
        }

        protected override DialogResult Accept()
        {
            return DialogResult.OK;
        }
    }
}
