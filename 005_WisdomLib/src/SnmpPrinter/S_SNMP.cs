using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Linq;
using System.Text;
using SnmpSharpNet;
using System.Net;
using WisdomLib;


namespace SnmpPrinter
{
    /// <summary>
    /// 구축에서 오투 SNMP를 처리하기 위한 참조 클래스.
    /// 프린터의 기본 정보를 OID를 통해 읽어오는 메서드가 포함되어 있다.
    /// 
    /// OID은 각각의 네트워크 장치의 모델마다 다르다.
    /// 설치하려는 장치의 OID 참조 파일을 찾아서 검색하여 DB 폼에 넣어야 한다.
    /// 각각의 POS장비와 프린터의 OID 값이 다른다.
    /// </summary>
    public class S_SNMP
    {
        #region Pre-defined SNMP OID Attribute(Property)

        /// <summary>
        /// 장비의 이름(설명)을 가져오는 OID
        /// Get : OID
        /// </summary>
        public string SysnameOid { get { return "1.3.6.1.2.1.25.3.2.1.3.1"; } }

        /// <summary>
        /// PrivateIP Lookup Oid
        /// OID init : 1.3.6.1.2.1.4.20.1.2.
        /// </summary>
        public string NicPinNumberOid { get { return "1.3.6.1.2.1.4.20.1.2."; } }

        /// <summary>
        /// 네트워크 주소를 가져오는 OID
        /// Get : OID
        /// </summary>
        public string MacAddressOid { get { return "1.3.6.1.2.1.2.2.1.6."; } }

        /// <summary>
        /// Oid : 최대 건값 읽어오기
        /// Method[True] : Get
        /// </summary>
        public string TonerMaxOid { get { return "1.3.6.1.2.1.43.11.1.1.8.1"; } }
        /// <summary>
        /// Oid : 현재 수치를 내포한 출력량을 보여줌
        /// Method[True] : Get
        /// </summary>
        public string TonerCurOid { get { return "1.3.6.1.2.1.43.11.1.1.9.1"; } }
        /// <summary>
        /// Oid : Toner 틀명 가져오기
        /// Method[True] : Get
        /// </summary>
        public string PrintMarkerColorantOid { get { return "1.3.6.1.2.1.43.12.1.1.4.1"; } }
        /// <summary>
        /// Oid : 장비의 알림 메세지 및 에러 기능을 처리
        /// Method[True] : Get
        /// [TrayOpen][ResetOn]
        /// </summary>
        public string HrPrintDetectedErrorStateOid { get { return "1.3.6.1.2.1.25.3.5.1.2.1"; } }

        /// <summary>
        /// Oid(HrDeviceIndex) : 장비의 Index(번호) 처리
        /// Method[True] : Get
        /// .1.3.6.1.2.1.25.3.2.1.2
        /// Oid(HrDeviceStatus) : 장비의 상태 처리
        /// Method[True] : Get
        /// .1.3.6.1.2.1.25.3.2.1.5
        /// </summary>
        public string HrDeviceStatusOid { get { return "1.3.6.1.2.1.25.3.2.1.5.1"; } }

        /// <summary>
        /// Oid(Alert) : 장비의 에러를 출력하는 기능
        /// Method[True] : Get(bool)
        /// alert : .1.3.6.1.2.1.43.18.1.1.8
        /// </summary>
        public string PrinterAlertDescriptionOid { get { return "1.3.6.1.2.1.43.18.1.1.8"; } }

        #endregion

        #region SNMP V3 properties

        /// <summary>
        /// 장비 IP Address
        /// </summary>
        public string TargetIP { get; set; }

        /// <summary>
        /// SNMP community name
        /// </summary>
        public string snmpV1ReadName { get; set; }

        /// <summary>
        /// SNMP securiy level name
        /// </summary>
        public string snmpV3ReadName { get; set; }

        /// <summary>
        /// SNMP auth level password
        /// </summary>
        public string snmpV3AuthPwd { get; set; }

        /// <summary>
        /// SNMP privacy level password
        /// </summary>
        public string snmpV3PrivPwd { get; set; }

        /// <summary>
        /// SNMP version
        /// </summary>
        public string snmpVersion { get; set; }
     
        /// <summary>
        /// snmpV3AuthenticationDigests (None|MD5|SHA1)
        /// </summary>
        public string snmpV3AuthenticationDigests { get; set; }

        /// <summary>
        /// snmpV3PrivacyProtocols (None|DES|AES128|AES192|AES256|TripleDES)
        /// </summary>
        public string snmpV3PrivacyProtocols { get; set; }

        #endregion


        private string OID_PLUS = "+";
        private string OID_MINUS = "-";
        private string OID_OVER = "/";
        private string OID_OR = "|";
        private char OID_TOKEN = ':';
        /// <summary>
        /// Holds the result of the last CallSnmpOid call. It is reset to "" at the start of each
        /// call. If an exception ends the call early, it keeps whatever partial value the earlier
        /// tokens had built.
        /// </summary>
        public string GetSNMPValue { get; internal set; }

