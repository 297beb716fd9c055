using System.Drawing;
using System.Globalization;
using System.Threading;
using DbArchiveIndexMgr.Presentation;
using DBQuery.BusinessEntity;
using DBQuery.Common;
using Infragistics.Win.UltraWinStatusBar;
using Microsoft.Win32;
using V1Common;
using Xunit;
using ZALBEREN.Globalization;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// Sign-in through the DbLogin settings, the archive server of the environment, form
    /// placement and the language switch, as the program's own code runs them.
    /// </summary>
    public class SignInTests
    {
        private const string DbLoginKey = @"HKEY_LOCAL_MACHINE\Software\Version One\DbLogin";
        private const string PlacementKey = @"HKEY_CURRENT_USER\Software\Example Vendor\DbArchiveIndexManager\DocumentTypeForm";

        public SignInTests()
        {
            ConstantData.DbQueryRegistryPath = Registry.CurrentUser.CreateSubKey(@"Software\DbArchiveIndexMgr.Tests\SignIn");
        }

        /// <summary>
        /// Opens the protected language switch of the main window.
        /// </summary>
        private class MainWindow : DocumentTypeForm
        {
            public void SwitchLanguage(string cultureName)
            {
                ChangeLanguage(cultureName);
            }

            public string StatusText
            {
                get { return ((UltraStatusBar)Controls.Find("sbMain", true)[0]).Panels[1].Text; }
            }
        }

        [Fact]
        public void SignInFindsTheArchiveServerOfTheStartupEnvironment()
        {
            RegEdit.SaveSetting(DbLoginKey, "ServerName", "localhost");
            RegEdit.SaveSetting(DbLoginKey, "ServerPort", "1500");
            Assert.True(DbQueryViewHelper.DbLIAuthenticationProcess());

            Server server = new Server();
            Assert.True(DbQueryViewHelper.GetServerDetails(ref server));
            Assert.Equal("Production", DbQueryViewHelper.m_dblilogon.GetCurEvn());
            Assert.Equal("localhost", server.ServerName);
            Assert.Equal(1543, server.ServerPort);
        }

        [Fact]
        public void MainWindowPlacementIsSavedAndRestored()
        {
            using (DocumentTypeForm form = new DocumentTypeForm())
            {
                form.Show();
                form.Bounds = new Rectangle(40, 50, 520, 410);
                form.Close();
            }
            Assert.Equal(520, RegEdit.GetSetting(PlacementKey, "Width", 0));

            using (DocumentTypeForm form = new DocumentTypeForm())
            {
                form.Show();
                Assert.Equal(new Rectangle(40, 50, 520, 410), form.Bounds);
                form.Close();
            }
        }

        [Fact]
        public void ChangeLanguageSwitchesMessagesAndControlTexts()
        {
            CultureInfo original = Thread.CurrentThread.CurrentUICulture;
            try
            {
                using (MainWindow form = new MainWindow())
                {
                    form.Show();
                    Assert.Equal("No change", form.StatusText);
                    Assert.Equal("&Query", form.Controls.Find("btnQuery", true)[0].Text);

                    form.SwitchLanguage("de-DE");
                    Assert.Equal("Neue Sprache - Deutsch", form.StatusText);
                    Assert.Equal("&Abfrage", form.Controls.Find("btnQuery", true)[0].Text);

                    form.SwitchLanguage("en-GB");
                    Assert.Equal("New language - English", form.StatusText);
                    Assert.Equal("&Query", form.Controls.Find("btnQuery", true)[0].Text);
                    form.Close();
                }
            }
            finally
            {
                UIFactory.Instance.ApplyCulture(original);
                MessageFactory.Instance.ApplyCulture(original);
            }
        }
    }
}
