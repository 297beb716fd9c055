/*
 * Tests the main window's sign-in commands (changing environment, user and language) and the
 * saving of its placement. Each command test starts the program, answers the dialog the command
 * opens from the DialogShown hook, then reads the main status bar, the server port in
 * DbQueryViewHelper or button texts. Menu items are found by caption across the nested drop-downs
 * of every tool strip in the window. Tests that switch the UI culture apply the starting culture
 * back to UIFactory and MessageFactory inside the run, so tests that run later read English texts.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DBQuery.BusinessEntity;
using DBQuery.BusinessLogic;
using DbArchiveIndexMgr.Presentation;
using DbLoginLib;
using Infragistics.Win.UltraWinStatusBar;
using V1Common;
using Xunit;
using ZALBEREN.Globalization;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// The main window's sign-in commands (environment, language) and its placement, as the
    /// program runs them with the DbLogin stand-in's settings.
    /// </summary>
    public class SignInTests
    {
        /// <summary>
        /// The registry key where the main window stores its placement; it is read back after the
        /// run to check the saved width.
        /// </summary>
        private const string PlacementKey = @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm";

        /// <summary>
        /// xUnit builds a new instance for every test, so Install runs ahead of each one.
        /// </summary>
        public SignInTests()
        {
            ProgramHarness.Install();
        }

        /// <summary>
        /// Clicks the main window's menu or toolbar item with this caption.
        /// </summary>
        private static void Click(Control parent, string caption)
        {
            // The first match wins; First throws if no strip has an item with that caption.
            ToolStripItem item = Controls<ToolStrip>(parent).SelectMany(s => Items(s.Items)).First(i => i.Text == caption);
            item.PerformClick();
        }

        /// <summary>
        /// Flattens menu items: an item with drop-down children is replaced by its leaves,
        /// recursively, so only leaf items are returned.
        /// </summary>
        private static IEnumerable<ToolStripItem> Items(ToolStripItemCollection items)
        {
            foreach (ToolStripItem item in items)
            {
                ToolStripDropDownItem drop = item as ToolStripDropDownItem;
                foreach (ToolStripItem inner in drop == null || !drop.HasDropDownItems ? new[] { item } : Items(drop.DropDownItems).ToArray())
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// Walks the control tree depth first and yields every control of type T, each parent
        /// before its children.
        /// </summary>
        private static IEnumerable<T> Controls<T>(Control parent) where T : Control
        {
            foreach (Control control in parent.Controls)
            {
                if (control is T)
                {
                    yield return (T)control;
                }
                foreach (T inner in Controls<T>(control))
                {
                    yield return inner;
                }
            }
        }

        /// <summary>
        /// Picks the item in the sign-in dialog's list and presses OK.
        /// </summary>
        private static void Pick(Form dialog, string item)
        {
            // Expects the dialog's first combo box to be the list to pick from and expects the
            // dialog to have an AcceptButton.
            Controls<ComboBox>(dialog).First().SelectedItem = item;
            ((Button)dialog.AcceptButton).PerformClick();
        }

        private static string Status(DocumentTypeForm main, int panel)
        {
            return ProgramHarness.Field<UltraStatusBar>(main, "sbMain").Panels[panel].Text;
        }

        [Fact]
        public void ChangeEnvironmentConnectsToTheArchiveServerOfTheNewEnvironment()
        {
            CultureInfo original = Thread.CurrentThread.CurrentUICulture;
            string environment = null, current = null;
            int port = 0;
            // Answers only the environment dialog, with Test.
            ProgramHarness.DialogShown = dialog => { if (dialog is frmChangeEnvironment) Pick(dialog, "Test"); };
            ProgramHarness.Start(new string[0], main =>
            {
                // Production's archive server listens on 1543 at start; after the switch to Test
                // the port is expected to be 1544.
                Assert.Equal(1543, DbQueryViewHelper._serverPort);
                Click(main, "Change Environment");
                environment = Status(main, 0);
                current = DbQueryViewHelper.m_dblilogon.GetCurEvn();
                port = DbQueryViewHelper._serverPort;
                // Puts the starting culture back in case the change of environment applied another
                // one.
                UIFactory.Instance.ApplyCulture(original);
                MessageFactory.Instance.ApplyCulture(original);
            });
            Assert.Equal("Test", environment);
            Assert.Equal("Test", current);
            Assert.Equal(1544, port);
            Assert.Empty(ProgramHarness.Messages);
        }

        [Fact]
        public void ChangeUserToAnotherUserStartsInThatUsersEnvironmentAndLanguage()
        {
            CultureInfo original = Thread.CurrentThread.CurrentUICulture;
            // Logon dialogs are answered in order, first as clerk and then as demo, with the same
            // text in the first two boxes.
            Queue<string> users = new Queue<string>(new[] { "clerk", "demo" });
            string[] clerk = null, demo = null;
            // The running instance's slot, as a request's sender finds it: on 1544 as clerk, on 1543 as demo.
            ServerBC serverBC = new ServerBC();
            Server onTest = new Server("localhost", 1544) { UserName = "clerk" }, onProduction = new Server("localhost", 1543) { UserName = "demo" };
            // Asks whether an account instance is registered on each server, Test first; a
            // non-empty reply counts as present.
            System.Func<bool[]> slots = () => new[] { serverBC.ServerAccountInstanceExists(onTest) != "", serverBC.ServerAccountInstanceExists(onProduction) != "" };
            bool[] clerkSlots = null, demoSlots = null;
            ProgramHarness.DialogShown = dialog =>
            {
                // Skips other dialogs and any logon dialog that already has a result, so each
                // logon is answered only once.
                if (dialog.GetType().Name != "frmLogon" || dialog.DialogResult != DialogResult.None)
                    return;
                TextBox[] boxes = Controls<TextBox>(dialog).ToArray();
                boxes[0].Text = boxes[1].Text = users.Dequeue();
                ((Button)dialog.AcceptButton).PerformClick();
            };
            ProgramHarness.Start(new string[0], main =>
            {
                Click(main, "Change User");
                clerk = new[] { Status(main, 0), Status(main, 1), DbQueryViewHelper._serverPort.ToString() };
                clerkSlots = slots();
                Click(main, "Change User");
                demo = new[] { Status(main, 0), Status(main, 1), DbQueryViewHelper._serverPort.ToString() };
                demoSlots = slots();
                UIFactory.Instance.ApplyCulture(original);
                MessageFactory.Instance.ApplyCulture(original);
            });
            // Clerk lands on Test with German texts and demo on Production with English, and each
            // time only the current server's slot is registered.
            Assert.Equal(new[] { "Test", "Neuer Benutzer", "1544" }, clerk);
            Assert.Equal(new[] { "Production", "New user", "1543" }, demo);
            Assert.Equal(new[] { true, false }, clerkSlots);
            Assert.Equal(new[] { false, true }, demoSlots);
            Assert.Empty(ProgramHarness.Messages);
        }

        [Fact]
        public void ChangeLanguageSwitchesMessagesAndControlTexts()
        {
            string german = null, germanButton = null, english = null, englishButton = null;
            // Picks German first and English second; the choice switches once german has been
            // read.
            ProgramHarness.DialogShown = dialog => { if (dialog is frmChangeLanguage) Pick(dialog, german == null ? "de-DE" : "en-GB"); };
            ProgramHarness.Start(new string[0], main =>
            {
                Click(main, "Change Language");
                german = Status(main, 1);
                germanButton = main.Controls.Find("btnQuery", true)[0].Text;
                Click(main, "Change Language");
                english = Status(main, 1);
                englishButton = main.Controls.Find("btnQuery", true)[0].Text;
            });
            Assert.Equal("Neue Sprache - Deutsch", german);
            // The button text follows the language, ampersand access key included.
            Assert.Equal("&Abfrage", germanButton);
            Assert.Equal("New language - English", english);
            Assert.Equal("&Query", englishButton);
        }

        [Fact]
        public void MainWindowPlacementIsSavedAndRestored()
        {
            Rectangle restored = Rectangle.Empty;
            // Two windows open in turn on the UI thread: the bounds set on the first are saved
            // when it closes and read back by the second.
            ProgramHarness.OnUiThread(() =>
            {
                using (DocumentTypeForm form = new DocumentTypeForm())
                {
                    form.Show();
                    form.Bounds = new Rectangle(40, 50, 520, 410);
                    form.Close();
                }
                using (DocumentTypeForm form = new DocumentTypeForm())
                {
                    form.Show();
                    restored = form.Bounds;
                    form.Close();
                }
            });
            // The width is also read straight from the registry.
            Assert.Equal(520, RegEdit.GetSetting(PlacementKey, "Width", 0));
            Assert.Equal(new Rectangle(40, 50, 520, 410), restored);
        }
    }
}
