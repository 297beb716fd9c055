/*
 * Shows the server's document types in a grid and opens a modal search screen for the type the
 * user picks by double-click, Enter or the Query button, once that type's fields have been built.
 * A toolbar dispatches by tool key to server reconfiguration, to environment, user, password and
 * language dialogs, and to a status window; most of these receive their inputs through a Hashtable
 * of named parameters. State is shared with the static members of DbQueryViewHelper: the server
 * handle, name and port, the session, and the logon object m_dblilogon, whose user, environment
 * and language this form copies into its own fields. The grid binds in OnLoad or in Reload when a
 * session with a document type list has been set. Status bar panel 0 holds the environment name
 * and panel 1 holds the latest status message.
 */
using System;
using System.Windows.Forms;
using Common = DBQuery.Common;
using BusinessEntity = DBQuery.BusinessEntity;
using BusinessLogic = DBQuery.BusinessLogic;
using ZALBEREN.Infrastructure.Common.Exceptions;
using ZALBEREN.Infrastructure.Common.MessageBoxEx;
using Infragistics.Win.UltraWinGrid;
using ZALBEREN.CustomControls;
using ZALBEREN.Globalization;
using System.Reflection;
using DbLoginLib;
using DbLoginLib.Util;
using System.Configuration;
using DbArchiveIndexMgr.Presentation;
using System.Collections;
using System.Data;
using System.Xml.XPath;
using System.IO;
using DbQuery;
using DBQuery.BusinessEntity;

namespace DbArchiveIndexMgr.Presentation
{
	/// <summary>
	/// Lists the server's document types in a grid and opens a search screen for the one picked;
	/// also hosts the environment, user, password, language and server settings commands.
	/// </summary>
	public class DocumentTypeForm : BaseForm
	{
        /// <summary>
        /// Performs the connect, logoff, disconnect, version and stored-default calls; only
        /// ProcessServerConfiguration uses it.
        /// </summary>
        private BusinessLogic.ServerBC _serverBC = new BusinessLogic.ServerBC();
        //DbLi variables
        private Hashtable m_hasParam = new Hashtable();
        /// <summary>
        /// Logon user name. It is read in OnLoad, in the first Reload and after a successful manual
        /// logon, and passed to the dialogs and to the logon call.
        /// </summary>
        private string m_username = "";
        /// <summary>
        /// Environment in use. It is shown in status panel 0 and copied into each search screen
        /// this form opens.
        /// </summary>
        private string m_runningEvn;
        /// <summary>
        /// Culture name last applied through ChangeLanguage. An empty value is reported as the
        /// Windows default in the language change status message.
        /// </summary>
        private string m_runningLanguage = "";
        /// <summary>
        /// Opened from the executing assembly's location in the constructor; the form reads only
        /// its LanguageList setting.
        /// </summary>
        private System.Configuration.Configuration configurationFile;
        /// <summary>
        /// True from construction until the first Reload has finished its one-time setup.
        /// </summary>
        private bool m_firstLoad;
        /// <summary>
        /// Trimmed server and port from the last confirmed settings dialog, used to prefill it next
        /// time. Both stay empty until the dialog is first confirmed.
        /// </summary>
        private string temp_server = string.Empty;
        private string temp_port = string.Empty;
        /// <summary>
        /// Fills in a document type's fields before its search screen opens.
        /// </summary>
        private BusinessLogic.DocumentTypeBC _documentTypeBC = new DBQuery.BusinessLogic.DocumentTypeBC();
		
		/// <summary>
		/// Builds the controls first, then opens the exe configuration so the language dialog can
		/// read LanguageList later.
		/// </summary>
		public DocumentTypeForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            configurationFile = ConfigurationManager.OpenExeConfiguration(System.Reflection.Assembly.GetExecutingAssembly().Location);
            m_firstLoad = true;
		}

        /// <summary>
        /// Must be set before OnLoad or Reload for the grid to bind. ProcessServerConfiguration
        /// resets this session's list, while ReBindingData reads DbQueryViewHelper._session
        /// instead.
        /// </summary>
        private DBQuery.BusinessEntity.Session _session;
		/// <summary>
		/// Session
		/// </summary>
        public DBQuery.BusinessEntity.Session Session
		{
			get{return _session;}
			set{_session = value;}
		}
		
		private int _serverConnection;
		/// <summary>
		/// Server handle
		/// </summary>
		public int ServerConnection
		{
			get{return _serverConnection;}
			set{_serverConnection = value;}
		}

