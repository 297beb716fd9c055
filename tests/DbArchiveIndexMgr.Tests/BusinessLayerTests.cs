/*
 * Exercises the archive business layer directly, without any forms. Each test gets a fresh
 * connection, a SID logon and a built session; Dispose logs off, disconnects and removes the
 * archive folder. Build completes a session document type by name. Find searches a copy of a type
 * on at most one criterion: it encodes the request buffer field by field, runs a compound search
 * for full text or an update search otherwise, and retrieves the first page of matches. Save
 * writes one field into a search buffer at an absolute row and commits it with UpdateRows. The
 * constructor's display settings give pages of five rows, which the paging test depends on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DBQuery.BusinessEntity;
using DBQuery.BusinessLogic;
using DBQuery.Common;
using DBQuery.DataAccess;
using Microsoft.Win32;
using Xunit;
using ZALBEREN.Infrastructure.DataAccess;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// The business layer as DbQueryViewHelper joins it, against a copy of the sample archive.
    /// </summary>
    public class BusinessLayerTests : IDisposable
    {
        /// <summary>
        /// Security identifier used for the logon before every test; an unknown one makes the logon
        /// fail, as ConnectAndLogonFailWithTheirReasons shows.
        /// </summary>
        private const string Sid = "S-1-5-21-1000-2000-3000-1001";
        private readonly ServerBC _serverBC = new ServerBC();
        private readonly DocumentTypeBC _typeBC = new DocumentTypeBC();
        /// <summary>
        /// Connection handle from DbCSConnect. Connect replaces it on each reconnect, so Dispose
        /// closes the latest one.
        /// </summary>
        private int _server;
        /// <summary>
        /// Session whose DocumentTypes collection Build looks types up in; every Connect rebuilds
        /// it.
        /// </summary>
        private Session _session;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with its own connection,
        /// session and settings.
        /// </summary>
        public BusinessLayerTests()
        {
            ProgramHarness.Install();
            // A registry key of this class's own keeps its settings apart from those of the other
            // test classes.
            ConstantData.DbQueryRegistryPath = Registry.CurrentUser.CreateSubKey(@"Software\DbArchiveIndexMgr.Tests\BusinessLayer");
            // Pages of five rows: with twelve invoices this gives the 5, 5 and 2 row pages that
            // the paging test walks.
            SystemUtil.SaveSetting("Display", "MaximumRows", "5");
            SystemUtil.SaveSetting("Display", ConstantData.PERMIT_EXTENDED_RESULT_KEY, true);
            Connect();
        }

        /// <summary>
        /// Runs after each test: logs off and disconnects the current handle, then deletes the
        /// archive folder recursively, with any TAG or XML file a test wrote into it.
        /// </summary>
        public void Dispose()
        {
            _serverBC.DbCSLogoff(_server);
            _serverBC.DbCSDisconnect(_server);
            Directory.Delete(ProgramHarness.ArchiveFolder, true);
        }

        /// <summary>
        /// Connect, SID logon and session build, as DbQueryViewHelper starts.
        /// </summary>
        private void Connect()
        {
            // Port 1543 reaches the sample archive; a connection to another port returns 0, as the
            // logon test checks.
            _server = _serverBC.DbCSConnect(new Server("localhost", 1543));
            // The logon writes its failure code into fail; Connect does not check it.
            int fail = -1;
            _serverBC.DbCSSIDLogon(_server, Sid, ref fail);
            // SessionBC.Build is handed a session with an empty DocumentTypes collection, which it
            // fills with the user types and the system tables.
            _session = new Session();
            _session.DocumentTypes = new DocumentTypes();
            new SessionBC().Build(_server, ref _session);
        }

        /// <summary>
        /// Returns the session's type after BuildDocumentType has filled it by reference; the
        /// session test reads its fields, links and permissions from it.
        /// </summary>
        private DocumentType Build(string typeName)
        {
            DocumentType docType = _session.DocumentTypes[typeName];
            _typeBC.BuildDocumentType(_server, ref docType);
            return docType;
        }

        /// <summary>
        /// One criterion (or none), searched as DbQueryViewHelper.ProcessSearch and BuildSearch do.
        /// </summary>
        private DocumentType Find(string typeName, string fieldName = null, string op = null, string query = null)
        {
            // Searching a copy from CreateNew keeps the criteria off the built type.
            // AFoundEntryGivesItsFieldsByNumberAndTheSearchedCopyLeavesTheTypeAlone checks that
            // the built type's STATUS field keeps its value and stays unqueried.
            DocumentType docType = Build(typeName).CreateNew();
            docType.ResetFieldSearch();
            // Without a field name no criterion is set, and every entry of the type matches:
            // twelve for INVOICES in the paging test.
            if (fieldName != null)
            {
                Field field = docType.Fields[fieldName];
                field.ToQuery = true;
                field.Query = query;
                field.QueryType = SystemUtil.EvaluateSearchOperation(op);
                // The FTS field is kept on the type instead of going into the request, and it
                // switches the search to CreateCompoundSearch below.
                if (fieldName == "FTS")
                    docType.FTSField = field;
            }
            DocumentBC docBC = new DocumentBC(_server);
            // Type handle opened by position; it is released only after RetrieveDocument has used
            // it.
            int hType = _typeBC.DbCSGetDocumentTypeN(_server, docType.Position);
            // Fixed 4096-byte request buffer, initialised before any operation is added.
            byte[] request = new byte[4096];
            docBC.DbCSInitSearchRequestOperation(request);
            // Each operation is passed the field's index i in Fields, not its FieldNum.
            for (int i = 0; i < docType.Fields.Count; i++)
            {
                Field f = docType.Fields[i];
                // Only fields marked ToQuery are encoded. FTS is skipped because it goes through
                // the compound search.
                if (!f.ToQuery || f.FieldName == "FTS")
                    continue;
                // Fields of type 9 take the string form of the operation; the other branches pass
                // integers.
                if (f.FieldType == 9)
                    docBC.DbCSAddStringSearchRequestOperation(hType, request, i, f);
                else if (f.QueryType == 10)
                {
                    // A QueryType of 10 expects two comma-separated bounds and adds one operation
                    // for each, with codes 5 and 3. For "100,300" that is 100 and then 300. A
                    // query without a comma throws here.
                    docBC.AddIntSearchRequestOperation(hType, request, i, 5, f.Query.Split(',')[0].ToInt32());
                    docBC.AddIntSearchRequestOperation(hType, request, i, 3, f.Query.Split(',')[1].ToInt32());
                }
                else if (f.FieldType == 10)
                    docBC.AddIntSearchRequestOperation(hType, request, i, f.QueryType, _serverBC.GetDirectDate(Convert.ToDateTime(f.Query)));
                else
                    docBC.AddIntSearchRequestOperation(hType, request, i, f.QueryType, f.Query.ToInt32());
            }
            // The search handle is stored on the type so that Save can later load the rows of the
            // same search.
            docType.SearchHandle = docType.FTSField != null
                ? _typeBC.CreateCompoundSearch(_server, docType, request)
                : _typeBC.CreateUpdateSearch(_server, docType.DocumentTypeName, request);
            // Fills DocumentsQuery with the first page of matches and the DocumentMatched total.
            docBC.RetrieveDocument(hType, ref docType);
            _typeBC.ReleaseDocumentTypeHandle(hType);
            return docType;
        }

        /// <summary>
        /// The first field values of the current page, joined by spaces, for example "10011 10012"
        /// on the last invoice page.
        /// </summary>
        private static string Keys(DocumentType docType)
        {
            return string.Join(" ", docType.DocumentsQuery.Select(d => d.FieldValues[0].Value));
        }

        [Fact]
        public void DacMapperFindsTheDacOfAnEntity()
        {
            // The mapper resolves a DAC by entity name and returns null for a name it does not
            // know.
            Assert.IsType<ServerDAC>(DACMapper.Instance.GetDAC("Server"));
            Assert.Null(DACMapper.Instance.GetDAC("Invoice"));
        }

        [Fact]
        public void ConnectAndLogonFailWithTheirReasons()
        {
            // A port with no archive gives a 0 handle rather than an exception.
            Assert.Equal(0, _serverBC.DbCSConnect(new Server("localhost", 4199)));
            // fail starts at 0, so the assertion shows that the logon wrote the reason into it.
            int fail = 0;
            Assert.Equal(0, _serverBC.DbCSSIDLogon(_server, "S-1-5-21-9-9-9-9", ref fail));
            Assert.Equal((int)LogonCodes.LC_INVALID_USERNAME, fail);
        }

        [Fact]
        public void SessionListsTheTypesAndATypeGetsFieldsLinksAndPermissions()
        {
            // Three user types in this order, with the two system tables listed separately.
            Assert.Equal("CUSTOMERS INVOICES LETTERS", string.Join(" ", _session.DocumentTypes.DocumentTypeList.Select(t => t.DocumentTypeName)));
            Assert.Equal("_LINKS _ANNOTATIONS", string.Join(" ", _session.DocumentTypes.SystemTables.Select(t => t.DocumentTypeName)));
            DocumentType invoices = Build("INVOICES");
            // INVOICES has exactly one link, from its CUSTOMER_NO field to the CUSTOMERS table.
            Link link = Assert.Single(invoices.Links);
            Assert.Equal("CUSTOMER_NO", invoices.Fields[link.SourceFieldNo].FieldName);
            Assert.Equal("CUSTOMERS", link.LinkDestTableName);
            // INVOICES allows modification and CUSTOMERS does not; UpdateNeedsTheModifyPermission
            // relies on this.
            Assert.True(invoices.GetPermissionValue(PermissionType.ModifyEntry));
            Assert.False(Build("CUSTOMERS").GetPermissionValue(PermissionType.ModifyEntry));
        }

        /// <summary>
        /// One criterion per case. The FTS case searches LETTERS and the others search INVOICES.
        /// The lower-case "open" still yields the four OPEN invoices.
        /// </summary>
        [Theory]
        [InlineData("STATUS", "EQ", "open", "10003 10005 10007 10011")]
        [InlineData("AMOUNT", "INRANGE", "100,300", "10001 10007")]
        [InlineData("INV_DATE", "GE", "2024-06-01", "10011 10012")]
        [InlineData("FTS", "EQ", "damaged delivery", "L-002")]
        public void SearchReturnsTheMatchingEntries(string field, string op, string query, string expected)
        {
            Assert.Equal(expected, Keys(Find(field == "FTS" ? "LETTERS" : "INVOICES", field, op, query)));
        }

        [Fact]
        public void AFoundEntryGivesItsFieldsByNumberAndTheSearchedCopyLeavesTheTypeAlone()
        {
            DocumentType invoices = Build("INVOICES");
            Field status = invoices.Fields["STATUS"];
            // A value set on the built type must not reach the search below, which runs on a copy
            // and matches OVERDUE.
            status.Value = new FieldValue("STATUS", "OPEN", status.FieldNum);
            // Exactly one invoice is OVERDUE. GetFieldData reads its value by the field number
            // taken from the built type.
            Document found = Assert.Single(Find("INVOICES", "STATUS", "EQ", "OVERDUE").DocumentsQuery);
            Assert.Equal("OVERDUE", found.GetFieldData(status.FieldNum));
            Assert.Equal("OPEN", status.Value.Value);
            Assert.False(status.ToQuery);
        }

        [Fact]
        public void AnnotationRowsAreCountedByTheirBlob()
        {
            // Three annotation rows: two on blob 1, one on blob 3 and none on blob 2, so the
            // counts below are 2, 1 and 0.
            File.WriteAllText(Path.Combine(ProgramHarness.ArchiveFolder, "_ANNOTATIONS.xml"),
                "<Entries><Entry blob=\"1\"><VALUE>a</VALUE></Entry><Entry blob=\"1\"><VALUE>b</VALUE></Entry><Entry blob=\"3\"><VALUE>c</VALUE></Entry></Entries>");
            _serverBC.DbCSDisconnect(_server);
            Connect();
            DocumentBC docBC = new DocumentBC(_server);
            Assert.Equal(new[] { 2, 1, 0 }, new[] { 1, 3, 2 }.Select(blob => docBC.GetAnnotationSearchRows(blob)));
        }

        [Fact]
        public void PagingMovesOverTheMatchesByMaximumRows()
        {
            // With no criterion all twelve invoices match, and the first page holds five of them.
            DocumentType invoices = Find("INVOICES");
            DocumentBC docBC = new DocumentBC(_server);
            Assert.Equal(12, invoices.DocumentsQuery.DocumentMatched);
            Assert.Equal("10001 10002 10003 10004 10005", Keys(invoices));
            docBC.NextRangeSearch(ref invoices);
            Assert.Equal("10006 10007 10008 10009 10010", Keys(invoices));
            // LastRangeSearch jumps to the partial last page. DocumentStart then becomes 10, the
            // zero-based index of that page's first row (10011).
            docBC.LastRangeSearch(ref invoices);
            Assert.Equal("10011 10012", Keys(invoices));
            Assert.Equal(10, DocumentBC.DocumentStart);
            docBC.FirstRangeSearch(ref invoices);
            Assert.Equal("10001 10002 10003 10004 10005", Keys(invoices));
        }

        /// <summary>
        /// Writes a field of a row as DisplayForm.Save does; returns UpdateRows' result.
        /// </summary>
        private int Save(DocumentType docType, int index, string field, string value)
        {
            DocumentBC docBC = new DocumentBC(_server);
            // Turns the page index into an absolute row: index 1 is row 1 on the first page and
            // row 11 on the last page.
            int row = index + DocumentBC.DocumentStart;
            int hType = _serverBC.GetCachedDocumentTypeN(docType.Position);
            // Loads every matched row, 0 to DocumentMatched - 1, into a buffer, so the absolute
            // row exists in it.
            int buffer = docBC.GetSearchRows(_server, docType.SearchHandle, 0, docType.DocumentsQuery.DocumentMatched - 1);
            // Setting the field succeeds even without the modify permission.
            // UpdateNeedsTheModifyPermission shows that the refusal comes only from UpdateRows.
            Assert.Equal(0, _serverBC.DbCSSetFieldInSearchBufferFromString(hType, field, buffer, row, value));
            return docBC.UpdateRows(_server, hType, buffer, row);
        }

        [Fact]
        public void AnEditedFieldIsSavedToTheArchive()
        {
            // Index 1 of the OPEN results (10003 10005 10007 10011) is 10005. After a reconnect
            // only three OPEN invoices remain.
            Assert.Equal(0, Save(Find("INVOICES", "STATUS", "EQ", "OPEN"), 1, "STATUS", "PAID"));
            _serverBC.DbCSDisconnect(_server);
            Connect();
            Assert.Equal("10003 10007 10011", Keys(Find("INVOICES", "STATUS", "EQ", "OPEN")));
        }

        [Fact]
        public void UpdateNeedsTheModifyPermission()
        {
            // The Leeds customer is at index 0. The field set succeeds but UpdateRows returns
            // nonzero, since CUSTOMERS lacks ModifyEntry.
            DocumentType customers = Find("CUSTOMERS", "CITY", "EQ", "Leeds");
            Assert.NotEqual(0, Save(customers, 0, "CITY", "Bradford"));
        }

        [Fact]
        public void SetTagDataAddsAnEntry()
        {
            string tag = Path.Combine(ProgramHarness.ArchiveFolder, "INVOICES.1543.TAG");
            // Tag layout: the type name on the first line, then FIELD:value lines and a BLOB line
            // that gives the entry's blob handle.
            File.WriteAllText(tag, "INVOICES\r\nINVOICE_NO:10013\r\nCUSTOMER_NO:504\r\nINV_DATE:01/07/2024\r\nAMOUNT:10.00\r\nSTATUS:OPEN\r\nBLOB:2\r\n");
            // 0 means the tag was accepted; the new invoice is then found by its number, with
            // HBlob 2.
            Assert.Equal(0, _typeBC.SetTagData(_server, tag));
            DocumentType found = Find("INVOICES", "INVOICE_NO", "EQ", "10013");
            Assert.Equal(2, Assert.Single(found.DocumentsQuery).HBlob);
            // The same call for a CUSTOMERS entry returns nonzero.
            File.WriteAllText(tag, "CUSTOMERS\r\nCUSTOMER_NO:505\r\nNAME:Echo\r\nBLOB:0\r\n");
            Assert.NotEqual(0, _typeBC.SetTagData(_server, tag));
        }

        [Theory]
        [InlineData("AMOUNT", "12.50", "")]
        [InlineData("AMOUNT", "abc", "AMOUNT: the value is not a number")]
        [InlineData("INV_DATE", "31/02/2024", "INV_DATE: the value is not a date")]
        [InlineData("STATUS", "OUTSTANDING", "STATUS: the value is longer than 10 characters")]
        public void FieldValuesAreValidatedByTheArchive(string field, string value, string error)
        {
            DocumentType invoices = Build("INVOICES");
            int rfs = _serverBC.GetCachedDocumentTypeN(invoices.Position);
            Assert.Equal("INVOICES", _serverBC.GetDocumentTypeName(rfs));
            // Each field is checked by number against the cached type handle; an empty result
            // means the value is valid.
            string result = _serverBC.TestFieldValidExNew(rfs, invoices.Fields[field].FieldNum, value, true);
            // An error is compared only from after its first CRLF, so the line before it is not
            // checked. For example, "abc" for AMOUNT gives "AMOUNT: the value is not a number".
            Assert.Equal(error, error == "" ? result : result.Substring(result.IndexOf("\r\n") + 2));
        }
    }
}
