// Stand-in for the DbLogin sign-in service: its settings (DbLogin.xml beside this library) and the
// state of this program's session. Changes (password, an environment's language) last as long as
// the program runs.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace DbLoginLib
{
    internal static class LoginService
    {
        private static XElement _settings;

        public static bool Connected;
        public static bool SignedIn;
        public static string CurrentEnvironment = string.Empty;
        public static int LastToken;
        /// <summary>
        /// Name of the signed-in user; the first user until another signs in.
        /// </summary>
        public static string UserName;

        public static XElement Settings
        {
            get
            {
                if (_settings == null)
                {
                    string folder = Path.GetDirectoryName(typeof(LoginService).Assembly.Location);
                    _settings = XDocument.Load(Path.Combine(folder, "DbLogin.xml")).Root;
                }
                return _settings;
            }
        }

        public static XElement User
        {
            get { return Settings.Elements("User").FirstOrDefault(u => IsNamed(u, UserName)) ?? Settings.Element("User"); }
        }

        public static string UserValue(string name)
        {
            return (string)User.Attribute(name) ?? string.Empty;
        }

        public static bool IsUser(string userName, string password)
        {
            return Settings.Elements("User").Any(u => IsNamed(u, userName) && password == (string)u.Attribute("password"));
        }

        private static bool IsNamed(XElement user, string userName)
        {
            return string.Equals(userName, (string)user.Attribute("name"), StringComparison.OrdinalIgnoreCase);
        }

        public static XElement Environment(string name)
        {
            return Settings.Elements("Environment").FirstOrDefault(e => string.Equals((string)e.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The environment's server entry for the application and access, null when none.
        /// </summary>
        public static XElement FindServer(string environment, string application, string access)
        {
            XElement env = Environment(environment);
            return env == null ? null : env.Elements("Server").FirstOrDefault(s =>
                string.Equals((string)s.Attribute("application"), application, StringComparison.OrdinalIgnoreCase)
                && string.Equals((string)s.Attribute("access"), access, StringComparison.OrdinalIgnoreCase));
        }
    }
}
