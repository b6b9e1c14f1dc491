/*
 * Gathers printer and multifunction-device data over SNMP. Each public Get...InfoStruct call runs
 * the same chain. GetSysName reads the device name and may replace it through OidMap.db.
 * SqliteUtil.GetOidList turns that name into the model's OID set for one category: "status",
 * "counter" or "toner". GetBasicInfoStruct fills the fields all three results share, and the
 * caller then reads its own OIDs. An empty OID string skips that item, so the result keeps its
 * constructor value. Walks use the V3 or plain S_SNMP methods by snmpVersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;

using SnmpPrinter;
using SelveVia.TCP;

namespace WisdomLib
{
    /// <summary>
    /// Keeps no per-device state: the flag fields are fixed values, and each public call builds its
    /// own S_SNMP, StringUtil and StatusInfo objects.
    /// </summary>
    public class SnmpManager
    {
        ///////////////////////////////////////
        //      function flags
        ///////////////////////////////////////
        long FUNC_FALSE = 0x00;
        /// <summary>
        /// FUNC_ values are single bits combined with | into the function field of every result; a
        /// full multifunction device is 0x01|0x02|0x04|0x08 = 0x0F, and status code tests them with
        /// (FUNC_COPY &amp; function) &gt; 0.
        /// </summary>
        public long FUNC_PRINTER = 0x01;
        public long FUNC_SCANNER = 0x02;
        public long FUNC_FAX = 0x04;
        public long FUNC_COPY = 0x08;
        public long FUNC_RESTRICT = 0x100;
        public long FUNC_STORAGE = 0x200;

        ///////////////////////////////////////
        //      kmdevice function flags
        //      ON Flag = &H8000&
        //      OFF Flag = &H0000&
        ///////////////////////////////////////
        long KM_SGF_PRINTER = 0x01;
        /// <summary>
        /// KM_SGF_ bits use a different layout from FUNC_: KM copy is 0x02 but FUNC_COPY is 0x08,
        /// and KM scanner is 0x04 but FUNC_SCANNER is 0x02, which is why KM2RicohFunc translates
        /// rather than copies them.
        /// </summary>
        long KM_SGF_COPY = 0x02;
        long KM_SGF_SCANNER = 0x04;
        long KM_SGF_FAX = 0x08;
        long KM_SGF_I_FAX = 0x100;                  // Internet FAX
        long KM_SGF_SIP_FAX = 0x200;                // SIP FAX
        long KM_SGF_IP_FAX = 0x400;                 // LAN-FAX

        public void SetLoggerConfig()
        {
        }

        /// <summary>
        /// 기기의 정보를 파악하기 위해서 위 아래 계층구조를 지켜줘야하는데
        /// 먼저 기기의 종류를 파악하기 위해서 SysName을 먼저 확보하고
        /// 종류를 파악한 다음에 이후 정보를 얻어 온다.
        /// </summary>
        private string GetSysName(string ipAddress)
        {
            // Stays empty if the name query fails; the database lookup still runs with the empty
            // name, and an empty return is what Test reads as an unknown or unreachable device.
            string sysname = "";
            try
            {
                SnmpPrinter.S_SNMP lsnmp = new SnmpPrinter.S_SNMP(ipAddress);

                if (lsnmp.CallSnmpOid(lsnmp.SysnameOid))
                {
                    sysname = lsnmp.GetSNMPValue;
                }

                // The map database is opened from the application's base directory, so OidMap.db
                // must sit next to the executable; its model_info table maps the raw SNMP name to
                // a display_name.
                string oidMapDb = "Data Source=" + AppDomain.CurrentDomain.BaseDirectory + "OidMap.db";

                StringBuilder displaySysname = new StringBuilder();
                using (SQLiteConnection connection = new SQLiteConnection(oidMapDb))
                {
                    connection.Open();

                    string sql = @"SELECT display_name FROM model_info WHERE model_name = @modelName";

                    SQLiteCommand command = new SQLiteCommand(sql, connection);
                    // The device name is bound as a parameter, so whatever text the device reports
                    // is matched only as a value.
                    command.Parameters.AddWithValue("@modelName", sysname);
                    SQLiteDataReader dr = command.ExecuteReader();
                    // Every matching row is appended, so duplicate model_name rows give one
                    // concatenated string; no matching row leaves the builder empty and the raw
                    // name in place.
                    while (dr.Read())
                    {
                        displaySysname.Append(dr["display_name"]);
                    }
                    dr.Close();

                    connection.Close();
                }

                // A display_name that starts with "oid_" marks a model whose usable name sits at
                // another OID: the four-character prefix is cut off, the rest is queried, and its
                // value replaces the raw name. Any other display_name is ignored, so the method
                // returns the raw SNMP name rather than the display name. If this second query
                // fails, the raw name is kept.
                if (displaySysname.ToString().StartsWith("oid_") && lsnmp.CallSnmpOid(displaySysname.ToString().Substring(4)))
                {
                    sysname = lsnmp.GetSNMPValue;
                }
            }
            catch (Exception)
            {
                // Any exception, including a missing database file or table, gives an empty name,
                // which callers cannot tell apart from a device that did not answer.
                return "";
            }

            return sysname;
        }


        /// <summary>
        /// True only when PingTest succeeds with the 1000 limit and GetSysName then returns a
        /// non-empty name; a failed ping skips SNMP entirely, and any exception gives false.
        /// </summary>
        public bool Test(string ipAddress)
        {
            SetLoggerConfig();

            try
            {
                Networks networks = new Networks();
                int pingTime = 0;
                if (networks.PingTest(ipAddress, ref pingTime, 1000))
                {
                    if (GetSysName(ipAddress).Equals(""))
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }


        ///
        /// Using SNMP/Private MIBs, we provide the status information include printing, copying and scanning.
        /// Structure - Basic |- IP Address
        ///                   |- Mac Address
        ///                   |- Serial Number
        ///                   |- Is Color
        ///                   |- Function
        ///                   |- Printer Status
        ///                   |- Total Counter
        ///                   
        public Structuctures.BasicInfoStruct GetBasicInfoStruct(string ipAddress, ValueType basicOid)
        {
            // Fills the fields shared by status, counter and toner results in a fixed order: MAC
            // address, serial number, colour flag, function bits, printer status and total
            // counter. The MAC step must come first because the serial number falls back to it.
            // basicOid must hold a boxed Structuctures.OidStruct; the cast below throws for any
            // other type.
            Structuctures.BasicInfoStruct basic = new Structuctures.BasicInfoStruct();

            // get oid data.
            Structuctures.OidStruct oid = (Structuctures.OidStruct)basicOid;

            // makeMacAddressForm function is in StringUtil Class.
            StringUtil stringUtil = new StringUtil();

            // Setting ip address.
            SnmpPrinter.S_SNMP snmp = new SnmpPrinter.S_SNMP(ipAddress);
            // The MAC search first appends the IP address itself to NicPinNumberOid, and a
            // non-empty answer becomes the suffix appended to MacAddressOid. Failing that, the
            // IF-MIB ifPhysAddress entries for interfaces 1, 2 and 3 (1.3.6.1.2.1.2.2.1.6.N) are
            // tried in turn.
            basic.ipAddress = ipAddress;

            ////////////////////////////////////////
            //  Search Mac Address
            ////////////////////////////////////////
            if (snmp.CallSnmpOid(snmp.NicPinNumberOid + ipAddress))
            {
                string nic = snmp.GetSNMPValue;

                // The numbered console lines below mark which MAC branch ran for the address.
                Console.WriteLine("------------------------------------NIC: "+ nic + ", ipaddress " + ipAddress);
                // An empty answer to the index query skips MacAddressOid and goes straight to the
                // fixed ifPhysAddress entries in the else branch.
                if (nic.Length > 0)
                {
                    Console.WriteLine("nic.Length > 0");
                    try
                    {
                        if (snmp.CallSnmpOid(snmp.MacAddressOid + nic))
                        {
                            Console.WriteLine("---------------------------1-----------------------, ipaddress " + ipAddress);
                            basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                            Console.WriteLine("---------------------------1-1-----------------------, ipaddress " + ipAddress);
                        }
                        // A formatted MAC shorter than three characters counts as not found, so
                        // each later interface is tried only while no usable address exists; the
                        // first answer of three or more characters is kept.
                        if (basic.macAddress.Length < 3)
                        {
                            Console.WriteLine("---------------------------2-----------------------, ipaddress " + ipAddress);
                            if (snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.1"))
                                basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                        }
                        if (basic.macAddress.Length < 3)
                        {
                            Console.WriteLine("---------------------------3-----------------------, ipaddress " + ipAddress);
                            if (snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.2"))
                                basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                        }
                        if (basic.macAddress.Length < 3)
                        {
                            Console.WriteLine("---------------------------4-----------------------, ipaddress " + ipAddress);
                            if (snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.3"))
                                basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                        }
                    }
                    catch (Exception)
                    {
                        // An exception anywhere in this chain retries interface 1 once, with no
                        // length check on its result.
                        Console.WriteLine("---------------------------Get Mac Exception-----------------------, ipaddress " + ipAddress);
                        if (snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.1"))
                            basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                    }
                }
                else
                {
                    // The same length-checked walk over interfaces 1 to 3, run when the index
                    // query answered with an empty value.
                    Console.WriteLine("---------------------------5-----------------------, ipaddress " + ipAddress);
                    // 1.3.6.1.2.1.2.2.1.6.1 : Board1, 2, 3 : Mac Address 
                    if (snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.1"))
                    {
                        basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                    }
                    Console.WriteLine("---------------------------6-----------------------, ipaddress " + ipAddress);
                    if (basic.macAddress.Length < 3 && snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.2"))
                    {
                        basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                    }
                    Console.WriteLine("---------------------------7-----------------------, ipaddress " + ipAddress);
                    if (basic.macAddress.Length < 3 && snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.3"))
                    {
                        basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                    }
                }
            }
            else
            {
                // 1.3.6.1.2.1.2.2.1.6.1 : Board1, 2, 3 : Mac Address 
                if (snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.1"))
                {
                    Console.WriteLine("---------------------------8-----------------------, ipaddress " + ipAddress);
                    basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                }
                else if (snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.2"))
                {
                    // Reached only when the interface-1 call itself fails. A successful call with
                    // a short or empty address ends this chain, unlike the length-checked chains
                    // above.
                    Console.WriteLine("---------------------------9-----------------------, ipaddress " + ipAddress);
                    basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                }
                else if (snmp.CallSnmpOid("1.3.6.1.2.1.2.2.1.6.3"))
                {
                    Console.WriteLine("---------------------------10-----------------------, ipaddress " + ipAddress);
                    basic.macAddress = stringUtil.makeMacAddressForm(snmp.GetSNMPValue);
                }
            }
            Console.WriteLine("---------------------------11-----------------------, ipaddress " + ipAddress);
            ////////////////////////////////////////
            //  Search Serial Number
            ////////////////////////////////////////
            if (!oid.serialNumberOid.Equals("") && snmp.CallSnmpOid(oid.serialNumberOid))
            {
                // A serial shorter than six characters counts as invalid, as does an empty or
                // failing serial OID. In each case the MAC address with ':' and '-' removed is
                // used instead, e.g. "AA:BB:CC:DD:EE:FF" becomes "AABBCCDDEEFF".
                basic.serialNumber = snmp.GetSNMPValue;
                if (basic.serialNumber.Length < 6)
                {
                    basic.serialNumber = basic.macAddress.Replace(":", "").Replace("-", "");
                }
            }
            else
            {
                basic.serialNumber = basic.macAddress.Replace(":", "").Replace("-", "");
            }
            ////////////////////////////////////////
            //  Search isColor
            ////////////////////////////////////////
            Dictionary<string, string> colorOidDic = null;

            // The colorant walk returns a dictionary keyed by colorant name. The device counts as
            // colour ("Y") when cyan, magenta or yellow is present, so a device reporting only
            // black gets "N".
            if (snmp.snmpVersion.ToLower() == "v3")
            {
                colorOidDic = snmp.SnmpWalkForTonerV3(snmp.PrintMarkerColorantOid);
            }
            else
            {
                colorOidDic = snmp.SnmpWalkForToner(snmp.PrintMarkerColorantOid);
            }
            
            if (colorOidDic.ContainsKey("cyan") || colorOidDic.ContainsKey("magenta") || colorOidDic.ContainsKey("yellow"))
            {
                basic.isColor = "Y";
            }
            else
            {
                basic.isColor = "N";
            }
            ////////////////////////////////////////
            //  Search Function
            ////////////////////////////////////////
            string vendor = oid.manufacturer;
            // Printer only is the default. Every branch below either keeps it or replaces the
            // whole value, so an unmatched vendor or model, or a failed query, leaves just
            // FUNC_PRINTER.
            long function = FUNC_PRINTER;

            // The oid_ markers are compared after ToLower, so upper-case markers match too; both
            // set the function bits without any SNMP query.
            if (oid.functionOid.ToLower().StartsWith("oid_mfp")) // MFP는 OID가 필요없다. 그냥 멀티펑션으로 셋팅
            {
                function = FUNC_PRINTER | FUNC_SCANNER | FUNC_COPY | FUNC_FAX;
            }
            else if (oid.functionOid.ToLower().StartsWith("oid_printer")) // PRINTER도 OID가 필요없다. 그냥 PRINTER으로 셋팅
            {
                ;
            }
            else
            {
                /////////////////////////
                // vendor가 RICOH인 경우
                /////////////////////////
                if (vendor.Equals("RICOH"))
                {
                    // For vendor string "RICOH" the parsed number is stored as the function bits
                    // without translation, so it has to use the FUNC_ layout.
                    if (snmp.CallSnmpOid(oid.functionOid))
                    {
                        function = stringUtil.stringToLong(snmp.GetSNMPValue);
                    }
                }
                /////////////////////////
                // vendor가 KM인 경우
                /////////////////////////
                else if (vendor.Equals("KM"))
                {
                    if (snmp.CallSnmpOid(oid.functionOid))
                    {
                        // KM values use the KM_SGF_ layout and pass through KM2RicohFunc before
                        // being stored.
                        function = KM2RicohFunc(stringUtil.stringToLong(snmp.GetSNMPValue));
                    }
                }
                /////////////////////////
                // 모델이 M400인 경우
                /////////////////////////
                else if (oid.modelType.Equals("M400"))
                {
                    // Vendor is tested before model type, so these model cases apply only when
                    // neither vendor branch matched. For M400 the answer is not inspected: any
                    // successful query means the full set 0x0F.
                    if (snmp.CallSnmpOid(oid.functionOid))
                    {
                        function = FUNC_PRINTER | FUNC_SCANNER | FUNC_COPY | FUNC_FAX;
                    }
                }
                /////////////////////////
                // 모델이 N700인 경우
                /////////////////////////
                else if (oid.modelType.Equals("N700"))
                {
                    if (snmp.CallSnmpOid(oid.functionOid))
                    {
                        function = FUNC_PRINTER | FUNC_SCANNER | FUNC_COPY;
                        string nValue = snmp.GetSNMPValue;
                        // For N700 only the answer's length matters: four or more characters add
                        // the fax bit for 0x0F, and a shorter answer leaves 0x01|0x02|0x08 = 0x0B.
                        if (nValue.Length >= 4)
                        {
                            function |= FUNC_FAX;
                        }
                    }
                }
                /////////////////////////
                // 모델이 C610인 경우
                /////////////////////////
                else if (oid.modelType.Equals("C610"))
                {
                    if (snmp.CallSnmpOid(oid.functionOid))
                    {
                        function = FUNC_PRINTER | FUNC_SCANNER | FUNC_COPY;
                        string nValue = snmp.GetSNMPValue;
                        // For C610 the fax bit is added only when the answer contains the
                        // case-sensitive text "Fax Card".
                        if (nValue.IndexOf("Fax Card") >= 0)
                        {
                            function |= FUNC_FAX;
                        }
                    }
                }
                else if (oid.modelType.Equals("BRO_7820N"))
                {
                    // These models get the full set 0x0F without any SNMP query.
                    function = FUNC_PRINTER | FUNC_SCANNER | FUNC_COPY | FUNC_FAX;
                }

                else if (oid.modelType.Equals("LXKMFPB") ||
                        oid.modelType.Equals("LXKMFPC"))
                {
                    function = FUNC_PRINTER | FUNC_SCANNER | FUNC_COPY | FUNC_FAX;
                }
            }

            basic.function = function;
            ////////////////////////////////////////
            //  Search Printer Status
            ////////////////////////////////////////
            StatusInfo status = new StatusInfo();


            // The base value is the two-byte error state from GetPrinterStatus. When
            // GetDeviceStatus equals ST_DEV_DOWN, the alert descriptions are also walked and can
            // add the service-call bit on top.
            long printerStatus = GetPrinterStatus(snmp);
            if(GetDeviceStatus(snmp) == status.ST_DEV_DOWN)
            {
                string alertHostMessageValue = string.Empty;
                if (snmp.snmpVersion.ToLower() == "v3")
                {
                    alertHostMessageValue = snmp.SnmpWalkForAlertMsgV3(snmp.PrinterAlertDescriptionOid);
                }
                else
                {
                    alertHostMessageValue = snmp.SnmpWalkForAlertMsg(snmp.PrinterAlertDescriptionOid);
                }

                // The text is matched case-sensitively anywhere in the walked alert string.
                if (alertHostMessageValue.Contains("Service Call"))
                {
                    printerStatus |= status.SS_PRT_SERVICE_MAN_CALL;
                }
            }
            basic.printStatus = printerStatus;

            if (vendor.Equals("KM") && !oid.printAlertMsgOid.Equals(""))
            {
                string alertMessageValue = string.Empty;

                if (snmp.snmpVersion.ToLower() == "v3")
                {
                    alertMessageValue = snmp.SnmpWalkForAlertMsgV3(oid.printAlertMsgOid);
                }
                else
                {
                    alertMessageValue = snmp.SnmpWalkForAlertMsg(oid.printAlertMsgOid);
                }

                // For KM devices with a print-alert OID, the alert text alone decides the status:
                // the value built above, service-call bit included, is replaced rather than
                // combined.
                basic.printStatus = status.KmAlertMsgToState(alertMessageValue);
            }

            // the summary information (SNMP/MIB)
            if (snmp.CallSnmpOid(oid.totalCounterOid))
            {
                // No empty-string check is made on this OID; any failed query leaves the total at
                // 0.
                basic.totalCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            else
            {
                basic.totalCounter = 0;
            }
            return basic;
        }

        /// <summary>
        /// Builds the status result in four steps: model lookup, basic fields, then copy, scan and
        /// fax states gated by the function bits, then the four alert-message walks. A failed
        /// GetSysName passes an empty name on to GetOidList.
        /// </summary>
        public Structuctures.StatusInfoStruct GetStatusInfoStruct(string ipAddress)
        {
            // get device type from DB.
            string sysname = GetSysName(ipAddress);

            // get oid data from DB.
            SqliteUtil sqliteUtil = new SqliteUtil();
            // The category string "status" selects which OIDs GetOidList fills; the result is cast
            // to the same OidStruct that GetBasicInfoStruct expects.
            Structuctures.OidStruct oid = (Structuctures.OidStruct)sqliteUtil.GetOidList("status", sysname);

            // This S_SNMP is separate from the one GetBasicInfoStruct creates, though both address
            // the same device; the default basic value is overwritten right away.
            SnmpPrinter.S_SNMP snmp = new SnmpPrinter.S_SNMP(ipAddress);
            Structuctures.BasicInfoStruct basic = new Structuctures.BasicInfoStruct();
            // Get the basic information
            basic = GetBasicInfoStruct(ipAddress, oid);

            // Initialize status structure for net result
            Structuctures.StatusInfoStruct statusInfo = new Structuctures.StatusInfoStruct(basic.ipAddress, oid.modelName, oid.manufacturer, basic.macAddress, basic.serialNumber, basic.isColor, basic.function, basic.printStatus, basic.totalCounter);

            StringUtil stringUtil = new StringUtil();

            string vendor = oid.manufacturer;
            long function = statusInfo.function;


            StatusInfo info = new StatusInfo();

            // For KM, raw copy and scan values are translated by CopyStatusForKM and
            // ScanStatusForKM. The fax state is never queried: a fax-capable KM device reports its
            // translated scan state as fax state. A missing function bit, an empty OID or a failed
            // query each give SS_NO_SUPPORT.
            if (vendor.Equals("KM"))
            {
                if ((FUNC_COPY & function) > 0 &&
                    !oid.copyStatusOid.Equals("") && snmp.CallSnmpOid(oid.copyStatusOid))
                {
                    statusInfo.copyStatus = CopyStatusForKM(stringUtil.stringToInt32(snmp.GetSNMPValue));
                }
                else
                {
                    statusInfo.copyStatus = info.SS_NO_SUPPORT;
                }

                if ((FUNC_SCANNER & function) > 0 &&
                    !oid.scanStatusOid.Equals("") && snmp.CallSnmpOid(oid.scanStatusOid))
                {
                    statusInfo.scanStatus = ScanStatusForKM(stringUtil.stringToInt32(snmp.GetSNMPValue));
                }
                else
                {
                    statusInfo.scanStatus = info.SS_NO_SUPPORT;
                }

                if ((FUNC_FAX & function) > 0)
                {
                    statusInfo.faxStatus = statusInfo.scanStatus;
                }
                else
                {
                    statusInfo.faxStatus = info.SS_NO_SUPPORT;
                }
            }
            else
            {
                // Other vendors' copy, scan and fax values are stored as parsed integers without
                // translation. Each falls back to SS_NO_SUPPORT under the same three conditions.
                if ((FUNC_COPY & function) > 0 &&
                    !oid.copyStatusOid.Equals("") && snmp.CallSnmpOid(oid.copyStatusOid))
                {
                    statusInfo.copyStatus = stringUtil.stringToInt32(snmp.GetSNMPValue);
                }
                else
                {
                    statusInfo.copyStatus = info.SS_NO_SUPPORT;
                }

                if ((FUNC_SCANNER & function) > 0 &&
                    !oid.scanStatusOid.Equals("") && snmp.CallSnmpOid(oid.scanStatusOid))
                {
                    statusInfo.scanStatus = stringUtil.stringToInt32(snmp.GetSNMPValue);
                }
                else
                {
                    statusInfo.scanStatus = info.SS_NO_SUPPORT;
                }

                if ((FUNC_FAX & function) > 0 &&
                    !oid.faxStatusOid.Equals("") && snmp.CallSnmpOid(oid.faxStatusOid))
                {
                    statusInfo.faxStatus = stringUtil.stringToInt32(snmp.GetSNMPValue);
                }
                else
                {
                    statusInfo.faxStatus = info.SS_NO_SUPPORT;
                }
            }

            // Alert texts are read wherever the model has an OID, regardless of function bits;
            // otherwise the field keeps what the StatusInfoStruct constructor set.
            if (!oid.printAlertMsgOid.Equals(""))
            {
                if (snmp.snmpVersion.ToLower() == "v3")
                {
                    statusInfo.printAlertMsg = snmp.SnmpWalkForAlertMsgV3(oid.printAlertMsgOid);
                }
                else
                {
                    statusInfo.printAlertMsg = snmp.SnmpWalkForAlertMsg(oid.printAlertMsgOid);
                }
            }

            if (!oid.copyAlertMsgOid.Equals(""))
            {
                if (snmp.snmpVersion.ToLower() == "v3")
                {
                    statusInfo.copyAlertMsg = snmp.SnmpWalkForAlertMsgV3(oid.copyAlertMsgOid);
                }
                else
                {
                    statusInfo.copyAlertMsg = snmp.SnmpWalkForAlertMsg(oid.copyAlertMsgOid);
                }
            }

            if (!oid.scanAlertMsgOid.Equals(""))
            {
                if (snmp.snmpVersion.ToLower() == "v3")
                {
                    statusInfo.scanAlertMsg = snmp.SnmpWalkForAlertMsgV3(oid.scanAlertMsgOid);
                }
                else
                {
                    statusInfo.scanAlertMsg = snmp.SnmpWalkForAlertMsg(oid.scanAlertMsgOid);
                }
            }

            if (!oid.faxAlertMsgOid.Equals(""))
            {
                if (snmp.snmpVersion.ToLower() == "v3")
                {
                    statusInfo.faxAlertMsg = snmp.SnmpWalkForAlertMsgV3(oid.faxAlertMsgOid);
                }
                else
                {
                    statusInfo.faxAlertMsg = snmp.SnmpWalkForAlertMsg(oid.faxAlertMsgOid);
                }
            }

            return statusInfo;
        }

        /// <summary>
        /// Builds the counter result. Every counter whose OID is non-empty and answers is parsed,
        /// and the rest keep their constructor values. The colour, black, large and normal totals
        /// are then derived from those numbers.
        /// </summary>
        public Structuctures.CounterInfoStruct GetCounterInfoStruct(string ipAddress)
        {
            // get device type from DB.
            string sysname = GetSysName(ipAddress);

            // get oid data from DB.
            SqliteUtil sqliteUtil = new SqliteUtil();
            // Same lookup as the status path, but the "counter" category makes GetOidList fill the
            // counter OIDs.
            Structuctures.OidStruct oid = (Structuctures.OidStruct)sqliteUtil.GetOidList("counter", sysname);

            SnmpPrinter.S_SNMP snmp = new SnmpPrinter.S_SNMP(ipAddress);
            Structuctures.BasicInfoStruct basic = new Structuctures.BasicInfoStruct();
            // Get the basic information
            basic = GetBasicInfoStruct(ipAddress, oid);

            // Initialize counter structure for net result
            Structuctures.CounterInfoStruct counter = new Structuctures.CounterInfoStruct(basic.ipAddress, oid.modelName, oid.manufacturer, basic.macAddress, basic.serialNumber, basic.isColor, basic.function, basic.printStatus, basic.totalCounter);

            StringUtil stringUtil = new StringUtil();

            if (!oid.copyTotalCounterOid.Equals("") && snmp.CallSnmpOid(oid.copyTotalCounterOid))
            {
                counter.copyTotalCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.copyBlackCounterOid.Equals("") && snmp.CallSnmpOid(oid.copyBlackCounterOid))
            {
                counter.copyBlackCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.copyFullColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.copyFullColorCounterOid))
            {
                counter.copyFullColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.copySingleColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.copySingleColorCounterOid))
            {
                counter.copySingleColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.copyTwinColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.copyTwinColorCounterOid))
            {
                counter.copyTwinColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.printTotalCounterOid.Equals("") && snmp.CallSnmpOid(oid.printTotalCounterOid))
            {
                counter.printTotalCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.printBlackCounterOid.Equals("") && snmp.CallSnmpOid(oid.printBlackCounterOid))
            {
                counter.printBlackCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.printFullColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.printFullColorCounterOid))
            {
                counter.printFullColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.printSingleColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.printSingleColorCounterOid))
            {
                counter.printSingleColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.printTwinColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.printTwinColorCounterOid))
            {
                counter.printTwinColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.faxTotalCounterOid.Equals("") && snmp.CallSnmpOid(oid.faxTotalCounterOid))
            {
                counter.faxTotalCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.faxBlackCounterOid.Equals("") && snmp.CallSnmpOid(oid.faxBlackCounterOid))
            {
                counter.faxBlackCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.faxSingleColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.faxSingleColorCounterOid))
            {
                counter.faxSingleColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.scanTotalCounterOid.Equals("") && snmp.CallSnmpOid(oid.scanTotalCounterOid))
            {
                counter.scanTotalCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.faxSendTotalCounterOid.Equals("") && snmp.CallSnmpOid(oid.faxSendTotalCounterOid))
            {
                counter.faxSendTotalCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.largeCopyBlackCounterOid.Equals("") && snmp.CallSnmpOid(oid.largeCopyBlackCounterOid))
            {
                counter.largeCopyBlackCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.largeCopyColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.largeCopyColorCounterOid))
            {
                counter.largeCopyColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.largePrintBlackCounterOid.Equals("") && snmp.CallSnmpOid(oid.largePrintBlackCounterOid))
            {
                counter.largePrintBlackCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.largePrintColorCounterOid.Equals("") && snmp.CallSnmpOid(oid.largePrintColorCounterOid))
            {
                counter.largePrintColorCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.largeScanCounterOid.Equals("") && snmp.CallSnmpOid(oid.largeScanCounterOid))
            {
                counter.largeScanCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.duplexCounterOid.Equals("") && snmp.CallSnmpOid(oid.duplexCounterOid))
            {
                counter.duplexCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }
            if (!oid.duplexLargeCounterOid.Equals("") && snmp.CallSnmpOid(oid.duplexLargeCounterOid))
            {
                counter.duplexLargeCounter = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }

            // colorCounter sums only the six copy and print colour counters; fax, scan and large
            // counters are not part of it. blackCounter is what remains of totalCounter, e.g.
            // total 1200 with colour 500 gives black 700.
            counter.colorCounter = counter.copyFullColorCounter + counter.copySingleColorCounter + counter.copyTwinColorCounter + counter.printFullColorCounter + counter.printSingleColorCounter + counter.printTwinColorCounter;
            counter.blackCounter = counter.totalCounter - counter.colorCounter;

            counter.largeColorCounter = counter.largeCopyColorCounter + counter.largePrintColorCounter;
            counter.largeBlackCounter = counter.largeCopyBlackCounter + counter.largePrintBlackCounter;
            // Each large page is subtracted twice. Example: colour 500, large copy 30 and large
            // print 10 give largeColorCounter 40 and normalColorCounter 500 - 80 = 420. No lower
            // bound is applied, so large counts above half the total give a negative result.
            counter.normalColorCounter = counter.colorCounter - (counter.largeColorCounter * 2);
            counter.normalBlackCounter = counter.blackCounter - (counter.largeBlackCounter * 2);

            return counter;
        }


        /// <summary>
        /// Builds the toner result for black, cyan, magenta and yellow. The model's toner OID is
        /// read first. When that answer parses to -100 or contains the colour's name, the level
        /// comes from TonerCalculator instead.
        /// </summary>
        public Structuctures.TonerInfoStruct GetTonerInfoStruct(string ipAddress)
        {
            // get device type from DB.
            string sysname = GetSysName(ipAddress);

            // get oid data from DB.
            SqliteUtil sqliteUtil = new SqliteUtil();
            // The "toner" category makes GetOidList fill the four toner OIDs.
            Structuctures.OidStruct oid = (Structuctures.OidStruct)sqliteUtil.GetOidList("toner", sysname);

            SnmpPrinter.S_SNMP snmp = new SnmpPrinter.S_SNMP(ipAddress);
            Structuctures.BasicInfoStruct basic = new Structuctures.BasicInfoStruct();
            // Get the basic information
            basic = GetBasicInfoStruct(ipAddress, oid);

            // Initialize toner structure for net result
            Structuctures.TonerInfoStruct toner = new Structuctures.TonerInfoStruct(basic.ipAddress, oid.modelName, oid.manufacturer, basic.macAddress, basic.serialNumber, basic.isColor, basic.function, basic.printStatus, basic.totalCounter);

            StringUtil stringUtil = new StringUtil();

            // The walk maps colorant names to entries; getLastOid reduces an entry to the suffix
            // TonerCalculator appends. A colour absent from the walk keeps its directly read
            // value.
            Dictionary<string, string> colorOidDic = null;
            if (snmp.snmpVersion.ToLower() == "v3")
            {
                colorOidDic = snmp.SnmpWalkForTonerV3(snmp.PrintMarkerColorantOid);
            }
            else
            {
                colorOidDic = snmp.SnmpWalkForToner(snmp.PrintMarkerColorantOid);
            }
            
            /////////////////////////////
            // KOneMoreBlack
            /////////////////////////////
            if (!oid.tonerBlackOid.Equals("") && snmp.CallSnmpOid(oid.tonerBlackOid))
            {
                toner.tonerBlack = stringUtil.stringToInt32(snmp.GetSNMPValue);
                if (toner.tonerBlack == -100 || snmp.GetSNMPValue.Contains("black"))
                {
                    if (colorOidDic.ContainsKey("black"))
                    {
                        // Only reached when the direct answer was -100 or named the colour; a
                        // failed lookup here leaves -100 for the clean-up below.
                        toner.tonerBlack = TonerCalculator(snmp, stringUtil.getLastOid(colorOidDic["black"]));
                    }
                }
            }
            /////////////////////////////
            // KOneMoreCyan
            /////////////////////////////
            if (!oid.tonerCyanOid.Equals("") && snmp.CallSnmpOid(oid.tonerCyanOid))
            {
                toner.tonerCyan = stringUtil.stringToInt32(snmp.GetSNMPValue);
                if (toner.tonerCyan == -100 || snmp.GetSNMPValue.Contains("cyan"))
                {
                    if (colorOidDic.ContainsKey("cyan"))
                    {
                        toner.tonerCyan = TonerCalculator(snmp, stringUtil.getLastOid(colorOidDic["cyan"]));
                    }
                }
            }
            /////////////////////////////
            // KOneMoreMagenta
            /////////////////////////////
            if (!oid.tonerMagentaOid.Equals("") && snmp.CallSnmpOid(oid.tonerMagentaOid))
            {
                toner.tonerMagenta = stringUtil.stringToInt32(snmp.GetSNMPValue);
                if (toner.tonerMagenta == -100 || snmp.GetSNMPValue.Contains("magenta"))
                {
                    if (colorOidDic.ContainsKey("magenta"))
                    {
                        toner.tonerMagenta = TonerCalculator(snmp, stringUtil.getLastOid(colorOidDic["magenta"]));
                    }
                }
            }
            /////////////////////////////
            // KOneMoreYellow
            /////////////////////////////
            if (!oid.tonerYellowOid.Equals("") && snmp.CallSnmpOid(oid.tonerYellowOid))
            {
                toner.tonerYellow = stringUtil.stringToInt32(snmp.GetSNMPValue);
                if (toner.tonerYellow == -100 || snmp.GetSNMPValue.Contains("yellow"))
                {
                    if (colorOidDic.ContainsKey("yellow"))
                    {
                        toner.tonerYellow = TonerCalculator(snmp, stringUtil.getLastOid(colorOidDic["yellow"]));
                    }
                }
            }

            // Any level still at -100 is reported as 0, so an unresolved colour reads as empty.
            if (toner.tonerBlack == -100) toner.tonerBlack = 0;
            if (toner.tonerCyan == -100) toner.tonerCyan = 0;
            if (toner.tonerMagenta == -100) toner.tonerMagenta = 0;
            if (toner.tonerYellow == -100) toner.tonerYellow = 0;

            return toner;
        }

        /// <summary>
        /// Converts one supply's current and maximum level into a percentage with integer division,
        /// e.g. 3500 of 7000 gives 50 and 1 of 3 gives 33. A failed current query leaves current 0,
        /// so the result is 0. A failed maximum query leaves 100, so the current value is returned
        /// unchanged.
        /// </summary>
        private int TonerCalculator(S_SNMP snmp, string lastOid)
        {
            StringUtil stringUtil = new StringUtil();
            string msgMaxOid = snmp.TonerMaxOid + lastOid;//for maximum
            string msgCurOid = snmp.TonerCurOid + lastOid;//for current
            int maxCapacity = 100; //maximum Capacity
            int curCapacity = 0;  //Current Capacity

            if (snmp.CallSnmpOid(msgCurOid))
            {
                curCapacity = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }

            if (curCapacity == -3)
            {//-3 AT_LEAST(3) this means Printer No Support Toner Capacity.
                return 100;
            }

            if (snmp.CallSnmpOid(msgMaxOid))
            {
                maxCapacity = stringUtil.stringToInt32(snmp.GetSNMPValue);
            }

            if (maxCapacity == 0)
            {//0 means the printer gives no maximum: the level stands as a percentage, as when it cannot be read.
                return curCapacity;
            }

            // curCapacity * 100 is computed in int, so in the default unchecked context a level
            // above 21,474,836 wraps before the division.
            return curCapacity * 100 / maxCapacity;
        }

        /// <summary>
        /// Translates a KM function value into FUNC_ bits. KM printer 0x01 becomes 0x01, copy 0x02
        /// becomes 0x08, scanner 0x04 becomes 0x02, and any fax bit becomes 0x04. Example: 0x107
        /// (printer, copy, scanner, Internet fax) gives 0x0F; other KM bits are dropped.
        /// </summary>
        private long KM2RicohFunc(long km_func)
        {
            long func = 0;

            if ((km_func & KM_SGF_PRINTER) > FUNC_FALSE)
            {
                func |= FUNC_PRINTER;
            }

            if ((km_func & KM_SGF_COPY) > FUNC_FALSE)
            {
                func |= FUNC_COPY;
            }

            if ((km_func & KM_SGF_SCANNER) > FUNC_FALSE)
            {
                func |= FUNC_SCANNER;
            }

            if ((km_func & KM_SGF_PRINTER) > FUNC_FALSE)
            {
                func |= FUNC_PRINTER;
            }

            // Plain, Internet, SIP and LAN fax all collapse into the single FUNC_FAX bit, so the
            // result cannot tell them apart.
            if ((km_func & KM_SGF_FAX) > FUNC_FALSE ||
                (km_func & KM_SGF_I_FAX) > FUNC_FALSE ||
                (km_func & KM_SGF_SIP_FAX) > FUNC_FALSE ||
                (km_func & KM_SGF_IP_FAX) > FUNC_FALSE)
            {
                func |= FUNC_FAX;
            }

            return func;
        }

        /// <summary>
        /// Builds a 16-bit status from the detected-error-state text, or returns 0 when the query
        /// fails.
        /// </summary>
        private long GetPrinterStatus(S_SNMP snmp)
        {
            long highByte = 0;
            long lowByte = 0;

            if (snmp.CallSnmpOid(snmp.HrPrintDetectedErrorStateOid))
            {
                // Characters 0-1 are read as the high byte in hex and characters 3-4 as the low
                // byte, so "40 10" yields 0x4010. A value of two to four characters sets only the
                // high byte, e.g. "40" gives 0x4000, and an empty value gives 0.
                string[] nData = { "0", "0" };
                string octetValue = snmp.GetSNMPValue;

                try
                {
                    int sval = 0;

                    if (octetValue.Length > 0)
                    {
                        if (Int32.TryParse(nData[0], out sval))
                        {
                            nData[0] = octetValue.Substring(0, 2);
                        }
                        else
                        {
                            nData[0] = "0";
                        }
                    }

                    if (octetValue.Length > 4)
                    {
                        if (Int32.TryParse(nData[1], out sval))
                        {
                            nData[1] = octetValue.Substring(3, 2);
                        }
                        else
                        {
                            nData[1] = "0";
                        }
                    }

                    highByte = Convert.ToInt64(nData[0], 16);
                    lowByte = Convert.ToInt64(nData[1], 16);
                }
                catch (Exception e)
                {
                    // A one-character value or a non-hex pair throws here; the error is only
                    // logged, and bytes converted before the failure are kept.
                    Console.WriteLine("octetValue error : " + e);
                }
                // << binds tighter than |, so this is (highByte << 8) | lowByte.
                return (highByte << 8 | lowByte);
            }
            else
            {
                return 0;
            }
        }


        /// <summary>
        /// Returns the parsed device-status value, or -1 when the query fails; GetBasicInfoStruct
        /// compares it with ST_DEV_DOWN.
        /// </summary>
        private long GetDeviceStatus(S_SNMP snmp)
        {
            if (snmp.CallSnmpOid(snmp.HrDeviceStatusOid))
            {
                StringUtil stringUtil = new StringUtil();

                return stringUtil.stringToInt32(snmp.GetSNMPValue);

            }
            else
            {
                return -1;
            }
        }


        /// <summary>
        /// Every KM copy state counts as ready. Only KM_SGFS_PRINTING adds the occupied bit, so
        /// unknown or error codes also report ready.
        /// </summary>
        private long CopyStatusForKM(long km_cpy_stat)
        {
            StatusInfo sinfo = new StatusInfo();
            long copyStatus = sinfo.SS_COPY_READY;
            if (km_cpy_stat == sinfo.KM_SGFS_PRINTING)
            {
                copyStatus |= sinfo.SS_COPY_ALERT_OCCUPIED;
            }

            return copyStatus;
        }

        /// <summary>
        /// Maps one KM scan state to status bits. A fatal error sets both the error and
        /// service-call bits, and an unmatched code returns 0 with no bit set.
        /// </summary>
        private long ScanStatusForKM(long km_scn_stat)
        {
            StatusInfo sinfo = new StatusInfo();
            long scanStatus = 0L;

            if (km_scn_stat == sinfo.KM_SGS_FATAL_ERROR)
            {
                scanStatus |= sinfo.SS_SCAN_ERROR_OTHER | sinfo.SS_SCAN_SERVICE_MAN_CALL;
            }
            else if (km_scn_stat == sinfo.KM_SGS_ERROR)
            {
                scanStatus |= sinfo.SS_SCAN_ERROR_OTHER;
            }
            else if (km_scn_stat == sinfo.KM_SGS_WARNING)
            {
                scanStatus |= sinfo.SS_SCAN_ALERT_OTHER;
            }
            else if (km_scn_stat == sinfo.KM_SGS_SCANNING)
            {
                scanStatus |= sinfo.SS_SCAN_ALERT_OCCUPIED;
            }
            else if (km_scn_stat == sinfo.KM_SGS_READY)
            {
                scanStatus |= sinfo.SS_SCAN_READY;
            }

            return scanStatus;
        }
    }
}
