using System;

namespace SnmpPrinter
{
    class SnmpPrinter
    {
        static void Main(string[] args)
        {
            S_SNMP lsnmp = new S_SNMP(args.Length > 0 ? args[0] : "10.17.1.186");

            	//sysNameOid = 1.3.6.1.2.1.1.5.0
            if (lsnmp.CallSnmpOid(lsnmp.SysnameOid))
            {
                string tmpSysName = lsnmp.GetSNMPValue;
                Console.WriteLine(tmpSysName);
            }

        }
    }
    
}
