// Stand-in for the DbArchive client library (DBCSArchiveLib) and the archive server behind it,
// in process. The data folder of each server is read from the registry:
// HKEY_CURRENT_USER\Software\DbArchive\Servers, value "<serverName>:<port>" = folder path.
// All handles are ints; 0 means failure unless stated.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace V1Common
{
    public static class DBCSArchiveLib
    {
        public const string ServersKey = @"Software\DbArchive\Servers";
        private const int DP_VIEW_DOCUMENT = 1, DP_ADD_DOCUMENT_ENTRY = 2, DP_MODIFY_ENTRY = 8, DP_DELETE_ENTRY = 0x10;

        private class Connection { public Archive Archive; public ArchiveUser User; public Dictionary<int, int> Cached = new Dictionary<int, int>(); }
        private class TypeHandle { public Connection Connection; public ArchiveType Type; }
        private class Search { public Connection Connection; public ArchiveType Type; public List<ArchiveEntry> Rows; public bool Updatable; }
        private class RowBuffer { public Search Search; public List<ArchiveEntry> Entries = new List<ArchiveEntry>(); public List<Dictionary<string, string>> Values = new List<Dictionary<string, string>>(); }
        private class LinkSearch { public Connection Connection; public string Table; }
        private class LinkRow { public string Description; public int SourceField; public int DestField; public string DestTable; }

        private static readonly Dictionary<int, object> _handles = new Dictionary<int, object>();
        private static readonly List<int> _blobArray = new List<int>();
        private static List<MimeType> _mimeArray = new List<MimeType>();
        private static int _nextHandle = 100;
        private static Connection _current;

        private static int NewHandle(object value)
        {
            int handle = _nextHandle++;
            _handles[handle] = value;
            return handle;
        }

        private static T Get<T>(int handle) where T : class
        {
            object value;
            return _handles.TryGetValue(handle, out value) ? value as T : null;
        }

        private static Connection LoggedOn(int server)
        {
            Connection connection = Get<Connection>(server);
            return connection != null && connection.User != null ? connection : null;
        }

        private static int Rights(Connection connection, ArchiveType type)
        {
            int bits;
            return connection.User != null && connection.User.Rights.TryGetValue(type.Name, out bits) ? bits : 0;
        }

        #region Connection and logon

        /// <summary>
        /// Opens the archive configured for serverName:port; 0 when none is configured.
        /// </summary>
        public static int DbCSConnect(string serverName, int port)
        {
            string folder;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ServersKey))
            {
                folder = key == null ? null : key.GetValue(serverName + ":" + port) as string;
            }
            if (string.IsNullOrEmpty(folder) || !File.Exists(Path.Combine(folder, "archive.xml")))
                return 0;
            folder = Path.GetFullPath(folder);
            // Connections to one folder share its archive, so each sees the others' changes.
            Connection open = _handles.Values.OfType<Connection>().FirstOrDefault(c => c.Archive.Folder == folder);
            Connection connection = new Connection { Archive = open != null ? open.Archive : Archive.Load(folder) };
            _current = _current != null && _current.User != null ? _current : connection;
            return NewHandle(connection);
        }

        public static void DbCSDisconnect(int server)
        {
            Connection connection = Get<Connection>(server);
            if (connection == null)
                return;
            foreach (int handle in _handles.Where(h => Owner(h.Value) == connection).Select(h => h.Key).ToList())
                _handles.Remove(handle);
            _handles.Remove(server);
            if (_current == connection)
                _current = null;
        }

        private static Connection Owner(object value)
        {
            if (value is TypeHandle) return ((TypeHandle)value).Connection;
            if (value is Search) return ((Search)value).Connection;
            if (value is RowBuffer) return ((RowBuffer)value).Search.Connection;
            if (value is LinkSearch) return ((LinkSearch)value).Connection;
            return null;
        }

        /// <summary>
        /// Logs on with the user's Windows SID; returns a session token, failReason a LogonCodes
        /// value (0 ok).
        /// </summary>
        public static int DbCSSIDLogon(int server, string sid, ref int failReason)
        {
            Connection connection = Get<Connection>(server);
            return Logon(connection, connection == null ? null : connection.Archive.Users.FirstOrDefault(u => u.Sid == sid), string.IsNullOrEmpty(sid), ref failReason);
        }

        public static int DbCSLogon(int server, string userName, string password, ref int failReason)
        {
            Connection connection = Get<Connection>(server);
            ArchiveUser user = connection == null ? null : connection.Archive.Users.FirstOrDefault(u => string.Equals(u.Name, userName, StringComparison.OrdinalIgnoreCase) && u.Password == (password ?? ""));
            return Logon(connection, user, string.IsNullOrEmpty(userName), ref failReason);
        }

        private static int Logon(Connection connection, ArchiveUser user, bool noArguments, ref int failReason)
        {
            if (connection == null)
                failReason = 7;
            else if (noArguments)
                failReason = 6;
            else if (connection.Archive.Users.Count == 0)
                failReason = 3;
            else if (user == null)
                failReason = 1;
            else if (user.Rights.Count == 0)
                failReason = 4;
            else if (user.Level <= 0)
                failReason = 5;
            else if (_handles.Values.OfType<Connection>().Count(c => c != connection && c.User != null && c.Archive == connection.Archive) >= connection.Archive.MaxUsers)
                failReason = 2;
            else
                failReason = 0;
            if (failReason != 0)
                return 0;
            connection.User = user;
            _current = connection;
            return NewHandle(user);
        }

        /// <summary>
        /// Logs the connection on as the user of an existing session token (a second connection
        /// of the same session); returns a token as DbCSSIDLogon does.
        /// </summary>
        public static int DbCSTokenLogon(int server, int token, ref int failReason)
        {
            Connection current = _current;
            int result = Logon(Get<Connection>(server), Get<ArchiveUser>(token), token == 0, ref failReason);
            _current = current;
            return result;
        }

        public static int DbCSLogoff(int server)
        {
            Connection connection = LoggedOn(server);
            if (connection == null)
                return -1;
            connection.User = null;
            return 0;
        }

        public static int DbCSServerVersion(int server)
        {
            Connection connection = Get<Connection>(server);
            return connection == null ? 0 : connection.Archive.Version;
        }

        /// <summary>
        /// The server's day number of a date (1 January 1900 is day 1).
        /// </summary>
        public static int GetDirectDate(DateTime date)
        {
            return SearchRequest.DirectDate(date);
        }

        /// <summary>
        /// The server's time-of-day number (seconds since midnight).
        /// </summary>
        public static int GetDirectTime(DateTime date)
        {
            return SearchRequest.DirectTime(date);
        }

        #endregion

        #region Document types and fields

        public static int DbCSGetNumDocumentTypes(int server)
        {
            Connection connection = LoggedOn(server);
            return connection == null ? 0 : connection.Archive.Types.Count;
        }

        public static int GetDocumentType(int server, int position)
        {
            Connection connection = LoggedOn(server);
            if (connection == null || position < 0 || position >= connection.Archive.Types.Count)
                return 0;
            return NewHandle(new TypeHandle { Connection = connection, Type = connection.Archive.Types[position] });
        }

        /// <summary>
        /// A handle for position n of the last connected server, kept for the connection's life.
        /// </summary>
        public static int GetCachedDocumentTypeN(int n)
        {
            int handle;
            Connection connection = _current;
            if (connection == null || connection.User == null)
                return 0;
            if (!connection.Cached.TryGetValue(n, out handle) || Get<TypeHandle>(handle) == null)
                connection.Cached[n] = handle = GetDocumentType(_handles.First(h => h.Value == connection).Key, n);
            return handle;
        }

        public static void ReleaseDocumentTypeHandle(int hDocumentType)
        {
            TypeHandle type = Get<TypeHandle>(hDocumentType);
            if (type != null && !type.Connection.Cached.ContainsValue(hDocumentType))
                _handles.Remove(hDocumentType);
        }

        private static ArchiveType TypeOf(int hDocumentType)
        {
            TypeHandle type = Get<TypeHandle>(hDocumentType);
            return type == null ? null : type.Type;
        }

        public static string GetDocumentTypeName(int hDocumentType)
        {
            ArchiveType type = TypeOf(hDocumentType);
            return type == null ? "" : type.Name;
        }

        public static string GetDocumentTypeDisplayName(int hDocumentType)
        {
            ArchiveType type = TypeOf(hDocumentType);
            return type == null ? "" : type.Display;
        }

        /// <summary>
        /// The DF_* flags of the type.
        /// </summary>
        public static int GetDocumentTypeFlags(int hDocumentType)
        {
            ArchiveType type = TypeOf(hDocumentType);
            return type == null ? 0 : type.Flags;
        }

        /// <summary>
        /// The DP_* permission bits of the logged-on user on the type.
        /// </summary>
        public static int GetDocumentTypePermissions(int hDocumentType)
        {
            TypeHandle type = Get<TypeHandle>(hDocumentType);
            return type == null ? 0 : Rights(type.Connection, type.Type);
        }

        public static int GetNumFields(int hDocumentType)
        {
            ArchiveType type = TypeOf(hDocumentType);
            return type == null ? 0 : type.Fields.Count;
        }

        private static ArchiveField FieldOf(int hDocumentType, int index)
        {
            ArchiveType type = TypeOf(hDocumentType);
            return type == null || index < 0 || index >= type.Fields.Count ? null : type.Fields[index];
        }

        public static string GetFieldName(int hDocumentType, int index)
        {
            ArchiveField field = FieldOf(hDocumentType, index);
            return field == null ? "" : field.Name;
        }

        public static string GetFieldDisplayName(int hDocumentType, int index)
        {
            ArchiveField field = FieldOf(hDocumentType, index);
            return field == null ? "" : field.Display;
        }

        public static int GetFieldType(int hDocumentType, int index)
        {
            ArchiveField field = FieldOf(hDocumentType, index);
            return field == null ? 0 : field.Type;
        }

        public static int GetFieldMaxLen(int hDocumentType, int index)
        {
            ArchiveField field = FieldOf(hDocumentType, index);
            return field == null ? 0 : field.MaxLen;
        }

        public static int GetFieldFlags(int hDocumentType, int index)
        {
            ArchiveField field = FieldOf(hDocumentType, index);
            return field == null ? 0 : field.Flags;
        }

        /// <summary>
        /// "" when the value suits field n of the type, else "<header>\r\n<name>: <message>".
        /// </summary>
        public static string TestFieldValidExNew(int hDocumentType, int n, string fieldValue, bool useInternalNames)
        {
            ArchiveField field = FieldOf(hDocumentType, n);
            if (field == null)
                return "Field validation failed\r\n" + n + ": there is no such field";
            string message = Archive.Check(field, fieldValue);
            return message.Length == 0 ? "" : "Field validation failed\r\n" + (useInternalNames ? field.Name : field.Display) + ": " + message;
        }

        #endregion

        #region Searches and row buffers

        public static void DbCSInitSearchRequestOperation(byte[] buffer)
        {
            SearchRequest.Init(buffer);
        }

        /// <summary>
        /// Appends a text criterion; 0 when added, -1 when the buffer is full.
        /// </summary>
        public static int DbCSAddStringSearchRequestOperation(int hDocumentType, byte[] buffer, int fieldIndex, int operation, string query)
        {
            return SearchRequest.Add(buffer, 1, fieldIndex, operation, SearchRequest.TextOperand(query)) ? 0 : -1;
        }

        public static void DbCSAddIntSearchRequestOperation(int hDocumentType, byte[] buffer, int fieldIndex, int operation, int value)
        {
            SearchRequest.Add(buffer, 2, fieldIndex, operation, BitConverter.GetBytes(value));
        }

        public static void DbCSAddFloatSearchRequestOperation(int hDocumentType, byte[] buffer, int fieldIndex, int operation, double value)
        {
            SearchRequest.Add(buffer, 3, fieldIndex, operation, BitConverter.GetBytes(value));
        }

        private static int CreateSearch(int server, string tableName, byte[] request, string fullText, bool updatable)
        {
            Connection connection = LoggedOn(server);
            ArchiveType type = connection == null ? null : connection.Archive.FindType(tableName);
            if (type == null || (Rights(connection, type) & DP_VIEW_DOCUMENT) == 0 && (type.Flags & 1) == 0)
                return 0;
            List<SearchOperation> operations = SearchRequest.Read(request, type);
            List<ArchiveEntry> rows = type.Entries.Where(e => !e.Deleted
                && SearchRequest.Matches(connection.Archive, type, e, operations)
                && (fullText == null || SearchRequest.FullTextMatch(connection.Archive.FullText(e), fullText))).ToList();
            return NewHandle(new Search { Connection = connection, Type = type, Rows = rows, Updatable = updatable });
        }

        /// <summary>
        /// A read-only search.
        /// </summary>
        public static int DbCSCreateSearch(int server, string tableName, byte[] searchRequest)
        {
            return CreateSearch(server, tableName, searchRequest, null, false);
        }

        /// <summary>
        /// A search whose rows may be updated and deleted.
        /// </summary>
        public static int DbCSCreateUpdateSearch(int server, string tableName, byte[] searchRequest)
        {
            return CreateSearch(server, tableName, searchRequest, null, true);
        }

        /// <summary>
        /// Criteria of the request, operations on the FTS field being full-text words.
        /// </summary>
        public static int DbCSCreateFTSSearch(int server, string documentTypeName, byte[] searchRequest)
        {
            return CreateSearch(server, documentTypeName, searchRequest, null, true);
        }

        /// <summary>
        /// Criteria of the request and every word of ftsQuery in the entry's text.
        /// </summary>
        public static int DbCSCreateCompoundSearch(int server, string documentTypeName, string ftsQuery, byte[] searchRequest)
        {
            return CreateSearch(server, documentTypeName, searchRequest, string.IsNullOrEmpty(ftsQuery) ? null : ftsQuery, true);
        }

        public static void DbCSEndSearch(int server, int searchHandle)
        {
            if (Get<Search>(searchHandle) != null)
                _handles.Remove(searchHandle);
        }

        public static int GetNumSearchRows(int server, int searchHandle)
        {
            Search search = Get<Search>(searchHandle);
            return search == null ? 0 : search.Rows.Count;
        }

        /// <summary>
        /// Fetches rows start..end (end inclusive, cut at the last row) into a buffer whose row 0
        /// is row start.
        /// </summary>
        public static int GetSearchRows(int server, int searchHandle, int start, int end)
        {
            Search search = Get<Search>(searchHandle);
            if (search == null || start < 0 || start >= search.Rows.Count || end < start)
                return 0;
            RowBuffer buffer = new RowBuffer { Search = search };
            for (int i = start; i <= end && i < search.Rows.Count; i++)
            {
                ArchiveEntry entry = search.Rows[i];
                Dictionary<string, string> values = new Dictionary<string, string>(entry.Values, StringComparer.OrdinalIgnoreCase);
                values["BLOB"] = entry.Blob.ToString();
                buffer.Entries.Add(entry);
                buffer.Values.Add(values);
            }
            return NewHandle(buffer);
        }

        /// <summary>
        /// Frees a row buffer or a link result buffer.
        /// </summary>
        public static void FreeBuffer(int buffer)
        {
            if (Get<RowBuffer>(buffer) != null || Get<List<LinkRow>>(buffer) != null)
                _handles.Remove(buffer);
        }

        /// <summary>
        /// 1 when the row is flagged deleted (or is no row of the buffer), else 0.
        /// </summary>
        public static int GetRowsDeleted(int hDocumentType, int buffer, int row)
        {
            RowBuffer rows = Get<RowBuffer>(buffer);
            return rows == null || row < 0 || row >= rows.Entries.Count || rows.Entries[row].Deleted ? 1 : 0;
        }

        public static string DbCSGetStringField(int hDocumentType, int fieldIndex, int buffer, int row)
        {
            RowBuffer rows = Get<RowBuffer>(buffer);
            string value;
            if (rows == null || row < 0 || row >= rows.Values.Count || fieldIndex < 0 || fieldIndex >= rows.Search.Type.Fields.Count)
                return "";
            return rows.Values[row].TryGetValue(rows.Search.Type.Fields[fieldIndex].Name, out value) ? value : "";
        }

        /// <summary>
        /// Writes a value into a fetched row; UpdateRows commits it. 0 when set, -1 otherwise.
        /// </summary>
        public static int SetFieldInSearchBuffer(int hDocumentType, string fieldName, int buffer, int row, string fieldValue)
        {
            RowBuffer rows = Get<RowBuffer>(buffer);
            if (rows == null || row < 0 || row >= rows.Values.Count || rows.Search.Type.FieldIndex(fieldName) < 0 || fieldName == "FTS")
                return -1;
            rows.Values[row][fieldName] = fieldValue ?? "";
            return 0;
        }

        /// <summary>
        /// Commits a row of a buffer to the archive: 0 done, -1 no such row, -2 read-only search or
        /// no modify permission, -3 a value not valid for its field.
        /// </summary>
        public static int UpdateRows(int server, int hDocumentType, int buffer, int row)
        {
            RowBuffer rows = Get<RowBuffer>(buffer);
            if (rows == null || row < 0 || row >= rows.Entries.Count || rows.Entries[row].Deleted)
                return -1;
            Search search = rows.Search;
            if (!search.Updatable || (Rights(search.Connection, search.Type) & DP_MODIFY_ENTRY) == 0)
                return -2;
            Dictionary<string, string> values = rows.Values[row];
            List<ArchiveField> fields = search.Type.Fields.Where(f => f.Name != "BLOB" && f.Name != "FTS").ToList();
            int blob;
            if (fields.Any(f => values.ContainsKey(f.Name) && Archive.Check(f, values[f.Name]).Length > 0) || !int.TryParse(values["BLOB"], out blob))
                return -3;
            ArchiveEntry entry = rows.Entries[row];
            foreach (ArchiveField field in fields.Where(f => values.ContainsKey(f.Name)))
                entry.Values[field.Name] = Archive.Normalise(field, values[field.Name]);
            entry.Blob = blob;
            search.Connection.Archive.SaveEntries(search.Type);
            return 0;
        }

        /// <summary>
        /// Flags a row of an updatable search deleted: 0 done, -1 no such row, -2 not permitted.
        /// </summary>
        public static int DeleteSearchRows(int server, int searchHandle, int row)
        {
            Search search = Get<Search>(searchHandle);
            if (search == null || row < 0 || row >= search.Rows.Count)
                return -1;
            if (!search.Updatable || (Rights(search.Connection, search.Type) & DP_DELETE_ENTRY) == 0)
                return -2;
            search.Rows[row].Deleted = true;
            search.Connection.Archive.SaveEntries(search.Type);
            return 0;
        }

        /// <summary>
        /// Adds an entry from a tag file (first line the type name, then FIELD:value lines, last
        /// BLOB:id); 0 when added, see ServerValidate for the other results.
        /// </summary>
        public static int SetTagData(int server, string tagFileName)
        {
            if (!File.Exists(tagFileName))
                return -1;
            return ServerValidate(server, tagFileName, File.ReadAllText(tagFileName), 1);
        }

        /// <summary>
        /// Checks a tag block and, with userAddDoc non-zero, adds it as an entry: 0 valid, -1 not
        /// logged on, 1 unknown type, 2 no add permission, 3 unknown field, 4 invalid value,
        /// 5 unknown blob.
        /// </summary>
        public static int ServerValidate(int server, string tagFileName, string tagBlock, int userAddDoc)
        {
            Connection connection = LoggedOn(server);
            if (connection == null)
                return -1;
            string[] lines = (tagBlock ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            ArchiveType type = lines.Length == 0 ? null : connection.Archive.FindType(lines[0].Trim());
            if (type == null)
                return 1;
            if ((Rights(connection, type) & DP_ADD_DOCUMENT_ENTRY) == 0)
                return 2;
            ArchiveEntry entry = new ArchiveEntry();
            foreach (string line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                string name = colon < 0 ? line.Trim() : line.Substring(0, colon).Trim();
                string value = colon < 0 ? "" : line.Substring(colon + 1);
                int index = type.FieldIndex(name);
                if (index < 0)
                    return 3;
                if (name.Equals("BLOB", StringComparison.OrdinalIgnoreCase))
                {
                    if (value.Trim().Length > 0 && (!int.TryParse(value.Trim(), out entry.Blob) || (entry.Blob != 0 && !connection.Archive.Blobs.ContainsKey(entry.Blob))))
                        return 5;
                }
                else if (name != "FTS")
                    entry.Values[type.Fields[index].Name] = value;
            }
            foreach (ArchiveField field in type.Fields.Where(f => f.Name != "BLOB" && f.Name != "FTS"))
            {
                if (Archive.Check(field, entry[field.Name]).Length > 0)
                    return 4;
                entry.Values[field.Name] = Archive.Normalise(field, entry[field.Name]);
            }
            if (userAddDoc != 0)
            {
                type.Entries.Add(entry);
                connection.Archive.SaveEntries(type);
            }
            return 0;
        }

        /// <summary>
        /// Runs a transform command on a tag file: add (1) and validate (6) work on the archive,
        /// fax, e-mail and print requests are written to the outbox. Returns 0 when done.
        /// </summary>
        public static int Lookup(int server, string fileName, string tagBuffer, int command)
        {
            Connection connection = LoggedOn(server);
            if (connection == null)
                return -1;
            string block = string.IsNullOrEmpty(tagBuffer) && File.Exists(fileName) ? File.ReadAllText(fileName) : tagBuffer;
            if (command == 1 || command == 6)
                return ServerValidate(server, fileName, block, command == 1 ? 1 : 0);
            return WriteOutbox(connection, "command " + command, block, new int[0]);
        }

        /// <summary>
        /// The tag line at tagArrayPos of a tag list, "" when there is none.
        /// </summary>
        public static string FELookup(int server, string tagList, int tagArrayPos)
        {
            string[] lines = (tagList ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            return tagArrayPos >= 0 && tagArrayPos < lines.Length ? lines[tagArrayPos] : "";
        }

        /// <summary>
        /// 1 when the archive has a definition file defs/<type>.def, else 0.
        /// </summary>
        public static int HasServerDefFile(int server, string docTypeName)
        {
            Connection connection = Get<Connection>(server);
            return connection != null && File.Exists(Path.Combine(connection.Archive.Folder, "defs", docTypeName + ".def")) ? 1 : 0;
        }

        #endregion

        #region Links

        /// <summary>
        /// Opens a search of the _LINKS system table for the links of tableName.
        /// </summary>
        public static int CreateLink(int server, string tableName)
        {
            Connection connection = LoggedOn(server);
            return connection == null ? 0 : NewHandle(new LinkSearch { Connection = connection, Table = tableName });
        }

        public static int GetLinks(int server, int hLinkForSearch, ref int linksFound)
        {
            linksFound = 0;
            LinkSearch search = Get<LinkSearch>(hLinkForSearch);
            ArchiveType links = search == null ? null : search.Connection.Archive.FindType("_LINKS");
            ArchiveType source = search == null ? null : search.Connection.Archive.FindType(search.Table);
            if (links == null || source == null)
                return 0;
            List<LinkRow> rows = new List<LinkRow>();
            foreach (ArchiveEntry e in links.Entries.Where(e => !e.Deleted && string.Equals(e["SRC_TABLE"], source.Name, StringComparison.OrdinalIgnoreCase)))
            {
                ArchiveType dest = search.Connection.Archive.FindType(e["DEST_TABLE"]);
                if (dest != null && source.FieldIndex(e["SRC_FIELD"]) >= 0 && dest.FieldIndex(e["DEST_FIELD"]) >= 0)
                    rows.Add(new LinkRow { Description = e["DESCRIPTION"], SourceField = source.FieldIndex(e["SRC_FIELD"]), DestField = dest.FieldIndex(e["DEST_FIELD"]), DestTable = dest.Name });
            }
            linksFound = rows.Count;
            return NewHandle(rows);
        }

        private static LinkRow LinkOf(int hLinkFound, int index)
        {
            List<LinkRow> rows = Get<List<LinkRow>>(hLinkFound);
            return rows == null || index < 0 || index >= rows.Count ? new LinkRow { Description = "", DestTable = "", SourceField = -1, DestField = -1 } : rows[index];
        }

        public static string GetLinkDescription(int hLinkFound, int index) { return LinkOf(hLinkFound, index).Description; }

        public static int GetLinkSourceField(int hLinkFound, int index) { return LinkOf(hLinkFound, index).SourceField; }

        public static int GetLinkDestField(int hLinkFound, int index) { return LinkOf(hLinkFound, index).DestField; }

        public static string GetLinkDestTable(int hLinkFound, int index) { return LinkOf(hLinkFound, index).DestTable; }

        public static void EndLinkSearch(int server, int hLinkForSearch)
        {
            if (Get<LinkSearch>(hLinkForSearch) != null)
                _handles.Remove(hLinkForSearch);
        }

        #endregion

        #region Blobs

        private static ArchiveBlob BlobOf(int server, int blobHandle, out Archive archive)
        {
            Connection connection = LoggedOn(server);
            archive = connection == null ? null : connection.Archive;
            ArchiveBlob blob;
            return archive != null && archive.Blobs.TryGetValue(blobHandle, out blob) ? blob : null;
        }

        /// <summary>
        /// The BLOBTypes code of the blob, -1 when there is none.
        /// </summary>
        public static int GetBlobType(int server, int blobHandle)
        {
            Archive archive;
            ArchiveBlob blob = BlobOf(server, blobHandle, out archive);
            return blob == null ? -1 : blob.Type;
        }

        /// <summary>
        /// Copies the blob to fileName; returns its size, -1 when it cannot be read.
        /// </summary>
        public static int GetBlob(int server, int blobHandle, string fileName)
        {
            Archive archive;
            ArchiveBlob blob = BlobOf(server, blobHandle, out archive);
            if (blob == null || !File.Exists(archive.BlobPath(blob)))
                return -1;
            File.Copy(archive.BlobPath(blob), fileName, true);
            return (int)Math.Max(1, new FileInfo(fileName).Length);
        }

        private static bool IsImage(int type)
        {
            type &= int.MaxValue;
            return type == 2 || type == 4 || type == 11 || type == 1 || type == 255 || type == 256 || type == 257;
        }

        private static int PageCount(string path)
        {
            using (Image image = Image.FromFile(path))
            {
                return image.FrameDimensionsList.Contains(FrameDimension.Page.Guid) ? image.GetFrameCount(FrameDimension.Page) : 1;
            }
        }

        /// <summary>
        /// Pages the blob has when converted to type: -1 the blob cannot be read, 0 no pages (or
        /// no such conversion).
        /// </summary>
        public static int ConvertBlob(int server, int blobHandle, int type, int rotation)
        {
            Archive archive;
            ArchiveBlob blob = BlobOf(server, blobHandle, out archive);
            if (blob == null || !File.Exists(archive.BlobPath(blob)))
                return -1;
            if (IsImage(blob.Type) && IsImage(type))
                return PageCount(archive.BlobPath(blob));
            return blob.Type == type && new FileInfo(archive.BlobPath(blob)).Length > 0 ? 1 : 0;
        }

        /// <summary>
        /// Writes page pageNo of the blob as fileType (2 TIFF, 11 JPEG; other types only as they
        /// are stored); returns 1 when written, 0 no such page, -1 the blob cannot be read.
        /// </summary>
        public static int GetConvertBlobPage(int server, int blobHandle, string fileName, int pageNo, int fileType)
        {
            Archive archive;
            ArchiveBlob blob = BlobOf(server, blobHandle, out archive);
            if (blob == null || !File.Exists(archive.BlobPath(blob)))
                return -1;
            if (!IsImage(blob.Type) || !IsImage(fileType))
            {
                if (blob.Type != fileType || pageNo != 0)
                    return 0;
                File.Copy(archive.BlobPath(blob), fileName, true);
                return 1;
            }
            using (Image image = Image.FromFile(archive.BlobPath(blob)))
            {
                int pages = image.FrameDimensionsList.Contains(FrameDimension.Page.Guid) ? image.GetFrameCount(FrameDimension.Page) : 1;
                if (pageNo < 0 || pageNo >= pages)
                    return 0;
                if (pages > 1)
                    image.SelectActiveFrame(FrameDimension.Page, pageNo);
                using (Bitmap page = new Bitmap(image))
                {
                    page.Save(fileName, fileType == 11 ? ImageFormat.Jpeg : ImageFormat.Tiff);
                }
            }
            return 1;
        }

        private static List<int> ContainerEntries(int server, int blobHandle)
        {
            Archive archive;
            ArchiveBlob blob = BlobOf(server, blobHandle, out archive);
            return blob == null ? new List<int>() : blob.Entries;
        }

        public static int GetContainerEntryCount(int server, int blobHandle)
        {
            return ContainerEntries(server, blobHandle).Count;
        }

        public static int GetContainerEntryHandle(int server, int blobHandle, int pageNo)
        {
            List<int> entries = ContainerEntries(server, blobHandle);
            return pageNo >= 0 && pageNo < entries.Count ? entries[pageNo] : 0;
        }

        public static int GetContainerEntry(int server, int blobHandle, string fileName, int pageNo)
        {
            int entry = GetContainerEntryHandle(server, blobHandle, pageNo);
            return entry == 0 ? -1 : GetBlob(server, entry, fileName);
        }

        /// <summary>
        /// An updatable search of the _ANNOTATIONS system table for the annotations of a blob.
        /// </summary>
        public static int FindAnnotationForBlob(int server, int blobHandle)
        {
            Connection connection = LoggedOn(server);
            ArchiveType annotations = connection == null ? null : connection.Archive.FindType("_ANNOTATIONS");
            if (annotations == null)
                return 0;
            byte[] request = new byte[64];
            SearchRequest.Init(request);
            SearchRequest.Add(request, 2, annotations.FieldIndex("BLOB"), SearchRequest.SO_EQ, BitConverter.GetBytes(blobHandle));
            return CreateSearch(server, annotations.Name, request, null, true);
        }

        /// <summary>
        /// Loads the server's MIME list (types from 1000); returns its count, -1 not connected.
        /// </summary>
        public static int GetBlobMineArray(int server, StringBuilder err)
        {
            Connection connection = Get<Connection>(server);
            if (connection == null)
            {
                err.Append("Not connected to the archive server");
                return -1;
            }
            _mimeArray = connection.Archive.Mime.ToList();
            return _mimeArray.Count;
        }

        public static int GetBlobMineArrayCount()
        {
            return _mimeArray.Count;
        }

        /// <summary>
        /// Loads the MIME list from a cache file of "code<TAB>name<TAB>extension" lines.
        /// </summary>
        public static int EReadMineArrayFile(string fileName)
        {
            try
            {
                _mimeArray = File.ReadAllLines(fileName).Select(l => l.Split('\t')).Where(p => p.Length == 3)
                    .Select(p => new MimeType { Code = int.Parse(p[0]), Name = p[1], Extension = p[2] }).ToList();
                return _mimeArray.Count;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static int EWriteMineArrayFile(string fileName, StringBuilder err)
        {
            try
            {
                File.WriteAllLines(fileName, _mimeArray.Select(m => m.Code + "\t" + m.Name + "\t" + m.Extension));
                return _mimeArray.Count;
            }
            catch (Exception e)
            {
                err.Append(e.Message);
                return -1;
            }
        }

        /// <summary>
        /// Fills extn with the NUL-terminated extension of a MIME blob type; returns its index in
        /// the MIME list, -1 when not listed.
        /// </summary>
        public static int GetExtnFromBlobType(int blobType, StringBuilder extn)
        {
            int index = _mimeArray.FindIndex(m => m.Code == blobType);
            if (index >= 0)
                extn.Append(_mimeArray[index].Extension).Append('\0');
            return index;
        }

        public static int GetBMSName(int index, StringBuilder name)
        {
            if (index < 0 || index >= _mimeArray.Count)
                return 0;
            name.Append(_mimeArray[index].Name);
            return _mimeArray[index].Name.Length;
        }

        /// <summary>
        /// Joins the pages of the ';'-separated image files into one multi-page TIFF; returns the
        /// page count, -1 on failure.
        /// </summary>
        public static int TiffSingleToMulti(string fileNames, string fileOut)
        {
            List<Bitmap> pages = new List<Bitmap>();
            try
            {
                foreach (string file in fileNames.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    using (Image image = Image.FromFile(file.Trim()))
                    {
                        int count = image.FrameDimensionsList.Contains(FrameDimension.Page.Guid) ? image.GetFrameCount(FrameDimension.Page) : 1;
                        for (int i = 0; i < count; i++)
                        {
                            if (count > 1)
                                image.SelectActiveFrame(FrameDimension.Page, i);
                            pages.Add(new Bitmap(image));
                        }
                    }
                }
                if (pages.Count == 0)
                    return -1;
                ImageCodecInfo tiff = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Tiff.Guid);
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.MultiFrame);
                pages[0].Save(fileOut, tiff, parameters);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.FrameDimensionPage);
                foreach (Bitmap page in pages.Skip(1))
                    pages[0].SaveAdd(page, parameters);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag, (long)EncoderValue.Flush);
                pages[0].SaveAdd(parameters);
                return pages.Count;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                pages.ForEach(p => p.Dispose());
            }
        }

        public static int FaxToTif(string faxName, string tifName)
        {
            return TiffSingleToMulti(faxName, tifName);
        }

        #endregion

        #region Mail and fax (written to the archive's outbox folder)

        public static void ClearBlobArray()
        {
            _blobArray.Clear();
        }

        public static void AddBlobToArray(int blobHandle)
        {
            _blobArray.Add(blobHandle);
        }

        /// <summary>
        /// Writes a message and copies of its blobs to outbox/; 0 (MAPI_SUCCESS) when written,
        /// 2 not logged on, 11 a blob not found.
        /// </summary>
        private static int WriteOutbox(Connection connection, string header, string message, IEnumerable<int> blobs)
        {
            if (connection == null)
                return 2;
            string outbox = Path.Combine(connection.Archive.Folder, "outbox");
            Directory.CreateDirectory(outbox);
            string name = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + "-" + _nextHandle++;
            StringBuilder text = new StringBuilder(header).AppendLine().AppendLine("From: " + connection.User.Name);
            foreach (int handle in blobs)
            {
                ArchiveBlob blob;
                if (!connection.Archive.Blobs.TryGetValue(handle, out blob) || !File.Exists(connection.Archive.BlobPath(blob)))
                    return 11;
                string copy = name + "-" + blob.File;
                File.Copy(connection.Archive.BlobPath(blob), Path.Combine(outbox, copy), true);
                text.AppendLine("Attachment: " + copy);
            }
            text.AppendLine().Append(message);
            File.WriteAllText(Path.Combine(outbox, name + ".txt"), text.ToString());
            return 0;
        }

        public static int MailBlob(int server, int blobHandle, string address, string subject, string message)
        {
            return WriteOutbox(LoggedOn(server), "To: " + address + "\r\nSubject: " + subject, message, new[] { blobHandle });
        }

        public static int EMailMultipleBlob(int server, string contactAddress, string subject, string message, StringBuilder errBuffer)
        {
            int result = WriteOutbox(LoggedOn(server), "To: " + contactAddress + "\r\nSubject: " + subject, message, _blobArray);
            if (result != 0)
                errBuffer.Append("The mail could not be written to the outbox");
            return result;
        }

        public static int FaxBlob(int server, int blobHandle, string faxName, string faxNumber, string company, string subject, string message, int rotation, string username)
        {
            return WriteOutbox(LoggedOn(server), "Fax: " + faxNumber + "\r\nTo: " + faxName + ", " + company + "\r\nSubject: " + subject + "\r\nSender: " + username, message, new[] { blobHandle });
        }

        public static int FaxMultipleBlob(int server, string para, string message, StringBuilder errBuffer)
        {
            int result = WriteOutbox(LoggedOn(server), "Fax: " + para, message, _blobArray);
            if (result != 0)
                errBuffer.Append("The fax could not be written to the outbox");
            return result;
        }

        #endregion
    }
}
