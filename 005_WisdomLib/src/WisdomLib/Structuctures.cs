/*
 * Defines the value types that carry device data: the OidStruct that SqliteUtil.GetOidList fills
 * with one model's OIDs, and result structs for status, toner, counter and basic readings of one
 * device. StatusInfoStruct, TonerInfoStruct and CounterInfoStruct share the same first nine
 * fields. Each of the three has a constructor that takes those nine values and sets its own
 * remaining fields to fixed starting values. Being structs, they are copied on assignment and when
 * passed by value, so filling a copy leaves the caller's instance unchanged.
 */
using System;

namespace WisdomLib
{
    /// <summary>
    /// Has no members of its own beyond the nested structs, which are reached as
    /// Structuctures.OidStruct and so on.
    /// </summary>
    public class Structuctures
    {
        /// <summary>
        /// Holds one device's identity, counter and status for each function, together with the
        /// alert text for each.
        /// </summary>
        public struct StatusInfoStruct
        {
            // searching by IP range
            public String ipAddress;
            // device info
            public String modelName;
            public String manufacturer;
            public String macAddress;
            public String serialNumber;
            public String isColor;
            public long function;
            // printer info
            public long printStatus;
            public int totalCounter;
            // status
            public long copyStatus;
            public long scanStatus;
            public long faxStatus;
            // alert message
            public String printAlertMsg;
            public String copyAlertMsg;
            public String scanAlertMsg;
            public String faxAlertMsg;
            /// <summary>
            /// Starts each status at 65536, the value of StatusInfo.SS_NO_SUPPORT, and each alert
            /// message at an empty string. Building with new StatusInfoStruct() skips this
            /// constructor and leaves those fields 0 and null.
            /// </summary>
            public StatusInfoStruct(String ip, String mn, String mf, String ma,
                String sn, String ic, long ft, long ps, int tc)
            {
                this.ipAddress = ip;
                this.modelName = mn;
                this.manufacturer = mf;
                this.macAddress = ma;
                this.serialNumber = sn;
                this.isColor = ic;
                this.function = ft;
                this.printStatus = ps;
                this.totalCounter = tc;
                this.copyStatus = 65536;
                this.scanStatus = 65536;
                this.faxStatus = 65536;
                this.printAlertMsg = "";
                this.copyAlertMsg = "";
                this.scanAlertMsg = "";
                this.faxAlertMsg = "";
            }
        }


        /// <summary>
        /// Holds one device's identity plus four toner readings stored as ints.
        /// </summary>
        public struct TonerInfoStruct
        {
            // searching by IP range
            public String ipAddress;
            // device info
            public String modelName;
            public String manufacturer;
            public String macAddress;
            public String serialNumber;
            public String isColor;
            public long function;
            // printer info
            public long printStatus;
            public int totalCounter;
            // toner info
            public int tonerBlack;
            public int tonerCyan;
            public int tonerMagenta;
            public int tonerYellow;
            /// <summary>
            /// Starts every toner field at -123 rather than 0, so a reading that is never filled in
            /// stays distinct from a real 0.
            /// </summary>
            public TonerInfoStruct(String ip, String mn, String mf, String ma,
                String sn, String ic, long ft, long ps, int tc)
            {
                this.ipAddress = ip;
                this.modelName = mn;
                this.manufacturer = mf;
                this.macAddress = ma;
                this.serialNumber = sn;
                this.isColor = ic;
                this.function = ft;
                this.printStatus = ps;
                this.totalCounter = tc;
                this.tonerBlack = -123;
                this.tonerCyan = -123;
                this.tonerMagenta = -123;
                this.tonerYellow = -123;
            }
        }


