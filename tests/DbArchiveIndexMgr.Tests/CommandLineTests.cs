/*
 * Checks how command-line arguments become a server, a document type and search criteria, and how
 * the program acts on them. Parse rewrites name=value pairs into switches before CommandLineArgs
 * reads them. RunHere starts the whole program in this process, with a hook that records and
 * closes each dialog as it appears. The last test drives a running instance with saved parameters
 * and messages sent from pool threads, while the main thread keeps pumping.
 */
using System.Threading.Tasks;
using System.Windows.Forms;
using DBQuery.BusinessEntity;
using DBQuery.BusinessLogic;
using DBQuery.Common;
using DbArchiveIndexMgr.Presentation;
using Infragistics.Win.UltraWinGrid;
using Xunit;
using ZALBEREN.Globalization;

namespace DbArchiveIndexMgr.Tests
{
    public class CommandLineTests
    {
        /// <summary>
        /// The arguments as DbQueryDespatcher passes them: name=value pairs prefixed with "-".
        /// </summary>
        private static CommandLineArgs Parse(params string[] args)
        {
            // Any argument with "=" after its first character gets a leading "-", and the caller's
            // array is changed in place. "Doc=INVOICES" becomes "-Doc=INVOICES", while "-S" and
            // "archive1" stay as they are.
            for (int j = 0; j < args.Length; j++)
            {
                if (args[j].IndexOf("=") > 0)
                    args[j] = "-" + args[j];
            }
            return new CommandLineArgs(args);
        }

        [Fact]
        public void SwitchesAndNamedValuesGiveServerAndQuery()
        {
            // A switch value follows its switch as a separate argument; a named value sits inside
            // one argument.
            CommandLineArgs args = Parse("-S", "archive1", "-O", "7000", "-U", "demo", "Doc=INVOICES", "Field=NUMBER", "Value=1001");
            Server server;
            string docTypeName, fieldName, queryString;
            args.ExtractParamsFromCmd(out server, out docTypeName, out fieldName, out queryString);

            Assert.Equal("archive1", server.ServerName);
            Assert.Equal(7000, server.ServerPort);
            Assert.Equal("demo", server.UserName);
            Assert.Equal("INVOICES", docTypeName);
            Assert.Equal("NUMBER", fieldName);
            Assert.Equal("1001", queryString);
            // A switch that was not given reads as null.
            Assert.Null(args["-P"]);
        }

        [Fact]
        public void PortThatIsNoNumberIsZeroAndServerFallsBackWhenMissing()
        {
            CommandLineArgs args = Parse("-O", "x1");
            Server server;
            string docTypeName, fieldName, queryString;
            args.ExtractParamsFromCmd(out server, out docTypeName, out fieldName, out queryString);
            // The non-numeric port parses to 0, and a missing Doc gives an empty string, not null.
            Assert.Equal(0, server.ServerPort);
            Assert.Equal("", docTypeName);

            string serverName = "default", serverPort = "";
            // Fills only what the arguments hold: serverName keeps its "default" without -S, and
            // the port is copied as raw text.
            args.ExtractServerPortFromCmdLine(ref serverName, ref serverPort);
            Assert.Equal("default", serverName);
            Assert.Equal("x1", serverPort);
        }

        [Fact]
        public void CriteriaEndWithEmptyValuesPastTheLastOne()
        {
            // Criteria are numbered from 0 as sNf, sNo and sNv, for field, operator and value.
            CommandLineArgs args = Parse("s0f=NAME", "s0o=BEGINS", "s0v=Mil", "s1f=AMOUNT", "s1o=INRANGE", "s1v=10,20");
            string name = "", op = "", value = "";

            args.FindFieldSearchCriteria(1, ref name, ref op, ref value);
            Assert.Equal(new[] { "AMOUNT", "INRANGE", "10,20" }, new[] { name, op, value });

            // Past the last criterion, all three refs are overwritten with empty strings rather
            // than left as they were.
            args.FindFieldSearchCriteria(2, ref name, ref op, ref value);
            Assert.Equal(new[] { "", "", "" }, new[] { name, op, value });
        }

        /// <summary>
        /// Starts the program with the arguments in the non-polling mode (the query runs in this
        /// process) against the default server; returns the first dialog shown (closed) and, for
        /// a search screen, the rows of its results grid.
        /// </summary>
        private static Form RunHere(string[] args, out int rows)
        {
            // Set before Start: no background process, and a default server marked as connected.
            ProgramHarness.Install();
            SystemUtil.SaveSetting("DbQueryInst", "RunAsBackgroundProcess", false);
            new ServerBC().UpdateDefault(new Server("localhost", 1543) { Connected = 1 });
            // shown stays -1 when no search screen appears.
            int shown = -1;
            Form dialog = null;
            // Each dialog is closed at once so that Start can return. The first one is kept, and
            // for a search screen the result row count is read before closing.
            ProgramHarness.DialogShown = form =>
            {
                if (form is ArchiveRetrieveForm)
                    shown = ProgramHarness.Field<UltraGrid>(form, "gvQueryResult").Rows.Count;
                dialog = dialog ?? form;
                form.Close();
            };
            ProgramHarness.Start(args, main => { });
            rows = shown;
            return dialog;
        }

