namespace DBQuery.Common
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// The kernel32 path calls, done in managed code (Mono has no kernel32).
    /// </summary>
    public static class Win32Lib
    {
        public static int GetTempPath(int nBufferLength, StringBuilder lpBuffer)
        {
            string path = Path.GetTempPath();
            if (!path.EndsWith("\\") && !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
            if (path.Length >= nBufferLength)
                return 0;
            lpBuffer.Length = 0;
            lpBuffer.Append(path);
            return path.Length;
        }

        /// <summary>
        /// Short (8.3) names do not exist here: the long path is its own short path.
        /// </summary>
        public static uint GetShortPathName(string longPath, StringBuilder shortPath, uint bufferLength)
        {
            if (longPath.Length >= bufferLength)
                return (uint)longPath.Length + 1;
            shortPath.Length = 0;
            shortPath.Append(longPath);
            return (uint)longPath.Length;
        }
    }
}
