using System.IO;
using System.Reflection;

namespace garraTec.Presentation
{
    /// <summary>
    /// The program's look, kept as an embedded skin resource of the program.
    /// </summary>
    public static class V1Styling
    {
        /// <summary>
        /// Reads the skin resource of the program; the controls have no styling to load it into,
        /// so nothing more is done. A missing resource gives null; the flag is not used.
        /// </summary>
        public static string ApplyStyling(string resourceName, bool flag)
        {
            Assembly program = Assembly.GetEntryAssembly();
            using (Stream stream = program == null ? null : program.GetManifestResourceStream(resourceName))
            {
                return stream == null ? null : new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