        /// <summary>
        /// Loads SNMP settings for the device at ip from passAgent.xml. Any setting that is missing
        /// or empty gets a built-in default.
        /// </summary>
        public S_SNMP(string ip)
        {
            TargetIP = ip;
            snmpV1ReadName = "";
            snmpV3ReadName = "";
            snmpV3AuthPwd = "";
            snmpV3PrivPwd = "";
            snmpVersion = "";
            snmpV3AuthenticationDigests = "";
            snmpV3PrivacyProtocols = "";

            // FileMode.Open throws when passAgent.xml is absent from the application base
            // directory, so the constructor fails and no instance is created.
            string fileName = System.AppDomain.CurrentDomain.BaseDirectory + @"passAgent.xml";
            using FileStream fs = new FileStream(fileName, FileMode.Open);

            Encoding encode = Encoding.Default;

            XmlParserContext context = new XmlParserContext(null, null, null, XmlSpace.Default, encode);
            XmlTextReader xtr = new XmlTextReader(fs, XmlNodeType.Element, context);
            // With no resolver, external resources referenced by the XML document are not fetched
            // while reading.
            xtr.XmlResolver = null;

            String strElementName = string.Empty;

            // Each text node is assigned to the most recently opened element. Document nesting
            // does not matter, only which element name came last.
            while (xtr.Read())
            {
                switch (xtr.NodeType)
                {
                    case XmlNodeType.Element:
                        {
                            // The remembered name is not cleared at EndElement, so text that
                            // follows a closing tag is still credited to that element.
                            strElementName = xtr.Name;
                        }
                        break;
                    case XmlNodeType.Text:
                        {
                            // If an element appears more than once, the last value wins. An empty
                            // element produces no Text node, so its field stays "" and picks up
                            // the default below.
                            if (strElementName.Equals("snmpVersion"))
                            {
                                snmpVersion = xtr.Value.ToString();
                            }
                            if (strElementName.Equals("snmpV3ReadName"))
                            {
                                snmpV3ReadName = xtr.Value.ToString();
                            }
                            if (strElementName.Equals("snmpV3AuthPwd"))
                            {
                                snmpV3AuthPwd = xtr.Value.ToString();
                            }
                            if (strElementName.Equals("snmpV3PrivPwd"))
                            {
                                snmpV3PrivPwd = xtr.Value.ToString();
                            }
                            if (strElementName.Equals("snmpV3AuthenticationDigests"))
                            {
                                snmpV3AuthenticationDigests = xtr.Value.ToString();
                            }
                            if (strElementName.Equals("snmpV3PrivacyProtocols"))
                            {
                                snmpV3PrivacyProtocols = xtr.Value.ToString();
                            }
                            if (strElementName.Equals("snmpV1ReadName"))
                            {
                                snmpV1ReadName = xtr.Value.ToString();
                            }
                        }
                        break;
                    case XmlNodeType.Attribute:
                        break;
                    case XmlNodeType.EndElement:
                        break;
                }
            }

            // Only "v3", in any letter case, selects the V3 path in CallSnmpOid. "V1", "V2c" or
            // any other value goes through the V1 calls.
            if (snmpVersion.Length < 1)
            {
                snmpVersion = "V1";
            }
            if (snmpV1ReadName.Length < 1)
            {
                snmpV1ReadName = "public"; // public
            }
            if (snmpV3ReadName.Length < 1)
            {
                snmpV3ReadName = "cylarel";
            }
            if (snmpV3AuthPwd.Length < 1)
            {
                snmpV3AuthPwd = "<SNMP_V3_AUTH_PASSWORD>";
            }
            if (snmpV3PrivPwd.Length < 1)
            {
                snmpV3PrivPwd = "<SNMP_V3_PRIV_PASSWORD>";
            }

            if (snmpV3AuthenticationDigests.Length < 1)
            {
                snmpV3AuthenticationDigests = "MD5"; // MD5
            }

            if (snmpV3PrivacyProtocols.Length < 1)
            {
                snmpV3PrivacyProtocols = "DES"; // DES
            }

            fs.Close();
        }

