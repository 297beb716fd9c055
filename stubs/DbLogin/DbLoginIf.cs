// Stand-in for the DbLogin client library: the server directory of the environments.
using System.Xml.Linq;
using DbLoginLib;

namespace V1Common
{
    public static class DbLoginIf
    {
        /// <summary>
        /// Host of the application's server with this access in the environment, "" when there is
        /// none; port is set to the server's port, or -1 when the settings give none.
        /// </summary>
        public static string FindServer(string environment, string application, string access, ref int port)
        {
            XElement server = LoginService.FindServer(environment, application, access);
            if (server == null)
            {
                return string.Empty;
            }
            port = (int?)server.Attribute("port") ?? -1;
            return (string)server.Attribute("name") ?? string.Empty;
        }
    }
}
