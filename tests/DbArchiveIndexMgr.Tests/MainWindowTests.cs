/*
 * Runs the program's real start through ProgramHarness and checks its main window commands: server
 * configuration, the first-start server question, sign-in, environment change, about, help and
 * exit. The constructor reinstalls fresh settings and a fresh archive copy for each test. A test
 * may set DialogShown to answer modal forms, and Start runs the given callback once the main
 * window is idle. Menu and toolbar items are found by caption through every ToolStrip in the
 * control tree. Designer-private controls are read by reflection. Message box texts collected by
 * the harness are compared with MessageFactory strings, so the expectations follow the active
 * culture.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DbArchiveIndexMgr.Presentation;
using DBQuery.Common;
using DbLoginLib;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinToolbars;
using Xunit;
using ZALBEREN.Globalization;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// The main window's server configuration, first-start server question, sign-in dialogs,
    /// about, help and exit, as the program runs them.
    /// </summary>
    public class MainWindowTests
    {
        public MainWindowTests()
        {
            // xUnit builds this class once for each test, so this also clears Messages, resets
            // Answer to Yes and drops any previous DialogShown.
            ProgramHarness.Install();
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Lists every control below the parent, depth first, each one before its own children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            // Descends into drop-down items so that entries nested in submenus are found too.
            return items.Cast<ToolStripItem>().SelectMany(i => new[] { i }.Concat(i is ToolStripDropDownItem ? Items(((ToolStripDropDownItem)i).DropDownItems) : new ToolStripItem[0]));
        }

        /// <summary>
        /// Clicks the menu or toolbar item with this caption (the which-th of them).
        /// </summary>
        private static void Click(Form main, string caption, int which = 0)
        {
            // Two items share the caption "Con&figuration", so the tests pick index 0 or 1.
            // ElementAt throws if there are fewer matches than that.
            All(main).OfType<ToolStrip>().SelectMany(s => Items(s.Items)).Where(i => i.Text == caption).ElementAt(which).PerformClick();
        }

        private static string Status(DocumentTypeForm main)
        {
            return ProgramHarness.Field<Infragistics.Win.UltraWinStatusBar.UltraStatusBar>(main, "sbMain").Panels[1].Text;
        }

        private static int Rows(DocumentTypeForm main)
        {
            return ProgramHarness.Field<UltraGrid>(main, "gvDocumentTypes").Rows.Count;
        }

        /// <summary>
        /// Answers each server dialog with the next name and port; keeps what each opened with.
        /// </summary>
        private static List<string> AnswerServerDialogs(Queue<string[]> entries)
        {
            // Each dialog's starting contents are recorded as "server:port", which shows what the
            // program reopened the dialog with.
            List<string> opened = new List<string>();
            ProgramHarness.DialogShown = form =>
            {
                SettingsInputForm input = form as SettingsInputForm;
                // The harness timer can tick again while an accepted dialog is still closing.
                // Skipping dialogs whose result is already set stops a second answer and a second
                // Dequeue.
                if (input == null || input.DialogResult != DialogResult.None)
                    return;
                opened.Add(input.Input1.Text + ":" + input.Input2.Text);
                // If more dialogs appear than there are queued entries, Dequeue throws
                // InvalidOperationException.
                string[] entry = entries.Dequeue();
                input.Input1.Text = entry[0];
                input.Input2.Text = entry[1];
                ((Button)input.AcceptButton).PerformClick();
            };
            return opened;
        }

        [Fact]
        public void ConfigurationChecksThePortReconnectsAndReopensWithWhatWasTyped()
        {
            // The three entries are a non-numeric port, an unreachable host and a working server
            // on port 1544.
            List<string> opened = AnswerServerDialogs(new Queue<string[]>(new[] { new[] { "localhost", "15x3" }, new[] { "nohost", "1600" }, new[] { "localhost", "1544" } }));
            List<string> messages = new List<string>();
            int unknownRows = -1, rows = 0, port = 0;
            ProgramHarness.Start(new string[0], main =>
            {
                Click(main, "Con&figuration", 0);
                messages.AddRange(ProgramHarness.Messages);
                Click(main, "Con&figuration", 1);
                unknownRows = Rows(main);
                Click(main, "Con&figuration", 1);
                rows = Rows(main);
                port = DbQueryViewHelper._serverPort;
            });
            // Item 0 opens with the installed localhost:1543 and rejects "15x3". Item 1 then
            // reopens with "localhost:15x3", and the unreachable nohost empties the grid. Item 1
            // again reopens with "nohost:1600", and localhost:1544 brings back 3 rows.
            Assert.Equal(new[] { "localhost:1543", "localhost:15x3", "nohost:1600" }, opened);
            Assert.Equal(new[] { MessageFactory.GetString("ServerPort_Illegal") }, messages);
            Assert.Equal(new[] { "ServerPort_Illegal", "Server_Reconnect_Confirm", "Unable_Connect_Server", "Server_Reconnect_Confirm" }.Select(k => MessageFactory.GetString(k)), ProgramHarness.Messages);
            Assert.Equal(0, unknownRows);
            Assert.Equal(3, rows);
            Assert.Equal(1544, port);
        }

        [Fact]
        public void FirstStartWithoutAConnectedServerAsksForIt()
        {
            // With the program key deleted by Install, no server is marked Connected, so the start
            // is expected to ask for one with an empty dialog.
            SystemUtil.SaveSetting("DbQueryInst", "RunAsBackgroundProcess", false);
            List<string> opened = AnswerServerDialogs(new Queue<string[]>(new[] { new[] { "localhost", "1543" } }));
            int rows = 0;
            ProgramHarness.Start(new string[0], main => rows = Rows(main));
            Assert.Equal(new[] { ":" }, opened);
            Assert.Equal(3, rows);
            // Answering the question is expected to store Connected as "1" for the default server.
            Assert.Equal("1", SystemUtil.GetSettingString(ConstantData.DEFAULT_SERVER, "Connected", "0"));
        }

        [Fact]
        public void SignInCommandsChangeUserPasswordAndCurrentStatus()
        {
            // The first Change User fails with "wrong" and shows one message. The second signs in
            // again as the same user "demo". Both leave the status bar at NoChange.
            Queue<string> passwords = new Queue<string>(new[] { "wrong", "demo" });
            string[] status = null;
            ProgramHarness.DialogShown = form =>
            {
                if (form is frmCurrentStatus)
                {
                    status = All(form).OfType<Label>().Select(l => l.Text).ToArray();
                    form.Close();
                }
                else if (form.GetType().Name == "frmLogon" && form.DialogResult == DialogResult.None)
                {
                    // The last TextBox on the sign-in form is taken to be the password box.
                    All(form).OfType<TextBox>().Last().Text = passwords.Dequeue();
                    ((Button)form.AcceptButton).PerformClick();
                }
            };
            string wrong = null, same = null;
            ToolBase password = null;
            ProgramHarness.Start(new string[0], main =>
            {
                Click(main, "Change User");
                wrong = Status(main);
                Click(main, "Change User");
                same = Status(main);
                Click(main, "Current Status");
                // The change-password tool is expected to be enabled yet hidden.
                password = ProgramHarness.Field<UltraToolbarsManager>(main, "tbm").Tools["mniChangePassword"];
            });
            Assert.Equal(new[] { "Unknown user name or wrong password." }, ProgramHarness.Messages);
            Assert.Equal(MessageFactory.GetString("NoChange"), wrong);
            Assert.Equal(MessageFactory.GetString("NoChange"), same);
            Assert.True(password.SharedProps.Enabled);
            Assert.False(password.SharedProps.Visible);
            Assert.Equal(new[] { "User:", "demo", "Environment:", "Production" }, status.Take(4));
        }

        [Fact]
        public void ChangeEnvironmentToAServerOutOfReachLeavesTheGridEmpty()
        {
            // Removes the localhost:1544 archive entry that Install wrote. Choosing "Test" is then
            // expected to end in Unable_Connect_Server with an empty grid.
            Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\DbArchive\Servers", true).DeleteValue("localhost:1544");
            string unable = MessageFactory.GetString("Unable_Connect_Server");
            // Changing the environment can apply another culture to the shared UIFactory and
            // MessageFactory. The culture is saved here and restored in the callback, so
            // MessageFactory texts in later tests keep the original language.
            System.Globalization.CultureInfo original = System.Threading.Thread.CurrentThread.CurrentUICulture;
            bool picked = false;
            ProgramHarness.DialogShown = form =>
            {
                // Clicked after this tick, so that the timer answers the message box that follows.
                All(form).OfType<ComboBox>().First().SelectedItem = "Test";
                // DialogShown runs on every timer tick while the dialog stays open, so the accept
                // click is posted only once.
                if (!picked)
                    form.BeginInvoke((MethodInvoker)(() => ((Button)form.AcceptButton).PerformClick()));
                picked = true;
            };
            int rows = -1;
            ProgramHarness.Start(new string[0], main =>
            {
                Click(main, "Change Environment");
                rows = Rows(main);
                UIFactory.Instance.ApplyCulture(original);
                MessageFactory.Instance.ApplyCulture(original);
            });
            Assert.Equal(new[] { unable }, ProgramHarness.Messages);
            Assert.Equal(0, rows);
        }

        [Fact]
        public void AboutShowsTheAboutBoxAndHelpSaysThereIsNoHelpFile()
        {
            string about = null;
            ProgramHarness.DialogShown = form =>
            {
                // Every modal form is closed, but only the AboutBox's caption is kept. The help
                // message goes through the message box path into Messages instead.
                about = form is AboutBox ? form.Text : about;
                form.Close();
            };
            ProgramHarness.Start(new string[0], main =>
            {
                Click(main, "About");
                Click(main, "Help");
            });
            Assert.Equal("About DbArchive Index Manager", about);
            Assert.Equal(new[] { "There is no help file for this program." }, ProgramHarness.Messages);
        }

        [Fact]
        public void ExitClosesTheProgramAndEndsTheSignInSession()
        {
            string user = null;
            bool closed = false;
            ProgramHarness.Start(new string[0], main =>
            {
                // The user name is read while signed in, before Exit runs.
                user = DbQueryViewHelper.m_dblilogon.GetUserName();
                Click(main, "E&xit");
                closed = main.IsDisposed;
            });
            Assert.Equal("demo", user);
            Assert.True(closed);
            // Once Start returns, the sign-in session is expected to report an empty user name.
            Assert.Equal(string.Empty, DbQueryViewHelper.m_dblilogon.GetUserName());
        }
    }
}
