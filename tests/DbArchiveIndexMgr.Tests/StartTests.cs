/*
 * Runs the program from the start and checks the main window it opens, or the messages shown when
 * a registry setting is missing. Two tests delete one registry value before starting, so that the
 * archive server or the sign-in server cannot be found.
 */
using System.Linq;
using DbArchiveIndexMgr.Presentation;
using DBQuery.BusinessEntity;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinStatusBar;
using Microsoft.Win32;
using Xunit;
using ZALBEREN.Globalization;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// The start as Program.Main runs it: sign-in, the archive server of the environment, the
    /// session, the main window.
    /// </summary>
    public class StartTests
    {
        public StartTests()
        {
            ProgramHarness.Install();
        }

        [Fact]
        public void StartOpensTheMainWindowListingTheArchiveTypes()
        {
            string[] titles = null;
            string environment = null;
            ProgramHarness.Start(new string[0], main =>
            {
                UltraGrid grid = ProgramHarness.Field<UltraGrid>(main, "gvDocumentTypes");
                titles = grid.Rows.Cast<UltraGridRow>().Select(row => ((DocumentType)row.ListObject).DocumentTypeDisplay).ToArray();
                environment = ProgramHarness.Field<UltraStatusBar>(main, "sbMain").Panels[0].Text;
            });
            // The grid shows display titles, not type names, in this order.
            Assert.Equal(new[] { "Customers", "Invoices", "Correspondence" }, titles);
            Assert.Equal("Production", environment);
            Assert.Empty(ProgramHarness.Messages);
        }

        [Fact]
        public void StartWithTheArchiveServerOutOfReachOpensAnEmptyMainWindow()
        {
            // Deleting the localhost:1543 server entry leaves Production's archive server
            // unreachable; the window still opens, empty, with one message.
            Registry.CurrentUser.OpenSubKey(@"Software\DbArchive\Servers", true).DeleteValue("localhost:1543");
            int rows = -1;
            ProgramHarness.Start(new string[0], main => rows = ProgramHarness.Field<UltraGrid>(main, "gvDocumentTypes").Rows.Count);
            Assert.Equal(0, rows);
            Assert.Equal(new[] { MessageFactory.GetString("Unable_Connect_Server") }, ProgramHarness.Messages);
        }

        [Fact]
        public void StartWithoutTheSignInServerSettingSaysSo()
        {
            Registry.LocalMachine.OpenSubKey(@"Software\Version One\DbLogin", true).DeleteValue("ServerName");
            ProgramHarness.Start(new string[0], main => { });
            // Only the first message is checked.
            Assert.Equal(MessageFactory.GetString("SERVER_CONFIG_INCORRECT"), ProgramHarness.Messages.First());
        }
    }
}