        /// <summary>
        /// Evaluates an expression of OIDs and operators separated by ':'. Returns true only when a
        /// non-empty value ends up in GetSNMPValue. For example,
        /// "1.3.6.1.2.1.43.11.1.1.9.1:/:1.3.6.1.2.1.43.11.1.1.8.1" fetches the current level, then
        /// stores current*100/max. Any exception, including a null oid, returns false.
        /// </summary>
        public bool CallSnmpOid(string oid)
        {
            try
            {
                if (oid.Length == 0)
                {
                    return false;
                }

                string[] oids = oid.Split(OID_TOKEN);
                string operation = "";
                string getValue = "";
                StringUtil stringUtil = new StringUtil();
                // Cleared so that a value from an earlier call never carries into this one.
                GetSNMPValue = "";

                foreach (var o in oids)
                {
                    // Only tokens that start with "1.3" are queried. An OID written with a leading
                    // dot is treated as an operator token instead.
                    if (o.StartsWith("1.3"))
                    {
                        if (snmpVersion.ToLower() == "v3")
                        {
                            getValue = CallSnmpV3(o);
                        }
                        else
                        {
                            getValue = CallSnmp(o);
                        }
                    }
                    else
                    {
                        // "|" is a fallback. When the expression so far has already produced a
                        // value, the rest is never queried. For "A:|:B", B is asked for only when
                        // A gave nothing.
                        if (o.Equals(OID_OR) && !GetSNMPValue.Equals(""))
                        {
                            break;
                        }

                        // The operator stays in effect for every following OID until the next
                        // operator token. So "A:+:B:C" adds both B and C to A.
                        operation = o;
                        // Cleared so the previous OID's value is not applied a second time under
                        // the new operator.
                        getValue = ""; // 초기화
                    }

                    // An OID that returns nothing leaves the running value unchanged. A missing
                    // term is skipped, not counted as zero.
                    if (!getValue.Equals(""))
                    {
                        if (operation.Equals(OID_PLUS))
                        {
                            GetSNMPValue = stringUtil.intToString(stringUtil.stringToInt32(GetSNMPValue) + stringUtil.stringToInt32(getValue));
                        }
                        else if (operation.Equals(OID_MINUS))
                        {
                            GetSNMPValue = stringUtil.intToString(stringUtil.stringToInt32(GetSNMPValue) - stringUtil.stringToInt32(getValue));
                        }
                        else if (operation.Equals(OID_OVER))
                        {
                            // Gives a percentage using integer division. For example, 3000 current
                            // and 12000 max gives 3000*100/12000 = 25. A divisor that converts to
                            // 0 throws DivideByZeroException, which the outer catch turns into
                            // false.
                            GetSNMPValue = stringUtil.intToString((stringUtil.stringToInt32(GetSNMPValue) * 100) / stringUtil.stringToInt32(getValue));
                        }
                        else if (operation.Equals(OID_OR))
                        {
                            GetSNMPValue = getValue;
                        }
                        else
                        {
                            // Before any operator, each OID value overwrites the previous one.
                            // With several OIDs in a row, the last non-empty value wins.
                            GetSNMPValue = getValue;
                        }
                    }
                }

                // Covers an expression where every OID failed or returned empty.
                if (GetSNMPValue.Equals(""))
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sends a single SNMPv1 Get using the community name. Returns "" for no reply, an error or
        /// an exception.
        /// </summary>
        private string CallSnmp(string oid)
        {
            OctetString community = new OctetString(snmpV1ReadName);
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(TargetIP);
            // UDP port 161, 2000 ms timeout and 1 retry. These objects are built outside the try
            // block, so exceptions thrown here reach CallSnmpOid's catch.
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            Pdu pdu = new Pdu(PduType.Get);

            pdu.VbList.Add(oid);
            string rtnValue = "";


            try
            {

                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);
                if (result != null)
                {
                    // If result is null then agent didn't reply or we couldn't parse the reply.
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        // SNMPv1 reports a missing object through ErrorStatus, so this retries
                        // with GetNext on the parent OID and the last arc as index. For example,
                        // "1.3.6.1.2.1.43.11.1.1.8.1" becomes GetNext("1.3.6.1.2.1.43.11.1.1.8",
                        // "1").
                        rtnValue = "";

                        // NoSuchOjbect 처리
                        rtnValue = CallSnmpNext(oid.Substring(0, oid.LastIndexOf('.')), oid.Substring(oid.LastIndexOf('.') + 1));

                    }
                    else
                    {
                        // NoSuchOjbect & instance 처리
                        rtnValue = result.Pdu.VbList[0].Value.ToString();

                        // A value whose text is a single NUL character is treated as empty, so
                        // CallSnmpOid counts it as missing.
                        if (rtnValue == "\0") // NULL 일경우 처리
                        {
                            rtnValue = "";
                        }

                        if (rtnValue == null)
                        {
                            rtnValue = CallSnmpNext(oid.Substring(0, oid.LastIndexOf('.')));
                        }
                    }
                }
                else
                {
                    rtnValue = "";
                }
            }
            catch
            {
                rtnValue = "";
            }
            finally
            {
                // The target is closed on every path, including after an exception.
                target.Close();
            }

            return rtnValue;
        }

