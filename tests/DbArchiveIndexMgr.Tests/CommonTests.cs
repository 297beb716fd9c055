/*
 * Checks the shared helpers: display settings read from the registry with their defaults, removal
 * of a nested setting section, the mapping of operator words to search operations, and the
 * splitting of a key into a folder path. The constructor points the registry path at a key of this
 * class's own, which the tests write and delete.
 */
using DBQuery.BusinessEntity;
using DBQuery.Common;
using Microsoft.Win32;
using Xunit;

namespace DbArchiveIndexMgr.Tests
{
    public class CommonTests
    {
        public CommonTests()
        {
            ConstantData.DbQueryRegistryPath = Registry.CurrentUser.CreateSubKey(@"Software\DbArchiveIndexMgr.Tests\Common");
        }

        [Fact]
        public void DisplaySettingsComeFromTheRegistryWithTheirDefaults()
        {
            // With the section deleted, MaximumRows falls back to 50 and extended results are off.
            SystemUtil.DeleteSetting("", "Display", true);
            Assert.Equal(50, ConstantData.MaximumRows);
            Assert.False(ConstantData.PermitExtendedResult);

            SystemUtil.SaveSetting("Display", "MaximumRows", "7");
            SystemUtil.SaveSetting("Display", ConstantData.PERMIT_EXTENDED_RESULT_KEY, true);
            Assert.Equal(7, ConstantData.MaximumRows);
            Assert.True(ConstantData.PermitExtendedResult);

            // A stored value that is not a number also falls back to 50 instead of failing.
            SystemUtil.SaveSetting("Display", "MaximumRows", "many");
            Assert.Equal(50, ConstantData.MaximumRows);
        }

        [Fact]
        public void DeleteSettingRemovesANestedSection()
        {
            // A backslash in the section name makes a nested key. Deleting "42" under "slota"
            // removes that key with its values.
            SystemUtil.SaveSetting(@"slota\42", "Document", "Invoices");
            Assert.Equal("Invoices", SystemUtil.GetSettingString(@"slota\42", "Document", ""));
            SystemUtil.DeleteSetting("slota", "42", true);
            Assert.Equal("", SystemUtil.GetSettingString(@"slota\42", "Document", ""));
        }

        /// <summary>
        /// Words match regardless of case and include spelled-out forms such as "GTR OR EQUALS".
        /// </summary>
        [Theory]
        [InlineData("EQ", SearchOperations.SO_EQ)]
        [InlineData("GTR OR EQUALS", SearchOperations.SO_GE)]
        [InlineData("not contains", SearchOperations.SO_NOT_CONTAINS)]
        [InlineData("INRANGE", SearchOperations.SO_INRANGE)]
        public void OperatorWordsMapToSearchOperations(string word, SearchOperations expected)
        {
            Assert.Equal((int)expected, SystemUtil.EvaluateSearchOperation(word));
        }

        [Fact]
        public void ConvertToFilePathSplitsIntoPairs()
        {
            // Characters are grouped in pairs as folder names, "+" turns into "_" and an odd last
            // character stands alone, so "1+3" gives 1_\3.
            Assert.Equal(@"12\34\56", GlobalUtil.ConvertToFilePath("123456"));
            Assert.Equal(@"1_\3", GlobalUtil.ConvertToFilePath("1+3"));
        }
    }
}
