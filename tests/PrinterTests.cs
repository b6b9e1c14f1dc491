using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using SnmpPrinter;
using WisdomLib;
using Xunit;

namespace Tests
{
    // The tests read the stand-in printer (stubs/printer/snmpd.conf, started by tests/run.sh) and swap
    // passAgent.xml and OidMap.db beside the test assembly: they run in one collection.
    [CollectionDefinition("Printer", DisableParallelization = true)]
    public class PrinterCollection
    {
    }

    [Collection("Printer")]
    public class PrinterTests : IDisposable
    {
        const string Printer = "127.0.0.1";
        const string NoAgent = "127.0.0.2";
        // The second stand-in printer (stubs/printer/snmpd-second.conf)
        const string Second = "127.0.0.3";
        const string Name = "StandIn LaserJet 4000";
        /// <summary>
        /// Printer MIB supply level and maximum capacity prefixes; the trailing dot takes the
        /// supply index.
        /// </summary>
        const string Level = "1.3.6.1.2.1.43.11.1.1.9.1.";
        const string Max = "1.3.6.1.2.1.43.11.1.1.8.1.";
        static readonly string AgentFile = Path.Combine(AppContext.BaseDirectory, "passAgent.xml");
        /// <summary>
        /// Read once, before any test rewrites the file, so Dispose can always restore the shipped
        /// settings.
        /// </summary>
        static readonly string ShippedAgent = File.ReadAllText(AgentFile);

        /// <summary>
        /// Each entry is the inner XML of passAgent.xml; the bare V3 entry leaves every other
        /// setting to whatever S_SNMP falls back on.
        /// </summary>
        public static IEnumerable<object[]> Agents => new[]
        {
            new object[] { "<snmpVersion>V1</snmpVersion><snmpV1ReadName>public</snmpV1ReadName>" },
            new object[] { "<snmpVersion>V3</snmpVersion>" },
            new object[] { "<snmpVersion>V3</snmpVersion><snmpV3ReadName>sha-aes128</snmpV3ReadName><snmpV3AuthPwd>sha-auth-password</snmpV3AuthPwd><snmpV3PrivPwd>aes-priv-password</snmpV3PrivPwd><snmpV3AuthenticationDigests>SHA1</snmpV3AuthenticationDigests><snmpV3PrivacyProtocols>AES128</snmpV3PrivacyProtocols>" },
            new object[] { "<snmpVersion>V3</snmpVersion><snmpV3ReadName>md5-aes256</snmpV3ReadName><snmpV3AuthPwd>md5-auth-password</snmpV3AuthPwd><snmpV3PrivPwd>aes-priv-password</snmpV3PrivPwd><snmpV3PrivacyProtocols>AES256</snmpV3PrivacyProtocols>" }
        };

        static void UseAgent(string settings)
        {
            File.WriteAllText(AgentFile, "<passAgent>" + settings + "</passAgent>");
        }

        public void Dispose()
        {
            // xUnit disposes each test instance, so tests that skip UseAgent, such as the OR test,
            // still get the shipped agent.
            File.WriteAllText(AgentFile, ShippedAgent);
        }

        static string Call(S_SNMP snmp, string oid)
        {
            // The OID is the failure message, so a failing expression is named in the test output.
            Assert.True(snmp.CallSnmpOid(oid), oid);
            return snmp.GetSNMPValue;
        }

        [Theory]
        [MemberData(nameof(Agents))]
        public void CallsOidExpressionsAndWalks(string agent)
        {
            UseAgent(agent);
            S_SNMP snmp = new S_SNMP(Printer);

            Assert.Equal(Name, Call(snmp, snmp.SysnameOid));
            // Level.2 is 500 and the sum is 1300, so Level.1 is 800; 800 / 1000 gives 80, so ":/:"
            // yields a percentage of Max.1 = 1000, and 1000 - 250 = 750.
            Assert.Equal("1300", Call(snmp, Level + "1:+:" + Level + "2"));
            Assert.Equal("750", Call(snmp, Max + "1:-:" + Level + "3"));
            Assert.Equal("80", Call(snmp, Level + "1:/:" + Max + "1"));
            // ":|:" takes the first operand that returns a value, so Level.2 wins even though
            // Level.1 exists.
            Assert.Equal("500", Call(snmp, Level + "2:|:" + Level + "1"));
            // ifPhysAddress.999 has no such instance: the first of its column comes back instead
            Assert.Equal("00 11 22 AA BB CC", Call(snmp, "1.3.6.1.2.1.2.2.1.6.999"));
            // An empty OID reports failure rather than throwing.
            Assert.False(snmp.CallSnmpOid(""));

            // The walk method must match the version read from the agent file; V3 agents need the
            // V3 variants.
            Dictionary<string, string> toner = snmp.snmpVersion == "V3" ? snmp.SnmpWalkForTonerV3(snmp.PrintMarkerColorantOid) : snmp.SnmpWalkForToner(snmp.PrintMarkerColorantOid);
            Assert.Equal(new Dictionary<string, string>
            {
                { "black", "1.3.6.1.2.1.43.12.1.1.4.1.1" }, { "cyan", "1.3.6.1.2.1.43.12.1.1.4.1.2" },
                { "magenta", "1.3.6.1.2.1.43.12.1.1.4.1.3" }, { "yellow", "1.3.6.1.2.1.43.12.1.1.4.1.4" }
            }, toner);
            string alerts = snmp.snmpVersion == "V3" ? snmp.SnmpWalkForAlertMsgV3(snmp.PrinterAlertDescriptionOid) : snmp.SnmpWalkForAlertMsg(snmp.PrinterAlertDescriptionOid);
            Assert.Equal("Service Call\nToner Low", alerts);

            // Nothing answers on this address, so the call must fail instead of throwing or
            // hanging.
            Assert.False(new S_SNMP(NoAgent).CallSnmpOid(snmp.SysnameOid));
        }

