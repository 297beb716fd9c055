// Stand-in for the DbLogin client library: its change-language dialog.
using System.Collections;
using System.Windows.Forms;
using System.Xml.Linq;
using DbLoginLib.Util;

namespace DbLoginLib
{
    /// <summary>
    /// Picks the Windows default or a culture of LanguageList ("en-GB,de-DE"); a new pick becomes
    /// the language of the environment (EnvName) and is raised through changeLanguage.
    /// </summary>
    public class frmChangeLanguage : LoginDialog
    {
        private const string WindowsDefault = "(Windows default)";
        private readonly ComboBox _languages = new ComboBox();
        private readonly Hashtable _parameters;

        public event ChangeLanguage changeLanguage;

        public frmChangeLanguage(Hashtable parameters) : base("Change language", true)
        {
            _parameters = parameters;
            _languages.DropDownStyle = ComboBoxStyle.DropDownList;
            _languages.Items.Add(WindowsDefault);
            foreach (string name in (parameters["LanguageList"] + string.Empty).Split(','))
            {
                if (name.Trim().Length > 0)
                {
                    _languages.Items.Add(name.Trim());
                }
            }
            string current = parameters["CurrLanguage"] + string.Empty;
            _languages.SelectedItem = current.Length == 0 ? WindowsDefault : current;
            AddRow("User:", Value(parameters["UserName"]));
            AddRow("Environment:", Value(parameters["EnvName"]));
            AddRow("Default language:", Value(parameters["DefaultLanguage"]));
            AddRow("Language:", _languages);
        }

        protected override DialogResult Accept()
        {
            string language = _languages.SelectedItem as string;
            language = language == WindowsDefault ? string.Empty : language;
            if (language == null || language == _parameters["CurrLanguage"] + string.Empty)
            {
                return DialogResult.Cancel;
            }
            XElement env = LoginService.Environment(_parameters["EnvName"] + string.Empty);
            if (env != null)
            {
                env.SetAttributeValue("language", language);
            }
            if (changeLanguage != null)
            {
                changeLanguage(language);
            }
            return DialogResult.OK;
        }
    }
}
