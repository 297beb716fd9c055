using DBQuery.BusinessEntity;
using DbArchiveIndexMgr.Presentation;
using Xunit;

namespace DbArchiveIndexMgr.Tests
{
    public class CommandLineTests
    {
        /// <summary>
        /// The arguments as DbQueryDespatcher passes them: name=value pairs prefixed with "-".
        /// </summary>
        private static CommandLineArgs Parse(params string[] args)
        {
            for (int j = 0; j < args.Length; j++)
            {
                if (args[j].IndexOf("=") > 0)
                    args[j] = "-" + args[j];
            }
            return new CommandLineArgs(args);
        }

        [Fact]
        public void SwitchesAndNamedValuesGiveServerAndQuery()
        {
            CommandLineArgs args = Parse("-S", "archive1", "-O", "7000", "-U", "demo", "Doc=INVOICES", "Field=NUMBER", "Value=1001");
            Server server;
            string docTypeName, fieldName, queryString;
            args.ExtractParamsFromCmd(out server, out docTypeName, out fieldName, out queryString);

            Assert.Equal("archive1", server.ServerName);
            Assert.Equal(7000, server.ServerPort);
            Assert.Equal("demo", server.UserName);
            Assert.Equal("INVOICES", docTypeName);
            Assert.Equal("NUMBER", fieldName);
            Assert.Equal("1001", queryString);
            Assert.Null(args["-P"]);
        }

        [Fact]
        public void PortThatIsNoNumberIsZeroAndServerFallsBackWhenMissing()
        {
            CommandLineArgs args = Parse("-O", "x1");
            Server server;
            string docTypeName, fieldName, queryString;
            args.ExtractParamsFromCmd(out server, out docTypeName, out fieldName, out queryString);
            Assert.Equal(0, server.ServerPort);
            Assert.Equal("", docTypeName);

            string serverName = "default", serverPort = "";
            args.ExtractServerPortFromCmdLine(ref serverName, ref serverPort);
            Assert.Equal("default", serverName);
            Assert.Equal("x1", serverPort);
        }

        [Fact]
        public void CriteriaEndWithEmptyValuesPastTheLastOne()
        {
            CommandLineArgs args = Parse("s0f=NAME", "s0o=BEGINS", "s0v=Mil", "s1f=AMOUNT", "s1o=INRANGE", "s1v=10,20");
            string name = "", op = "", value = "";

            args.FindFieldSearchCriteria(1, ref name, ref op, ref value);
            Assert.Equal(new[] { "AMOUNT", "INRANGE", "10,20" }, new[] { name, op, value });

            args.FindFieldSearchCriteria(2, ref name, ref op, ref value);
            Assert.Equal(new[] { "", "", "" }, new[] { name, op, value });
        }
    }
}