        [Fact]
        public void OrFallsToTheNextOidWhenTheFirstGivesNothing()
        {
            S_SNMP snmp = new S_SNMP(Printer);

            Assert.Equal(Name, Call(snmp, "1.3.9.9.9:|:" + snmp.SysnameOid));
        }

        [Theory]
        [MemberData(nameof(Agents))]
        public void SnmpManagerReadsStatusCountersAndToner(string agent)
        {
            UseAgent(agent);
            SnmpManager manager = new SnmpManager();
            StatusInfo info = new StatusInfo();

            Assert.True(manager.Test(Printer));
            Assert.False(manager.Test(NoAgent));

            Structuctures.StatusInfoStruct status = manager.GetStatusInfoStruct(Printer);
            Assert.Equal(Name, status.modelName);
            Assert.Equal("00:11:22:AA:BB:CC", status.macAddress);
            Assert.Equal("SN-STANDIN-0042", status.serialNumber);
            Assert.Equal("Y", status.isColor);
            Assert.Equal(manager.FUNC_PRINTER, status.function);
            // hrPrinterDetectedErrorState 04 80, and the device is down with a "Service Call" alert
            Assert.Equal(0x0480 | info.SS_PRT_SERVICE_MAN_CALL, status.printStatus);
            Assert.Equal(12345, status.totalCounter);
            Assert.Equal(info.SS_NO_SUPPORT, status.copyStatus);
            Assert.Equal("Service Call\nToner Low", status.printAlertMsg);

            Structuctures.CounterInfoStruct counter = manager.GetCounterInfoStruct(Printer);
            Assert.Equal(12345, counter.printTotalCounter);
            Assert.Equal(12345, counter.blackCounter);
            Assert.Equal(0, counter.colorCounter);

            Structuctures.TonerInfoStruct toner = manager.GetTonerInfoStruct(Printer);
            Assert.Equal(new[] { 80, 50, 25, 10 }, new[] { toner.tonerBlack, toner.tonerCyan, toner.tonerMagenta, toner.tonerYellow });
        }

        [Fact]
        public void ReadsAPrinterWithNoMaximumCapacityAndOddAlertTexts()
        {
            S_SNMP snmp = new S_SNMP(Second);
            // Only the hex pairs of the UTF-8 bytes are decoded: the empty entry, the digits and the line break stay text
            Assert.Equal("\n40000\nab\ncd\n토너 부족", snmp.SnmpWalkForAlertMsg(snmp.PrinterAlertDescriptionOid));

            // A model whose black toner OID names the colorant reads that supply's level and maximum (0: the level stands)
            using SQLiteConnection connection = new SQLiteConnection("Data Source=" + AppContext.BaseDirectory + "OidMap.db");
            connection.Open();
            // The rows are removed in finally so the shared OidMap.db keeps only Model_Default,
            // which SqliteUtilReadsTheShippedOidMap expects.
            new SQLiteCommand("INSERT INTO model_info VALUES (200, 'StandIn Second', 'StandIn Second', 'TONER_TEST');" +
                "INSERT INTO oid_map (model_type, model_name, toner_black) VALUES ('TONER_TEST', 'StandIn Second', '1.3.6.1.2.1.43.12.1.1.4.1.1')", connection).ExecuteNonQuery();
            try
            {
                Assert.Equal(40, new SnmpManager().GetTonerInfoStruct(Second).tonerBlack);
            }
            finally
            {
                new SQLiteCommand("DELETE FROM oid_map WHERE model_type = 'TONER_TEST'; DELETE FROM model_info WHERE model_id = 200", connection).ExecuteNonQuery();
            }
        }

