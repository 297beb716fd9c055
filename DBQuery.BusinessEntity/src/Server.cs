using System;

namespace DBQuery.BusinessEntity
{
    /// <summary>
    /// Connection and login details for one server. Handle is 0 until a connection sets it.
    /// </summary>
    public class Server : ZALBEREN.Infrastructure.BusinessEntities.BaseEntity
    {
        private String _serverName = String.Empty;
        /// <summary>
        /// -1 means no port has been given.
        /// </summary>
        private Int32 _serverPort = -1;
        private String _userName = String.Empty;
        private String _password = String.Empty;
        /// <summary>
        /// Handle and Connected start at 0.
        /// </summary>
        private Int32 _hServer;
        private Int32 _connected;

        /*! \brief Default Constructor.
         ****/
        public Server()
        { 

        }

        /*! \overload Constructor
        *  \brief Initializes the server name and port. 
        ****/
        public Server(
            String serverName,
            Int32 serverPort)
        { 
            _serverName = serverName;
            _serverPort = serverPort;
            _hServer = 0;
        }

        /*! \property ServerName
         *  \brief Setter and getter for the _serverName. Server name (String)
         ****/
        public String ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        /*! \property ServerPort
         *  \brief Setter and getter for the _serverPort. Server port (Int32)
         ****/
        public Int32 ServerPort
        {
            get { return _serverPort; }
            set { _serverPort = value; }
        }

        /*! \property UserName
         *  \brief Setter and getter for the _userName. User name (String)
         ****/
        public String UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        /*! \property Password
         *  \brief Setter and getter for the _password. Password (String)
         ****/
        public String Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /*! \property Handle
         *  \brief Setter and getter for the _hServer. Server handle (Int32)
         ****/
        public Int32 Handle
        {
            get { return _hServer; }
            set { _hServer = value; }
        }

        /*! \property Connected
         *  \brief Setter and getter for the _connected. Records the status of the server
         ****/
        public Int32 Connected
        {
            get { return _connected; }
            set { _connected = value; }
        }
    }
}
