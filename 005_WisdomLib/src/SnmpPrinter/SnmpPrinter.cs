/*
 * Queries one device over SNMP, using the first command-line argument as host when given, and
 * prints the returned value on success.
 */
using System;

namespace SnmpPrinter
{
    class SnmpPrinter
    {
        static void Main(string[] args)
        {
            S_SNMP lsnmp = new S_SNMP(args.Length > 0 ? args[0] : "10.17.1.186");

            //SysnameOid = 1.3.6.1.2.1.25.3.2.1.3.1 (hrDeviceDescr.1)
            if (lsnmp.CallSnmpOid(lsnmp.SysnameOid))
            {
                Console.WriteLine(lsnmp.GetSNMPValue);
            }

        }
    }
    
}