        [Fact]
        public void QueryRunHereListsItsHitsUpToTheFirstIncompleteCriterion()
        {
            int rows;
            // s1 has no value, so the criteria stop there. s2 (CUSTOMER_NO 502) is ignored, and
            // all four OPEN invoices are listed.
            RunHere(new[] { "Doc=INVOICES", "s0f=STATUS", "s0o=EQ", "s0v=OPEN", "s1f=CUSTOMER_NO", "s1o=EQ", "s2f=CUSTOMER_NO", "s2o=EQ", "s2v=502" }, out rows);
            Assert.Equal(4, rows);
            Assert.Empty(ProgramHarness.Messages);
        }

        [Fact]
        public void QueryRunHereWithOneHitOpensThatEntry()
        {
            int rows;
            // OVERDUE matches only 10009, so the entry view opens instead of the search screen.
            DisplayForm view = Assert.IsType<DisplayForm>(RunHere(new[] { "Doc=INVOICES", "Field=STATUS", "Value=OVERDUE" }, out rows));
            Assert.Equal("10009", view.SelectedDocument.FieldValues[0].Value);
        }

        [Fact]
        public void TypeAloneOpensItsSearchScreenAndAnUnknownTypeTheMainWindow()
        {
            int rows;
            // A type with no criteria opens its search screen without running a search, hence zero
            // rows.
            Assert.Equal("Find from document type Invoices", RunHere(new[] { "Doc=INVOICES" }, out rows).Text);
            Assert.Equal(0, rows);

            bool mainShown = false;
            // An unknown type reports DocumentTypeNotFound followed by the name, then falls back
            // to the main window.
            ProgramHarness.Start(new[] { "Doc=NOSUCH" }, main => mainShown = true);
            Assert.Equal(new[] { MessageFactory.GetString("DocumentTypeNotFound") + " NOSUCH" }, ProgramHarness.Messages);
            Assert.True(mainShown);
        }

        [Fact]
        public void RequestsHandedToTheRunningInstanceAreRunThereEachWithItsOwnCriteriaAndOneWhileBusyIsLeftToItsSender()
        {
            ProgramHarness.Install();
            ServerBC serverBC = new ServerBC();
            int rows = -1, answered = 0;
            string secondHit = null;
            Task<string> busy = null;
            ProgramHarness.Start(new string[0], main =>
            {
                // Slot and program id of this instance, used below to store request parameters and
                // to send messages to it.
                string slot = serverBC.ServerAccountInstanceExists(DbQueryViewHelper.Server);
                int progId;
                serverBC.GetDbQueryProgID(out progId, slot);
                // The first request's search screen counts its rows and, while still open,
                // triggers request 2. It closes only after the busy reply has come back.
                ProgramHarness.DialogShown = form =>
                {
                    rows = ProgramHarness.Field<UltraGrid>(form, "gvQueryResult").Rows.Count;
                    if (busy == null)
                    {
                        SystemUtil.SaveSetting(slot, "MsgReceived", "False");
                        // Request 2 is sent while request 1's dialog is open. When the send
                        // returns 1, the slot's busy state is read; it is expected to be
                        // "QueryInProcess".
                        busy = Task.Run(() => serverBC.SendMessageDbQ(progId, 2) == 1 ? serverBC.TargetInstanceBusy(slot) : null);
                    }
                    else if (busy.IsCompleted)
                        form.Close();
                };
                // Parameters are stored under the request id before the message carrying that id
                // is sent.
                serverBC.SaveParams("1", slot, DbQueryViewHelper.Server, "INVOICES", "STATUS", "OPEN");
                // Sends run on pool threads while this thread pumps messages, so the instance
                // handles them here. Each wait loop stops after at most 300 rounds.
                Task<int> send = Task.Run(() => serverBC.SendMessageDbQ(progId, 1));
                for (int i = 0; i < 300 && !(busy != null && busy.IsCompleted && send.IsCompleted); i++)
                    ProgramHarness.DoEvents();
                // A reply of 1 means the instance took request 1.
                answered = send.Result;

                // The next request (an invoice that is not OPEN) no longer carries STATUS=OPEN.
                ProgramHarness.DialogShown = form =>
                {
                    secondHit = (form as DisplayForm)?.SelectedDocument.FieldValues[0].Value ?? form.Text;
                    form.Close();
                };
                // 10009 is the single OVERDUE invoice, so it opens straight in the entry view and
                // secondHit holds its number. A form title there would mean no single hit.
                serverBC.SaveParams("3", slot, DbQueryViewHelper.Server, "INVOICES", "INVOICE_NO", "10009");
                send = Task.Run(() => serverBC.SendMessageDbQ(progId, 3));
                for (int i = 0; i < 300 && secondHit == null && ProgramHarness.Messages.Count == 0; i++)
                    ProgramHarness.DoEvents();
            });
            Assert.Equal(1, answered);
            Assert.Equal(4, rows);
            Assert.Equal("QueryInProcess", busy.Result);
            Assert.Empty(ProgramHarness.Messages);
            Assert.Equal("10009", secondHit);
        }
    }
}
