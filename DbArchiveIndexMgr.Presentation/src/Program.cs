/*
 * Starts the application by setting visual styles, localization, a taskbar group icon registry
 * value, then the registry path and application name from configuration, styling and resources,
 * and finally handing the command-line arguments to DbQueryViewHelper. A failure in the
 * localization or configuration steps only shows a message box, and startup continues.
 */
using System;
using garraTec.Presentation;
using ZALBEREN.Globalization;
using DBQuery.Common;
using ZALBEREN.Infrastructure.Common.Exceptions;
using System.Windows.Forms;
using Microsoft.Win32;
using V1Common;
using System.Configuration;

namespace DbArchiveIndexMgr.Presentation
{
	/// <summary>
	/// The class provides the main entry point for the Index Manager solution.
	/// </summary>
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
            try
            {
                Application.EnableVisualStyles();
                // Must run before any window is created, because it sets the text rendering
                // default for the whole process.
                Application.SetCompatibleTextRenderingDefault(false);

				try
				{
					UIFactory.SetLocalization();

					// CreateSubKey opens the key if it already exists, so each start overwrites
					// the same value.
					RegistryKey taskbarIconRegKey = Registry.CurrentUser.CreateSubKey("Software\\Classes\\Applications\\DbArchiveIndexMgr.Presentation.exe\\");
					taskbarIconRegKey.SetValue("TaskbarGroupIcon", "%Programfiles%\\Elvira\\DbArchive Index Manager\\DbArchiveIndexMgr.Presentation.exe");
					taskbarIconRegKey.Close();
				}
				catch
				{
					MessageBox.Show("Can not load UI language resource.");
				}

				try
				{
					ConstantData.DbQueryRegistryPath = Registry.CurrentUser.CreateSubKey(ConfigurationManager.AppSettings["DbQueryRegistryPath"]);
                    // Appending string.Empty turns a missing setting, which reads as null, into an
                    // empty string.
                    ConstantData.ApplicationName = ConfigurationManager.AppSettings["ApplicationName"] + string.Empty;
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message);					
				}
                V1Styling.ApplyStyling("DbArchiveIndexMgr.Presentation.Properties.skin", false);

				UIFactory.Instance.InitializeResource();
                MessageFactory.Instance.InitializeResource();

                DbQueryViewHelper.CheckInitializeParameters(args);
            }
            catch (Exception e)
            {
                // Receives anything thrown outside the two inner blocks, such as styling, resource
                // loading or argument checking.
                ExceptionHelper.ProcessException(e, "Presentation");
            }
		}
	}
}
