using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace V1Common
{
    /// <summary>
    /// The program's help: the help file beside the program, opened with the system's opener.
    /// </summary>
    public static class HelpFile
    {
        /// <summary>
        /// Opens the help file ("&lt;program&gt;.chm"); says so when the program has none. The
        /// context id, topic and keyword have no meaning to the opener.
        /// </summary>
        public static void GetHelp(Control owner, string helpContextId, string topic, string keyword)
        {
            string helpFile = Path.ChangeExtension(Application.ExecutablePath, ".chm");
            if (File.Exists(helpFile))
            {
                Process.Start(helpFile);
            }
            else
            {
                MessageBox.Show(owner, "There is no help file for this program.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
