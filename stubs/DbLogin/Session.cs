// Stand-in for the DbLogin client library: the program's session with the sign-in service. The
// service, its users and the environments are those of DbLogin.xml.
using System;
using System.Windows.Forms;
using System.Xml.Linq;

namespace DbLoginLib
{
    public class Session
    {
        public enum LoginTypes
        {
            Windows,
            AD,
            DbLogin
        }

        /// <summary>
        /// Status texts while signing in.
        /// </summary>
        public event UpdateStatus updateStatus;

        /// <summary>
        /// Language of the caller; the stand-in's dialogs are in English only.
        /// </summary>
        public string CurrLanguage { get; set; }

        public LoginTypes DefaultLoginType
        {
            get { return (LoginTypes)Enum.Parse(typeof(LoginTypes), LoginService.UserValue("loginType"), true); }
        }

        /// <summary>
        /// Connects to the sign-in service; fails with a text unless the name and port are those of
        /// the service in the settings. The client port and options are not used here.
        /// </summary>
        public bool Connect(string serverName, string serverPort, int clientPort, int options, ref string error)
        {
            XElement service = LoginService.Settings;
            if (!string.Equals(serverName, (string)service.Attribute("server"), StringComparison.OrdinalIgnoreCase)
                || (serverPort ?? string.Empty).Trim() != (string)service.Attribute("port"))
            {
                error = string.Format("There is no DbLogin service at {0}:{1}.", serverName, serverPort);
                return false;
            }
            LoginService.Connected = true;
            return true;
        }

        /// <summary>
        /// Signs in and starts in the user's start-up environment. With no user name and single
        /// sign-on the configured user of this machine is taken; otherwise the name and password
        /// are checked, and a missing name is asked for (false with "" when cancelled).
        /// </summary>
        public bool GrantSession(string userName, string password, IWin32Window owner, bool singleSignOn, ref string error)
        {
            if (!LoginService.Connected)
            {
                error = "Not connected to the DbLogin service.";
                return false;
            }
            if (string.IsNullOrEmpty(userName) && singleSignOn)
            {
                userName = LoginService.UserValue("name");
                password = LoginService.UserValue("password");
            }
            else if (string.IsNullOrEmpty(userName))
            {
                using (frmLogon dialog = new frmLogon(userName))
                {
                    if (dialog.ShowDialog(owner) != DialogResult.OK)
                    {
                        error = string.Empty;
                        return false;
                    }
                    userName = dialog.UserName;
                    password = dialog.Password;
                }
            }
            if (!LoginService.IsUser(userName, password))
            {
                error = "Unknown user name or wrong password.";
                return false;
            }
            LoginService.SignedIn = true;
            LoginService.UserName = userName;
            LoginService.CurrentEnvironment = GetStartupEnvironment();
            return true;
        }

        public string GetSID()
        {
            return LoginService.SignedIn ? LoginService.UserValue("sid") : string.Empty;
        }

        public string GetUserName()
        {
            return LoginService.SignedIn ? LoginService.UserValue("name") : string.Empty;
        }

        public string GetCurEvn()
        {
            return LoginService.CurrentEnvironment;
        }

        public string GetStartupEnvironment()
        {
            return LoginService.UserValue("startupEnvironment");
        }

        public string GetCurDefaultEnv()
        {
            return LoginService.UserValue("defaultEnvironment");
        }

        /// <summary>
        /// Culture name of the environment's language, "" (Windows default) when none.
        /// </summary>
        public string GetCurLanguage(string environment)
        {
            XElement env = LoginService.Environment(environment);
            return env == null ? string.Empty : (string)env.Attribute("language") ?? string.Empty;
        }

        public void EndSession()
        {
            LoginService.SignedIn = false;
            LoginService.CurrentEnvironment = string.Empty;
        }

        public bool IsGuestUser()
        {
            return (bool?)LoginService.User.Attribute("guest") ?? false;
        }

        /// <summary>
        /// Asks for user name and password again: 1 when cancelled or the same user signs in
        /// again, 0 with a message when they are wrong, 2 when another user is signed in (then in
        /// that user's start-up environment), -1 with a message without a service connection.
        /// A sign-in sets token to a new session number; the stand-in has no timeout to give.
        /// </summary>
        public int DbLIManualInterventionLogon(string user, IWin32Window owner, ref int token, ref int timeout, ref string message)
        {
            if (!LoginService.Connected)
            {
                message = "Not connected to the DbLogin service.";
                return -1;
            }
            if (updateStatus != null)
            {
                updateStatus("Signing in to DbLogin");
            }
            using (frmLogon dialog = new frmLogon(user))
            {
                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return 1;
                }
                if (!LoginService.IsUser(dialog.UserName, dialog.Password))
                {
                    message = "Unknown user name or wrong password.";
                    return 0;
                }
                bool sameUser = string.Equals(GetUserName(), dialog.UserName, StringComparison.OrdinalIgnoreCase);
                LoginService.SignedIn = true;
                LoginService.UserName = dialog.UserName;
                token = ++LoginService.LastToken;
                if (sameUser)
                {
                    return 1;
                }
                LoginService.CurrentEnvironment = GetStartupEnvironment();
                return 2;
            }
        }
    }
}
