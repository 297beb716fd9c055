/*
 * Server-side data access. Logon, archive, blob, mail and fax calls pass straight to
 * DBCSArchiveLib, while settings and instance coordination go through SystemUtil's registry
 * helpers. Each running instance owns a slot section under DBQUERY_INST, and the slots are listed
 * by the characters of INSTANCE_SLOTS after the first. One instance finds another by server,
 * account or program id, writes request parameters under a subkey of the slot, sets a Request
 * value, and then polls MsgReceived. A request that is not taken is withdrawn by deleting the
 * Request value and the subkey named by the request number in hexadecimal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using DBQuery.BusinessEntity;
using DBQuery.Common;
using V1Common;
using ZALBEREN.Infrastructure.DataAccess;

namespace DBQuery.DataAccess
{
    /// <summary>
    /// Server connection, logon and archive-wide calls, and the program's registry settings.
    /// </summary>
    public class ServerDAC : RootEntityDAC<Server>
    {
        /// <summary>
        /// TargetInstanceBusy checks these in this order and reports the first one set, so an
        /// instance with several flags set is reported by the earliest of them here.
        /// </summary>
        private static readonly string[] InProcessFlags =
        {
            ConstantData.QUERY_IN_PROCESS, ConstantData.PRINT_JOB_IN_PROCESS, ConstantData.FAX_IN_PROCESS,
            ConstantData.MAIL_IN_PROCESS, ConstantData.SAVEAS_IN_PROCESS, ConstantData.TAG_EXPORT_IN_PROCESS,
            ConstantData.HELP_ABOUT_IN_PROCESS, ConstantData.PAGESETUP_IN_PROCESS, ConstantData.VIEWER_OPTIONS_IN_PROCESS
        };

        #region Settings

        /// <summary>
        /// The stored default server; an empty server (port 0) when none is stored.
        /// </summary>
        public Server GetDefault()
        {
            Server server = new Server();
            // Port and connected state are read as text and converted only when numeric, so a
            // missing or non-numeric value gives 0.
            string port = SystemUtil.GetSettingString(ConstantData.DEFAULT_SERVER, ConstantData.SERVER_PORT, "0");
            string connected = SystemUtil.GetSettingString(ConstantData.DEFAULT_SERVER, ConstantData.SERVER_CONNECTED, "0");
            server.ServerName = SystemUtil.GetSettingString(ConstantData.DEFAULT_SERVER, ConstantData.SERVER_NAME, "");
            server.ServerPort = port.IsNumeric() ? port.ToInt32() : 0;
            server.UserName = SystemUtil.GetSettingString(ConstantData.DEFAULT_SERVER, ConstantData.USER_NAME, "");
            server.Connected = connected.IsNumeric() ? connected.ToInt32() : 0;
            return server;
        }

        public void UpdateDefault(Server server)
        {
            SystemUtil.SaveSetting(ConstantData.DEFAULT_SERVER, ConstantData.SERVER_NAME, server.ServerName ?? "");
            // Port and connected are ints; SaveSetting stores them through ToString, so GetDefault
            // reads them back as numeric text.
            SystemUtil.SaveSetting(ConstantData.DEFAULT_SERVER, ConstantData.SERVER_PORT, server.ServerPort);
            SystemUtil.SaveSetting(ConstantData.DEFAULT_SERVER, ConstantData.USER_NAME, server.UserName ?? "");
            SystemUtil.SaveSetting(ConstantData.DEFAULT_SERVER, ConstantData.SERVER_CONNECTED, server.Connected);
        }

        /// <summary>
        /// With an application name the section becomes a nested subkey: ("App", "Grid") gives
        /// "App\Grid", while a null or empty name keeps "Grid" at the top level.
        /// </summary>
        private static string Section(string applicationName, string section)
        {
            return string.IsNullOrEmpty(applicationName) ? section : applicationName + "\\" + section;
        }

        public object GetCustomSetting(string applicationName, string section, string entry, object defaultValue)
        {
            string value = SystemUtil.GetSettingString(Section(applicationName, section), entry, null);
            // A missing value gives defaultValue; a stored value always comes back as a string,
            // whatever type defaultValue has.
            return value ?? defaultValue;
        }

        public void SaveCustomSetting(string applicationName, string section, string entry, object value)
        {
            SystemUtil.SaveSetting(Section(applicationName, section), entry, value);
        }

        /// <summary>
        /// Search-field rows per column of the search screen ("Display\ArchiveRetrieveMaxRows",
        /// 4 when missing or not a positive number).
        /// </summary>
        public int ArchiveRetrieveMaxRows()
        {
            string value = SystemUtil.GetSettingString(ConstantData.DISPLAY_KEY, ConstantData.ARCHIVE_RETRIEVE_MAX_ROWS_KEY, "4");
            int rows;
            // "6" gives 6, while "0", "-2" and "x" all fall back to 4.
            return int.TryParse(value, out rows) && rows > 0 ? rows : 4;
        }

        public void SaveDbQueryPath(string path)
        {
            SystemUtil.SaveSetting(ConstantData.SETTINGS, ConstantData.DBQUERY_PATH, path);
        }

        /// <summary>
        /// The export folder of a document: selectedPath plus the value of the field named by
        /// DocDirStruct\DocDirFieldName; false when that setting or value is missing.
        /// </summary>
        public bool GetTargetDirectory(string selectedPath, DocumentType docType, Document doc, int selectedIdx, out string targetDir)
        {
            // targetDir is set before any check so that the out parameter holds selectedPath on
            // every false return.
            targetDir = selectedPath;
            string fieldName = SystemUtil.GetSettingString(ConstantData.DOC_DIR_STRUCT, ConstantData.DOCDIR_FIELDNAME, "");
            // The field name must match exactly and case-sensitively; the first matching field
            // value wins.
            FieldValue value = doc.FieldValues.FirstOrDefault(v => v.FieldName == fieldName);
            if (fieldName.Length == 0 || value == null || string.IsNullOrEmpty(value.Value))
                return false;
            // Example: a field value "ACME" gives selectedPath\ACME. If the value is itself a
            // rooted path, Path.Combine returns that path alone.
            targetDir = Path.Combine(selectedPath, value.Value);
            return true;
        }

        #endregion

        #region Instances

        /// <summary>
        /// The slot section (DbQueryInst\slot<x>) of a running instance for this server and
        /// account, "" if none.
        /// </summary>
        public string ServerAccountInstanceExists(Server server)
        {
            string slots = SystemUtil.GetSettingString(ConstantData.DBQUERY_INST, ConstantData.INSTANCE_SLOTS, "");
            // The first character is skipped and each later character is one slot suffix, so a
            // four-character value names three slots.
            foreach (char slot in slots.Skip(1))
            {
                string section = ConstantData.DBQUERY_INST + "\\slot" + slot;
                // All three must match and the process must still run. The port is compared as
                // decimal text, and a null UserName matches an empty or missing stored name.
                if (SystemUtil.GetSettingString(section, ConstantData.SERVERNAME, null) == server.ServerName
                    && SystemUtil.GetSettingString(section, ConstantData.SERVERPORT, null) == server.ServerPort.ToString()
                    && SystemUtil.GetSettingString(section, ConstantData.USER_NAME, "") == (server.UserName ?? "")
                    && IsRunning(section))
                    return section;
            }
            return "";
        }

        /// <summary>
        /// Whether the process named by the slot's program id still runs (a slot left by an
        /// instance that ended without freeing it does not count).
        /// </summary>
        private static bool IsRunning(string section)
        {
            try
            {
                // A missing program id reads as "0". GetProcessById throws ArgumentException when
                // no process has the id, and that counts as not running.
                return !Process.GetProcessById(SystemUtil.GetSettingString(section, ConstantData.DBQUERY_PROG_ID, "0").ToInt32()).HasExited;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        public bool GetDbQueryProgID(out int progId, string regSection)
        {
            // A null or empty section skips the registry read; in every case a missing,
            // non-numeric or zero id gives progId 0 and false.
            string value = string.IsNullOrEmpty(regSection) ? "" : SystemUtil.GetSettingString(regSection, ConstantData.DBQUERY_PROG_ID, "");
            progId = value.IsNumeric() ? value.ToInt32() : 0;
            return progId != 0;
        }

        /// <summary>
        /// Names the operation the instance in the slot is busy with when it left the request sent
        /// to it pending (the request is then withdrawn); "" when it took the request or is idle.
        /// </summary>
        public string TargetInstanceBusy(string slotRegName)
        {
            // bool.TryParse ignores case, so a flag stored as "True" or "true" counts; a missing
            // or unparsable flag is false.
            string busy = InProcessFlags.FirstOrDefault(flag => SystemUtil.GetSettingBool(slotRegName, flag, false)) ?? "";
            string request = SystemUtil.GetSettingString(slotRegName, "Request", "");
            // A busy flag without a pending Request returns "" and deletes nothing.
            if (busy.Length == 0 || request.Length == 0)
                return "";
            SystemUtil.DeleteSetting(slotRegName, "Request", false);
            // Request holds the number as decimal text, but its parameter subkey is named in hex,
            // so a Request of 255 removes subkey "FF".
            SystemUtil.DeleteSetting(slotRegName, long.Parse(request).ToString("X"), true);
            return busy;
        }

        /// <summary>
        /// The slot section of the instance with this program id, "" if none.
        /// </summary>
        public string InstanceSlotOf(int dbQueryProgID)
        {
            string slots = SystemUtil.GetSettingString(ConstantData.DBQUERY_INST, ConstantData.INSTANCE_SLOTS, "");
            foreach (char slot in slots.Skip(1))
            {
                string section = ConstantData.DBQUERY_INST + "\\slot" + slot;
                // Program ids are compared as decimal text, and the first slot with a matching id
                // wins.
                if (SystemUtil.GetSettingString(section, ConstantData.DBQUERY_PROG_ID, "") == dbQueryProgID.ToString())
                    return section;
            }
            return "";
        }

        /// <summary>
        /// Hands the request number to the instance with this program id and waits, at most 5
        /// seconds, for its answer (MsgReceived); 1 when it answered, 0 otherwise (the request is
        /// then withdrawn).
        /// </summary>
        public int SendMessageDbQ(int dbQueryProgID, long uniqueNo)
        {
            // The slot is looked up here so the loop can poll MsgReceived in the same section that
            // PostMessage writes to.
            string section = InstanceSlotOf(dbQueryProgID);
            if (PostMessage(dbQueryProgID, uniqueNo) == 0)
                return 0;
            // 50 polls of 100 ms make the 5-second limit, and a MsgReceived value read as true
            // ends the wait early.
            for (int wait = 0; wait < 50; wait++)
            {
                System.Threading.Thread.Sleep(100);
                if (SystemUtil.GetSettingBool(section, "MsgReceived", false))
                    return 1;
            }
            // These are the same two deletions TargetInstanceBusy makes; for example, uniqueNo
            // 4096 removes subkey "1000".
            SystemUtil.DeleteSetting(section, "Request", false);
            SystemUtil.DeleteSetting(section, uniqueNo.ToString("X"), true);
            return 0;
        }

        /// <summary>
        /// Hands the request number to the instance with this program id by writing it to its
        /// slot ("Request"), without waiting; 1 when an instance has the id, 0 otherwise.
        /// </summary>
        public int PostMessage(int dbQueryProgID, long uniqueNo)
        {
            string section = InstanceSlotOf(dbQueryProgID);
            if (section.Length == 0)
                return 0;
            // Overwrites any Request already pending in the slot; the long is stored as decimal
            // text.
            SystemUtil.SaveSetting(section, "Request", uniqueNo);
            return 1;
        }

        /// <summary>
        /// Writes the criteria as s{i}f, s{i}o, s{i}v under section\uniqueNo.
        /// </summary>
        public void SaveFieldSearchParams(string uniqueNo, string section, List<string> fieldNames, List<string> fieldOPs, List<string> fieldValues)
        {
            // Entry i of each list forms one triple, so fieldOPs and fieldValues need at least as
            // many items as fieldNames; fieldNames[0] = "Name" stores s0f = "Name".
            for (int i = 0; i < fieldNames.Count; i++)
            {
                SystemUtil.SaveSetting(section + "\\" + uniqueNo, "s" + i + "f", fieldNames[i]);
                SystemUtil.SaveSetting(section + "\\" + uniqueNo, "s" + i + "o", fieldOPs[i]);
                SystemUtil.SaveSetting(section + "\\" + uniqueNo, "s" + i + "v", fieldValues[i]);
            }
        }

        public void SaveParams(string uniqueNo, string section, Server serverInfo, string docTypeName, string fieldName, string fieldValue)
        {
            string request = section + "\\" + uniqueNo;
            SystemUtil.SaveSetting(request, ConstantData.DOCUMENT, docTypeName ?? "");
            SystemUtil.SaveSetting(request, ConstantData.FIELD, fieldName ?? "");
            SystemUtil.SaveSetting(request, ConstantData.VALUE1, fieldValue ?? "");
            // With no field named the operator is stored empty; EvaluateSearchOperation maps both
            // "" and "EQ" to the first search operation.
            SystemUtil.SaveSetting(request, ConstantData.OPERATOR, string.IsNullOrEmpty(fieldName) ? "" : "EQ");
            SystemUtil.SaveSetting(request, ConstantData.SERVERNAME, serverInfo.ServerName ?? "");
            SystemUtil.SaveSetting(request, ConstantData.SERVERPORT, serverInfo.ServerPort);
            SystemUtil.SaveSetting(request, ConstantData.USER_NAME, serverInfo.UserName ?? "");
        }

        #endregion

        #region Session

        public int DbCSConnect(Server server)
        {
            // Only name and port are taken from the Server, and the int result is returned
            // unchanged.
            return DBCSArchiveLib.DbCSConnect(server.ServerName, server.ServerPort);
        }

        public void DbCSDisconnect(int connection)
        {
            DBCSArchiveLib.DbCSDisconnect(connection);
        }

        public int DbCSLogon(int server, string username, string password, ref int failReason)
        {
            return DBCSArchiveLib.DbCSLogon(server, username, password, ref failReason);
        }

        public int DbCSSIDLogon(int server, string sid, ref int failReason)
        {
            return DBCSArchiveLib.DbCSSIDLogon(server, sid, ref failReason);
        }

        public int DbCSLogoff(int server)
        {
            return DBCSArchiveLib.DbCSLogoff(server);
        }

        public int DbCSServerVersion(int server)
        {
            return DBCSArchiveLib.DbCSServerVersion(server);
        }

        public int GetDirectDate(DateTime date)
        {
            return DBCSArchiveLib.GetDirectDate(date);
        }

        public int GetDirectTime(DateTime date)
        {
            return DBCSArchiveLib.GetDirectTime(date);
        }

        #endregion

        #region Archive

        public int Lookup(int server, string fileName, string tagBuffer, int command)
        {
            return DBCSArchiveLib.Lookup(server, fileName, tagBuffer, command);
        }

        public string TestFieldValidExNew(int rfs, int n, string fieldValue, bool useInternalNames)
        {
            return DBCSArchiveLib.TestFieldValidExNew(rfs, n, fieldValue, useInternalNames);
        }

        public string FELookup(int connection, string tagList, int tagArrayPos)
        {
            return DBCSArchiveLib.FELookup(connection, tagList, tagArrayPos);
        }

        public string GetDocumentTypeName(int typeHandle)
        {
            return DBCSArchiveLib.GetDocumentTypeName(typeHandle);
        }

        public int GetCachedDocumentTypeN(int n)
        {
            return DBCSArchiveLib.GetCachedDocumentTypeN(n);
        }

        public int ServerValidate(int server, string tagFileName, string tagBlock, int userAddDoc)
        {
            return DBCSArchiveLib.ServerValidate(server, tagFileName, tagBlock, userAddDoc);
        }

        public int HasServerDefFile(int server, string docTypeName)
        {
            return DBCSArchiveLib.HasServerDefFile(server, docTypeName);
        }

        public void FreeBuffer(int buffer)
        {
            DBCSArchiveLib.FreeBuffer(buffer);
        }

        #endregion

        #region Blobs, MIME list, mail and fax

        /// <summary>
        /// From here to the end of this region, each wrapper forwards its arguments and result
        /// unchanged, and StringBuilder arguments go to the library as they are.
        /// </summary>
        public int GetBlobMineArray(int server, StringBuilder err)
        {
            return DBCSArchiveLib.GetBlobMineArray(server, err);
        }

        public int GetBlobMineArrayCount()
        {
            return DBCSArchiveLib.GetBlobMineArrayCount();
        }

        public int EReadMineArrayFile(string fileName)
        {
            return DBCSArchiveLib.EReadMineArrayFile(fileName);
        }

        public int EWriteMineArrayFile(string fileName, StringBuilder err)
        {
            return DBCSArchiveLib.EWriteMineArrayFile(fileName, err);
        }

        public int GetExtnFromBlobType(int blobType, StringBuilder extn)
        {
            return DBCSArchiveLib.GetExtnFromBlobType(blobType, extn);
        }

        public int GetBMSName(int index, StringBuilder name)
        {
            return DBCSArchiveLib.GetBMSName(index, name);
        }

        public int TiffSingleToMulti(string fileNames, string fileOut)
        {
            return DBCSArchiveLib.TiffSingleToMulti(fileNames, fileOut);
        }

        public int FaxToTif(string faxName, string tifName)
        {
            return DBCSArchiveLib.FaxToTif(faxName, tifName);
        }

        public int MailBlob(int server, int blobHandle, string address, string subject, string message)
        {
            return DBCSArchiveLib.MailBlob(server, blobHandle, address, subject, message);
        }

        public void ClearBlobArray()
        {
            DBCSArchiveLib.ClearBlobArray();
        }

        public void AddBlobToArray(int blobHandle)
        {
            DBCSArchiveLib.AddBlobToArray(blobHandle);
        }

        public int FaxMultipleBlob(int server, string para, string message, StringBuilder errBuffer)
        {
            return DBCSArchiveLib.FaxMultipleBlob(server, para, message, errBuffer);
        }

        public int FaxBlob(int server, int blobHandle, string faxName, string faxNumber, string company, string subject, string message, int rotation, string username)
        {
            return DBCSArchiveLib.FaxBlob(server, blobHandle, faxName, faxNumber, company, subject, message, rotation, username);
        }

        public int EMailMultipleBlob(int server, string contactAddress, string subject, string message, StringBuilder errBuffer)
        {
            return DBCSArchiveLib.EMailMultipleBlob(server, contactAddress, subject, message, errBuffer);
        }

        #endregion

        #region Operating system

        public string GetUserName()
        {
            // This is the operating-system account running the process, not the archive logon
            // name.
            return Environment.UserName;
        }

        /// <summary>
        /// Creates the whole directory path; throws when it cannot.
        /// </summary>
        public int MakeSureDirectoryPathExists(string path)
        {
            // Directory.CreateDirectory makes every missing level and does nothing when the path
            // exists, so both cases return 1.
            Directory.CreateDirectory(path);
            return 1;
        }

        /// <summary>
        /// Opens the file with its associated program; above 32 on success, 2 when the file or
        /// program is not found.
        /// </summary>
        public int ShellExecute(int handle, string operation, string file, int para, string directory, int cmd)
        {
            try
            {
                // UseShellExecute lets the operating system choose the program associated with the
                // file; a null operation becomes the empty verb, which runs the default action.
                ProcessStartInfo start = new ProcessStartInfo(file) { UseShellExecute = true, Verb = operation ?? "" };
                if (!string.IsNullOrEmpty(directory))
                    start.WorkingDirectory = directory;
                Process.Start(start);
                // 33 is the smallest value above 32, the success range of the Windows ShellExecute
                // result; any exception maps to 2, whatever its cause.
                return 33;
            }
            catch (Exception)
            {
                return 2;
            }
        }

        #endregion
    }
}