        [Fact]
        public void SqliteUtilReadsTheShippedOidMap()
        {
            SqliteUtil sqlite = new SqliteUtil();

            Assert.Equal("1.0", sqlite.GetOidVersionInfo());
            Assert.Equal("Model_Default\n", sqlite.DeviceModelList());
            // The version list keeps a trailing separator even for one entry.
            Assert.Equal("1.0, ", sqlite.SeleteTest());

            // GetOidList returns an object, so the struct has to be cast.
            Structuctures.OidStruct known = (Structuctures.OidStruct)sqlite.GetOidList("toner", "Model_Default");
            Assert.Equal("Model_Default", known.modelName);
            Assert.Equal(Level + "1:/:" + Max + "1", known.tonerBlackOid);

            // An unknown model keeps the name asked for but takes the Model_Default OIDs.
            Structuctures.OidStruct fallback = (Structuctures.OidStruct)sqlite.GetOidList("counter", "Other Printer");
            Assert.Equal("Other Printer", fallback.modelName);
            Assert.Equal("Model_Default", fallback.modelType);
            Assert.Equal("1.3.6.1.2.1.43.10.2.1.4.1.1", fallback.printTotalCounterOid);
        }

        [Fact]
        public void KmModelsMapTheirFunctionsAndStates()
        {
            StatusInfo info = new StatusInfo();
            SnmpManager manager = new SnmpManager();
            string oidMap = "Data Source=" + AppContext.BaseDirectory + "OidMap.db";
            using SQLiteConnection connection = new SQLiteConnection(oidMap);
            connection.Open();
            new SQLiteCommand(
                "INSERT INTO model_info VALUES (100, 'StandIn LaserJet', 'StandIn KM', 'KM_TEST');" +
                // function 250+5 = 255: every KM function bit; copy status 800*100/12345+5 = 11 (printing); scan status 500*100/12345 = 4 (scanning)
                "INSERT INTO oid_map (model_type, model_name, manufacturer, serial_number, function, total_counter, print_error_msg, copy_status, scan_status) VALUES " +
                "('KM_TEST', 'StandIn LaserJet', 'km', '1.3.6.1.2.1.43.5.1.1.17.1', '" + Level + "3:+:1.3.6.1.2.1.25.3.2.1.5.1', '1.3.6.1.2.1.43.10.2.1.4.1.1', '1.3.6.1.2.1.43.18.1.1.8', " +
                "'" + Level + "1:/:1.3.6.1.2.1.43.10.2.1.4.1.1:+:1.3.6.1.2.1.25.3.2.1.5.1', '" + Level + "2:/:1.3.6.1.2.1.43.10.2.1.4.1.1')", connection).ExecuteNonQuery();
            try
            {
                Structuctures.StatusInfoStruct status = manager.GetStatusInfoStruct(Printer);

                Assert.Equal("StandIn KM", status.modelName);
                // The manufacturer stored as "km" comes back uppercased.
                Assert.Equal("KM", status.manufacturer);
                Assert.Equal(manager.FUNC_PRINTER | manager.FUNC_COPY | manager.FUNC_SCANNER | manager.FUNC_FAX, status.function);
                // Unlike the default model, the 0x0480 error-state bits do not appear in the KM
                // print status.
                Assert.Equal(info.SS_PRT_SERVICE_MAN_CALL, status.printStatus);
                Assert.Equal(info.SS_COPY_ALERT_OCCUPIED, status.copyStatus);
                Assert.Equal(info.SS_SCAN_ALERT_OCCUPIED, status.scanStatus);
                // Fax status is expected to mirror scan status.
                Assert.Equal(status.scanStatus, status.faxStatus);
            }
            finally
            {
                new SQLiteCommand("DELETE FROM oid_map WHERE model_type = 'KM_TEST'; DELETE FROM model_info WHERE model_id = 100", connection).ExecuteNonQuery();
            }
        }

        [Fact]
        public void KmAlertMessagesBecomeStates()
        {
            StatusInfo info = new StatusInfo();

            Assert.Equal(info.SS_PRT_READY, info.KmAlertMsgToState("Ready"));
            // Matching ignores case, and several alerts in one text combine by OR.
            Assert.Equal(info.SS_PRT_SERVICE_MAN_CALL | info.ST_PRT_JAMMED | info.ST_PRT_DOOR_OPEN, info.KmAlertMsgToState("Service call\npaper jam\nCover Open"));
            // Commas and semicolons separate alerts as well as line breaks.
            Assert.Equal(info.ST_PRT_NO_TONER | info.ST_PRT_NO_PAPER, info.KmAlertMsgToState("Toner Empty, No Paper"));
            Assert.Equal(info.ST_PRT_LOW_TONER | info.ST_PRT_LOW_PAPER, info.KmAlertMsgToState("toner near empty; low paper"));
        }
    }
}
