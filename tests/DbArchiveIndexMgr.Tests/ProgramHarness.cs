using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DbArchiveIndexMgr.Presentation;
using DBQuery.Common;
using Microsoft.Win32;

namespace DbArchiveIndexMgr.Tests
{
    /// <summary>
    /// Runs the program's own start on one UI thread, as Program.Main does, against a fresh copy
    /// of the sample archive with the DbLogin stand-in's settings. Message boxes are answered with
    /// Answer and their texts kept in Messages; other modal dialogs are handed to DialogShown.
    /// </summary>
    public static class ProgramHarness
    {
        public const string DbLoginKey = @"HKEY_LOCAL_MACHINE\Software\Version One\DbLogin";
        public static readonly List<string> Messages = new List<string>();
        public static DialogResult Answer = DialogResult.Yes;
        public static Action<Form> DialogShown;
        public static string ArchiveFolder;

        private static readonly BlockingCollection<Action> _work = new BlockingCollection<Action>();

        private static System.Windows.Forms.Timer _dialogs;

        static ProgramHarness()
        {
            BlockingCollection<Action> work = _work;
            Thread ui = new Thread(() =>
            {
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            });
            ui.IsBackground = true;
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
        }

        /// <summary>
        /// Runs the action on the UI thread and waits for it, passing on what it throws.
        /// </summary>
        public static void OnUiThread(Action action)
        {
            Exception failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                _work.Add(() =>
                {
                    try { action(); }
                    catch (Exception ex) { failure = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (failure != null)
                throw new TargetInvocationException(failure.Message, failure);
        }

        /// <summary>
        /// Prepares the settings an installer would have and a new copy of the sample archive.
        /// </summary>
        public static void Install()
        {
            ArchiveFolder = Path.Combine(Path.GetTempPath(), "DbArchiveSample" + Guid.NewGuid().ToString("N"));
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "stubs", "DbArchive", "sample")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            string sample = Path.Combine(dir, "stubs", "DbArchive", "sample");
            foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
            {
                string target = ArchiveFolder + file.Substring(sample.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            Registry.SetValue(DbLoginKey, "ServerName", "localhost");
            Registry.SetValue(DbLoginKey, "ServerPort", "1500");
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\DbArchive\Servers", "localhost:1543", ArchiveFolder);
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\DbArchive\Servers", "localhost:1544", ArchiveFolder);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\DbArchiveIndexMgr.Tests\Program", false);
            ConstantData.DbQueryRegistryPath = Registry.CurrentUser.CreateSubKey(@"Software\DbArchiveIndexMgr.Tests\Program");
            ConstantData.ApplicationName = "DbArchiveIndexMgr.Tests";
            OnUiThread(() =>
            {
                if (_dialogs == null)
                {
                    _dialogs = new System.Windows.Forms.Timer { Interval = 100 };
                    _dialogs.Tick += AnswerDialogs;
                    _dialogs.Start();
                }
            });
            Messages.Clear();
            Answer = DialogResult.Yes;
            DialogShown = null;
        }

        /// <summary>
        /// Starts the program with the arguments; once its main window idles with no dialog open,
        /// whileShown runs and the window is closed. Returns when the start has ended.
        /// </summary>
        public static void Start(string[] args, Action<DocumentTypeForm> whileShown)
        {
            OnUiThread(() =>
            {
                EventHandler idle = null;
                Exception failure = null;
                idle = (sender, e) =>
                {
                    DocumentTypeForm main = Application.OpenForms.OfType<DocumentTypeForm>().FirstOrDefault(f => f.Visible);
                    // Dialogs of the start (a message, the server question) are answered first.
                    if (main == null || Application.OpenForms.Cast<Form>().Any(f => f.Modal))
                        return;
                    Application.Idle -= idle;
                    try { whileShown(main); }
                    catch (Exception ex) { failure = ex; }
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f != main).ToList())
                        form.Close();
                    main.Close();
                };
                Application.Idle += idle;
                DbQueryViewHelper.CheckInitializeParameters(args);
                Application.Idle -= idle;
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    form.Close();
                if (failure != null)
                    throw new TargetInvocationException(failure.Message, failure);
            });
        }

        /// <summary>
        /// Lets the UI thread handle what is queued (layout, painting, posted messages).
        /// </summary>
        public static void DoEvents()
        {
            for (int i = 0; i < 5; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A private field of a form (its controls are private fields, as the designer made them).
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type type = owner.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (field != null)
                    return (T)field.GetValue(owner);
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        private static void AnswerDialogs(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                if (text != null)
                {
                    Messages.Add((string)text.GetValue(form));
                    form.DialogResult = Answer;
                }
                else if (form.Modal && DialogShown != null)
                {
                    DialogShown(form);
                }
            }
        }
    }
}
