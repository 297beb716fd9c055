/*
 * Starts the archive query client from its command line and handles everything after that. It
 * authenticates through the DbLogin session, finds and connects to an archive server, logs on with
 * the user's SID and loads the session's document types. It then runs the requested query, opens a
 * document type's search screen, or shows the main form. In polling mode a running instance
 * registers a registry slot, and later invocations hand their query to it through that slot,
 * starting a new instance when none answers. Searches are built field by field into a request
 * buffer, and the chosen document goes to the image viewer or is cached and opened by the shell;
 * all state is static and shared by every method.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.IO;
using DBQuery.Common;
using DBQuery.BusinessEntity;
using DBQuery.BusinessLogic;
using ZALBEREN.Infrastructure.Common.MessageBoxEx;
using ZALBEREN.Infrastructure.Common.Exceptions;
using ZALBEREN.Globalization;
using V1Common;

#pragma warning disable 

namespace DbArchiveIndexMgr.Presentation
{
    /// <summary>
    /// Static helper shared by the forms; it holds the one connection handle, session and current
    /// forms of the process and routes command-line, slot, search and view requests through the
    /// business classes.
    /// </summary>
    public class DbQueryViewHelper
    {
        #region "Declarations"

        public delegate void AnnotationCancel();
        public delegate void FindNext(string findText, bool isMatchWholeWord, bool isMatchCase);

        //forms
        internal static ArchiveRetrieveForm retrieveForm = new ArchiveRetrieveForm();
        /// <summary>
        /// Main window; created at start when there are no arguments, otherwise on first need by
        /// TotalDbQueryFunctionality, and used by PollInstanceSlot to run slot requests on its UI
        /// thread.
        /// </summary>
        private static DocumentTypeForm documentForm;
        
        //BLs
        private static ServerBC _serverBC = new ServerBC();        
        private static SessionBC _sessionBC = new SessionBC();
        private static DocumentTypeBC _documentTypeBC = new DocumentTypeBC();
        /// <summary>
        /// Rebuilt for the static _hServer by every ProcessSearch and null before the first one, so
        /// OpenOtherViewerWithDocument, GrabFile and DeleteSearchRow depend on a search having run
        /// in this process.
        /// </summary>
        private static DocumentBC _docBC = null;

        //externals
        public static DbLoginLib.Session m_dblilogon = new DbLoginLib.Session();
        /// <summary>
        /// Registry section of this instance's slot, set by RegisterInstanceSlot; the Request
        /// value, the MsgReceived and QueryInProcess flags and each request's parameter key live
        /// under it.
        /// </summary>
        public static string _slotSession;

        /// <summary>
        /// Version returned by the server after each logon; every connection path overwrites it.
        /// </summary>
        public static int _serverVersionNo = 0;
        /// <summary>
        /// Name and port last resolved by GetServerDetails, ExtractServerPortFromCmdLine or the
        /// non-polling start, which connects to exactly these values.
        /// </summary>
        public static string _serverName;
        public static int _serverPort;
        /// <summary>
        /// Session of the current connection; GrantDbArchiveSession and the non-polling start
        /// replace it with a new object before connecting, so it is non-null after either even when
        /// the connection fails.
        /// </summary>
        public static Session _session;
        /// <summary>
        /// Server entry of the last successful GrantDbArchiveSession logon; SaveSlotServer reads
        /// it, so slot registration needs that logon to have succeeded first.
        /// </summary>
        public static DBQuery.BusinessEntity.Server Server;

        public static string _username;
        /// <summary>
        /// Connection handle of the process, 0 meaning not connected; several helpers call the
        /// business classes with this value rather than with their own server parameter.
        /// </summary>
        public static int _hServer = 0;
        /// <summary>
        /// True while a slot request runs; PollInstanceSlot then leaves new requests pending and
        /// only sets MsgReceived, which is how a sender learns that this instance is busy.
        /// </summary>
        public static bool _queryInProcess = false;
        public static bool _faxInProcess = false;
        public static bool _mailInProcess = false;
        public static bool _printInProcess = false;
        public static bool _tagExportInProcess = false;
        public static bool _saveAsInProcess = false;
        public static bool _pageSetupInProcess = false;
        public static bool _helpAboutInProcess = false;
        public static bool _viewOptionsInProcess = false;
        public static int _searchRowsCount = 0;

        #endregion

        #region "Command Line Processing"

        /// <summary>
        /// With no arguments the main form is created and shown before authentication. DbLogin
        /// authentication must then succeed. After that, the RunAsBackgroundProcess setting (true
        /// when absent) picks either the polling dispatcher or the direct non-polling start.
        /// </summary>
        public static void CheckInitializeParameters(string[] args)
        {
            try
            {
                if (args.Length == 0)
                {
                    documentForm = new DocumentTypeForm();
                    documentForm.Show();
                }

                //in the member project, any instance runs DbLogin to get session.
                if (!DbLIAuthenticationProcess())
                {
                    // Every false result of DbLIAuthenticationProcess except a GrantSession
                    // failure with an empty error text has already shown its own message;
                    // returning here skips the dispatch below.
                    MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("CANNOT_ACCESS_CONFIG"));
                    return;
                }
            }
            catch
            {
                // Only a false result from authentication stops start-up; after an exception this
                // message is shown and control still reaches the mode choice below.
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("ERROR_GETTING_CONFIG"));
            }

            if (SystemUtil.GetSettingBool("DbQueryInst", "RunAsBackgroundProcess", true))
            {
                DbQueryDespatcher(args);
            }
            else
            {//Development
                DbQueryNonPollingMode(args);
            }
        }

        /// <summary>
        /// True only when the DbLogin value under the current user's settings key is exactly the
        /// string "1"; a missing value defaults to "1", and any other text, such as "0" or "yes",
        /// gives false.
        /// </summary>
        private static bool UserDbLogin()
        {
           string usingDbLogin = RegEdit.GetSetting("HKEY_CURRENT_USER\\Software\\Version One\\DbArchiveIndexManager\\Settings", "DbLogin", "1");

           bool val = false;
           if (usingDbLogin == "1")
               val = true;

           return val;
        }

        /// <summary>
        /// Connects the static DbLogin session to the server named in the machine-wide DbLogin
        /// settings and asks it to grant a session; true only when both steps succeed. Exceptions
        /// are shown and also passed to ExceptionHelper.
        /// </summary>
        public static bool DbLIAuthenticationProcess()
        {
            bool connected = false;
            String error = "";

            try
            {
                string serverName = RegEdit.GetSetting("HKEY_LOCAL_MACHINE\\Software\\Version One\\DbLogin", "ServerName", "");
                string serverPort = RegEdit.GetSetting("HKEY_LOCAL_MACHINE\\Software\\Version One\\DbLogin", "ServerPort", "");
                // Both values are required; the port is passed on as text without a numeric check.
                if (string.IsNullOrEmpty(serverName) || string.IsNullOrEmpty(serverPort))
                {

                    MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("SERVER_CONFIG_INCORRECT"), "DbLogin");
                    return false;
                }


                connected = m_dblilogon.Connect(serverName, serverPort, 1543, 0x40000303, ref error);

                if (!connected)
                {
                    MessageBoxEx.ShowErrorMessage(error, "DbLogin Authenticate");
                    return false;
                }

                // GrantSession can fail without an error text, and then false is returned with no
                // message.
                if (!m_dblilogon.GrantSession(string.Empty, string.Empty, null, true, ref error))
                {
                    if (error != "")
                    {
                        MessageBoxEx.ShowErrorMessage(error, "DbLogin Authenticate");
                    }
                    return false;
                }
            }
            catch (Exception init)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("CANNOT_CONNECT_SERVER"), "DbLogin");
                ExceptionHelper.ProcessException(init, "Presentation");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Polling-mode start: resolves the server, then either runs the request in this process or
        /// hands it to another instance through its slot. With no document type the request always
        /// runs here. With one, an instance already serving the same server and account is messaged
        /// first. Its answer decides the next step: if it reports busy, the user may run the query
        /// here; if it does not answer, a new instance is started; if it accepts, nothing more
        /// happens in this process.
        /// </summary>
        private static void DbQueryDespatcher(string[] args)
        {
            DBQuery.BusinessEntity.Server _serverInfo = new DBQuery.BusinessEntity.Server();
            string _docTypeName = string.Empty;
            string _fieldName = string.Empty;

            string _queryString = string.Empty;
            string _slotRegName = string.Empty;

            string _sUniqueLongNo = string.Empty;
            string _busyMessage = string.Empty;
            long uniqueNo = 0;

            int progId = 0;
            bool msgReceived = false;
            List<string> fieldNames = new List<string>();
            List<string> fieldOPs = new List<string>();
            List<string> fieldValues = new List<string>();

            // Each argument with '=' after its first character gets a leading dash before parsing,
            // so "name=value" reaches CommandLineArgs as "-name=value"; the caller's array is
            // changed in place.
            for (int j = 0; j < args.Length; j++)
            {
                if (args[j].IndexOf("=") > 0)
                    args[j] = "-" + args[j];
            }

            CommandLineArgs cmdLineArgs = new CommandLineArgs(args);
            cmdLineArgs.ExtractParamsFromCmd(out _serverInfo, out _docTypeName, out _fieldName, out _queryString);
            // The numbered criteria are collected here, while the single field/query pair stays
            // separate and is merged with operator "EQ" only where the query finally runs.
            GetQueryParametersCollection(cmdLineArgs, ref fieldNames, ref fieldOPs, ref fieldValues);

            // GetServerDetails replaces any server name and port taken from the command line with
            // the ones found through DbLogin.
            if (!GetServerDetails(ref _serverInfo))
            {
                return;
            }            

            if (string.IsNullOrEmpty(_docTypeName))
            {
                _hServer = GrantDbArchiveSession(_serverInfo);
                if (_hServer == 0)
                {
                    // GrantDbArchiveSession created a fresh _session before it failed, so the
                    // document type list can be reset here before the main form opens without a
                    // server.
                    _session.DocumentTypes = new DocumentTypes();
                    TotalDbQueryFunctionality();
                    return;
                }
                // With no document type PerformSpecifiedQuery ends in TotalDbQueryFunctionality,
                // so this path shows the main form with the new connection.
                PerformSpecifiedQuery(cmdLineArgs);
                return;
            }

            // Slot of a registered instance serving the same server and account, if any; it names
            // the registry section used for the hand-over below.
            _slotRegName = _serverBC.ServerAccountInstanceExists(_serverInfo);

            // A program id recorded for that slot means another instance may be running, so it is
            // sent the request before anything is opened here.
            if (_serverBC.GetDbQueryProgID(out progId, _slotRegName))
            {
                // The request number is the sum of the values GetDirectDate and GetDirectTime give
                // for now. Its hex text names the registry key holding the parameters, while the
                // number itself is sent, and PollInstanceSlot turns it back into the same hex
                // text: 255 would be sent and "FF" would name the key.
                uniqueNo = _serverBC.GetDirectDate(DateTime.Now) + _serverBC.GetDirectTime(DateTime.Now);
                _sUniqueLongNo = uniqueNo.ToString("X");

                _serverBC.SaveParams(_sUniqueLongNo, _slotRegName, _serverInfo, _docTypeName, _fieldName, _queryString);
                _serverBC.SaveFieldSearchParams(_sUniqueLongNo, _slotRegName, fieldNames, fieldOPs, fieldValues);
                // MsgReceived is cleared before sending so that only an answer to this request can
                // set it; it is read back right after SendMessageDbQ.
                SystemUtil.SaveSetting(_slotRegName, "MsgReceived", "False");
                _serverBC.SendMessageDbQ(progId, uniqueNo);

                msgReceived = SystemUtil.GetSettingBool(_slotRegName, "MsgReceived", false);
                if (msgReceived)
                {
                    // A non-empty text from TargetInstanceBusy lets the user run the query in this
                    // process instead; an empty text means the target took the request and this
                    // process has nothing more to do.
                    _busyMessage = _serverBC.TargetInstanceBusy(_slotRegName);
                    if (!string.IsNullOrEmpty(_busyMessage))
                    {
                        _busyMessage = string.Format(MessageFactory.GetString("BusyMessage_Format"), _busyMessage);
                        if (DialogResult.Yes == MessageBoxEx.ShowYesNoConfirmation(_busyMessage))
                        {
                            _hServer = GrantDbArchiveSession(_serverInfo);
                            if (_hServer == 0)
                            {
                                return;
                            }
                            PerformSpecifiedQuery(cmdLineArgs);
                        }
                    }
                }
                else
                {
                    // No answer: this process connects, starts a fresh instance and posts the
                    // request to it, then returns.
                    _hServer = GrantDbArchiveSession(_serverInfo);
                    if (_hServer == 0)
                    {
                        return;
                    }
                    CreateNewDbQueryInstance(uniqueNo, _serverInfo, _docTypeName, _fieldName, _queryString, fieldNames, fieldOPs, fieldValues, string.Empty);
                }
            }
            else
            {
                // No instance is recorded: this process connects first and then looks for a slot
                // again before starting a new instance.
                _hServer = GrantDbArchiveSession(_serverInfo);
                if (_hServer == 0)
                {
                    return;
                }

                uniqueNo = _serverBC.GetDirectDate(DateTime.Now) + _serverBC.GetDirectTime(DateTime.Now);
                _sUniqueLongNo = uniqueNo.ToString("X");

                _slotRegName = _serverBC.ServerAccountInstanceExists(_serverInfo);
                // A slot found now means another instance serves this server and account, so the
                // new connection is logged off and closed and no instance is started.
                if (!string.IsNullOrEmpty(_slotRegName))
                {
                    _serverBC.DbCSLogoff(_hServer);
                    _serverBC.DbCSDisconnect(_hServer);
                    _hServer = 0;
                    return;
                }

                CreateNewDbQueryInstance(uniqueNo, _serverInfo, _docTypeName, _fieldName, _queryString, fieldNames, fieldOPs, fieldValues, string.Empty);
            }
        }

        /// <summary>
        /// Parses the arguments like DbQueryDespatcher and resolves the server. With no document
        /// type it connects and refreshes the existing main form through
        /// TotalDbQueryFunctionalityNew instead of starting a message loop.
        /// </summary>
        public static void DbQueryDespatcherNew(string[] args)
        {
            DBQuery.BusinessEntity.Server _serverInfo = new DBQuery.BusinessEntity.Server();
            string _docTypeName = string.Empty;
            string _fieldName = string.Empty;

            string _queryString = string.Empty;

            List<string> fieldNames = new List<string>();
            List<string> fieldOPs = new List<string>();
            List<string> fieldValues = new List<string>();

            for (int j = 0; j < args.Length; j++)
            {
                if (args[j].IndexOf("=") > 0)
                    args[j] = "-" + args[j];
            }

            CommandLineArgs cmdLineArgs = new CommandLineArgs(args);
            cmdLineArgs.ExtractParamsFromCmd(out _serverInfo, out _docTypeName, out _fieldName, out _queryString);
            GetQueryParametersCollection(cmdLineArgs, ref fieldNames, ref fieldOPs, ref fieldValues);

            if (!GetServerDetails(ref _serverInfo))
            {
                return;
            }
          
            if (string.IsNullOrEmpty(_docTypeName))
            {
                _hServer = GrantDbArchiveSession(_serverInfo);
                if (_hServer == 0)
                {
                    _session.DocumentTypes = new DocumentTypes();
                    TotalDbQueryFunctionalityNew();
                    return;
                }                
                PerformSpecifiedQueryNew(cmdLineArgs); 
            }
        }

        /// <summary>
        /// Direct start, used when RunAsBackgroundProcess is false. It takes the server and port
        /// from the command line or the stored default, asking the user when no server has been
        /// stored, then connects and logs on with the DbLogin SID. After that it runs the
        /// command-line query. Because TotalDbQueryFunctionality blocks in Application.Run, the
        /// default-server update at the end runs only after the main window has closed on those
        /// paths.
        /// </summary>
        private static void DbQueryNonPollingMode(string[] args)
        {            
            try
            {
                string connected = string.Empty;

                string _username = string.Empty;
                string _password = string.Empty;

                string serverName = string.Empty;
                int serverPort = 0;

                int fail = 0;
                int sessionToken = 0;
                bool useDefaultServer = false;
                bool checkPassword = false;
                bool checkIsWinNTSecurity = false;

                DBQuery.BusinessEntity.Server _serverInfo = new DBQuery.BusinessEntity.Server();
                CommandLineArgs cmdLineArgs = new CommandLineArgs(args);

                _serverBC.SaveDbQueryPath(Application.StartupPath);

                _session = new Session();

                //Extract the command line params

                if (!ExtractServerPortFromCmdLine(cmdLineArgs, ref serverName, ref serverPort))
                {
                    return;
                }

                //get the last server connected
                connected = SystemUtil.GetSettingString("Default Server", "Connected", "0");
                // A Connected value of 0, also the default when missing, means no server has been
                // stored yet; the name and port typed into SettingsInputForm then replace the
                // command-line values.
                if (!string.IsNullOrEmpty(connected) && connected.ToInt32() == 0)
                {
                    if (!AcceptFirstConnection(ref _serverInfo))
                    {
                        return;
                    }
                    serverName = _serverInfo.ServerName;
                    serverPort = _serverInfo.ServerPort;
                }
                else
                {
                    // Here _serverInfo is the stored default, but the name and port used below
                    // stay those from ExtractServerPortFromCmdLine, which fall back to the default
                    // only where nothing was given.
                    _serverInfo = _serverBC.GetDefaultServer();
                }
                // The server and port of -S/-O, else of the default server.
                _serverName = serverName;
                _serverPort = serverPort;

                //A cu User needs to be autenticated before being sent to DBQuery:
                if (!string.IsNullOrEmpty(cmdLineArgs["-U"]))
                {
                    // -U with -P sets checkPassword; -U without -P sets checkIsWinNTSecurity;
                    // without -U neither is set and the user name and password are cleared before
                    // logon.
                    _username = cmdLineArgs["-U"];
                    if (!string.IsNullOrEmpty(cmdLineArgs["-P"]))
                    {
                        _password = cmdLineArgs["-P"];
                        checkPassword = true;
                    }                        
                    else
                    {
                        checkIsWinNTSecurity = true;
                    }
                }

                // With no server name no connection is tried, so _hServer keeps its previous value
                // and the connection warning below follows as well.
                if (string.IsNullOrEmpty(_serverName))
                {
                    MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("ServerName_Illegal"));
                }
                else
                {
                    _serverInfo.ServerName = _serverName;
                    _serverInfo.ServerPort = _serverPort;

                    _hServer = _serverBC.DbCSConnect(_serverInfo);
                }

                // Without a connection the main form still opens, with an empty document type
                // list.
                if (_hServer == 0)
                {
                    MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("Unable_Connect_Server"));
                    _session.DocumentTypes = new DocumentTypes();
                    TotalDbQueryFunctionality();
                }
                else
                {
                    _session.DocumentTypes = new DocumentTypes();
                    //simple user autenticatioN
                    if (!checkPassword)
                    {
                        // Both routes log on with the SID from DbLogin; -U and -P only choose the
                        // route and what user name is stored in the session.
                        if (!checkIsWinNTSecurity)
                        {
                            _username = string.Empty;
                            _password = string.Empty;
                        }

                        // A failed logon closes the connection and still opens the main form, now
                        // without a connection.
                        if (!UserSIDLogin(_hServer, m_dblilogon.GetSID(), ref sessionToken))
                        {
                            _serverBC.DbCSDisconnect(_hServer);
                            _hServer = 0;
                            TotalDbQueryFunctionality();
                        }
                        else
                        {
                            _serverVersionNo = ServerVersionIdentify(_hServer);

                            _session.Username = _username;
                            _session.Token = sessionToken;

                            GetServerDocumentTypes(_hServer);
                            PerformSpecifiedQuery(cmdLineArgs);
                        }
                    }
                    ////complex autenticatioN
                    else
                    {
                        // Direct logon first; when its status is not valid UserSIDLogin tries once
                        // more, so a failing user can see two status messages.
                        sessionToken = _serverBC.DbCSSIDLogon(_hServer, m_dblilogon.GetSID(), ref fail);

                        if (!ValidLoginStatus(fail))
                        {
                            if (!UserSIDLogin(_hServer, m_dblilogon.GetSID(), ref sessionToken))
                            {
                                _serverBC.DbCSDisconnect(_hServer);
                                _hServer = 0;
                                TotalDbQueryFunctionality();
                            }
                            else
                            {
                                _serverVersionNo = ServerVersionIdentify(_hServer);

                                _session.Username = _username;
                                _session.Token = sessionToken;

                                GetServerDocumentTypes(_hServer);
                                PerformSpecifiedQuery(cmdLineArgs);
                            }
                        }
                        else
                        {
                            _serverVersionNo = ServerVersionIdentify(_hServer);

                            _session.Username = _username;
                            _session.Token = sessionToken;

                            GetServerDocumentTypes(_hServer);
                            PerformSpecifiedQuery(cmdLineArgs);
                        }
                    }
                }

                //save the defualt server information when is not saved.
                if (!useDefaultServer)
                {
                    // The name and port used for this start are written back as the default with
                    // Connected = 1, so the next start skips the first-connection dialog; this
                    // also runs when the connection failed.
                    _serverInfo.ServerName = _serverName;
                    _serverInfo.ServerPort = _serverPort;
                    _serverInfo.Connected = 1;
                    _serverBC.UpdateDefault(_serverInfo);
                }
            }
            catch (Exception genException)
            {
                // Any exception ends the start with only its message box.
                MessageBoxEx.ShowErrorMessage(genException.Message);
            }
        }

        /// <summary>
        /// Connects to the given server and logs on with the DbLogin SID, returning the connection
        /// handle or 0. On a valid logon it stores the server as default with the DbLogin user name
        /// and Connected = 1, keeps it in the static Server and loads the session's document types.
        /// On an invalid one it closes the connection. The handle goes only to the caller, which
        /// assigns the static _hServer.
        /// </summary>
        private static int GrantDbArchiveSession(DBQuery.BusinessEntity.Server server) 
        {
            int _hServer;
            string username = string.Empty;
            int _token;

            _session = new Session();

            _hServer = _serverBC.DbCSConnect(server);
            if (_hServer == 0)
            {
                MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("Unable_Connect_Server"));
                return 0;
            }

            int fail = 0;
            string sid = m_dblilogon.GetSID();

            _token = DBCSArchiveLib.DbCSSIDLogon(_hServer, sid, ref fail);

            // The version is read before the logon status is checked, so it changes even when the
            // logon then fails.
            _serverVersionNo = ServerVersionIdentify(_hServer);

            // The session's user name stays empty; the DbLogin user name goes only into the stored
            // server entry.
            _session.Username = username;            
            _session.Token = _token;

            if (ValidLoginStatus(fail))
            {
                server.UserName = m_dblilogon.GetUserName();
                server.Connected = 1;
                _serverBC.UpdateDefault(server);
                _session.DocumentTypes = new DocumentTypes();
                Server = server;
                GetServerDocumentTypes(_hServer);
            }
            else
            {
                _serverBC.DbCSDisconnect(_hServer);
                return 0;
            }

            return _hServer;
        }
        #endregion

        #region "View Dialog Controls"

        /// <summary>
        /// Accept Server Name and Port number
        /// </summary>
        /// <param name="server"></param>
        /// <returns></returns>
        public static bool AcceptFirstConnection(ref DBQuery.BusinessEntity.Server server)
        {
            // The dialog is prefilled from the stored default only when that default was connected
            // before; see SetSettingInputDialog.
            SettingsInputForm form = new SettingsInputForm();

            SetSettingInputDialog(form);

            form.ShowDialog();
            
            // Cancel returns false and leaves server unchanged.
            if (!form.OKProcess)
            {
                return false;
            }

            // The name is taken as typed, even empty, and callers check it; a non-numeric port
            // such as "80a" rejects the input, but the name has already been written into server.
            server.ServerName = form.Input1.Text;

            if (form.Input2.Text.IsNumeric())
                server.ServerPort = form.Input2.Text.ToInt32();
            else
            {
                MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("ServerPort_Illegal"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Logs on with the given SID and writes token only on a valid status. On failure
        /// ValidLoginStatus has shown why, the server session is logged off and token keeps its old
        /// value.
        /// </summary>
        public static bool UserSIDLogin(int server, string sid, ref int token)
        {
            int tempToken = 0;
            int fail = -1;

            tempToken = _serverBC.DbCSSIDLogon(server, sid, ref fail);

            if (!ValidLoginStatus(fail))
            {
                _serverBC.DbCSLogoff(server);
                return false;
            }            
            
            token = tempToken;
            return true;
        }

        /// <summary>
        /// Asks the server for its version; the logon paths store it in _serverVersionNo.
        /// </summary>
        public static int ServerVersionIdentify(int server)
        {
            return _serverBC.DbCSServerVersion(server);
        }

        /// <summary>
        /// Follows link linkIdx of the selected type. The linked type's fields are loaded and a
        /// copy is made with a LinkId one higher than the source type's. The copy's destination
        /// field then queries the selected document's source value: a link from field 2 to field 0
        /// copies FieldValues[2] into Fields[0].Query. A type without links warns; linkIdx -1
        /// returns silently.
        /// </summary>
        public static void ProcessLinks(int server, int linkIdx, DocumentType selectedDocumentType, Document selectedDocument)
        {
            Link _link = null;
            DocumentType _linkedDoc = null;
            Field _destField = null;

            string _slinkTo;

            if (selectedDocumentType.Links.Count == 0)
            {
                MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("No_Link_Detected"));
                return;
            }

            if (linkIdx == -1)
            {
                return;
            }

            _link = selectedDocumentType.Links[linkIdx];

            _linkedDoc = _documentTypeBC.GetLinkDocTypeFields(server, _session.DocumentTypes, _link);
            // The value is read before the null check below, so SourceFieldNo must index
            // FieldValues even when the linked type is missing.
            _slinkTo = selectedDocument.FieldValues[_link.SourceFieldNo].Value;

            if (_linkedDoc == null)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("DocumentTypeNotFound") + " " + _link.LinkDestTableName);
                return;
            }

            _linkedDoc = _linkedDoc.CreateNew();
            _linkedDoc.LinkId = selectedDocumentType.LinkId + 1;
            // Criteria are reset on the copy before the single link criterion is set.
            _linkedDoc.ResetFieldSearch();
            _destField = _linkedDoc.Fields[_link.DestFieldNo];

            _destField.ToQuery = true;            
            _destField.Query = _slinkTo;

            ProcessQueryResults(server, _linkedDoc);
        }

        /// <summary>
        /// Runs the search and decides by hit count. More than one hit opens a new modal result
        /// list for the type. Exactly one frees the search handle and opens that document. None
        /// shows a warning and frees the handle. Only the list case leaves the search handle open.
        /// A failed search shows its own warning.
        /// </summary>
        private static void ProcessQueryResults(int server, DocumentType destDocType)
        {
            if (ProcessSearch(server, ref destDocType))
            {
                if (destDocType.DocumentsQuery.Count > 1)
                {
                    // The static retrieveForm is replaced, so DisplayForm windows opened
                    // afterwards get this list as their RetrieveForm.
                    retrieveForm = new ArchiveRetrieveForm();
                    retrieveForm.m_runningEvn = m_dblilogon.GetCurEvn();
                    _documentTypeBC.BuildDocumentType(server, ref destDocType);

                    retrieveForm.DocumentType = destDocType;
                    retrieveForm.SearchForLink = true;
                    retrieveForm.SetDisplayInitialSearch();
                    DisplayDocumentSearch(server, retrieveForm, destDocType);
                }
                else if (destDocType.DocumentsQuery.Count == 1)
                {
                    _documentTypeBC.FreeSearchHandle(server, destDocType);

                    _documentTypeBC.BuildDocumentType(server, ref destDocType);
                    ViewSelectedDocument(server, destDocType, destDocType.DocumentsQuery[0]);
                }
                else
                {
                    MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("No_Document_Detected"));
                    _documentTypeBC.FreeSearchHandle(server, destDocType);
                }
            }
            else
            {
                MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("Search_Operation_Failed"));
            }
        }

        /// <summary>
        /// Titles the list with the type's display name and blocks until it is closed.
        /// </summary>
        private static void DisplayDocumentSearch(int server, ArchiveRetrieveForm retrieveForm, DocumentType listDestDocType)
        {
            retrieveForm.Text = MessageFactory.GetString("Find_document_type_title") + " - " + listDestDocType.DocumentTypeDisplay;
            retrieveForm.ShowDialog();
        }

        /// <summary>
        /// Builds and runs a search for selectedDocType and fills its results; false when the
        /// server gives a 0 search handle. Any previous search handle on the type is freed first,
        /// so repeating a search replaces it. BuildSearch fills the 4096-byte request. A type with
        /// an FTS field gets a compound or full-text search, any other an update search by name.
        /// The type handle is released either way. Search objects use the static _hServer, so
        /// server should be that connection.
        /// </summary>
        public static bool ProcessSearch(int server, ref DocumentType selectedDocType)
        {
            int _hDocumentType;            
            bool result = true;
            bool searchBuilt;

            byte[] bufSearchRequest = new byte[4096];

            // Rebuilt on each search; the viewer and row-delete helpers later use this instance.
            _docBC = new DocumentBC(_hServer);

            _documentTypeBC.FreeSearchHandle(server, selectedDocType);
            _hDocumentType = _documentTypeBC.DbCSGetDocumentTypeN(server, selectedDocType.Position);

            _docBC.DbCSInitSearchRequestOperation(bufSearchRequest);
            searchBuilt = BuildSearch(_hDocumentType, bufSearchRequest, selectedDocType);

            if (searchBuilt && selectedDocType.FTSField != null)
            {
                selectedDocType.SearchHandle = _documentTypeBC.CreateCompoundSearch(server, selectedDocType, bufSearchRequest);
            }
            else if (selectedDocType.FTSField != null)            
            {
                selectedDocType.SearchHandle = _documentTypeBC.CreateFTSSearch(server, selectedDocType, bufSearchRequest);           
            }
            else
            {
                selectedDocType.SearchHandle = _documentTypeBC.CreateUpdateSearch(server, selectedDocType.DocumentTypeName, bufSearchRequest);
            }

            if (selectedDocType.SearchHandle == 0)
            {
                result = false;                
            }
            else
            {
                _docBC.RetrieveDocument(_hDocumentType, ref selectedDocType);
            }

            _documentTypeBC.ReleaseDocumentTypeHandle(_hDocumentType);

            return result;
        }

        /// <summary>
        /// Adds one request operation per queried field. fieldIndex counts every field, skipped
        /// ones included, so it is the field's position in Fields. For fields A (not queried), B
        /// (string) and C (integer range), B goes in as index 1 and C as index 2 with two
        /// operations. FTS is left out because ProcessSearch passes it separately. A field failing
        /// validation only warns and adds nothing; the method still returns true.
        /// </summary>
        private static bool BuildSearch(int hDocumentType, byte[] request, DocumentType workingDocumentType)
        {
            int fieldIndex = 0;

            foreach (Field field in workingDocumentType.Fields)
	        {
                //check fields to query and not blob type
                if ("FTS".Equals(field.FieldName) || !field.ToQuery)
                {
                    fieldIndex++;
                    continue;
                }

                //string field
                if (field.FieldType == ConstantData.FT_STRING)
                {
                    // String fields pass the whole Field, so their query type, range included, is
                    // handled by DocumentBC rather than by the range split below.
                    new DocumentBC(_hServer).DbCSAddStringSearchRequestOperation(hDocumentType, request, fieldIndex, field);
                    fieldIndex++;
                    continue;
                }

                //handle in range search case
                if (field.QueryType == (int)SearchOperations.SO_INRANGE)
                {
                    ProcessInRangeSearch(hDocumentType, request, fieldIndex, field);
                }
                else
                {
                    ProcessNoRangeSearch(hDocumentType, request, fieldIndex, field);
                }                
                fieldIndex++;
            }
            return true;
        }

        /// <summary>
        /// Adds one operation with the field's own query type after checking its text. Currency and
        /// all integer-like types, blob included, go in as Int32, floating point as double, and
        /// dates as the integer GetDirectDate gives. Types with no case here, such as FT_TIME, add
        /// nothing. A failed check warns with the field's display name and adds no operation.
        /// </summary>
        private static void ProcessNoRangeSearch(int hDocumentType, byte[] bufSearchRequest, int fieldIndex, Field field)
        {
            ServerBC _localServerBC = null;

            switch (field.FieldType)
            {
                case ConstantData.FT_CURRENCY:
                    if (!field.Query.IsNumeric())
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Currency_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, bufSearchRequest, fieldIndex, field.QueryType, Convert.ToInt32(field.Query));
                    break;
                case ConstantData.FT_FLOATING_POINT:
                    if (!field.Query.IsNumeric())
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Numeric_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    new DocumentBC(_hServer).AddFloatSearchRequestOperation(hDocumentType, bufSearchRequest, fieldIndex, field.QueryType, Convert.ToDouble(field.Query));
                    break;
                case ConstantData.FT_INTEGER:
                case ConstantData.FT_INT32:
                case ConstantData.FT_INT16:
                case ConstantData.FT_INT8:
                case ConstantData.FT_BYTE:
                case ConstantData.FT_WORD:
                case ConstantData.FT_DWORD:
                case ConstantData.FT_BLOB:
                    if (!field.Query.IsNumeric())
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Numeric_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, bufSearchRequest, fieldIndex, field.QueryType, Convert.ToInt32(field.Query));
                    break;
                case ConstantData.FT_DATE:
                    if (!field.Query.IsDate())
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Date_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    _localServerBC = new ServerBC();
                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, bufSearchRequest, fieldIndex, field.QueryType, _localServerBC.GetDirectDate(Convert.ToDateTime(field.Query)));
                    break;
            };
        }

        /// <summary>
        /// Checks both bounds of a "low,high" query against the field's type and swaps them when
        /// reversed, so "500,100" on an integer field gives low 100 and high 500. Dates go through
        /// StringHelper.ToDate and GetDirectDate first and are compared after conversion. A parse
        /// or type failure warns as in the single-value case and adds nothing.
        /// </summary>
        private static void ProcessInRangeSearch(int hDocumentType, byte[] searchRequest, int fieldIndex, Field field)
        {
            string sLowVal = string.Empty;
            string sHighVal = string.Empty;

            int iLowValue = -1;
            int iHighValue = -1;

            double dLowValue;
            double dHighValue;

            int tempVal;

            switch (field.FieldType)
            {
                case ConstantData.FT_CURRENCY:
                    if (!ParseRangeSearch(field.Query, out sLowVal, out sHighVal))
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Currency_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    if (!sLowVal.IsNumeric() || !sHighVal.IsNumeric())
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Currency_Search_Field"), field.FieldDisplayName));
                        return;
                    }

                    iLowValue = sLowVal.ToInt32();
                    iHighValue = sHighVal.ToInt32();
                    if (iLowValue > iHighValue)
                    {
                        tempVal = iLowValue;
                        iLowValue = iHighValue;
                        iHighValue = tempVal;
                    }

                    // A range becomes two operations on the same field: SO_GE with the low
                    // bound and SO_LE with the high bound.
                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, searchRequest, fieldIndex, (int)SearchOperations.SO_GE, iLowValue);
                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, searchRequest, fieldIndex, (int)SearchOperations.SO_LE, iHighValue);

                    break;
                case ConstantData.FT_FLOATING_POINT:
                    if (!ParseRangeSearch(field.Query, out sLowVal, out sHighVal))
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Numeric_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    if (!sLowVal.IsNumeric() || !sHighVal.IsNumeric())
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Numeric_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    dLowValue = Convert.ToDouble(sLowVal);
                    dHighValue = Convert.ToDouble(sHighVal);
                    if (dLowValue > dHighValue)
                    {
                        double tempdVal = dLowValue;
                        dLowValue = dHighValue;
                        dHighValue = tempdVal;
                    }

                    new DocumentBC(_hServer).AddFloatSearchRequestOperation(hDocumentType, searchRequest, fieldIndex, (int)SearchOperations.SO_GE, dLowValue);
                    new DocumentBC(_hServer).AddFloatSearchRequestOperation(hDocumentType, searchRequest, fieldIndex, (int)SearchOperations.SO_LE, dHighValue);
                    break;
                case ConstantData.FT_INTEGER:
                case ConstantData.FT_INT32:
                case ConstantData.FT_INT16:
                case ConstantData.FT_INT8:
                case ConstantData.FT_BYTE:
                case ConstantData.FT_WORD:
                case ConstantData.FT_DWORD:
                case ConstantData.FT_BLOB:
                    if (!ParseRangeSearch(field.Query, out sLowVal, out sHighVal))
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Numeric_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    if (!sLowVal.IsNumeric() || !sHighVal.IsNumeric())
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Numeric_Search_Field"), field.FieldDisplayName));
                        return;
                    }

                    iLowValue = sLowVal.ToInt32();
                    iHighValue = sHighVal.ToInt32();
                    if (iLowValue > iHighValue)
                    {
                        tempVal = iLowValue;
                        iLowValue = iHighValue;
                        iHighValue = tempVal;
                    }

                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, searchRequest, fieldIndex, (int)SearchOperations.SO_GE, iLowValue);
                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, searchRequest, fieldIndex, (int)SearchOperations.SO_LE, iHighValue);
                    break;
                case ConstantData.FT_DATE:
                    if (!ParseRangeSearch(field.Query, out sLowVal, out sHighVal))
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Date_Search_Field"), field.FieldDisplayName));
                        return;
                    }
                    if (!sLowVal.IsDate() || !sHighVal.IsDate())
                    {
                        MessageBoxEx.ShowWarningMessage(String.Format(MessageFactory.GetString("Illegal_Date_Search_Field"), field.FieldDisplayName));
                        return;
                    }

                    DateTime dateVal1 = StringHelper.ToDate(sLowVal);
                    DateTime dateVal2 = StringHelper.ToDate(sHighVal);

                    iLowValue = new ServerBC().GetDirectDate(dateVal1);
                    iHighValue = new ServerBC().GetDirectDate(dateVal2);
                    if (iLowValue > iHighValue)
                    {
                        int tempdtVal = iLowValue;
                        iLowValue = iHighValue;
                        iHighValue = tempdtVal;
                    }

                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, searchRequest, fieldIndex, (int)SearchOperations.SO_GE, iLowValue);
                    new DocumentBC(_hServer).AddIntSearchRequestOperation(hDocumentType, searchRequest, fieldIndex, (int)SearchOperations.SO_LE, iHighValue);

                    break;
            }
        }

        /// <summary>
        /// Splits on commas and keeps the first two parts untrimmed: "10,20,30" gives "10" and
        /// "20". False only for a null or empty request. Text without a comma gives true with both
        /// bounds empty, leaving its rejection to the callers' checks.
        /// </summary>
        private static bool ParseRangeSearch(string request, out string from, out string to)
        {
            if (!string.IsNullOrEmpty(request))
            {
                string[] sArray = request.Split(',');
                from = string.Empty;
                to = string.Empty;
                if (sArray.Length > 1)
                {
                    from = sArray[0];
                    to = sArray[1];
                }
                return true;
            }
            from = string.Empty;
            to = string.Empty;
            return false;
        }
#endregion

        #region "View and Image Manipulation"		

        /// <summary>
        /// Chooses a viewer from the document's blob type. Image formats and plain text open in
        /// DisplayForm. PDF, CPCL, XML, HTML and every type of 1000 or more are cached locally and
        /// opened through the shell. The Display\Container setting, false when absent, picks the
        /// embedded route, which ends in the same shell viewer. Any other type gives an information
        /// message.
        /// </summary>
        public static void ViewSelectedDocument(int server, DocumentType selectedDocType, Document selectedDoc)
        {
            int _blobType;
            bool _viewMode = false;

            DocumentBC _localDocumentBC = new DocumentBC(server);
            _blobType = _localDocumentBC.GetBlobType(selectedDoc.HBlob);

            _viewMode = SystemUtil.GetSettingBool("Display", "Container", false);

            // Container types match only as the exact combined value, for example BT_CONTAINER |
            // BT_DL; a container with any other content type falls through.
            if (_blobType == (ConstantData.BT_CONTAINER | ConstantData.BT_DL) ||
                _blobType == (ConstantData.BT_CONTAINER | ConstantData.BT_JL) ||
                _blobType == ConstantData.BT_PCL ||
                _blobType == ConstantData.BT_TIF ||
                _blobType == ConstantData.BT_JPG ||
                _blobType == ConstantData.BT_FAX ||
                _blobType == (ConstantData.BT_CONTAINER | ConstantData.BT_FL) ||
                _blobType == (ConstantData.BT_CONTAINER | ConstantData.BT_FAX))
            {
                OpenImageViewerWithDocument(server, selectedDocType, selectedDoc, _blobType);
                return;
            }

            if (_blobType == ConstantData.BT_TEXT)
            {
                OpenTextAnalysingViewer(selectedDocType, selectedDoc, _blobType);
                return;
            }

            if (_blobType == ConstantData.BT_PDF ||
                _blobType == ConstantData.BT_CPCL ||
                _blobType == ConstantData.BT_XML ||
                _blobType == ConstantData.BT_HTML)
                {
                    if (_viewMode)
                    {//embedded viewer 
                        OpenEmbeddedViewer(server, selectedDoc, selectedDocType, _blobType);
                        return;
                    }
                    OpenOtherViewerWithDocument(server, selectedDoc, _blobType);
                    return;
                }

            // Types from 1000 up take their file extension from the server's MIME list in
            // GetMineDataForType.
            if (_blobType >= 1000)
            {
                if (_viewMode)
                {
                    OpenEmbeddedViewer(server, selectedDoc, selectedDocType, _blobType);
                    return;
                }

                OpenOtherViewerWithDocument(server, selectedDoc, _blobType);
                return;
            }            
                        
            MessageBoxEx.ShowInformationMessage(MessageFactory.GetString("DbImageViewerLib_Unknown_Image_Format"));
        }

        /// <summary>
        /// Text blobs go to the same DisplayForm as images, over the static _hServer connection.
        /// </summary>
        private static void OpenTextAnalysingViewer(DocumentType selectedDocType, Document selectedDoc, int blobType)
        {
            ViewSelectedDocumentImage(_hServer, selectedDocType, selectedDoc);
        }

        public static bool ProcessImageContainer(int blobType, int hBlob)
        {
            return true;
        }

        public static void OpenImageViewerWithDocument(int server, DocumentType selectedDocType, Document selectedDoc, int blobType)
        {
            ViewSelectedDocumentImage(server, selectedDocType, selectedDoc);
        }

        /// <summary>
        /// Copies the blob into the local blob cache under a name with a matching extension and
        /// opens it with the shell's "open" verb. A CPCL blob is converted to PDF on the server and
        /// fetched as page 0 of that PDF; other types are fetched unchanged. An existing cached
        /// file is reused without fetching. Every failure, including those thrown by the helpers,
        /// ends in one error message box; nothing is rethrown.
        /// </summary>
        public static void OpenOtherViewerWithDocument(int server, Document selectedDoc, int blobType)
        {

            string _localBlobDir = string.Empty;
            string _localBlobFile = string.Empty;

            int n_rtnValue = 0;
            int _returnCode = 0;

            string extension = string.Empty;
            string _mine = string.Empty;
            string _err = string.Empty;
            string _extn = string.Empty;

            try
            {
                if (blobType == ConstantData.BT_CPCL)
                {
                    _returnCode = _docBC.ConvertBlob(server, selectedDoc.HBlob, ConstantData.BT_PDF, 0);

                    // Of the results below 1, only 0 (no pages) and -1 (blob not accessible) stop
                    // here.
                    if (_returnCode <= 0)
                    {
                        if (_returnCode == 0)
                        {
                            throw new Exception(MessageFactory.GetString("No_Document_Pages_Detected"));
                        }
                        else if (_returnCode == -1)
                        {
                            throw new Exception(string.Format(MessageFactory.GetString("Error_Access_Blob"), selectedDoc.HBlob));
                        }
                    }
                }

                // The file is opened by another program, so the cache path gets this system's
                // separator.
                _localBlobDir = (GlobalUtil.GetLocalBlobCacheDir(selectedDoc.HBlob) + "\\").Replace('\\', Path.DirectorySeparatorChar);

                // The extension decides which program the shell uses; CPCL is saved as .pdf
                // because it is fetched in converted form.
                if (blobType == ConstantData.BT_PDF || blobType == ConstantData.BT_CPCL)
                    extension = ".pdf";
                else if (blobType == ConstantData.BT_HTML)
                    extension = ".html";
                else if (blobType == ConstantData.BT_XML)
                    extension = ".xml";
                else if (blobType == ConstantData.BT_TEXT)
                    extension = ".txt";
                else if (blobType >= 1000)
                {
                    // For server-defined types the extension comes from the MIME list, with .jfif
                    // and .tiff already changed to .jpg and .tif.
                    if (!GetMineDataForType(server, blobType, out _extn, out _mine, _err))
                    {
                        throw new Exception(_err);
                    }

                    extension = _extn;
                }
                else
                {
                    throw new Exception(MessageFactory.GetString("Unknow_Blob_Type"));
                }

                //get local file name
                _localBlobFile = GlobalUtil.GetBlobFileName(_localBlobDir, selectedDoc.HBlob, extension);

                // CPCL needs the converted page fetch; the other types are stored as the server
                // holds them.
                if (blobType == ConstantData.BT_CPCL)
                {
                    if (!GrabFile(server, selectedDoc.HBlob, blobType, _localBlobFile, _localBlobDir))
                    {
                        throw new Exception(MessageFactory.GetString("Unable_Get_Document"));
                    }
                }
                else if (!GrabTextFile(selectedDoc.HBlob, server, _localBlobFile))
                {
                    throw new Exception(MessageFactory.GetString("Unable_Get_Document"));
                }

                n_rtnValue = new ServerBC().ShellExecute(0, "open", _localBlobFile, 0, "", ConstantData.SW_SHOW);
                // ShellExecute reports errors as values of 32 or less, as in the Windows API.
                if (n_rtnValue <= 32)
                {
                    throw new Exception(MessageFactory.GetString("Unable_View_Document"));
                }
            }
            catch (Exception err)
            {
                MessageBoxEx.ShowErrorMessage(err.Message);
            }
        }

        public static void OpenEmbeddedViewer(int server, Document selectedDoc, DocumentType selectedDocType, int blobType)
        {
            OpenOtherViewerWithDocument(server, selectedDoc, blobType);
        }

        /// <summary>
        /// Fetches page 0 of the blob, converted by the server, into longFileName. JPEG and JL
        /// containers become JPEG, CPCL becomes PDF and everything else TIFF. An existing file is
        /// reused as is, so a changed blob is not fetched again while its cached file exists. It
        /// never returns false: a directory or server failure throws with the blob handle in the
        /// message.
        /// </summary>
        public static bool GrabFile(int server, int blobHandle, int blobType, string longFileName, string localPart)
        {
            int _returnCode = 0;

            if (File.Exists(longFileName))
            {
                return true;
            }

            if (!Directory.CreateDirectory(localPart).Exists)
            {
                throw new Exception(MessageFactory.GetString("Unable_Create_Directory"));
            }

            if (blobType == (ConstantData.BT_CONTAINER | ConstantData.BT_JL) || blobType == ConstantData.BT_JPG)
            {
                _returnCode = _docBC.GetConvertedBlobPage(server, blobHandle, longFileName, 0, ConstantData.BT_JPG);
            }                
            else if (blobType == ConstantData.BT_CPCL)
            {
                _returnCode = _docBC.GetConvertedBlobPage(server, blobHandle, longFileName, 0, ConstantData.BT_PDF);
            }
            else
            {
                _returnCode = _docBC.GetConvertedBlobPage(server, blobHandle, longFileName, 0, ConstantData.BT_TIF);
            }

            if (_returnCode <= 0)
            {
                throw new Exception(string.Format(MessageFactory.GetString("Cannot_Access_Blob"), blobHandle));
            }
            return true;
        }

        /// <summary>
        /// Fetches the blob unconverted into fileName through the static _hServer connection,
        /// reusing an existing file. Unlike GrabFile it reports problems in its own message box and
        /// returns false, and its caller then adds an Unable_Get_Document message. The folder it
        /// creates comes from the blob handle, so fileName should lie in that folder.
        /// </summary>
        public static bool GrabTextFile(int blobHandle, int server, string fileName)
        {
            bool flag = true;

            string local = GlobalUtil.GetLocalBlobCacheDir(blobHandle);
            if (File.Exists(fileName))
            {
                return true;
            }

            try
            {
                new ServerBC().MakeSureDirectoryPathExists(local);
            }
            catch
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("DbImageViewerLib_Unable_To_Create_Directory") + local);
                return false;
            }           

            int returnCode = new DocumentBC(_hServer).GetBlob(_hServer, blobHandle, fileName);
            if (returnCode <= 0)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("DbImageViewerLib_Cannot_Access_BLOB"));
                return false;
            }
            return flag;
        }

        /// <summary>
        /// Finds the file extension and MIME name the server defines for blobType. The MIME list is
        /// fetched from the server each time, since no cache file name is passed; a zero or
        /// negative count throws. The extension buffer is cut at its first NUL, while a buffer
        /// starting with NUL is kept whole. The MIME name is the first _mineIdx characters. Every
        /// failure throws, and ".JFIF" and ".TIFF", in any case, become ".jpg" and ".tif".
        /// </summary>
        public static bool GetMineDataForType(int server, int blobType, out string extn, out string mine, string err)
        {
            int _returnCode = 0;

            StringBuilder _mimeBuf = new StringBuilder(256);
            StringBuilder _extn = new StringBuilder(32);
            int _extIdx = 0;
            StringBuilder _mine = new StringBuilder(32);

            int _mineIdx = 0;
            int extnLength = 0;

            _returnCode = GetBlobMineList(server, string.Empty, _mimeBuf);
            if (_returnCode < 0)
            {
                throw new Exception(MessageFactory.GetString("Mine_Access_Err"));
            }
            if (_returnCode == 0)
            {
                throw new Exception(MessageFactory.GetString("Mine_Entry_Not_Found"));
            }

            _extIdx = _serverBC.GetExtnFromBlobType(blobType, _extn);

            if (_extIdx == -1)
            {
                throw new Exception(MessageFactory.GetString("Mine_Entry_Not_For_Selected_Blob"));
            }

            extnLength = _extn.ToString().IndexOf(Convert.ToChar(0).ToString());

            if (extnLength > 0)
            {
                extn = _extn.ToString().Substring(0, extnLength);
            }
            else
            {
                extn = _extn.ToString();
            }

            _mineIdx = _serverBC.GetBMSName(_extIdx, _mine);
            if (_mineIdx <= 0)
            {
                throw new Exception(MessageFactory.GetString("Mine_Unable_Detemine"));
            }

            mine = _mine.ToString().Substring(0, _mineIdx);

            if (extn.ToUpper() == ".JFIF")
            {
                extn = ".jpg";
            }
            if (extn.ToUpper() == ".TIFF")
            {
                extn = ".tif";
            }
            return true;
        }

        /// <summary>
        /// True only when the EMail Configuration Lookup setting is on (on when absent) and
        /// HasServerDefFile gives nonzero for the type; the setting is checked first, so a
        /// switched-off lookup makes no server call.
        /// </summary>
        public static bool IsMailLookupEnabled(int server, string docTypeName)
        {
            int _defFilePresent = 0;

            if (!SystemUtil.GetSettingBool("EMail Configuration", "Lookup", true))
            {
                return false;
            }

            _defFilePresent = new ServerBC().HasServerDefFile(server, docTypeName);
            if (_defFilePresent == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule as IsMailLookupEnabled, read from the Fax Configuration section.
        /// </summary>
        public static bool IsFaxLookupEnabled(int server, string docTypeName)
        {
            int _defFilePresent = 0;

            if (!SystemUtil.GetSettingBool("Fax Configuration", "Lookup", true))
            {
                return false;
            }

            _defFilePresent = new ServerBC().HasServerDefFile(server, docTypeName);
            if (_defFilePresent == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes the type name on the first line, then one "name:value" line per field, skipping
        /// FTS. Values come from FieldValues at the field's index in Fields, so both lists must be
        /// in the same order. A type INV with fields No, FTS and Date gives three lines: INV,
        /// No:value, Date:value.
        /// </summary>
        public static string AssembleTagBlock(DocumentType currentDocumentType, Document selectedDocument)
        {
            StringBuilder tagBlock = new StringBuilder();
            string fieldName = string.Empty;
            string fieldValue = string.Empty;

            tagBlock.AppendLine(currentDocumentType.DocumentTypeName);
            for (int i = 0; i < currentDocumentType.Fields.Count; i++)
            {
                fieldName = currentDocumentType.Fields[i].FieldName;
                if (fieldName != "FTS")
                {
                    fieldValue = selectedDocument.FieldValues[i].Value;
                    tagBlock.AppendLine(fieldName + ":" + fieldValue);
                }
            }
            return tagBlock.ToString();
        }

        /// <summary>
        /// Loads the server's MIME list and returns its entry count, negative on error. An empty
        /// cacheName always asks the server. An existing cache file is read instead, and the server
        /// is asked only when reading fails. A missing file is written from the server's list when
        /// that list has at least one entry.
        /// </summary>
        private static int GetBlobMineList(int server, string cacheName, StringBuilder err)
        {
            int returnCode;

            if (cacheName == string.Empty)
            {
                return _serverBC.GetBlobMineArray(server, err);
            }
            else
            {
                if (File.Exists(cacheName))
                {                    
                    returnCode = _serverBC.EReadMineArrayFile(cacheName);
                    if (returnCode < 0)
                    {
                        return _serverBC.GetBlobMineArray(server, err);
                    }
                    return _serverBC.GetBlobMineArrayCount();
                }
                else
                {                    
                    returnCode = _serverBC.GetBlobMineArray(server, err);
                    if (returnCode > 0)
                    {
                        _serverBC.EWriteMineArrayFile(cacheName, err);
                    }
                }
                return returnCode;
            }
        }

        /// <summary>
        /// Fills serverName and serverPort from the command line, falling back to the stored
        /// default for whichever is missing, and copies them to the static fields; _serverName is
        /// set only when it fell back. A non-numeric port such as "80x" warns and returns false; an
        /// empty one takes the default port.
        /// </summary>
        private static bool ExtractServerPortFromCmdLine(CommandLineArgs cmdLineArgs, ref string serverName, ref int serverPort)
        {
            string serverPortStr = string.Empty;

            cmdLineArgs.ExtractServerPortFromCmdLine(ref serverName, ref serverPortStr);

            //Get the default server properties from registry
            DBQuery.BusinessEntity.Server serverInfo = _serverBC.GetDefaultServer();

            if (string.IsNullOrEmpty(serverName))
            {
                serverName = serverInfo.ServerName;
                _serverName = serverName;
            }

            if (!string.IsNullOrEmpty(serverPortStr))
            {
                if (!serverPortStr.IsNumeric())
                {
                    MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("PortNumber_Invalid"));
                    return false;
                }
                serverPort = serverPortStr.ToInt32();
            }
            else
            {
                serverPort = serverInfo.ServerPort;
            }

            _serverPort = serverPort;

            return true;
        }

        /// <summary>
        /// Starts another instance of the program, waits for it to register its slot, stores the
        /// request under that slot as in a hand-over to a running instance, then posts the request
        /// number to it. The parameters are written before PostMessage, so they are in place when
        /// the request arrives.
        /// </summary>
        private static void CreateNewDbQueryInstance(long uniqueNo, DBQuery.BusinessEntity.Server serverInfo,
                                                     string docTypeName, string fieldName, string fieldValue,
                                                     List<string> fieldNames, List<string> fieldOPs, List<string> fieldValues,
                                                     string oldSlotRegName)
        {
            //DbLogin
            string loginInstanceName = string.Empty;
            int progId = 0;

            string uniqueNoStr;
            uniqueNoStr = uniqueNo.ToString("X");

            loginInstanceName = LoadDbQueryInstance(loginInstanceName, serverInfo, oldSlotRegName);

            _serverBC.GetDbQueryProgID(out progId, loginInstanceName);
            _serverBC.SaveParams(uniqueNoStr, loginInstanceName, serverInfo, docTypeName, fieldName, fieldValue);
            _serverBC.SaveFieldSearchParams(uniqueNoStr, loginInstanceName, fieldNames, fieldOPs, fieldValues);

            _serverBC.PostMessage(progId, uniqueNo);
        }

        /// <summary>
        /// Reads numbered criteria from the arguments starting at 0 and stops at the first index
        /// whose name, operator or value is empty; with criteria 0 and 1 complete and 2 missing,
        /// two entries are added. Entries are appended, so the lists may already hold values.
        /// </summary>
        private static void GetQueryParametersCollection(CommandLineArgs cmdLineArgs, 
            ref List<string> fieldNames, ref List<string> fieldOPs, ref List<string> fieldValues)
        {
            int i = 0;
            string name = string.Empty;
            string op = string.Empty;
            string val = string.Empty;

            do
            {
                cmdLineArgs.FindFieldSearchCriteria(i, ref name, ref op, ref val);
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(op) && !string.IsNullOrEmpty(val))
                {
                    fieldNames.Add(name);
                    fieldOPs.Add(op);
                    fieldValues.Add(val);
                }
                i++;
            } while (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(op) && !string.IsNullOrEmpty(val));
        }

        /// <summary>
        /// Only the document type, field name and query string are kept; the server part is
        /// discarded.
        /// </summary>
        private static void GetQueryParametersSingle(CommandLineArgs args, ref string docTypeName, ref string fieldName, ref string queryString)
        {
            DBQuery.BusinessEntity.Server serverInfo;
            args.ExtractParamsFromCmd(out serverInfo, out docTypeName, out fieldName, out queryString);
        }

        /// <summary>
        /// Shows the main window with the current session and connection and returns only when its
        /// message loop ends, so callers continue after the user has closed it. The ThreadExit
        /// handler ends the DbLogin session.
        /// </summary>
        private static void TotalDbQueryFunctionality()
        {
            // Started with arguments, the main form is created only now.
            if (documentForm == null || documentForm.IsDisposed)
                documentForm = new DocumentTypeForm();
            documentForm.Session = _session;
            documentForm.ServerConnection = _hServer;
            documentForm.Reload();
            
            Application.ThreadExit += new EventHandler(Application_ThreadExit);
            // In polling mode a connected instance takes requests through its slot while it runs.
            Timer poll = _hServer != 0 && SystemUtil.GetSettingBool("DbQueryInst", "RunAsBackgroundProcess", true) ? RegisterInstanceSlot() : null;
            Application.Run(documentForm);
            if (poll != null)
            {
                // After the loop the timer stops and this slot leaves the registry slot list, so
                // other invocations stop routing requests here.
                poll.Dispose();
                _serverBC.DeleteSlotFromReg(new InstanceSlots(SystemUtil.GetSettingString(ConstantData.DBQUERY_INST, ConstantData.INSTANCE_SLOTS, "-")), _slotSession);
            }
        }

        /// <summary>
        /// Ends the DbLogin session once the UI thread exits.
        /// </summary>
        private static void Application_ThreadExit(object sender, EventArgs e)
        {
            if (m_dblilogon != null)
            {
                m_dblilogon.EndSession();
            }
        }

        /// <summary>
        /// Refreshes the existing main form with the current session and connection without a
        /// message loop, so documentForm must already exist, as after a start without arguments.
        /// When this instance owns a slot, the slot's server details are rewritten.
        /// </summary>
        private static void TotalDbQueryFunctionalityNew()
        {        
            documentForm.Session = _session;
            documentForm.ServerConnection = _hServer;
            documentForm.Reload();
            if (!string.IsNullOrEmpty(_slotSession))
                SaveSlotServer();
        }

        /// <summary>
        /// Resolves the archive server through DbLogin for the current environment, replacing any
        /// name and port already in serverInfo. A port of -1 takes the stored default port. The
        /// user name falls back to the stored default. On success name, port and user name are
        /// copied to the static fields. Each failure shows a message and returns false, except a
        /// cancelled dialog, which returns false silently.
        /// </summary>
        public static bool GetServerDetails(ref DBQuery.BusinessEntity.Server serverInfo)
        {
            bool serverDetails = true;
            int port = 0;

            DBQuery.BusinessEntity.Server defaultServerInfo = _serverBC.GetDefaultServer();

            serverInfo.ServerName = V1Common.DbLoginIf.FindServer(m_dblilogon.GetCurEvn(), "DbArchive", "Write", ref port);
            serverInfo.ServerPort = port;

            if (string.IsNullOrEmpty(serverInfo.ServerName))
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("ERR_NO_ARCHIVE_SERVER", "Cannot find archive server"));
                return false;
            }

            if (serverInfo.ServerPort == -1)
            {
                serverInfo.ServerPort = defaultServerInfo.ServerPort;
            }

            // A port of 0 sends the user to the first-connection dialog, whose values then replace
            // the looked-up ones.
            if (string.Empty.Equals(serverInfo.ServerName) || serverInfo.ServerPort == 0)
            {
                if (!AcceptFirstConnection(ref serverInfo))
                {
                    return false;
                }
            }


            if (string.IsNullOrEmpty(serverInfo.ServerName))
            {
                MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("ServerName_Illegal"));
                return false;
            }

            if (string.IsNullOrEmpty(serverInfo.UserName))
            {
                serverInfo.UserName = defaultServerInfo.UserName;
            }
     
            _serverName = serverInfo.ServerName;
            _serverPort = serverInfo.ServerPort;
            _username = serverInfo.UserName;

            return serverDetails;
        }

        /// <summary>
        /// Prefills the server dialog only when the stored default has Connected set; otherwise the
        /// name box is cleared and the port box keeps what the form had.
        /// </summary>
        public static void SetSettingInputDialog(SettingsInputForm form)
        {
            DBQuery.BusinessEntity.Server defaultServerInfo = new ServerBC().GetDefaultServer();
            if (defaultServerInfo.Connected == 0)
            {
                form.Input1.Text = string.Empty;
            }
            else
            {
                form.Input1.Text = defaultServerInfo.ServerName;
                form.Input2.Text = defaultServerInfo.ServerPort + string.Empty;
            }
        }

        /// <summary>
        /// Turns the settings dialog into a logon dialog. The user box gets userAddedExt when
        /// given, otherwise ServerBC's user name. The password box is masked with '*' and limited
        /// to 100 characters, and titles and labels come from the message resources.
        /// </summary>
        public static void SetUserLoginDialog(SettingsInputForm form, string userAddedExt)
        {
            string username;
            username = _serverBC.GetUserName();
            if (string.IsNullOrEmpty(userAddedExt))
            {
                form.Input1.Text = username;
            }
            else
            {//append the Ext
                form.Input1.Text = userAddedExt; 
            }
            form.Input2.PasswordChar = '*';
            form.Input2.MaxLength = 100;
            
            form.Text = MessageFactory.GetString("UserLogin_Form_Title");
            form.GroupBoxText = MessageFactory.GetString("UserLogin_GroupBox_Text");
            form.Label1 = MessageFactory.GetString("UserLogin_UserName");
            form.Label2 = MessageFactory.GetString("UserLogin_Password");
        }

        /// <summary>
        /// Maps a logon failure code to its message and returns false for the seven codes listed;
        /// any other value counts as valid and shows nothing. Invalid user name and user limit are
        /// warnings, the rest errors.
        /// </summary>
        private static bool ValidLoginStatus(int failReason)
        {
            if (failReason == ConstantData.LC_INVALID_USERNAME)
            {
                MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("UserLogin_InvalidUserNamePassword"));
                return false;
            }
            else if (failReason == ConstantData.LC_MAX_USERS_LOGGED_ON)
            {
                MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("UserLogin_LimitedConnection"));
                return false;
            }
            else if (failReason == ConstantData.LC_NO_LOGON_LIST)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("UserLogin_NoDbArchiveAvailable"));
                return false;
            }
            else if (failReason == ConstantData.LC_NO_USER_DATA)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("UserLogin_NoDbArchiveUserData"));
                return false;
            }
            else if (failReason == ConstantData.LC_INVALID_ACCESS_LEVEL)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("UserLogin_InvalidAccessLevel"));
                return false;
            }
            else if (failReason == ConstantData.LC_INVALID_ARGS)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("UserLogin_InvalidArguments"));
                return false;
            }
            else if (failReason == ConstantData.LC_COMMS_ERROR)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("UserLogin_CommonicationsError"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// SessionBC builds the session for the connection, and whatever object it returns becomes
        /// the shared _session.
        /// </summary>
        public static void GetServerDocumentTypes(int server)
        {            
            Session _localSession = _session;
            _sessionBC.Build(server, ref _localSession);
            _session = _localSession;
        }

        /// <summary>
        /// Runs the command-line query in this process. The single field/query pair joins the
        /// numbered criteria with operator "EQ". No document type opens the main window; criteria
        /// run a tagged search; a type alone opens its search screen. An unknown type, or a search
        /// screen that cannot open, falls back to the main window. A successful tagged search shows
        /// only its result windows.
        /// </summary>
        private static void PerformSpecifiedQuery(CommandLineArgs args)
        {
            List<string> fieldNames = new List<string>();
            List<string> fieldOPs = new List<string>();
            List<string> fieldValues = new List<string>();

            string docTypeName = string.Empty;
            string fieldName = string.Empty;
            string queryString = string.Empty;
            int tagQueryResult = 0;

            GetQueryParametersCollection(args, ref fieldNames, ref fieldOPs, ref fieldValues);
            GetQueryParametersSingle(args, ref docTypeName, ref fieldName, ref queryString);

            if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(queryString))
            {
                fieldNames.Add(fieldName);
                fieldOPs.Add("EQ");
                fieldValues.Add(queryString);
            }

            if (string.IsNullOrEmpty(docTypeName))
            {
                TotalDbQueryFunctionality();
            }
            else if (fieldNames.Count > 0)
            {
                tagQueryResult = TagQueryFunctionality(_hServer, docTypeName, fieldNames, fieldOPs, fieldValues);

                switch (tagQueryResult)
                {
                    case -2: //no search fields given
                        if (!DocTypeQueryFunctionality(_hServer, docTypeName))
                        {
                            TotalDbQueryFunctionality();
                        }
                        break;
                    case -1: //document type not found
                        TotalDbQueryFunctionality();
                        break;
                    default: //success, no additional action required
                        break;
                }
            }
            else
            {             
                if (!DocTypeQueryFunctionality(_hServer, docTypeName))
                {
                    TotalDbQueryFunctionality();
                }
            }
        }

        /// <summary>
        /// With no document type, refreshes the existing main form in place through
        /// TotalDbQueryFunctionalityNew.
        /// </summary>
        private static void PerformSpecifiedQueryNew(CommandLineArgs args)
        {
            List<string> fieldNames = new List<string>();
            List<string> fieldOPs = new List<string>();
            List<string> fieldValues = new List<string>();

            string docTypeName = string.Empty;
            string fieldName = string.Empty;
            string queryString = string.Empty;            

            GetQueryParametersCollection(args, ref fieldNames, ref fieldOPs, ref fieldValues);
            GetQueryParametersSingle(args, ref docTypeName, ref fieldName, ref queryString);

            if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(queryString))
            {
                fieldNames.Add(fieldName);
                fieldOPs.Add("EQ");
                fieldValues.Add(queryString);
            }

            if (string.IsNullOrEmpty(docTypeName))
            {
                TotalDbQueryFunctionalityNew();
            }
        }

        /// <summary>
        /// Opens the search screen of the named type; false (after DocumentTypeNotFound) when the
        /// session has no such type.
        /// </summary>
        private static bool DocTypeQueryFunctionality(int _hServer, string docTypeName)
        {
            DocumentType docType = _session.DocumentTypes[docTypeName];
            if (docType == null)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("DocumentTypeNotFound") + " " + docTypeName);
                return false;
            }
            // Fields are built on the session's own entry, and the search form is modal, so this
            // returns only after it closes.
            _documentTypeBC.BuildDocumentType(_hServer, ref docType);
            retrieveForm = new ArchiveRetrieveForm();
            retrieveForm.m_runningEvn = m_dblilogon.GetCurEvn();
            retrieveForm.DocumentType = docType;
            retrieveForm.Text = string.Format(MessageFactory.GetString("Find_From_Document_Type"), docType.DocumentTypeDisplay);
            retrieveForm.ShowDialog();
            return true;
        }

        /// <summary>
        /// Runs a search on a copy of the named type and shows results through ProcessQueryResults.
        /// Returns -1 after a message for an unknown type, -2 after a message for an empty list,
        /// otherwise 1 whatever the search finds. A field named FTS becomes the full-text field
        /// with query type 0. Other operators, such as "EQ", are converted by
        /// EvaluateSearchOperation.
        /// </summary>
        private static int TagQueryFunctionality(int _hServer, string docTypeName, List<string> fieldNames, List<string> fieldOPs, List<string> fieldValues)
        {            
            bool errorMessageShown = false;
            int returnCode = 1;
            string fieldName = string.Empty;
            string fieldOp = string.Empty;
            string fieldValue = string.Empty;

            //Retrieve the selected doc type
            DocumentType selectedDocType = _session.DocumentTypes[docTypeName];
            if (selectedDocType == null)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("DocumentTypeNotFound")  + " "  + docTypeName);
                return -1;
            }
            _documentTypeBC.BuildDocumentType(_hServer, ref selectedDocType);
            // The criteria below are set on the object CreateNew returns rather than on the
            // session's entry.
            selectedDocType = selectedDocType.CreateNew();
            selectedDocType.ResetFieldSearch();

            for (int i = 0; i < fieldNames.Count; i++)
            {
                fieldName = fieldNames[i];                
                fieldOp = fieldOPs[i];
                fieldValue = fieldValues[i];

                // Only the first unknown name is reported; later ones are skipped silently and the
                // search still runs with the known fields.
                if (selectedDocType.Fields[fieldName] == null)
                {
                    if (!errorMessageShown)
                    {
                        MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("DbImageViewerLib_Search_Criteria_IncorrectFieldName").Replace("{0}", fieldName));                                
                        errorMessageShown = true;
                    }
                    continue;
                }

                if (selectedDocType.Fields[fieldName].FieldName == "FTS")
                {                    
                    selectedDocType.Fields[fieldName].ToQuery = true;
                    selectedDocType.Fields[fieldName].Query = fieldValue;
                    selectedDocType.Fields[fieldName].QueryType = 0;

                    // Setting FTSField makes ProcessSearch choose a compound or full-text search
                    // instead of an update search.
                    selectedDocType.FTSField = selectedDocType.Fields[fieldName];
                    continue;                    
                }

                selectedDocType.Fields[fieldName].ToQuery = true;
                selectedDocType.Fields[fieldName].Query = fieldValue;
                selectedDocType.Fields[fieldName].QueryType = SystemUtil.EvaluateSearchOperation(fieldOp);                
            }

            if (fieldNames.Count == 0)
            {
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("DbImageViewerLib_Unable_To_Find_Any_Fields"));
                return -2;
            }
            
            ProcessQueryResults(_hServer, selectedDocType);
            return returnCode;
        }
        
        /// <summary>
        /// Same lookup as GetMineDataForType, but it reports failures through err instead of
        /// throwing and continues after each one, so extn and mine are still assigned and a later
        /// failure overwrites an earlier message. Math.Max keeps the Substring length at 0 or more,
        /// so a GetBMSName result of -1 gives an empty mine.
        /// </summary>
        public static void GetMIMEDataForExtType(int blobType, ref string extn, ref string mine, ref string err)
        {
            int r = 0;

            StringBuilder msg = new StringBuilder(256);

            StringBuilder ext = new StringBuilder(32);
            int extIdx = 0;

            StringBuilder mn = new StringBuilder(32);
            int mineIdx = 0;
            int tpos = 0;

            r = GetBlobMineList(_hServer, string.Empty, msg);

            if (r < 0)
            {
                err = MessageFactory.GetString("Mine_Access_Err");
            }
            if (r == 0)
            {
                err = MessageFactory.GetString("Mine_Entry_Not_Found");
            }

            extIdx = _serverBC.GetExtnFromBlobType(blobType, ext);

            if (extIdx == -1)
            {
                err = MessageFactory.GetString("Mine_Entry_Not_For_Selected_Blob");
            }

            tpos = ext.ToString().IndexOf(Convert.ToChar(0).ToString());

            if (tpos > 0)
            {
                extn = ext.ToString().Substring(0, tpos);
            }
            else
            {
                extn = ext.ToString();
            }

            mineIdx = _serverBC.GetBMSName(extIdx, mn);


            if (mineIdx <= 0)
            {
                err = MessageFactory.GetString("Mine_Unable_Detemine");
            }

            mine = mn.ToString().Substring(0, Math.Max(mineIdx, 0));

            if (extn.ToUpper() == ".JFIF")
            {
                extn = ".jpg";
            }
            if (extn.ToUpper() == ".TIFF")
            {
                extn = ".tif";
            }
        }

        /// <summary>
        /// Starts a new instance of this program (under the same runtime host, if any) and returns
        /// its slot once it has registered it; "" when it does not within 30 seconds.
        /// </summary>
        private static string LoadDbQueryInstance(string slotRegName,DBQuery.BusinessEntity.Server serverInfo, string oldSlotRegName)
        {                        
            // Under a runtime host MainModule is the host rather than this program, so the program
            // path is passed to the host quoted; otherwise the program is started directly.
            string host = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
            System.Diagnostics.ProcessStartInfo start = host == Application.ExecutablePath
                ? new System.Diagnostics.ProcessStartInfo(host) : new System.Diagnostics.ProcessStartInfo(host, "\"" + Application.ExecutablePath + "\"");
            start.UseShellExecute = false;
            System.Diagnostics.Process instance = System.Diagnostics.Process.Start(start);
            // Checks every 100 ms for up to 300 rounds, about 30 seconds, and stops early once a
            // slot carries the new process id or the process has exited; the caller's slotRegName
            // must be empty for the wait to run.
            for (int wait = 0; wait < 300 && string.IsNullOrEmpty(slotRegName) && !instance.HasExited; wait++)
            {
                System.Threading.Thread.Sleep(100);
                slotRegName = _serverBC.InstanceSlotOf(instance.Id);
            }
            return slotRegName;
        }

        /// <summary>
        /// Registers this instance (server, account, process id) in the first free slot and polls
        /// the slot for requests on the main window's thread.
        /// </summary>
        private static Timer RegisterInstanceSlot()
        {
            string slotString;
            // The slot list is one string, "-" when empty; AllocateSlot returns the chosen slot
            // and the new list, which is saved back with a leading dash.
            new InstanceSlots(SystemUtil.GetSettingString(ConstantData.DBQUERY_INST, ConstantData.INSTANCE_SLOTS, "-")).AllocateSlot(out _slotSession, out slotString);
            SystemUtil.SaveSetting(ConstantData.DBQUERY_INST, ConstantData.INSTANCE_SLOTS, "-" + slotString);
            SaveSlotServer();
            SystemUtil.SaveSetting(_slotSession, ConstantData.DBQUERY_PROG_ID, System.Diagnostics.Process.GetCurrentProcess().Id);
            // A Windows Forms timer ticks on the UI thread, so its handler can reach the forms
            // directly; it checks every 200 ms.
            Timer poll = new Timer { Interval = 200 };
            poll.Tick += PollInstanceSlot;
            poll.Start();
            return poll;
        }

        /// <summary>
        /// Writes the connected server's name, port and user name into this instance's slot.
        /// </summary>
        private static void SaveSlotServer()
        {
            SystemUtil.SaveSetting(_slotSession, ConstantData.SERVERNAME, Server.ServerName);
            SystemUtil.SaveSetting(_slotSession, ConstantData.SERVERPORT, Server.ServerPort);
            SystemUtil.SaveSetting(_slotSession, ConstantData.USER_NAME, Server.UserName ?? "");
        }

        /// <summary>
        /// Runs the request sent to this instance's slot once this tick has returned (the timer
        /// does not tick again inside its own handler). While a request runs, a new one is only
        /// answered and left pending, so its sender finds this instance busy.
        /// </summary>
        private static void PollInstanceSlot(object sender, EventArgs e)
        {
            // An empty or missing Request value means nothing is waiting.
            string request = SystemUtil.GetSettingString(_slotSession, "Request", "");
            if (request.Length == 0)
                return;
            if (_queryInProcess)
            {
                SystemUtil.SaveSetting(_slotSession, "MsgReceived", true);
                return;
            }
            // The request is removed before the query starts, so later ticks do not run it twice.
            SystemUtil.DeleteSetting(_slotSession, "Request", false);
            // The flag is set before dispatch, so ticks until the query starts already see this
            // instance as busy.
            _queryInProcess = true;
            // The decimal request number becomes the hex key its parameters were saved under: a
            // request of 255 reads the key "FF".
            documentForm.BeginInvoke(new Action<string>(PerformDbQueryOperation), long.Parse(request).ToString("X"));
        }

        /// <summary>
        /// Runs a request handed over through the slot. It reads the document type, single field
        /// and value, and the numbered criteria from the request's key, adding the single field
        /// with "EQ". It then runs a tagged search or opens the type's search screen.
        /// QueryInProcess is kept in the slot meanwhile. Since the search windows are modal, this
        /// returns only after the user closes them.
        /// </summary>
        public static void PerformDbQueryOperation(string dbQueryProgId)
        {
            string docTypeName = string.Empty;
            string fieldName = string.Empty;
            string fieldValue = string.Empty;
            string queryOperator = string.Empty;
      
            List<string> fieldNames = new List<string>();
            List<string> fieldOPs = new List<string>();
            List<string> fieldValues = new List<string>();
            
            // The sender is answered before anything else.
            SystemUtil.SaveSetting(_slotSession, "MsgReceived", true);

            if (ProcessNotResponding())
            {
                string dbQueryProgIdRegPath = ConstantData.ApplicationName + "\\" + _slotSession + "\\" + dbQueryProgId;
                SystemUtil.DeleteSetting(_slotSession, dbQueryProgId + string.Empty, true);
            }

            docTypeName = SystemUtil.GetSettingString(_slotSession + "\\" + dbQueryProgId, "Document", string.Empty);
            fieldName = SystemUtil.GetSettingString(_slotSession + "\\" + dbQueryProgId, "Field", string.Empty);
            fieldValue = SystemUtil.GetSettingString(_slotSession + "\\" + dbQueryProgId, "Value1", string.Empty);
            queryOperator = SystemUtil.GetSettingString(_slotSession + "\\" + dbQueryProgId, "Operator", string.Empty);            

            GetRegQueryParametersCollection(dbQueryProgId, ref fieldNames, ref fieldOPs, ref fieldValues);

            if (!string.IsNullOrEmpty(fieldName) && !string.IsNullOrEmpty(fieldValue))
            {
                fieldNames.Add(fieldName);
                fieldOPs.Add("EQ");
                fieldValues.Add(fieldValue);
            }

            _queryInProcess = true;
            SystemUtil.SaveSetting(_slotSession, "QueryInProcess", true);

            // A request without a document type runs nothing but is still cleared below.
            if (!string.IsNullOrEmpty(docTypeName) && fieldNames.Count > 0)
            {
                TagQueryFunctionality(_hServer, docTypeName, fieldNames, fieldOPs, fieldValues);
            }
            else if (!string.IsNullOrEmpty(docTypeName))
            {
                DocTypeQueryFunctionality(_hServer, docTypeName);
            }

            _queryInProcess = false;
            SystemUtil.SaveSetting(_slotSession, "QueryInProcess", false);            
            // The request's parameter key is deleted only after the search windows have closed.
            SystemUtil.DeleteSetting(_slotSession, dbQueryProgId, true);
        }

        /// <summary>
        /// Reads criteria stored as s0f, s0o, s0v, s1f and so on under the request's key until the
        /// first missing name; with s0f and s1f present and s2f absent, two entries are read. A
        /// missing operator or value is added as an empty string.
        /// </summary>
        private static void GetRegQueryParametersCollection(string dbQueryProgId,
            ref List<string> fieldNames, ref List<string> fieldOPs, ref List<string> fieldValues)
        {
            int i = 0;
            string name = string.Empty;
            string op = string.Empty;
            string val = string.Empty;

            string tmpFieldName = string.Empty;
            string tmpFieldOp = string.Empty;
            string tmpFieldValue = string.Empty;
            string regPath = string.Empty;

            do
            {
                tmpFieldName = "s" + i + "f";
                tmpFieldOp = "s" + i + "o";
                tmpFieldValue = "s" + i + "v";

                regPath = _slotSession + "\\" + dbQueryProgId;
                name = SystemUtil.GetSettingString(regPath, tmpFieldName, string.Empty);
                if (!string.Empty.Equals(name))
                {
                    op = SystemUtil.GetSettingString(regPath, tmpFieldOp, string.Empty);
                    val = SystemUtil.GetSettingString(regPath, tmpFieldValue, string.Empty);
                    
                    fieldNames.Add(name);
                    fieldOPs.Add(op);
                    fieldValues.Add(val);
                }
                i++;
            } while (!string.IsNullOrEmpty(name));
        }

        /// <summary>
        /// A request is run by the slot poll on this instance's own UI thread, so this instance
        /// is answering it.
        /// </summary>
        private static bool ProcessNotResponding()
        {
            return false;
        }

        /// <summary>
        /// Field types 1 to 8 and 13 count as numeric. Dates, strings and type 12 do not.
        /// </summary>
        public static bool IsNumericType(int fieldType)
        {
            // FT_BLOB, which the search builders treat as an integer, does not count as numeric
            // here.
            bool ret = false;
            switch (fieldType)
            {  
                case ConstantData.FT_INTEGER:
                case ConstantData.FT_INT32:
                case ConstantData.FT_INT16:
                case ConstantData.FT_INT8:
                case ConstantData.FT_BYTE:
                case ConstantData.FT_WORD:
                case ConstantData.FT_DWORD:
                case ConstantData.FT_FLOATING_POINT:
                case ConstantData.FT_CURRENCY:
                    ret = true;
                    break;
                default:
                    ret = false;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Gives the column type for a field type: integer kinds and currency map to Double,
        /// floating point to Single, blob to int, and date and time to DateTime. Strings and any
        /// unlisted code map to string; FT_INT8, for example, gives Double.
        /// </summary>
        public static Type MapFieldToType(int fieldType)
        {
            Type type = null;
            switch (fieldType)
            {  
                case ConstantData.FT_STRING:
                    type = typeof(string);
                    break;
                case ConstantData.FT_INTEGER:
                case ConstantData.FT_INT32:
                case ConstantData.FT_INT16:
                case ConstantData.FT_INT8:
                case ConstantData.FT_BYTE:
                case ConstantData.FT_WORD:
                case ConstantData.FT_DWORD:
                case ConstantData.FT_CURRENCY:
                    type = typeof(Double);
                    break;
                case ConstantData.FT_BLOB:
                    type = typeof(int);
                    break;
                case ConstantData.FT_DATE:
                case ConstantData.FT_TIME:
                    type = typeof(DateTime);
                    break;
                case ConstantData.FT_FLOATING_POINT:
                    type = typeof(Single);
                    break;
                default:
                    type = typeof(string);
                    break;
            }
            return type;
        }

        /// <summary>
        /// Opens the document in a modal DisplayForm. It passes the static retrieveForm, which is
        /// the list from the latest search screen, or the form created at start-up if none was
        /// opened.
        /// </summary>
        public static void ViewSelectedDocumentImage(int _hServer, DocumentType _workingDocumentType, Document _selectedDocument)
        {
            DisplayForm _displayForm = new DisplayForm();
            _displayForm.SelectedDocument = _selectedDocument;
            _displayForm.SelectedDocumentType = _workingDocumentType;
            _displayForm.RetrieveForm = retrieveForm;
            _displayForm.LoadDocumentSelected();
            _displayForm.ShowDialog();
        }

        #endregion

        /// <summary>
        /// Validates value for the field at position of the named type on the server and returns
        /// the server's text result; an unknown type name passes 0 as the type handle.
        /// </summary>
        public static string ValidateCurrentCell(string value, int position, string docTypeName)
        {
            //Check if the fieldName is valid (exists before the field is chanaged in the grid)
            int rfs = RfsFromName(docTypeName);

            return _serverBC.TestFieldValidExNew(rfs, position, value, true);
        }

        /// <summary>
        /// Returns the cached handle of the first session type whose server-side name equals dn
        /// exactly, case included, fetching each handle by its Position while scanning; 0 when none
        /// matches.
        /// </summary>
        public static int RfsFromName(string dn)
        {
            int rfs = -1;
            for (int i = 0; i < _session.DocumentTypes.DocumentTypeList.Count; i++)
            {
                rfs = _serverBC.GetCachedDocumentTypeN(_session.DocumentTypes.DocumentTypeList[i].Position);
                if (_serverBC.GetDocumentTypeName(rfs) == dn)
                {
                    return rfs;
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds the fields of every session document type over the static connection, fetching
        /// each entry by name from the session.
        /// </summary>
        public static void BuildDocumentTypeField()
        {
            foreach (DocumentType docType in _session.DocumentTypes.DocumentTypeList)
            {
                DocumentType _documentType = _session.DocumentTypes[docType.DocumentTypeName];
                _documentTypeBC.BuildDocumentType(_hServer, ref _documentType);
            }
        }

        /// <summary>
        /// Uses the DocumentBC of the latest ProcessSearch, so a search must have run first.
        /// </summary>
        public static int DeleteSearchRow(int searchHandle, int rowNum)
        {
            return _docBC.DeleteSearchRow(_hServer, searchHandle, rowNum);
        }

        /// <summary>
        /// Passes the tag file to DocumentTypeBC for the current connection; an exception is shown
        /// as a message and gives -1, other results are returned unchanged.
        /// </summary>
        public static int SetTagData(string tagFileName)
        { 
            try
            {
                return _documentTypeBC.SetTagData(_hServer, tagFileName);
            }
            catch (Exception dbException)
            {
                MessageBoxEx.ShowErrorMessage(dbException.Message);
            }
            return -1;
        }
    }
}
