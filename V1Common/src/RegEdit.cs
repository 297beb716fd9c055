using Microsoft.Win32;

namespace V1Common
{
    /// <summary>
    /// Registry values on full key paths that start with the hive, e.g.
    /// "HKEY_CURRENT_USER\Software\...".
    /// </summary>
    public static class RegEdit
    {
        /// <summary>
        /// The value as text, or the default when the key or value is missing.
        /// </summary>
        public static string GetSetting(string fullKeyPath, string valueName, string defaultValue)
        {
            object value = Registry.GetValue(fullKeyPath, valueName, null);
            return value == null ? defaultValue : value.ToString();
        }

        /// <summary>
        /// The value as a number, or the default when it is missing or not a number.
        /// </summary>
        public static int GetSetting(string fullKeyPath, string valueName, int defaultValue)
        {
            int number;
            return int.TryParse(GetSetting(fullKeyPath, valueName, string.Empty), out number) ? number : defaultValue;
        }

        /// <summary>
        /// Writes the value, creating the key when needed.
        /// </summary>
        public static void SaveSetting(string fullKeyPath, string valueName, object value)
        {
            Registry.SetValue(fullKeyPath, valueName, value);
        }
    }
}
