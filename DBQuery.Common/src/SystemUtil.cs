namespace DBQuery.Common
{
    using System;
    using Microsoft.Win32;

    /// <summary>
    /// Settings kept as registry values under ConstantData.DbQueryRegistryPath, one subkey per
    /// section (a section may hold '\' and so name a nested subkey).
    /// </summary>
    public static class SystemUtil
    {
        private static readonly string[] SearchOperationWords =
        {
            ConstantData.EQUALS, ConstantData.NOT_EQUALS, ConstantData.LESS, ConstantData.LESS_OR_EQUALS,
            ConstantData.GREATER, ConstantData.GREATER_OR_EQUALS, ConstantData.BEGIN, ConstantData.NOT_BEGIN,
            ConstantData.CONTAINS, ConstantData.NOT_CONTAINS, ConstantData.IN_RANGE, "NOT " + ConstantData.IN_RANGE
        };

        private static readonly string[] SearchOperationCodes =
        {
            "EQ", "NE", "LT", "LE", "GT", "GE", "BEGINS", "NOT_BEGINS", "CONTAINS", "NOT_CONTAINS", "INRANGE", "NOT_INRANGE"
        };

        public static string GetSettingString(string section, string key, string defaultValue)
        {
            using (RegistryKey sectionKey = ConstantData.DbQueryRegistryPath.OpenSubKey(section))
            {
                object value = sectionKey == null ? null : sectionKey.GetValue(key);
                return value == null ? defaultValue : value.ToString();
            }
        }

        public static bool GetSettingBool(string section, string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetSettingString(section, key, null), out value) ? value : defaultValue;
        }

        public static void SaveSetting(string section, string key, object value)
        {
            using (RegistryKey sectionKey = ConstantData.DbQueryRegistryPath.CreateSubKey(section))
            {
                sectionKey.SetValue(key, value.ToString());
            }
        }

        /// <summary>
        /// Deletes the value key of the section, or with isSubKey the subkey tree section\key.
        /// </summary>
        public static void DeleteSetting(string section, string key, bool isSubKey)
        {
            using (RegistryKey sectionKey = ConstantData.DbQueryRegistryPath.OpenSubKey(section, true))
            {
                if (sectionKey == null)
                    return;
                if (isSubKey)
                    sectionKey.DeleteSubKeyTree(key, false);
                else
                    sectionKey.DeleteValue(key, false);
            }
        }

        /// <summary>
        /// The SearchOperations code of an operator word ("EQ", "EQUALS", "GE", "GTR OR EQUALS",
        /// "INRANGE", ...); the equal operation when the word is unknown.
        /// </summary>
        public static int EvaluateSearchOperation(string operation)
        {
            string word = (operation ?? "").Trim().ToUpperInvariant();
            int code = Array.IndexOf(SearchOperationCodes, word.Replace(' ', '_'));
            if (code < 0)
                code = Array.IndexOf(SearchOperationWords, word);
            return Math.Max(code, 0);
        }

        public static bool IsNumeric(string value)
        {
            return StringHelper.IsNumeric(value);
        }
    }
}