        /// <summary>
        /// Sends a single SNMPv3 Get using the configured user, digest and privacy protocol.
        /// Returns "" when discovery, the request or parsing fails.
        /// </summary>
        private string CallSnmpV3(string oid)
        {
            string rtnValue = "";

            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            SecureAgentParameters param = new SecureAgentParameters();

            // Discovery has to run first to learn the agent's engine values. Without them an
            // authenticated request cannot be built, so the call gives up with "".
            if (!target.Discovery(param))
            {
                Console.WriteLine("Discovery failed. Unable to continue...");
                target.Close();
                return "";
            }

            Pdu pdu1 = new Pdu();
            pdu1.Type = PduType.Get;
            pdu1.VbList.Add(oid);

            AuthenticationDigests authenticationDigests;
            PrivacyProtocols privacyProtocols;

            // Matching is case-insensitive. An unrecognized digest name becomes None, and an
            // unrecognized privacy name also becomes None.
            if (snmpV3AuthenticationDigests.ToLower() == "md5")
            {
                authenticationDigests = AuthenticationDigests.MD5;
            }
            else if (snmpV3AuthenticationDigests.ToLower() == "sha1")
            {
                authenticationDigests = AuthenticationDigests.SHA1;
            }
            else
            {
                authenticationDigests = AuthenticationDigests.None;
            }

            if (snmpV3PrivacyProtocols.ToLower() == "des")
            {
                privacyProtocols = PrivacyProtocols.DES;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes128")
            {
                privacyProtocols = PrivacyProtocols.AES128;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes192")
            {
                privacyProtocols = PrivacyProtocols.AES192;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes256")
            {
                privacyProtocols = PrivacyProtocols.AES256;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "tripledes")
            {
                privacyProtocols = PrivacyProtocols.TripleDES;
            }
            else
            {
                privacyProtocols = PrivacyProtocols.None;
            }

            // Credentials go onto the same parameters object that discovery filled, so the
            // discovered engine values are sent along with them.
            param.authPriv(snmpV3ReadName, authenticationDigests, snmpV3AuthPwd, privacyProtocols, snmpV3PrivPwd);

            try
            {
                SnmpV3Packet result;

                // A thrown request is treated the same as no reply, and the method returns "".
                try
                {
                    result = (SnmpV3Packet)target.Request(pdu1, param);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: {0}", ex.Message);
                    result = null;
                }

                if (result != null)
                {
                    // If result is null then agent didn't reply or we couldn't parse the reply.
                    if (result.ScopedPdu.ErrorStatus != 0)
                    {
                        // An error status takes the same GetNext fallback as the V1 path: parent
                        // OID, with the last arc as index.
                        rtnValue = "";
                        Console.WriteLine("SNMPError: {0} ({1}): {2}", SnmpError.ErrorMessage(result.ScopedPdu.ErrorStatus), result.ScopedPdu.ErrorStatus, result.ScopedPdu.ErrorIndex);
                        // NoSuchOjbect 처리
                        rtnValue = CallSnmpNextV3(oid.Substring(0, oid.LastIndexOf('.')), oid.Substring(oid.LastIndexOf('.') + 1));
                    }
                    else
                    {
                        rtnValue = result.Pdu.VbList[0].Value.ToString();

                        if (rtnValue == "\0") // NULL 일경우 처리
                        {
                            rtnValue = "";
                        }

                        // SNMPv3 reports a missing instance as a value with ErrorStatus 0, not as
                        // an error status. That value is detected by its text containing "snmp",
                        // "no", "such" and "instance" in any order and case. Text for noSuchObject
                        // lacks "instance" and is returned as it is.
                        if (rtnValue.ToLower().IndexOf("snmp") != -1 && rtnValue.ToLower().IndexOf("no") != -1 && rtnValue.ToLower().IndexOf("such") != -1 && rtnValue.ToLower().IndexOf("instance") != -1)
                        {
                            rtnValue = CallSnmpNextV3(oid.Substring(0, oid.LastIndexOf('.')));
                        }

                        // NoSuchOjbect & instance 처리
                        if (rtnValue == null)
                        {
                            rtnValue = CallSnmpNextV3(oid.Substring(0, oid.LastIndexOf('.')));
                        }
                    }
                }

                target.Close();
            }
            catch (Exception)
            {

            }
            finally
            {
                target.Close();
            }
            return rtnValue;
        }

        /// <summary>
        /// NextValue process
        /// </summary>
        /// <param name="oid"></param>
        /// <returns></returns>

        private string CallSnmpNextV3(string oid)
        {
            // GetNext on the given OID without an index. Returns the first value the agent holds
            // after that OID.
            string rtnValue = "";

            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            SecureAgentParameters param = new SecureAgentParameters();

            if (!target.Discovery(param))
            {
                Console.WriteLine("Discovery failed. Unable to continue...");
                target.Close();
                return "";
            }

            Pdu pdu1 = new Pdu();
            // GetNext returns the next OID in lexical order, usually the first instance under the
            // given OID. The returned OID is not checked to lie under the request, so an empty
            // subtree yields the value of whatever object follows it.
            pdu1.Type = PduType.GetNext;
            pdu1.VbList.Add(oid);

            AuthenticationDigests authenticationDigests;
            PrivacyProtocols privacyProtocols;

            if (snmpV3AuthenticationDigests.ToLower() == "md5")
            {
                authenticationDigests = AuthenticationDigests.MD5;
            }
            else if (snmpV3AuthenticationDigests.ToLower() == "sha1")
            {
                authenticationDigests = AuthenticationDigests.SHA1;
            }
            else
            {
                authenticationDigests = AuthenticationDigests.None;
            }

            if (snmpV3PrivacyProtocols.ToLower() == "des")
            {
                privacyProtocols = PrivacyProtocols.DES;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes128")
            {
                privacyProtocols = PrivacyProtocols.AES128;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes192")
            {
                privacyProtocols = PrivacyProtocols.AES192;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes256")
            {
                privacyProtocols = PrivacyProtocols.AES256;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "tripledes")
            {
                privacyProtocols = PrivacyProtocols.TripleDES;
            }
            else
            {
                privacyProtocols = PrivacyProtocols.None;
            }

            param.authPriv(snmpV3ReadName, authenticationDigests, snmpV3AuthPwd, privacyProtocols, snmpV3PrivPwd);

            try
            {
                SnmpV3Packet result;

                try
                {
                    result = (SnmpV3Packet)target.Request(pdu1, param);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: {0}", ex.Message);
                    result = null;
                }

                if (result != null)
                {
                    // If result is null then agent didn't reply or we couldn't parse the reply.
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        rtnValue = "";
                    }
                    else
                    {
                        try
                        {
                            rtnValue = result.Pdu.VbList[0].Value.ToString();
                        }
                        catch (Exception)
                        {
                            rtnValue = result.Pdu.VbList[0].Value.ToString();
                        }
                    }
                }
                else
                {
                    rtnValue = "";
                }
            }
            catch
            {
                rtnValue = "";
            }
            finally
            {
                target.Close();
            }
            return rtnValue;
        }

        /// <summary>
        /// OID를 Walk당하여 NextValue 값을 가져옴 
        /// </summary>
        /// <param name="oid"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private string CallSnmpNextV3(string oid, string index)
        {
            // Same as the single-argument overload, but tries to pick the varbind at position
            // index in the reply.
            string rtnValue = "";

            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            SecureAgentParameters param = new SecureAgentParameters();

            if (!target.Discovery(param))
            {
                Console.WriteLine("Discovery failed. Unable to continue...");
                target.Close();
                return "";
            }

            Pdu pdu1 = new Pdu();
            pdu1.Type = PduType.GetNext;
            // Set Vb Request Objects with OIDs you are requesting.
            // These OIDs are the exact same as with SNMPv1 and v2c.
            pdu1.VbList.Add(oid);

            AuthenticationDigests authenticationDigests;
            PrivacyProtocols privacyProtocols;

            if (snmpV3AuthenticationDigests.ToLower() == "md5")
            {
                authenticationDigests = AuthenticationDigests.MD5;
            }
            else if (snmpV3AuthenticationDigests.ToLower() == "sha1")
            {
                authenticationDigests = AuthenticationDigests.SHA1;
            }
            else
            {
                authenticationDigests = AuthenticationDigests.None;
            }

            if (snmpV3PrivacyProtocols.ToLower() == "des")
            {
                privacyProtocols = PrivacyProtocols.DES;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes128")
            {
                privacyProtocols = PrivacyProtocols.AES128;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes192")
            {
                privacyProtocols = PrivacyProtocols.AES192;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes256")
            {
                privacyProtocols = PrivacyProtocols.AES256;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "tripledes")
            {
                privacyProtocols = PrivacyProtocols.TripleDES;
            }
            else
            {
                privacyProtocols = PrivacyProtocols.None;
            }

            param.authPriv(snmpV3ReadName, authenticationDigests, snmpV3AuthPwd, privacyProtocols, snmpV3PrivPwd);

            try
            {
                SnmpV3Packet result;

                try
                {
                    result = (SnmpV3Packet)target.Request(pdu1, param);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error: {0}", ex.Message);
                    result = null;
                }

                if (result != null)
                {
                    // If result is null then agent didn't reply or we couldn't parse the reply.
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        rtnValue = "";
                    }
                    else
                    {
                        try
                        {
                            // Only one OID is requested, so the reply normally holds one varbind
                            // and only index 0 is in range. Any other index, or a non-numeric one
                            // that makes Convert.ToInt32 throw, falls back to entry 0.
                            rtnValue = result.Pdu.VbList[Convert.ToInt32(index)].Value.ToString();
                        }
                        catch (Exception)
                        {
                            rtnValue = result.Pdu.VbList[0].Value.ToString();
                        }
                    }
                }
                else
                {
                    rtnValue = "";
                }
            }
            catch
            {
                rtnValue = "";
            }
            finally
            {
                target.Close();
            }
            return rtnValue;
        }

        /// <summary>
        /// SNMPv1 GetNext on the given OID. Returns "" on error status, no reply or exception.
        /// </summary>
        private string CallSnmpNext(string oid)
        {
            OctetString community = new OctetString(snmpV1ReadName);
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            Pdu pdu1 = new Pdu(PduType.GetNext);

            // Set Vb Request Objects with OIDs you are requesting.
            // These OIDs are the exact same as with SNMPv1 and v2c.
            pdu1.VbList.Add(oid);
            string rtnValue = "";

            try
            {
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu1, param);
                if (result != null)
                {
                    // If result is null then agent didn't reply or we couldn't parse the reply.
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        rtnValue = "";
                    }
                    else
                    {
                        try
                        {
                            rtnValue = result.Pdu.VbList[0].Value.ToString();
                        }
                        catch (Exception)
                        {
                            rtnValue = result.Pdu.VbList[0].Value.ToString();
                        }
                    }
                }
                else
                {
                    rtnValue = "";
                }
            }
            catch
            {
                rtnValue = "";
            }
            finally
            {
                target.Close();
            }

            return rtnValue;
        }

        private string CallSnmpNext(string oid, string index)
        {
            OctetString community = new OctetString(snmpV1ReadName);
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            Pdu pdu1 = new Pdu(PduType.GetNext);

            // Set Vb Request Objects with OIDs you are requesting.
            // These OIDs are the exact same as with SNMPv1 and v2c.
            pdu1.VbList.Add(oid);
            string rtnValue = "";

            try
            {
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu1, param);
                if (result != null)
                {
                    // If result is null then agent didn't reply or we couldn't parse the reply.
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        rtnValue = "";
                    }
                    else
                    {
                        try
                        {
                            // The single requested OID means only index 0 is normally in range.
                            // Other or non-numeric indexes fall back to entry 0. An empty varbind
                            // list makes the fallback throw too, and the outer catch returns "".
                            rtnValue = result.Pdu.VbList[Convert.ToInt32(index)].Value.ToString();
                        }
                        catch (Exception)
                        {
                            rtnValue = result.Pdu.VbList[0].Value.ToString();
                        }
                    }
                }
                else
                {
                    rtnValue = "";
                }
            }
            catch
            {
                rtnValue = "";
            }
            finally
            {
                target.Close();
            }

            return rtnValue;
        }

        /// <summary>
        /// OID를 Walk 하여 Toner ([Black][Yellow][Magenta][Cyan]) 값을 가져옴 
        /// </summary>
        /// <param name="oid"></param>
        /// <returns></returns>
        public Dictionary<string, string> SnmpWalkForToner(string oid)
        {
            // Simple SNMPv1/2c request
            OctetString community = new OctetString(snmpV1ReadName);
            // Walks the subtree under oid with SNMPv1 GetNext, one OID per round trip. Returns a
            // map from the lowercased value text to its OID, for example "black" to the OID that
            // reported "Black". Never returns null.
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);

            // Pdu class used for all requests
            Oid rootOid = new Oid(oid);
            // The cloned start lets lastOid advance while rootOid stays fixed for the IsRootOf
            // subtree test.
            Oid lastOid = (Oid)rootOid.Clone();
            Pdu pdu = new Pdu(PduType.GetNext);
            Dictionary<string, string> rtnValue = new Dictionary<string, string>();

            // The walk stops when a returned OID leaves the subtree, when the agent reports an
            // error status, or when no reply arrives.
            while (lastOid != null)
            {
                // When Pdu class is first constructed, RequestId is set to 0 and during SendV1 it is
                // assigned a random value.  Incrementing it by one wil cause overflow exception
                // So we need to reset it to 1 and let it start from there.

                if (pdu.RequestId != 0)
                {
                    pdu.RequestId += 1;
                }

                // Clear Vbs from the previous request
                pdu.VbList.Clear();

                // Set Vb with the OID
                pdu.VbList.Add(lastOid);

                // Make SNMP request
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);

                // If result is null then agent didn't reply or we couldn't parse the reply.
                if (result != null)
                {
                    // ErrorStatus other then 0 is an error returned by 
                    // the Agent - see SnmpConstants for error definitions
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        // agent reported an error with the request
                        Console.WriteLine("Error in SNMP reply. Error {0} index {1}", result.Pdu.ErrorStatus, result.Pdu.ErrorIndex);
                        lastOid = null;
                        break;
                    }
                    else
                    {
                        foreach (Vb v in result.Pdu.VbList)
                        {
                            // Check that retrieved Oid is "child" of the root OID
                            if (rootOid.IsRootOf(v.Oid))
                            {
                                // TryAdd keeps the first OID seen for a given value text. Later
                                // entries with the same text are dropped, not overwritten.
                                rtnValue.TryAdd(v.Value.ToString().ToLower(), v.Oid.ToString());
                                lastOid = v.Oid;
                            }
                            else
                            {
                                // we have reached the end of the requested
                                // MIB tree. Set lastOid to null and exit loop
                                lastOid = null;
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("No response received from SNMP agent.");
                    lastOid = null;
                }
            }
            // Nothing in the walk catches exceptions, so any exception thrown by Request reaches
            // the caller.
            target.Close();

            return rtnValue;
        }

        /// <summary>
        /// SNMPv3 form of SnmpWalkForToner. Returns null when discovery fails and an empty or
        /// filled map otherwise, so callers have to handle both cases.
        /// </summary>
        public Dictionary<string, string> SnmpWalkForTonerV3(string oid)
        {
            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            SecureAgentParameters param = new SecureAgentParameters();

            if (!target.Discovery(param))
            {
                Console.WriteLine("Discovery failed. Unable to continue...");
                target.Close();
                return null;
            }
            // Pdu class used for all requests
            Oid rootOid = new Oid(oid);
            Oid lastOid = (Oid)rootOid.Clone();
            Pdu pdu = new Pdu();
            pdu.Type = PduType.GetNext;
            AuthenticationDigests authenticationDigests;
            PrivacyProtocols privacyProtocols;

            if (snmpV3AuthenticationDigests.ToLower() == "md5")
            {
                authenticationDigests = AuthenticationDigests.MD5;
            }
            else if (snmpV3AuthenticationDigests.ToLower() == "sha1")
            {
                authenticationDigests = AuthenticationDigests.SHA1;
            }
            else
            {
                authenticationDigests = AuthenticationDigests.None;
            }

            if (snmpV3PrivacyProtocols.ToLower() == "des")
            {
                privacyProtocols = PrivacyProtocols.DES;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes128")
            {
                privacyProtocols = PrivacyProtocols.AES128;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes192")
            {
                privacyProtocols = PrivacyProtocols.AES192;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes256")
            {
                privacyProtocols = PrivacyProtocols.AES256;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "tripledes")
            {
                privacyProtocols = PrivacyProtocols.TripleDES;
            }
            else
            {
                privacyProtocols = PrivacyProtocols.None;
            }

            param.authPriv(snmpV3ReadName, authenticationDigests, snmpV3AuthPwd, privacyProtocols, snmpV3PrivPwd);

            Dictionary<string, string> rtnValue = new Dictionary<string, string>();

            while (lastOid != null)
            {
                // When Pdu class is first constructed, RequestId is set to 0 and during SendV1 it is
                // assigned a random value.  Incrementing it by one wil cause overflow exception
                // So we need to reset it to 1 and let it start from there.
                if (pdu.RequestId != 0)
                {
                    pdu.RequestId += 1;
                }
                // Clear Vbs from the previous request
                pdu.VbList.Clear();
                // Set Vb with the OID
                pdu.VbList.Add(lastOid);

                // Make SNMP request
                SnmpV3Packet result = (SnmpV3Packet)target.Request(pdu, param);
                // If result is null then agent didn't reply or we couldn't parse the reply.
                if (result != null)
                {
                    // ErrorStatus other then 0 is an error returned by 
                    // the Agent - see SnmpConstants for error definitions
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        // agent reported an error with the request
                        Console.WriteLine("Error in SNMP reply. Error {0} index {1}", result.Pdu.ErrorStatus, result.Pdu.ErrorIndex);
                        lastOid = null;
                        break;
                    }
                    else
                    {
                        foreach (Vb v in result.Pdu.VbList)
                        {
                            // Check that retrieved Oid is "child" of the root OID
                            if (rootOid.IsRootOf(v.Oid))
                            {
                                rtnValue.TryAdd(v.Value.ToString().ToLower(), v.Oid.ToString());
                                lastOid = v.Oid;
                            }
                            else
                            {
                                // we have reached the end of the requested
                                // MIB tree. Set lastOid to null and exit loop
                                lastOid = null;
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("No response received from SNMP agent.");
                    lastOid = null;
                }
            }

            target.Close();

            return rtnValue;
        }



        /// <summary>
        /// 
        /// OID를 Walk 하여 Alert Message 값을 가져옴.
        /// 
        /// </summary>
        /// <param name="oid"></param>
        /// <returns></returns>
        public string SnmpWalkForAlertMsg(string oid)
        {
            // Walks the alert subtree with SNMPv1 and joins each entry's text with "\n". Returns
            // "" when nothing lies under oid.
            StringBuilder Output = new StringBuilder();
            int count = 0;

            // Simple SNMPv1/2c request

            OctetString community = new OctetString(snmpV1ReadName);
            AgentParameters param = new AgentParameters(community);
            param.Version = SnmpVersion.Ver1;
            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);

            // Pdu class used for all requests
            Oid rootOid = new Oid(oid);
            Oid lastOid = (Oid)rootOid.Clone();
            Pdu pdu = new Pdu(PduType.GetNext);

            while (lastOid != null)
            {
                // When Pdu class is first constructed, RequestId is set to 0 and during SendV1 it is
                // assigned a random value.  Incrementing it by one wil cause overflow exception
                // So we need to reset it to 1 and let it start from there.

                if (pdu.RequestId != 0)
                {
                    pdu.RequestId += 1;
                }
                // Clear Vbs from the previous request
                pdu.VbList.Clear();
                // Set Vb with the OID
                pdu.VbList.Add(lastOid);

                // Make SNMP request
                SnmpV1Packet result = (SnmpV1Packet)target.Request(pdu, param);

                if (result != null)
                {
                    // If result is null then agent didn't reply or we couldn't parse the reply.
                    // ErrorStatus other then 0 is an error returned by 
                    // the Agent - see SnmpConstants for error definitions
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        // agent reported an error with the request
                        Console.WriteLine("Error in SNMP reply. Error {0} index {1}", result.Pdu.ErrorStatus, result.Pdu.ErrorIndex);
                        lastOid = null;
                        break;
                    }
                    else
                    {
                        foreach (Vb v in result.Pdu.VbList)
                        {
                            // Check that retrieved Oid is "child" of the root OID
                            if (rootOid.IsRootOf(v.Oid))
                            {
                                // The counter lets the separator go between entries only, so there
                                // is no leading or trailing newline.
                                count = count + 1;
                                
                                if (count > 1)
                                {
                                    Output.Append("\n");
                                }

                                // Hex decode    
                                if (v.Value.ToString().Split(' ').All(s => s.Length == 2 && IsHex(s)))
                                {
                                    // This branch runs only when every space-separated token is
                                    // exactly two hex characters. The bytes are read as UTF-8, so
                                    // "41 42" becomes "AB". A short plain value such as "10" or
                                    // "ab" also matches and is decoded as a byte.
                                    string[] hexValuesSplit = v.Value.ToString().Split(' ');
                                    byte[] buff;
                                    buff = hexValuesSplit.Select(s => byte.Parse(s, System.Globalization.NumberStyles.HexNumber)).ToArray();
                                    Output.Append(Encoding.UTF8.GetString(buff));
                                }
                                else
                                {
                                    // Anything else, including text with a trailing space that
                                    // leaves an empty token, is appended unchanged.
                                    Output.Append(v.Value.ToString());
                                }

                                lastOid = v.Oid;
                            }
                            else
                            {
                                // we have reached the end of the requested
                                // MIB tree. Set lastOid to null and exit loop
                                lastOid = null;
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("No response received from SNMP agent.");
                    lastOid = null;
                }
            }

            target.Close();

            return Output.ToString();
        }

        /// <summary>
        /// SNMPv3 form of SnmpWalkForAlertMsg. On discovery failure it returns "" rather than null,
        /// unlike SnmpWalkForTonerV3.
        /// </summary>
        public string SnmpWalkForAlertMsgV3(string oid)
        {
            StringBuilder Output = new StringBuilder();
            int count = 0;

            IpAddress agent = new IpAddress(TargetIP);
            UdpTarget target = new UdpTarget((IPAddress)agent, 161, 2000, 1);
            SecureAgentParameters param = new SecureAgentParameters();

            if (!target.Discovery(param))
            {
                Console.WriteLine("Discovery failed. Unable to continue...");
                target.Close();
                return "";
            }

            // Pdu class used for all requests
            Oid rootOid = new Oid(oid);
            Oid lastOid = (Oid)rootOid.Clone();
            Pdu pdu = new Pdu();
            pdu.Type = PduType.GetNext;
            AuthenticationDigests authenticationDigests;
            PrivacyProtocols privacyProtocols;

            if (snmpV3AuthenticationDigests.ToLower() == "md5")
            {
                authenticationDigests = AuthenticationDigests.MD5;
            }
            else if (snmpV3AuthenticationDigests.ToLower() == "sha1")
            {
                authenticationDigests = AuthenticationDigests.SHA1;
            }
            else
            {
                authenticationDigests = AuthenticationDigests.None;
            }

            if (snmpV3PrivacyProtocols.ToLower() == "des")
            {
                privacyProtocols = PrivacyProtocols.DES;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes128")
            {
                privacyProtocols = PrivacyProtocols.AES128;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes192")
            {
                privacyProtocols = PrivacyProtocols.AES192;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "aes256")
            {
                privacyProtocols = PrivacyProtocols.AES256;
            }
            else if (snmpV3PrivacyProtocols.ToLower() == "tripledes")
            {
                privacyProtocols = PrivacyProtocols.TripleDES;
            }
            else
            {
                privacyProtocols = PrivacyProtocols.None;
            }

            param.authPriv(snmpV3ReadName, authenticationDigests, snmpV3AuthPwd, privacyProtocols, snmpV3PrivPwd);

            while (lastOid != null)
            {
                // When Pdu class is first constructed, RequestId is set to 0 and during SendV1 it is
                // assigned a random value.  Incrementing it by one wil cause overflow exception
                // So we need to reset it to 1 and let it start from there.

                if (pdu.RequestId != 0)
                {
                    pdu.RequestId += 1;
                }
                // Clear Vbs from the previous request
                pdu.VbList.Clear();
                // Set Vb with the OID
                pdu.VbList.Add(lastOid);

                // Make SNMP request
                SnmpV3Packet result = (SnmpV3Packet)target.Request(pdu, param);

                if (result != null)
                {
                    // If result is null then agent didn't reply or we couldn't parse the reply.
                    // ErrorStatus other then 0 is an error returned by 
                    // the Agent - see SnmpConstants for error definitions
                    if (result.Pdu.ErrorStatus != 0)
                    {
                        // agent reported an error with the request
                        Console.WriteLine("Error in SNMP reply. Error {0} index {1}", result.Pdu.ErrorStatus, result.Pdu.ErrorIndex);
                        lastOid = null;
                        break;
                    }
                    else
                    {
                        foreach (Vb v in result.Pdu.VbList)
                        {
                            // Check that retrieved Oid is "child" of the root OID
                            if (rootOid.IsRootOf(v.Oid))
                            {
                                count = count + 1;

                                if (count > 1)
                                {
                                    Output.Append("\n");
                                }

                                // Hex decode    
                                if (v.Value.ToString().Split(' ').All(s => s.Length == 2 && IsHex(s)))
                                {
                                    string[] hexValuesSplit = v.Value.ToString().Split(' ');
                                    byte[] buff;
                                    buff = hexValuesSplit.Select(s => byte.Parse(s, System.Globalization.NumberStyles.HexNumber)).ToArray();
                                    Output.Append(Encoding.UTF8.GetString(buff));
                                }
                                else
                                {
                                    Output.Append(v.Value.ToString());
                                }

                                lastOid = v.Oid;
                            }
                            else
                            {
                                // we have reached the end of the requested
                                // MIB tree. Set lastOid to null and exit loop
                                lastOid = null;
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("No response received from SNMP agent.");
                    lastOid = null;
                }
            }

            target.Close();

            return Output.ToString();
        }



        /// <summary>
        /// True when every character is a hex digit or '\n'. An empty string also returns true,
        /// which the caller's length-2 check keeps out.
        /// </summary>
        public static bool IsHex(string text)
        {
            return text.All("0123456789abcdefABCDEF\n".Contains);
        }
    }

}