        /// <summary>
        /// Holds one device's identity and page counters for each function. Every counter is an
        /// int, so a value above 2147483647 cannot be stored.
        /// </summary>
        public struct CounterInfoStruct
        {
            // searching by IP range
            public String ipAddress;
            // device info
            public String modelName;
            public String manufacturer;
            public String macAddress;
            public String serialNumber;
            public String isColor;
            public long function;
            // printer info
            public long printStatus;
            public int totalCounter;
            // counter info
            public int colorCounter;
            public int blackCounter;
            public int copyTotalCounter;
            public int copyBlackCounter;
            public int copyFullColorCounter;
            public int copySingleColorCounter;
            public int copyTwinColorCounter;
            public int printTotalCounter;
            public int printBlackCounter;
            public int printFullColorCounter;
            public int printSingleColorCounter;
            public int printTwinColorCounter;
            public int faxTotalCounter;
            public int faxBlackCounter;
            public int faxSingleColorCounter;
            public int scanTotalCounter;
            public int faxSendTotalCounter;
            public int largeCopyBlackCounter;
            public int largeCopyColorCounter;
            public int largePrintBlackCounter;
            public int largePrintColorCounter;
            public int largeScanCounter;
            public int largeBlackCounter;
            public int largeColorCounter;
            public int normalBlackCounter;
            public int normalColorCounter;
            public int duplexCounter;
            public int duplexLargeCounter;
            /// <summary>
            /// Zeroes every counter field. Each field is assigned here, so a field added to the
            /// struct should be set here too.
            /// </summary>
            public CounterInfoStruct(String ip, String mn, String mf, String ma,
                String sn, String ic, long ft, long ps, int tc)
            {
                this.ipAddress = ip;
                this.modelName = mn;
                this.manufacturer = mf;
                this.macAddress = ma;
                this.serialNumber = sn;
                this.isColor = ic;
                this.function = ft;
                this.printStatus = ps;
                this.totalCounter = tc;
                this.colorCounter = 0;
                this.blackCounter = 0;
                this.copyTotalCounter = 0;
                this.copyBlackCounter = 0;
                this.copyFullColorCounter = 0;
                this.copySingleColorCounter = 0;
                this.copyTwinColorCounter = 0;
                this.printTotalCounter = 0;
                this.printBlackCounter = 0;
                this.printFullColorCounter = 0;
                this.printSingleColorCounter = 0;
                this.printTwinColorCounter = 0;
                this.faxTotalCounter = 0;
                this.faxBlackCounter = 0;
                this.faxSingleColorCounter = 0;
                this.scanTotalCounter = 0;
                this.faxSendTotalCounter = 0;
                this.largeCopyBlackCounter = 0;
                this.largeCopyColorCounter = 0;
                this.largePrintBlackCounter = 0;
                this.largePrintColorCounter = 0;
                this.largeScanCounter = 0;
                this.largeBlackCounter = 0;
                this.largeColorCounter = 0;
                this.normalBlackCounter = 0;
                this.normalColorCounter = 0;
                this.duplexCounter = 0;
                this.duplexLargeCounter = 0;
            }
        }


        /// <summary>
        /// Has no constructor, so new BasicInfoStruct() leaves strings null and numbers 0 until the
        /// caller assigns them.
        /// </summary>
        public struct BasicInfoStruct
        {
            // searching by IP range
            public String ipAddress;
            // device info
            public String macAddress;
            public String serialNumber;
            public String isColor;
            public long function;
            // printer info
            public long printStatus;
            public int totalCounter;
        }


        /// <summary>
        /// Holds one model's OID strings as returned by SqliteUtil.GetOidList. It sets the model
        /// fields and the common OIDs, then only the status, toner or counter group named by its
        /// infoType; the other groups stay null.
        /// </summary>
        public struct OidStruct
        {
            // device info
            public String modelName;
            public String modelType;
            /// <summary>
            /// GetOidList upper-cases this value.
            /// </summary>
            public String manufacturer;

            // basic device info
            public String serialNumberOid;
            public String isColorOid;
            public String functionOid;

            // printer info
            public String printStatusOid;
            public String totalCounterOid;

            // device status
            public String copyStatusOid;
            public String scanStatusOid;
            public String faxStatusOid;

            // device alert message
            public String printAlertMsgOid;
            public String copyAlertMsgOid;
            public String scanAlertMsgOid;
            public String faxAlertMsgOid;

            // toner info
            public String tonerBlackOid;
            public String tonerCyanOid;
            public String tonerMagentaOid;
            public String tonerYellowOid;

            // counter info
            public String copyTotalCounterOid;
            public String copyBlackCounterOid;
            public String copyFullColorCounterOid;
            public String copySingleColorCounterOid;
            public String copyTwinColorCounterOid;
            public String printTotalCounterOid;
            public String printBlackCounterOid;
            public String printFullColorCounterOid;
            public String printSingleColorCounterOid;
            public String printTwinColorCounterOid;
            public String faxTotalCounterOid;
            public String faxBlackCounterOid;
            public String faxSingleColorCounterOid;
            public String scanTotalCounterOid;
            public String faxSendTotalCounterOid;
            public String largeCopyBlackCounterOid;
            public String largeCopyColorCounterOid;
            public String largePrintBlackCounterOid;
            public String largePrintColorCounterOid;
            public String largeScanCounterOid;
            public String duplexCounterOid;
            public String duplexLargeCounterOid;
        }
    }
}