        /// <summary>
        /// Calls base.OnLoad, then reads the user, the startup environment and that environment's
        /// language from the logon object. Any exception in this sequence is shown as an error box,
        /// and the steps after it are skipped.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            try
            {
                base.OnLoad(e);

                //get local logon user
                m_username = DbQueryViewHelper.m_dblilogon.GetUserName();
                // The startup environment, not the logon object's current one, is what the form
                // starts with.
                m_runningEvn = DbQueryViewHelper.m_dblilogon.GetStartupEnvironment();
                m_runningLanguage = DbQueryViewHelper.m_dblilogon.GetCurLanguage(m_runningEvn);

                // The field already holds this name, so ChangeLanguage only applies the culture
                // and writes NoChange to panel 1.
                ChangeLanguage(m_runningLanguage);
                // Both password tools start hidden. EnableChangePassword keeps them hidden and
                // only sets their Enabled state.
                this.tbm.Tools["mniChangePassword"].SharedProps.Visible = false;
                this.tbm.Tools["btnChangePassword"].SharedProps.Visible = false;

                // The grid binds only when a session with a document type list was set before the
                // form loads; otherwise it stays empty until Reload.
                if (this._session != null && _session.DocumentTypes.DocumentTypeList != null)
                {
                    // The wait cursor covers only the binding, the column hiding and the field
                    // build.
                    WaitCursorEnabled(true);
                    gvDocumentTypes.DataSource = _session.DocumentTypes.DocumentTypeList;
                    // Band 0 is the only band; every column except the display name is hidden.
                    foreach (UltraGridColumn column in gvDocumentTypes.DisplayLayout.Bands[0].Columns)
                    {
                        // The key must match exactly, so a column with any other key, including a
                        // case variant, is hidden.
                        if (column.Key != "DocumentTypeDisplay")
                        {
                            column.Hidden = true;
                        }
                    }
                    DbQueryViewHelper.BuildDocumentTypeField();
                    WaitCursorEnabled(false);
                    // Runs only when the grid binds, so without a session the password tools keep
                    // their designer Enabled state.
                    this.EnableChangePassword();
                }

                // Registers the form with the culture manager so a later ApplyCulture translates
                // its text.
                ZALBEREN.Globalization.UIFactory.Instance.AddForm(this);
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowErrorMessage(ex.Message);
            }
        }
		
		#region Event Handlers

        /// <summary>
        /// The menu item and toolbar button for a command map to the same case. A key with no case
        /// falls through the switch and nothing happens.
        /// </summary>
        private void tbm_ToolClick(object sender, Infragistics.Win.UltraWinToolbars.ToolClickEventArgs e)
        {
            switch (e.Tool.Key)
            {
                case "btnConfiguration":
                case "Configuration":
                    {
                        // The settings dialog is modal, so the wait cursor is restored only after
                        // the whole reconfiguration has returned.
                        WaitCursorEnabled(true);
                        ProcessServerConfiguration();
                        WaitCursorEnabled(false);
                        break;
                    }
                case "btnAbout":
                case "About":
                    {
                        AboutBox aboutBox = new AboutBox();
                        aboutBox.ShowDialog();
                        break;
                    }
                case "Exit":
                    {
                        Close();
                        break;
                    }
                #region DbLi
                case "mniChangeEnvironment":
                case "btnChangeEnvironment":
                    {
                        //Change Environment
                        m_hasParam = new Hashtable();
                        // A fresh table is created for each dialog, so no keys from an earlier
                        // dialog are passed along.
                        m_hasParam.Add("UserName", m_username);
                        m_hasParam.Add("CurrEnv", m_runningEvn);
                        // The current environment comes from this form's field, while the default
                        // environment is asked of the logon object.
                        m_hasParam.Add("DefaultEnv", DbQueryViewHelper.m_dblilogon.GetCurDefaultEnv());
                        m_hasParam.Add("AppName", "DbArchive");
                        m_hasParam.Add("CurrLanguage", m_runningLanguage);
                        DbLoginLib.frmChangeEnvironment frmChangeEnv = new DbLoginLib.frmChangeEnvironment(m_hasParam);
                        // The dialog reports the chosen environment through ChangeEnvironment,
                        // which updates m_runningEvn before the status line below reads it.
                        frmChangeEnv.changeEnvironment += new ChangeEnvironment(ChangeEnvironment);
                        frmChangeEnv.ShowDialog(this);
                        // The result is read after the modal dialog closes, when any
                        // ChangeEnvironment callback has already run.
                        if (frmChangeEnv.DialogResult != DialogResult.OK)
                        {
                            UpdateStatus(MessageFactory.GetString("NoChange"));
                        }
                        else
                        {
                            // This replaces the " - " message that ChangeEnvironment wrote. If the
                            // dialog closes with OK without raising the event, the unchanged
                            // environment name is shown.
                            UpdateStatus(MessageFactory.GetString("NewEnvironment") + " " + m_runningEvn);
                        }
                        break;
                    }
                case "mniChangeUser":
                case "btnChangeUser":
                    {
                        //Change User
                        string username = DbQueryViewHelper.m_dblilogon.GetUserName();

                        //default login
                        LogbackInSelection();
                        // Called after the logon dialog, because the new user's guest status or
                        // login type may differ.
                        EnableChangePassword();

                        // A change of user is detected only by comparing names before and after
                        // the logon dialog; the same name again counts as no change.
                        if (username != DbQueryViewHelper.m_dblilogon.GetUserName())
                        {
                            //Change environment to user setting
                            m_runningEvn = DbQueryViewHelper.m_dblilogon.GetStartupEnvironment();
                            // Panel 0 takes the new user's startup environment directly, without
                            // going through ChangeEnvironment.
                            this.sbMain.Panels[0].Text = m_runningEvn;
                            // ChangeLanguage runs before NewUser is written, so its language
                            // message is overwritten at once on the next line.
                            ChangeLanguage(DbQueryViewHelper.m_dblilogon.GetCurLanguage(m_runningEvn));
                            UpdateStatus(MessageFactory.GetString("NewUser"));
                        }
                        else
                        {
                            // Reached also when the logon dialog was cancelled or failed, since
                            // the name is then unchanged.
                            UpdateStatus(MessageFactory.GetString("NoChange"));
                        }
                        break;
                    }
                case "mniChangePassword":
                case "btnChangePassword":
                    {
                        //Change Password
                        m_hasParam = new Hashtable();
                        // The password dialog receives only the user and language. A successful
                        // change leaves panel 1 as it was.
                        m_hasParam.Add("UserName", m_username);
                        m_hasParam.Add("CurrLanguage", m_runningLanguage);
                        frmChangePassword frmChangePwd = new frmChangePassword(m_hasParam);
                        frmChangePwd.ShowDialog(this);
                        if (frmChangePwd.DialogResult != DialogResult.OK)
                        {
                            UpdateStatus(MessageFactory.GetString("NoChange"));
                        }
                        break;
                    }
                case "mniChangeLanguage":
                case "btnChangeLanguage":
                    {
                        //Change Language
                        m_hasParam = new Hashtable();
                        m_hasParam.Add("UserName", m_username);
                        m_hasParam.Add("EnvName", m_runningEvn);
                        m_hasParam.Add("CurrLanguage", m_runningLanguage);
                        // DefaultLanguage is the language stored for the running environment,
                        // whereas CurrLanguage is the one this form last applied.
                        m_hasParam.Add("DefaultLanguage", DbQueryViewHelper.m_dblilogon.GetCurLanguage(m_runningEvn));
                        // Throws when the config file has no LanguageList setting; nothing here
                        // catches it.
                        m_hasParam.Add("LanguageList", configurationFile.AppSettings.Settings["LanguageList"].Value);
                        frmChangeLanguage frmChangeLanguage = new frmChangeLanguage(m_hasParam);
                        // The callback updates m_runningLanguage, so the branch after an OK result
                        // reads the chosen name.
                        frmChangeLanguage.changeLanguage += new ChangeLanguage(ChangeLanguage);
                        frmChangeLanguage.ShowDialog(this);
                        if (frmChangeLanguage.DialogResult != DialogResult.OK)
                        {
                            UpdateStatus(MessageFactory.GetString("NoChange"));
                        }
                        else
                        {
                            // An empty language name stands for the Windows default language.
                            if (m_runningLanguage == "")
                            {
                                UpdateStatus(MessageFactory.GetString("NewLanguage") + " - " + MessageFactory.GetString("UseWindowsDefault"));
                            }
                            else
                            {
                                // The language name is also used as a message key to fetch its
                                // display text.
                                UpdateStatus(MessageFactory.GetString("NewLanguage") + " - " + MessageFactory.GetString(m_runningLanguage));
                            }
                        }
                        break;
                    }
                case "btnCurrentStatus":
                    {
                        m_hasParam = new Hashtable();
                        // The status window takes the user name fresh from the logon object rather
                        // than from m_username.
                        m_hasParam.Add("UserName", DbQueryViewHelper.m_dblilogon.GetUserName());
                        m_hasParam.Add("CurEnvName", m_runningEvn);
                        m_hasParam.Add("DefaultEnvName", DbQueryViewHelper.m_dblilogon.GetCurDefaultEnv());
                        m_hasParam.Add("CurrLanguage", m_runningLanguage);
                        m_hasParam.Add("DefaultLanguage", DbQueryViewHelper.m_dblilogon.GetCurLanguage(m_runningEvn));
                        DbLoginLib.frmCurrentStatus frmCurrentStatus = new frmCurrentStatus(m_hasParam);
                        frmCurrentStatus.ShowDialog(this);
                        break;
                    }
                #endregion
                case "mniHelp":
                    {
                        // Opens help topic "12" with this form as owner.
                        V1Common.HelpFile.GetHelp(this, "12", "", "mniHelp");
                        break;
                    }
            }
        }

        /// <summary>
        /// Refills the grid from the helper's session after the server's document types have been
        /// fetched again; DataBind makes the grid pick up the new list.
        /// </summary>
        private void ReBindingData()
        {
            gvDocumentTypes.DataSource = DbQueryViewHelper._session.DocumentTypes.DocumentTypeList;
            gvDocumentTypes.DataBind();
        }

        /// <summary>
        /// Runs in this order: settings dialog, port check, reconnect confirmation, clearing the
        /// grid, logoff and disconnect of any old handle, connect, SID login, version read, stored
        /// default, document type fetch and rebind. Any exception is shown as an error box.
        /// </summary>
        private void ProcessServerConfiguration()
        {
            try
            {
                // Nothing assigns this later, so the new server record and the session both
                // receive an empty user name.
                string tempUserName = string.Empty;
                // Filled through ref by UserSIDLogin and then copied into the session token.
                int tempUserToken = 0;

                SettingsInputForm inputForm = new SettingsInputForm();
                DbQueryViewHelper.SetSettingInputDialog(inputForm);

                // Both the server and the port must be non-empty to reuse the last entries;
                // otherwise the dialog starts from its own defaults.
                if (this.temp_server != string.Empty && this.temp_port != string.Empty)
                {
                    inputForm.SetOriginalInputValue(this.temp_server, this.temp_port);
                }
                else
                {
                    inputForm.SetOriginalInputValue();
                }

                // Modal; OKProcess tells whether the user confirmed, and nothing below runs
                // otherwise.
                inputForm.ShowDialog();

                // Every early return below keeps the trimmed server and port in temp_server and
                // temp_port, so the dialog reopens with what the user typed even when the value
                // was rejected or the reconnect was declined.
                if (inputForm.OKProcess)
                {
                    this.temp_server = inputForm.Input1.Text.Trim();
                    this.temp_port = inputForm.Input2.Text.Trim();

                    // The server name is stored before the port is checked, so a rejected port
                    // still leaves the new name in place.
                    DbQueryViewHelper._serverName = inputForm.Input1.Text.Trim();

                    //Check port
                    if (!Common.StringHelper.IsNumeric(inputForm.Input2.Text.Trim()))
                    {
                        // For example, "80a" fails IsNumeric and stops here, with the new server
                        // name already stored.
                        MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("ServerPort_Illegal"));
                        return;
                    }

                    // The port text passed IsNumeric above, yet Convert.ToInt32 still throws on a
                    // value outside the Int32 range; the catch below shows that message.
                    DbQueryViewHelper._serverPort = Convert.ToInt32(inputForm.Input2.Text.Trim());

                    //Reconnect server
                    if (DialogResult.Yes != MessageBoxEx.ShowYesNoConfirmation(MessageFactory.GetString("Server_Reconnect_Confirm")))
                    {
                        // Declining keeps the new name and port in the helper but leaves the
                        // existing connection and grid untouched.
                        return;
                    }

                    // The list is cleared and rebound before reconnecting, so the grid shows
                    // nothing while the new server is tried; if the connection then fails, the
                    // grid stays empty.
                    _session.DocumentTypes.Reset();
                    gvDocumentTypes.DataSource = _session.DocumentTypes.DocumentTypeList;
                    // Lets the emptied grid repaint before the blocking connect call that follows.
                    Application.DoEvents();

                    // A blank server name with a numeric port passes the earlier checks and is
                    // caught only here, after the grid has already been emptied.
                    if (string.IsNullOrEmpty(DbQueryViewHelper._serverName))
                    {
                        MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("ServerPort_Illegal"));
                        return;
                    }

                    //Server Connect
                    if (DbQueryViewHelper._hServer != 0)
                    {
                        // The old handle is logged off and then disconnected, in that order.
                        _serverBC.DbCSLogoff(DbQueryViewHelper._hServer);
                        _serverBC.DbCSDisconnect(DbQueryViewHelper._hServer);

                        //reset Server
                        DbQueryViewHelper._hServer = 0;
                        // Only in this branch does the existing Server record take the new name
                        // and port in place.
                        DbQueryViewHelper.Server.ServerName = DbQueryViewHelper._serverName;
                        DbQueryViewHelper.Server.ServerPort = DbQueryViewHelper._serverPort;
                    }

                    //=> Validate Server?
                    DBQuery.BusinessEntity.Server server = new DBQuery.BusinessEntity.Server(DbQueryViewHelper._serverName, DbQueryViewHelper._serverPort);
                    // The connect call returns the handle that every later call on the server
                    // uses; 0 marks a failure.
                    DbQueryViewHelper._hServer = _serverBC.DbCSConnect(server);

                    // A handle of 0 means the connect failed; the stored default then records
                    // Server, which holds the new name and port only if an old connection existed
                    // above.
                    if (DbQueryViewHelper._hServer == 0)
                    {
                        _serverBC.UpdateDefault(DbQueryViewHelper.Server);

                        MessageBoxEx.ShowWarningMessage(MessageFactory.GetString("Unable_Connect_Server"));
                        return;
                    }

                    //=> Get Token
                    if (DbQueryViewHelper.UserSIDLogin(DbQueryViewHelper._hServer, DbQueryViewHelper.m_dblilogon.GetSID(), ref tempUserToken))
                    {
                        // A new Server record, with the handle and Connected set to 1, replaces
                        // the helper's record and becomes the stored default.
                        DBQuery.BusinessEntity.Server temp = new DBQuery.BusinessEntity.Server(DbQueryViewHelper._serverName, DbQueryViewHelper._serverPort);
                        temp.Handle = DbQueryViewHelper._hServer;
                        temp.UserName = tempUserName;
                        temp.Connected = 1;
                        // The server version is read only after the login succeeds.
                        DbQueryViewHelper._serverVersionNo = _serverBC.DbCSServerVersion(DbQueryViewHelper._hServer);
                        DbQueryViewHelper._session.Username = tempUserName;
                        DbQueryViewHelper._session.Token = tempUserToken;
                        DbQueryViewHelper.Server = temp;

                        _serverBC.UpdateDefault(temp);

                        //Server Document Types
                        DbQueryViewHelper.GetServerDocumentTypes(DbQueryViewHelper._hServer);
                        // GetServerDocumentTypes fills the helper's session list, which
                        // ReBindingData then binds.
                        ReBindingData();
                    }
                    else
                    {
                        // When the token login fails the new handle is closed and reset to 0, so
                        // later calls see no connection.
                        if (DbQueryViewHelper._hServer != 0)
                        {
                            // Unlike the teardown of the old handle, no logoff precedes this
                            // disconnect.
                            _serverBC.DbCSDisconnect(DbQueryViewHelper._hServer);
                            DbQueryViewHelper._hServer = 0;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message box shows the raw exception text, for example an out-of-range port.
                MessageBoxEx.ShowErrorMessage(ex.Message);
            }
        }

        private void gvDocumentTypes_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Enter (13) searches the row tracked by AfterSelectChange and Escape (27) closes the
            // form. With no selection yet, the null row leads to the "unable to access" message.
            if (e.KeyChar == (char)Keys.Enter)		//Query
            {
                DisplayDocumentSearch(this._selectDocType);
            }
            else if (e.KeyChar == (char)Keys.Escape)		//Close
            {
                Close();
            }
        }

        private void gvDocumentTypes_DoubleClickRow(object sender, DoubleClickRowEventArgs e)
        {
            // A row whose list object is not a DocumentType gives null and so the "unable to
            // access" message.
            DisplayDocumentSearch(e.Row.ListObject as BusinessEntity.DocumentType);
        }

        /// <summary>
        /// Last row reported by AfterSelectChange; it stays null until a row is first selected.
        /// </summary>
        BusinessEntity.DocumentType _selectDocType;
        /// <summary>
        /// Only the first selected row is tracked; clearing the selection keeps the previous
        /// document type.
        /// </summary>
        private void gvDocumentTypes_AfterSelectChange(object sender, AfterSelectChangeEventArgs e)
        {
            if (gvDocumentTypes.Selected.Rows.Count > 0)
            {
                _selectDocType = gvDocumentTypes.Selected.Rows[0].ListObject as BusinessEntity.DocumentType;
            }
        }

        /// <summary>
        /// Rejects a null type, builds its fields on the current server handle, then opens the
        /// search screen only if at least one field exists.
        /// </summary>
        private void DisplayDocumentSearch(BusinessEntity.DocumentType documentType)
        {
            if (documentType == null)
            {
                MessageBoxEx.ShowInformationMessage(MessageFactory.GetString("DocumentTypesForm_Unable_Access_DocumentType"));
                return;
            }

            try
            {
                // Passed by ref because the call may replace the object; Fields is read from
                // whatever comes back.
                _documentTypeBC.BuildDocumentType(DbQueryViewHelper._hServer, ref documentType);
                // A type with no fields gives an information message instead of an empty search
                // screen.
                if (documentType.Fields.Count == 0)
                {
                    //Information Message
                    MessageBoxEx.ShowInformationMessage(string.Format(MessageFactory.GetString("DocumentTypesForm_NoFields_Search"), documentType.DocumentTypeDisplay),
                        MessageFactory.GetString("Document_Type_Search"));
                }
                else
                {
                    DisplayDocumentSearchScreen(documentType);
                }
            }
            catch (Exception ex)
            {
                // The error box is shown only when ProcessException returns true for this layer.
                if (ExceptionHelper.ProcessException(ex, "Presentation"))
                {
                    MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("Document_Search_Display_Error"));
                }
            }
        }

        /// <summary>
        /// Display Document Search
        /// </summary>
        private void DisplayDocumentSearchScreen(BusinessEntity.DocumentType documentType)
        {
            // Each search creates a new screen, which inherits the running environment and is
            // disposed once closed.
            ArchiveRetrieveForm archiveRetrieveForm = new ArchiveRetrieveForm();
            //Pass current environment to search screen
            archiveRetrieveForm.m_runningEvn = this.m_runningEvn;

            archiveRetrieveForm.DocumentType = documentType;

            // With a document type whose display is "Invoice", the title reads as the translated
            // Find_From_Document_Type text followed by " - Invoice".
            archiveRetrieveForm.Text = string.Format("{0} - {1}", MessageFactory.GetString("Find_From_Document_Type"), documentType.DocumentTypeDisplay);

            // Modal, so this form waits until the search screen is closed.
            archiveRetrieveForm.ShowDialog();
            // A form shown with ShowDialog is not disposed on close, so it is disposed here.
            archiveRetrieveForm.Dispose();
        }

        private void btnQuery_Click(object sender, EventArgs e)
        {
            // Clicking with no active row does nothing and shows no message.
            if (gvDocumentTypes.ActiveRow == null)
            {
                return;
            }

            // Uses the active row, which may differ from the selected row that Enter in the grid
            // searches.
            DisplayDocumentSearch(gvDocumentTypes.ActiveRow.ListObject as BusinessEntity.DocumentType);
        }
		#endregion

        #region WaitCursorEnabled
        /// <summary>
        /// Description: WaitCursorEnabled
        /// </summary>
        private void WaitCursorEnabled(bool enabled)
        {
            // Sets Cursor.Current for the calling thread only; it does not change the form's
            // Cursor property.
            if (enabled)
            {
                Cursor.Current = Cursors.WaitCursor;
            }
            else
            {
                Cursor.Current = Cursors.Default;
            }
        }
        #endregion

        #region Save State

        /// <summary>
        /// Position and size are saved only in the Normal state, so a maximised or minimised window
        /// keeps its last normal bounds; the state itself is always saved.
        /// </summary>
        protected override void SaveFormState()
        {
            if (this.WindowState == FormWindowState.Normal)
            {
                V1Common.RegEdit.SaveSetting(
                    @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm",
                    "Left", this.Left);

                V1Common.RegEdit.SaveSetting(
                    @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm",
                    "Top", this.Top);

                V1Common.RegEdit.SaveSetting(
                    @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm",
                    "Width", this.Width);

                V1Common.RegEdit.SaveSetting(
                    @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm",
                    "Height", this.Height);
            }

            // The state is stored as the FormWindowState integer, so a form closed while minimised
            // or maximised reloads in that state.
            V1Common.RegEdit.SaveSetting(
                @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm",
                "State", (int)this.WindowState);

        }


        /// <summary>
        /// Defaults apply when no value is stored: 300, 200, 437 by 569, Normal. Bounds are set
        /// before WindowState so a maximised window restores to them.
        /// </summary>
        protected override void LoadFormState()
        {
            this.Left = V1Common.RegEdit.GetSetting(
                @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm", "Left", 300);

            this.Top = V1Common.RegEdit.GetSetting(
                @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm", "Top", 200);

            this.Width = V1Common.RegEdit.GetSetting(
                @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm", "Width", 437);

            this.Height = V1Common.RegEdit.GetSetting(
                @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm", "Height", 569);

            // The stored integer is cast back without range checks.
            this.WindowState = (FormWindowState)V1Common.RegEdit.GetSetting(
                @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm", "State", (int)FormWindowState.Normal);
        }

        #endregion
        #region DbLi
        /// <summary>
        /// Shown is raised only the first time the form is displayed, so this handler subscribes
        /// once.
        /// </summary>
        private void DocumentTypeForm_Shown(object sender, EventArgs e)
        {

            // Subscribed on Shown rather than in the constructor, so logon status messages reach
            // the status bar only once the form is visible.
            DbQueryViewHelper.m_dblilogon.updateStatus += new UpdateStatus(UpdateStatus);

        }

        /// <summary>
        /// Panel 0 always takes the new name, even when it matches the running environment and
        /// nothing else changes.
        /// </summary>
        protected void ChangeEnvironment(String EvnName)
        {
            // Runs as the environment dialog's callback, before that dialog returns.
            this.sbMain.Panels[0].Text = EvnName;

            if (EvnName == m_runningEvn)
            {
                UpdateStatus(MessageFactory.GetString("NoChange"));
                return;
            }

            // The field is updated before the reconnect, and the language of the new environment
            // is then looked up with it.
            m_runningEvn = EvnName;
            UpdateStatus(MessageFactory.GetString("NewEnvironment") + " - " + EvnName);

            //Reconnect Server
            DbQueryViewHelper.DbQueryDespatcherNew(new string[0]);

            //Change Language
            ChangeLanguage(DbQueryViewHelper.m_dblilogon.GetCurLanguage(m_runningEvn));

            
        }

        /// <summary>
        /// The culture is applied even when the name is unchanged, so both factories stay in step
        /// with it. An empty name gives the invariant culture; an unknown name throws.
        /// </summary>
        protected void ChangeLanguage(string LanguageName)
        {
            // A separate CultureInfo is built for each factory from the same name.
            ZALBEREN.Globalization.UIFactory.Instance.ApplyCulture(new System.Globalization.CultureInfo(LanguageName));
            ZALBEREN.Globalization.MessageFactory.Instance.ApplyCulture(new System.Globalization.CultureInfo(LanguageName));
            // The comparison uses the name before this call, so passing the running name skips the
            // field update below.
            if (LanguageName == m_runningLanguage)
            {
                // Keeps a "NewUser" message in panel 1 from being overwritten by the language
                // message during a user change.
                if (this.sbMain.Panels[1].Text != MessageFactory.GetString("NewUser"))
                {
                    UpdateStatus(MessageFactory.GetString("NoChange"));
                }
                return;
            }
            // Stored before the message so that the display text is looked up under the new name.
            m_runningLanguage = LanguageName;

            if (this.sbMain.Panels[1].Text != MessageFactory.GetString("NewUser"))
            {
                // The culture is already applied, so the message appears in the new language.
                UpdateStatus(MessageFactory.GetString("NewLanguage") + " - " + MessageFactory.GetString(m_runningLanguage));

            }

            
        }

        //Login Selection
        protected void LogbackInSelection()
        {
            // Filled through ref by the manual logon call.
            int nToken = 0;
            int nTimeOut = 0;
            string strMessage = "";

            try
            {
                // These reads discard their results and have no effect on the logon.
                V1Common.RegEdit.GetSetting(@"HKEY_LOCAL_MACHINE\Software\Example Vendor\DbLogin", "ServerName", "");
                V1Common.RegEdit.GetSetting(@"HKEY_LOCAL_MACHINE\Software\Example Vendor\DbLogin", "ServerPort", "");

                // The logon dialog is given this form's language before it opens.
                DbQueryViewHelper.m_dblilogon.CurrLanguage = m_runningLanguage;
                // The status selects the outcome: 0 shows the returned message, 1 reports no
                // change, -1 shows any message and closes the form, and any other value is a new
                // logon.
                int nStatus = DbQueryViewHelper.m_dblilogon.DbLIManualInterventionLogon(this.m_username, null, ref nToken, ref nTimeOut, ref strMessage);
                if (nStatus == 0)
                {
                    MessageBoxEx.ShowErrorMessage(strMessage, "DbLogin Authenticate");
                }
                else if (nStatus == 1)
                {
                    UpdateStatus(MessageFactory.GetString("NoChange"));
                }
                else if (nStatus == -1)
                {
                    if (strMessage != "")
                    {
                        MessageBoxEx.ShowErrorMessage(strMessage, "DbLogin Authenticate");
                    }
                    // The form closes on -1 even when no message came back.
                    Close();
                }
                else if (nStatus != 0)
                {
                    // After a new logon, the user and the language of the logon object's current
                    // environment are copied in before the helper reconnects.
                    m_username = DbQueryViewHelper.m_dblilogon.GetUserName();
                    m_runningLanguage = DbQueryViewHelper.m_dblilogon.GetCurLanguage(DbQueryViewHelper.m_dblilogon.GetCurEvn());
                    WaitCursorEnabled(true);
                    DbQueryViewHelper.DbQueryDespatcherNew(new string[0]);
                    WaitCursorEnabled(false);
                }

            }
            catch (Exception ex)
            {
                // Any exception shows the cannot-connect message first and is then passed to
                // ProcessException.
                MessageBoxEx.ShowErrorMessage(MessageFactory.GetString("CANNOT_CONNECT_SERVER"), "DbLogin");
                ExceptionHelper.ProcessException(ex, "Presentation");
            }

        }

        /// <summary>
        /// Guest users and Windows or AD logons cannot change their password here; only other login
        /// types enable the tools.
        /// </summary>
        protected void EnableChangePassword()
        {
            // Hides both tools on every call, so only their Enabled state varies below.
            this.tbm.Tools["mniChangePassword"].SharedProps.Visible = false;
            this.tbm.Tools["btnChangePassword"].SharedProps.Visible = false;
            
            if(DbQueryViewHelper.m_dblilogon.IsGuestUser()){

                this.tbm.Tools["mniChangePassword"].SharedProps.Enabled = false;
                this.tbm.Tools["btnChangePassword"].SharedProps.Enabled = false;
            }
            else if (DbQueryViewHelper.m_dblilogon.DefaultLoginType == DbLoginLib.Session.LoginTypes.Windows || DbQueryViewHelper.m_dblilogon.DefaultLoginType == DbLoginLib.Session.LoginTypes.AD)
            {
                this.tbm.Tools["mniChangePassword"].SharedProps.Enabled = false;
                this.tbm.Tools["btnChangePassword"].SharedProps.Enabled = false;
            }

            else
            {
                this.tbm.Tools["mniChangePassword"].SharedProps.Enabled = true;
                this.tbm.Tools["btnChangePassword"].SharedProps.Enabled = true;
            }
        }

        /// <summary>
        /// Writes to panel 1 only. It is also the handler subscribed to the logon object's
        /// updateStatus event.
        /// </summary>
        private void UpdateStatus(string strmsg)
        {
            this.sbMain.Panels[1].Text = strmsg;
        }
        #endregion DbLi

        /// <summary>
        /// Rebinds the grid from the session. The first call also reads the user, environment and
        /// language and writes them to the status bar; m_firstLoad makes this happen once.
        /// </summary>
        public void Reload()
        {
            try
            {
                // Performs the same binding, column hiding and field build as OnLoad, so a session
                // set after loading still fills the grid.
                if (this._session != null && _session.DocumentTypes.DocumentTypeList != null)
                {
                    WaitCursorEnabled(true);
                    gvDocumentTypes.DataSource = _session.DocumentTypes.DocumentTypeList;
                    foreach (UltraGridColumn column in gvDocumentTypes.DisplayLayout.Bands[0].Columns)
                    {
                        if (column.Key != "DocumentTypeDisplay")
                        {
                            column.Hidden = true;
                        }
                    }
                    DbQueryViewHelper.BuildDocumentTypeField();
                    WaitCursorEnabled(false);
                    this.EnableChangePassword();
                }

                // Runs only on the first Reload because OnLoad may already have set these; later
                // calls would otherwise reset a changed environment.
                if (m_firstLoad)
                {
                    //get local logon user
                    m_username = DbQueryViewHelper.m_dblilogon.GetUserName();
                    m_runningEvn = DbQueryViewHelper.m_dblilogon.GetStartupEnvironment();
                    m_runningLanguage = DbQueryViewHelper.m_dblilogon.GetCurLanguage(m_runningEvn);

                    // The name equals the running language, so this writes NoChange, which the
                    // next line clears.
                    ChangeLanguage(m_runningLanguage);
                    UpdateStatus("");
                    // Panel 0 gets the startup environment, even when OnLoad already read the same
                    // value.
                    this.sbMain.Panels[0].Text = m_runningEvn;

                    m_firstLoad = false;
                }
                
            }
            catch (Exception ex)
            {
                MessageBoxEx.ShowErrorMessage(ex.Message);
            }
        }
		#region Windows Form Designer generated code

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose( bool disposing )
		{
			// Disposes components, which owns tbm because the manager is created with this
			// container.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}		
		/// <summary>
		/// Container created in InitializeComponent; it holds tbm.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Tools are found by key string, so the keys used in tbm_ToolClick and
		/// EnableChangePassword must match the keys created in InitializeComponent.
		/// </summary>
		private Infragistics.Win.UltraWinToolbars.UltraToolbarsManager tbm;
        private System.Windows.Forms.Panel frmChooseTable_Fill_Panel;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _frmChooseTable_Toolbars_Dock_Area_Left;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _frmChooseTable_Toolbars_Dock_Area_Right;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _frmChooseTable_Toolbars_Dock_Area_Top;
        private Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea _frmChooseTable_Toolbars_Dock_Area_Bottom;
        /// <summary>
        /// Single-band grid of document types; a click selects the whole row, and a header click
        /// sorts on that one column.
        /// </summary>
        private UltraGrid gvDocumentTypes;
        private Infragistics.Win.Misc.UltraGroupBox gbAction;
        private Infragistics.Win.Misc.UltraButton btnQuery;
        /// <summary>
        /// Two automatically sized panels: environment in panel 0 and status message in panel 1.
        /// </summary>
        private Infragistics.Win.UltraWinStatusBar.UltraStatusBar sbMain;

		/// <summary>
		/// Both configuration tools are created with Visible false, and the password tools are
		/// registered in tbm.Tools but placed on no toolbar or menu. The environment, user and
		/// language items sit under the Help menu. Exit uses Ctrl+X, About F3 and Help F1.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinGrid.UltraGridBand ultraGridBand1 = new Infragistics.Win.UltraWinGrid.UltraGridBand("", -1);
            Infragistics.Win.UltraWinGrid.UltraGridColumn ultraGridColumn1 = new Infragistics.Win.UltraWinGrid.UltraGridColumn("DocumentTypeDisplay", 0);
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance3 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance4 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance5 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance6 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance7 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance8 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance9 = new Infragistics.Win.Appearance();
            Infragistics.Win.Appearance appearance10 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar1 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("mainmenu");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool1 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("File");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool2 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Help");
            Infragistics.Win.UltraWinToolbars.UltraToolbar ultraToolbar2 = new Infragistics.Win.UltraWinToolbars.UltraToolbar("maintoolbar");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool1 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnConfiguration");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool2 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnAbout");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool3 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("UserConfig");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool4 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("File");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool3 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Configuration");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool4 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Exit");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool5 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("Help");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool5 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniHelp");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool6 = new Infragistics.Win.UltraWinToolbars.ButtonTool("About");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool7 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniChangeEnvironment");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool8 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniChangeUser");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool9 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniChangeLanguage");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool10 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnConfiguration");
            Infragistics.Win.Appearance appearance11 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool11 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnAbout");
            Infragistics.Win.Appearance appearance12 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool12 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonTool1");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool6 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("PopupMenuTool1");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool13 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonTool2");
            Infragistics.Win.UltraWinToolbars.LabelTool labelTool1 = new Infragistics.Win.UltraWinToolbars.LabelTool("LabelTool1");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool14 = new Infragistics.Win.UltraWinToolbars.ButtonTool("ButtonTool2");
            Infragistics.Win.UltraWinToolbars.LabelTool labelTool2 = new Infragistics.Win.UltraWinToolbars.LabelTool("LabelTool1");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool15 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Configuration");
            Infragistics.Win.Appearance appearance13 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool16 = new Infragistics.Win.UltraWinToolbars.ButtonTool("Exit");
            Infragistics.Win.Appearance appearance14 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool17 = new Infragistics.Win.UltraWinToolbars.ButtonTool("About");
            Infragistics.Win.Appearance appearance15 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool18 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniChangeEnvironment");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool19 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniChangeUser");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool20 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniChangePassword");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool21 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniChangeLanguage");
            Infragistics.Win.UltraWinToolbars.PopupMenuTool popupMenuTool7 = new Infragistics.Win.UltraWinToolbars.PopupMenuTool("UserConfig");
            Infragistics.Win.Appearance appearance16 = new Infragistics.Win.Appearance();
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool22 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnCurrentStatus");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool23 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnChangeEnvironment");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool24 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnChangeUser");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool25 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnChangeLanguage");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool26 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnCurrentStatus");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool27 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnChangeEnvironment");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool28 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnChangeUser");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool29 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnChangePassword");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool30 = new Infragistics.Win.UltraWinToolbars.ButtonTool("btnChangeLanguage");
            Infragistics.Win.UltraWinToolbars.ButtonTool buttonTool31 = new Infragistics.Win.UltraWinToolbars.ButtonTool("mniHelp");
            this.frmChooseTable_Fill_Panel = new System.Windows.Forms.Panel();
            this.gvDocumentTypes = new Infragistics.Win.UltraWinGrid.UltraGrid();
            this.gbAction = new Infragistics.Win.Misc.UltraGroupBox();
            this.sbMain = new Infragistics.Win.UltraWinStatusBar.UltraStatusBar();
            this.btnQuery = new Infragistics.Win.Misc.UltraButton();
            this._frmChooseTable_Toolbars_Dock_Area_Left = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.tbm = new Infragistics.Win.UltraWinToolbars.UltraToolbarsManager(this.components);
            this._frmChooseTable_Toolbars_Dock_Area_Right = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._frmChooseTable_Toolbars_Dock_Area_Top = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this._frmChooseTable_Toolbars_Dock_Area_Bottom = new Infragistics.Win.UltraWinToolbars.UltraToolbarsDockArea();
            this.frmChooseTable_Fill_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvDocumentTypes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbAction)).BeginInit();
            this.gbAction.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tbm)).BeginInit();
            this.SuspendLayout();
            // 
            // frmChooseTable_Fill_Panel
            // 
            this.frmChooseTable_Fill_Panel.Controls.Add(this.gvDocumentTypes);
            this.frmChooseTable_Fill_Panel.Controls.Add(this.gbAction);
            this.frmChooseTable_Fill_Panel.Cursor = System.Windows.Forms.Cursors.Default;
            this.frmChooseTable_Fill_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.frmChooseTable_Fill_Panel.Location = new System.Drawing.Point(0, 93);
            this.frmChooseTable_Fill_Panel.Name = "frmChooseTable_Fill_Panel";
            this.frmChooseTable_Fill_Panel.Size = new System.Drawing.Size(421, 450);
            this.frmChooseTable_Fill_Panel.TabIndex = 0;
            // 
            // gvDocumentTypes
            // 
            this.gvDocumentTypes.DisplayLayout.AutoFitStyle = Infragistics.Win.UltraWinGrid.AutoFitStyle.ResizeAllColumns;
            ultraGridColumn1.Header.Caption = "Title";
            ultraGridColumn1.Header.VisiblePosition = 0;
            ultraGridColumn1.Width = 421;
            ultraGridBand1.Columns.AddRange(new Object[] {
            ultraGridColumn1});
            ultraGridBand1.Expandable = false;
            ultraGridBand1.Header.TextOrientation = new Infragistics.Win.TextOrientationInfo(0, Infragistics.Win.TextFlowDirection.Horizontal);
            this.gvDocumentTypes.DisplayLayout.BandsSerializer.Add(ultraGridBand1);
            this.gvDocumentTypes.DisplayLayout.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.gvDocumentTypes.DisplayLayout.CaptionVisible = Infragistics.Win.DefaultableBoolean.False;
            appearance1.BackColor = System.Drawing.SystemColors.ActiveBorder;
            appearance1.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance1.BackGradientStyle = Infragistics.Win.GradientStyle.Horizontal;
            appearance1.BorderColor = System.Drawing.SystemColors.Window;
            this.gvDocumentTypes.DisplayLayout.GroupByBox.Appearance = appearance1;
            appearance2.ForeColor = System.Drawing.SystemColors.GrayText;
            this.gvDocumentTypes.DisplayLayout.GroupByBox.BandLabelAppearance = appearance2;
            this.gvDocumentTypes.DisplayLayout.GroupByBox.BorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.gvDocumentTypes.DisplayLayout.GroupByBox.Hidden = true;
            appearance3.BackColor = System.Drawing.SystemColors.ControlLightLight;
            appearance3.BackColor2 = System.Drawing.SystemColors.Control;
            appearance3.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance3.ForeColor = System.Drawing.SystemColors.GrayText;
            this.gvDocumentTypes.DisplayLayout.GroupByBox.PromptAppearance = appearance3;
            this.gvDocumentTypes.DisplayLayout.MaxColScrollRegions = 1;
            this.gvDocumentTypes.DisplayLayout.MaxRowScrollRegions = 1;
            appearance4.BackColor = System.Drawing.SystemColors.Window;
            appearance4.ForeColor = System.Drawing.SystemColors.ControlText;
            this.gvDocumentTypes.DisplayLayout.Override.ActiveCellAppearance = appearance4;
            appearance5.BackColor = System.Drawing.SystemColors.Highlight;
            appearance5.ForeColor = System.Drawing.SystemColors.HighlightText;
            this.gvDocumentTypes.DisplayLayout.Override.ActiveRowAppearance = appearance5;
            this.gvDocumentTypes.DisplayLayout.Override.AllowGroupBy = Infragistics.Win.DefaultableBoolean.False;
            this.gvDocumentTypes.DisplayLayout.Override.BorderStyleCell = Infragistics.Win.UIElementBorderStyle.None;
            this.gvDocumentTypes.DisplayLayout.Override.BorderStyleRow = Infragistics.Win.UIElementBorderStyle.None;
            appearance6.BackColor = System.Drawing.SystemColors.Window;
            this.gvDocumentTypes.DisplayLayout.Override.CardAreaAppearance = appearance6;
            appearance7.TextTrimming = Infragistics.Win.TextTrimming.EllipsisCharacter;
            this.gvDocumentTypes.DisplayLayout.Override.CellAppearance = appearance7;
            this.gvDocumentTypes.DisplayLayout.Override.CellClickAction = Infragistics.Win.UltraWinGrid.CellClickAction.RowSelect;
            this.gvDocumentTypes.DisplayLayout.Override.CellPadding = 0;
            this.gvDocumentTypes.DisplayLayout.Override.ColumnAutoSizeMode = Infragistics.Win.UltraWinGrid.ColumnAutoSizeMode.VisibleRows;
            this.gvDocumentTypes.DisplayLayout.Override.ColumnSizingArea = Infragistics.Win.UltraWinGrid.ColumnSizingArea.EntireColumn;
            appearance8.BackColor = System.Drawing.SystemColors.Control;
            appearance8.BackColor2 = System.Drawing.SystemColors.ControlDark;
            appearance8.BackGradientAlignment = Infragistics.Win.GradientAlignment.Element;
            appearance8.BackGradientStyle = Infragistics.Win.GradientStyle.Vertical;
            appearance8.BorderColor = System.Drawing.SystemColors.Window;
            this.gvDocumentTypes.DisplayLayout.Override.GroupByRowAppearance = appearance8;
            appearance9.TextHAlignAsString = "Left";
            this.gvDocumentTypes.DisplayLayout.Override.HeaderAppearance = appearance9;
            this.gvDocumentTypes.DisplayLayout.Override.HeaderClickAction = Infragistics.Win.UltraWinGrid.HeaderClickAction.SortSingle;
            this.gvDocumentTypes.DisplayLayout.Override.HeaderStyle = Infragistics.Win.HeaderStyle.WindowsXPCommand;
            this.gvDocumentTypes.DisplayLayout.Override.RowSelectors = Infragistics.Win.DefaultableBoolean.False;
            appearance10.BackColor = System.Drawing.SystemColors.ControlLight;
            this.gvDocumentTypes.DisplayLayout.Override.TemplateAddRowAppearance = appearance10;
            this.gvDocumentTypes.DisplayLayout.ScrollBounds = Infragistics.Win.UltraWinGrid.ScrollBounds.ScrollToLastItem;
            this.gvDocumentTypes.DisplayLayout.ScrollStyle = Infragistics.Win.UltraWinGrid.ScrollStyle.Immediate;
            this.gvDocumentTypes.DisplayLayout.ViewStyle = Infragistics.Win.UltraWinGrid.ViewStyle.SingleBand;
            this.gvDocumentTypes.DisplayLayout.ViewStyleBand = Infragistics.Win.UltraWinGrid.ViewStyleBand.OutlookGroupBy;
            this.gvDocumentTypes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gvDocumentTypes.Location = new System.Drawing.Point(0, 0);
            this.gvDocumentTypes.Name = "gvDocumentTypes";
            this.gvDocumentTypes.Size = new System.Drawing.Size(421, 386);
            this.gvDocumentTypes.TabIndex = 2;
            this.gvDocumentTypes.DoubleClickRow += new Infragistics.Win.UltraWinGrid.DoubleClickRowEventHandler(this.gvDocumentTypes_DoubleClickRow);
            this.gvDocumentTypes.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.gvDocumentTypes_KeyPress);
            this.gvDocumentTypes.AfterSelectChange += new Infragistics.Win.UltraWinGrid.AfterSelectChangeEventHandler(this.gvDocumentTypes_AfterSelectChange);
            // 
            // gbAction
            // 
            this.gbAction.Controls.Add(this.sbMain);
            this.gbAction.Controls.Add(this.btnQuery);
            this.gbAction.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gbAction.Location = new System.Drawing.Point(0, 386);
            this.gbAction.Name = "gbAction";
            this.gbAction.Size = new System.Drawing.Size(421, 64);
            this.gbAction.TabIndex = 3;
            // 
            // sbMain
            // 
            this.sbMain.Location = new System.Drawing.Point(3, 38);
            this.sbMain.Name = "sbMain";
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            ultraStatusPanel2.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Automatic;
            this.sbMain.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2});
            this.sbMain.Size = new System.Drawing.Size(415, 23);
            this.sbMain.TabIndex = 2;
            // 
            // btnQuery
            // 
            this.btnQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnQuery.Location = new System.Drawing.Point(341, 10);
            this.btnQuery.Name = "btnQuery";
            this.btnQuery.Size = new System.Drawing.Size(74, 23);
            this.btnQuery.TabIndex = 1;
            this.btnQuery.Text = "&Query";
            this.btnQuery.Click += new System.EventHandler(this.btnQuery_Click);
            // 
            // _frmChooseTable_Toolbars_Dock_Area_Left
            // 
            this._frmChooseTable_Toolbars_Dock_Area_Left.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._frmChooseTable_Toolbars_Dock_Area_Left.BackColor = System.Drawing.SystemColors.Control;
            this._frmChooseTable_Toolbars_Dock_Area_Left.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Left;
            this._frmChooseTable_Toolbars_Dock_Area_Left.ForeColor = System.Drawing.SystemColors.ControlText;
            this._frmChooseTable_Toolbars_Dock_Area_Left.Location = new System.Drawing.Point(0, 93);
            this._frmChooseTable_Toolbars_Dock_Area_Left.Name = "_frmChooseTable_Toolbars_Dock_Area_Left";
            this._frmChooseTable_Toolbars_Dock_Area_Left.Size = new System.Drawing.Size(0, 450);
            this._frmChooseTable_Toolbars_Dock_Area_Left.ToolbarsManager = this.tbm;
            // 
            // tbm
            // 
            this.tbm.AlwaysShowMenusExpanded = Infragistics.Win.DefaultableBoolean.False;
            this.tbm.DesignerFlags = 1;
            this.tbm.DockWithinContainer = this;
            this.tbm.DockWithinContainerBaseType = typeof(System.Windows.Forms.Form);
            this.tbm.LockToolbars = true;
            this.tbm.RuntimeCustomizationOptions = Infragistics.Win.UltraWinToolbars.RuntimeCustomizationOptions.None;
            this.tbm.ShowFullMenusDelay = 500;
            this.tbm.ShowQuickCustomizeButton = false;
            ultraToolbar1.DockedColumn = 0;
            ultraToolbar1.DockedRow = 0;
            ultraToolbar1.IsMainMenuBar = true;
            ultraToolbar1.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool1,
            popupMenuTool2});
            ultraToolbar1.Text = "mainmenu";
            ultraToolbar2.DockedColumn = 0;
            ultraToolbar2.DockedRow = 1;
            ultraToolbar2.NonInheritedTools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool1,
            buttonTool2,
            popupMenuTool3});
            ultraToolbar2.Text = "maintoolbar";
            this.tbm.Toolbars.AddRange(new Infragistics.Win.UltraWinToolbars.UltraToolbar[] {
            ultraToolbar1,
            ultraToolbar2});
            this.tbm.ToolbarSettings.AllowCustomize = Infragistics.Win.DefaultableBoolean.False;
            this.tbm.ToolbarSettings.AllowHiding = Infragistics.Win.DefaultableBoolean.False;
            this.tbm.ToolbarSettings.FillEntireRow = Infragistics.Win.DefaultableBoolean.True;
            popupMenuTool4.SharedPropsInternal.Caption = "&File";
            popupMenuTool4.SharedPropsInternal.CustomizerCaption = "&File";
            popupMenuTool4.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool3,
            buttonTool4});
            popupMenuTool5.SharedPropsInternal.Caption = "&Help";
            popupMenuTool5.SharedPropsInternal.CustomizerCaption = "&Help";
            popupMenuTool5.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool5,
            buttonTool6,
            buttonTool7,
            buttonTool8,
            buttonTool9});
            appearance11.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Config;
            buttonTool10.SharedPropsInternal.AppearancesLarge.Appearance = appearance11;
            buttonTool10.SharedPropsInternal.Caption = "Con&figuration";
            buttonTool10.SharedPropsInternal.CustomizerCaption = "Con&figuration";
            buttonTool10.SharedPropsInternal.Visible = false;
            appearance12.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.About;
            buttonTool11.SharedPropsInternal.AppearancesLarge.Appearance = appearance12;
            buttonTool11.SharedPropsInternal.Caption = "About";
            buttonTool11.SharedPropsInternal.CustomizerCaption = "About";
            buttonTool12.SharedPropsInternal.Caption = "ButtonTool1";
            popupMenuTool6.SharedPropsInternal.Caption = "PopupMenuTool1";
            popupMenuTool6.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool13,
            labelTool1});
            buttonTool14.SharedPropsInternal.Caption = "ButtonTool2";
            labelTool2.SharedPropsInternal.Caption = "LabelTool1";
            appearance13.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Config;
            buttonTool15.SharedPropsInternal.AppearancesSmall.Appearance = appearance13;
            buttonTool15.SharedPropsInternal.Caption = "Con&figuration";
            buttonTool15.SharedPropsInternal.CustomizerCaption = "Con&figuration";
            buttonTool15.SharedPropsInternal.Visible = false;
            appearance14.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.Exit;
            buttonTool16.SharedPropsInternal.AppearancesSmall.Appearance = appearance14;
            buttonTool16.SharedPropsInternal.Caption = "E&xit";
            buttonTool16.SharedPropsInternal.CustomizerCaption = "E&xit";
            buttonTool16.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            appearance15.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.About;
            buttonTool17.SharedPropsInternal.AppearancesSmall.Appearance = appearance15;
            buttonTool17.SharedPropsInternal.Caption = "&About";
            buttonTool17.SharedPropsInternal.CustomizerCaption = "&About";
            buttonTool17.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F3;
            buttonTool18.SharedPropsInternal.Caption = "Change Environment";
            buttonTool18.SharedPropsInternal.CustomizerCaption = "Change Environment";
            buttonTool19.SharedPropsInternal.Caption = "Change User";
            buttonTool19.SharedPropsInternal.CustomizerCaption = "Change User";
            buttonTool20.SharedPropsInternal.Caption = "Change Password";
            buttonTool20.SharedPropsInternal.CustomizerCaption = "Change Password";
            buttonTool21.SharedPropsInternal.Caption = "Change Language";
            buttonTool21.SharedPropsInternal.CustomizerCaption = "Change Language";
            appearance16.Image = global::DbArchiveIndexMgr.Presentation.Properties.Resources.UserConfigure24;
            popupMenuTool7.SharedPropsInternal.AppearancesLarge.Appearance = appearance16;
            popupMenuTool7.SharedPropsInternal.DisplayStyle = Infragistics.Win.UltraWinToolbars.ToolDisplayStyle.ImageOnlyOnToolbars;
            popupMenuTool7.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            buttonTool22,
            buttonTool23,
            buttonTool24,
            buttonTool25});
            buttonTool26.SharedPropsInternal.Caption = "Current Status";
            buttonTool27.SharedPropsInternal.Caption = "Change Environment";
            buttonTool28.SharedPropsInternal.Caption = "Change User";
            buttonTool29.SharedPropsInternal.Caption = "Change Password";
            buttonTool30.SharedPropsInternal.Caption = "Change Language";
            buttonTool31.SharedPropsInternal.Caption = "Help";
            buttonTool31.SharedPropsInternal.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.tbm.Tools.AddRange(new Infragistics.Win.UltraWinToolbars.ToolBase[] {
            popupMenuTool4,
            popupMenuTool5,
            buttonTool10,
            buttonTool11,
            buttonTool12,
            popupMenuTool6,
            buttonTool14,
            labelTool2,
            buttonTool15,
            buttonTool16,
            buttonTool17,
            buttonTool18,
            buttonTool19,
            buttonTool20,
            buttonTool21,
            popupMenuTool7,
            buttonTool26,
            buttonTool27,
            buttonTool28,
            buttonTool29,
            buttonTool30,
            buttonTool31});
            this.tbm.UseLargeImagesOnToolbar = true;
            this.tbm.ToolClick += new Infragistics.Win.UltraWinToolbars.ToolClickEventHandler(this.tbm_ToolClick);
            // 
            // _frmChooseTable_Toolbars_Dock_Area_Right
            // 
            this._frmChooseTable_Toolbars_Dock_Area_Right.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._frmChooseTable_Toolbars_Dock_Area_Right.BackColor = System.Drawing.SystemColors.Control;
            this._frmChooseTable_Toolbars_Dock_Area_Right.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Right;
            this._frmChooseTable_Toolbars_Dock_Area_Right.ForeColor = System.Drawing.SystemColors.ControlText;
            this._frmChooseTable_Toolbars_Dock_Area_Right.Location = new System.Drawing.Point(421, 93);
            this._frmChooseTable_Toolbars_Dock_Area_Right.Name = "_frmChooseTable_Toolbars_Dock_Area_Right";
            this._frmChooseTable_Toolbars_Dock_Area_Right.Size = new System.Drawing.Size(0, 450);
            this._frmChooseTable_Toolbars_Dock_Area_Right.ToolbarsManager = this.tbm;
            // 
            // _frmChooseTable_Toolbars_Dock_Area_Top
            // 
            this._frmChooseTable_Toolbars_Dock_Area_Top.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._frmChooseTable_Toolbars_Dock_Area_Top.BackColor = System.Drawing.SystemColors.Control;
            this._frmChooseTable_Toolbars_Dock_Area_Top.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Top;
            this._frmChooseTable_Toolbars_Dock_Area_Top.ForeColor = System.Drawing.SystemColors.ControlText;
            this._frmChooseTable_Toolbars_Dock_Area_Top.Location = new System.Drawing.Point(0, 0);
            this._frmChooseTable_Toolbars_Dock_Area_Top.Name = "_frmChooseTable_Toolbars_Dock_Area_Top";
            this._frmChooseTable_Toolbars_Dock_Area_Top.Size = new System.Drawing.Size(421, 93);
            this._frmChooseTable_Toolbars_Dock_Area_Top.ToolbarsManager = this.tbm;
            // 
            // _frmChooseTable_Toolbars_Dock_Area_Bottom
            // 
            this._frmChooseTable_Toolbars_Dock_Area_Bottom.AccessibleRole = System.Windows.Forms.AccessibleRole.Grouping;
            this._frmChooseTable_Toolbars_Dock_Area_Bottom.BackColor = System.Drawing.SystemColors.Control;
            this._frmChooseTable_Toolbars_Dock_Area_Bottom.DockedPosition = Infragistics.Win.UltraWinToolbars.DockedPosition.Bottom;
            this._frmChooseTable_Toolbars_Dock_Area_Bottom.ForeColor = System.Drawing.SystemColors.ControlText;
            this._frmChooseTable_Toolbars_Dock_Area_Bottom.Location = new System.Drawing.Point(0, 543);
            this._frmChooseTable_Toolbars_Dock_Area_Bottom.Name = "_frmChooseTable_Toolbars_Dock_Area_Bottom";
            this._frmChooseTable_Toolbars_Dock_Area_Bottom.Size = new System.Drawing.Size(421, 0);
            this._frmChooseTable_Toolbars_Dock_Area_Bottom.ToolbarsManager = this.tbm;
            // 
            // DocumentTypeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(421, 543);
            this.Controls.Add(this.frmChooseTable_Fill_Panel);
            this.Controls.Add(this._frmChooseTable_Toolbars_Dock_Area_Left);
            this.Controls.Add(this._frmChooseTable_Toolbars_Dock_Area_Right);
            this.Controls.Add(this._frmChooseTable_Toolbars_Dock_Area_Top);
            this.Controls.Add(this._frmChooseTable_Toolbars_Dock_Area_Bottom);
            this.Name = "DocumentTypeForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "DbArchive Index Manager - Query Document Types";
            this.Shown += new System.EventHandler(this.DocumentTypeForm_Shown);
            this.frmChooseTable_Fill_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvDocumentTypes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gbAction)).EndInit();
            this.gbAction.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tbm)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion
	}
}
