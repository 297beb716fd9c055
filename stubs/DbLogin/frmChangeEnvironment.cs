// Stand-in for the DbLogin client library: its change-environment dialog.
using System.Collections;
using System.Windows.Forms;
using System.Xml.Linq;
using DbLoginLib.Util;

namespace DbLoginLib
{
    /// <summary>
    /// Picks one of the environments that have a server for the application (AppName); a new
    /// pick becomes the session's environment and is raised through changeEnvironment.
    /// </summary>
    public class frmChangeEnvironment : LoginDialog
    {
        private readonly ComboBox _environments = new ComboBox();
        private readonly string _current;

        public event ChangeEnvironment changeEnvironment;

        public frmChangeEnvironment(Hashtable parameters) : base("Change environment", true)
        {
            _current = parameters["CurrEnv"] + string.Empty;
            _environments.DropDownStyle = ComboBoxStyle.DropDownList;
            foreach (XElement env in LoginService.Settings.Elements("Environment"))
            {
                string name = (string)env.Attribute("name");
                if (LoginService.FindServer(name, parameters["AppName"] + string.Empty, "Write") != null)
                {
                    _environments.Items.Add(name);
                }
            }
            _environments.SelectedItem = _current;
            AddRow("User:", Value(parameters["UserName"]));
            AddRow("Default environment:", Value(parameters["DefaultEnv"]));
            AddRow("Environment:", _environments);
        }

        protected override DialogResult Accept()
        {
            string env = _environments.SelectedItem as string;
            if (env == null || env == _current)
            {
                return DialogResult.Cancel;
            }
            LoginService.CurrentEnvironment = env;
            if (changeEnvironment != null)
            {
                changeEnvironment(env);
            }
            return DialogResult.OK;
        }
    }
}
