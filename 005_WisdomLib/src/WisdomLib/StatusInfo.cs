/*
 * Holds the numeric status codes for device states and converts a text alert message into printer
 * state flags. The values are public instance fields, not constants. Each StatusInfo therefore
 * carries its own copy, and changing one alters what KmAlertMsgToState returns on that instance.
 * Most SS_ values and the ST_PRT_ values from 2 upward are distinct powers of two that can be
 * combined with OR. The KM_SGFS_, KM_SGS_ and ST_DEV_ groups, and ST_PRT_OTHER through
 * ST_PRT_WARMUP, are plain enumerated numbers.
 */
using System;
using System.Linq;

namespace WisdomLib
{
    public class StatusInfo
    {
        /// <summary>
        /// Left at the default 0, so the ready state has no bits set. The copy, scan and fax READY
        /// fields are also 0.
        /// </summary>
        public long SS_PRT_READY;
        public long SS_PRT_ALERT_TONER_LOW = 2;
        public long SS_PRT_ALERT_WARMUP = 8;
        public long SS_PRT_ERROR_PLOTTER_COVER_OPEN = 64;
        public long SS_PRT_ERROR_PAPER_END = 128;
        public long SS_PRT_ERROR_TONER_END = 1024;

        public long SS_COPY_READY;
        /// <summary>
        /// 4095 is the OR of every copy flag from 1 through 2048, so masking with it keeps all copy
        /// alert and error bits.
        /// </summary>
        public long SS_COPY_ABNORMAL = 4095;
        public long SS_COPY_ALERT_OTHER = 1;
        public long SS_COPY_ALERT_TONER_LOW = 2;
        public long SS_COPY_ALERT_OCCUPIED = 4;
        public long SS_COPY_ALERT_WARMUP = 8;
        public long SS_COPY_ERROR_OTHER = 16;
        public long SS_COPY_ERROR_SCANNER_COVER_OPEN = 32;
        public long SS_COPY_ERROR_PLOTTER_COVER_OPEN = 64;
        public long SS_COPY_ERROR_PAPER_END = 128;
        public long SS_COPY_ERROR_SCANNER_PAPAR_JAM = 256;
        public long SS_COPY_ERROR_PLOTTER_PAPER_JAM = 512;
        public long SS_COPY_ERROR_TONER_END = 1024;
        public long SS_COPY_SERVICE_MAN_CALL = 2048;

        public long SS_SCAN_READY;
        /// <summary>
        /// 1023 is the OR of the scan flags 1 through 512.
        /// </summary>
        public long SS_SCAN_ABNORMAL = 1023;
        public long SS_SCAN_ERROR_PAPER_ON_CONTACT_GLASS = 1;
        public long SS_SCAN_ERROR_ADF_LIFT_UP = 2;
        public long SS_SCAN_ERROR_ADF_JAM = 4;
        public long SS_SCAN_ERROR_ADF_COVER_OPEN = 8;
        public long SS_SCAN_ERROR_OTHER = 16;
        public long SS_SCAN_ERROR_USER_MAINTENANCE = 32;
        public long SS_SCAN_SERVICE_MAN_CALL = 64;
        public long SS_SCAN_POWER_OFF = 128;
        public long SS_SCAN_ALERT_OCCUPIED = 256;
        public long SS_SCAN_ALERT_OTHER = 512;

        public long SS_FAX_READY;
        /// <summary>
        /// 16383 is the OR of the fax flags 1 through 8192.
        /// </summary>
        public long SS_FAX_ABNORMAL = 16383;
        public long SS_FAX_ALERT_OTHER = 1;
        public long SS_FAX_ALERT_TONER_LOW = 2;
        public long SS_FAX_ALERT_OCCUPIED = 4;
        public long SS_FAX_ALERT_WARMUP = 8;
        public long SS_FAX_ERROR_OTHER = 16;
        public long SS_FAX_ERROR_SCANNER_COVER_OPEN = 32;
        public long SS_FAX_ERROR_PLOTTER_COVER_OPEN = 64;
        public long SS_FAX_ERROR_PAPER_END = 128;
        public long SS_FAX_ERROR_SCANNER_PAPAR_JAM = 256;
        public long SS_FAX_ERROR_PLOTTER_PAPER_JAM = 512;
        public long SS_FAX_ERROR_TONER_END = 1024;
        public long SS_FAX_ERROR_FAX_COMMUNICATION = 2048;
        public long SS_FAX_ERROR_MAINTENANCE = 4096;
        public long SS_FAX_SERVICE_MAN_CALL = 8192;

        public long KM_SGFS_FATAL = 3;
        public long KM_SGFS_ERROR = 4;
        public long KM_SGFS_WARNING = 5;
        public long KM_SGFS_NOT_READY = 7;
        public long KM_SGFS_READY = 9;
        public long KM_SGFS_PROCESSING = 10;
        public long KM_SGFS_PRINTING = 11;
        public long KM_SGFS_SCANNING = 12;
        public long KM_SGFS_COPYING = 13;
        public long KM_SGFS_RECEIVING = 14;
        public long KM_SGFS_SENDING = 15;
        public long KM_SGFS_PAUSE = 16;

        public long KM_SGS_FATAL_ERROR = 1;
        public long KM_SGS_ERROR = 2;
        public long KM_SGS_WARNING = 3;
        public long KM_SGS_SCANNING = 4;
        public long KM_SGS_READY = 6;

        /// <summary>
        /// All three lie above the highest copy, scan and fax flag (8192), so they can be ORed with
        /// those flags without overlap.
        /// </summary>
        public long SS_DISCONNECTED = 262144;
        public long SS_OTHER_DEVICE = 131072;
        public long SS_NO_SUPPORT = 65536;

        public long ST_DEV_UNKNOWN = 1;
        public long ST_DEV_RUNNING = 2;
        public long ST_DEV_WARNING = 3;
        public long ST_DEV_TESTING = 4;
        public long ST_DEV_DOWN = 5;

        public long ST_PRT_OTHER = 1;
        public long ST_PRT_UNKNOWN = 2;
        public long ST_PRT_IDLE = 3;
        public long ST_PRT_PRINTING = 4;
        public long ST_PRT_WARMUP = 5;

        public long ST_PRT_OVERDUE_PREVENT_MAINT = 2;
        public long ST_PRT_INPUT_TRAY_EMPTY = 4;
        public long ST_PRT_OUTPUT_FULL = 8;
        public long ST_PRT_OUTPUT_NEAR_FULL = 16;
        public long ST_PRT_MARKER_SYPPLY_MISSING = 32;
        public long ST_PRT_OUTPUT_TRAY_MISSING = 64;
        public long ST_PRT_INPUT_TRAY_MISSING = 128;
        public long ST_PRT_SVC_REQUESTED = 256;
        public long ST_PRT_OFFLINE = 512;
        public long ST_PRT_JAMMED = 1024;
        public long ST_PRT_DOOR_OPEN = 2048;
        public long ST_PRT_NO_TONER = 4096;
        public long ST_PRT_LOW_TONER = 8192;
        public long ST_PRT_NO_PAPER = 16384;
        public long ST_PRT_LOW_PAPER = 32768;
        public long SS_PRT_SERVICE_MAN_CALL = 65536;

        /// <summary>
        /// Keywords searched for after the message has had its spaces removed and been upper-cased.
        /// </summary>
        private String KM_SERVICE_CALL = "SERVICECALL";
        private String KM_PAPER_JAM = "JAM";
        private String KM_NO_TONER = "TONEREMPTY";
        private String KM_LOW_TONER = "TONERNEAREMPTY";
        private String KM_NO_PAPER = "NOPAPER";
        private String KM_LOW_PAPER = "LOWPAPER";
        private String KM_COVER_OPEN = "COVEROPEN";

        /// <summary>
        /// Maps free-text alert messages to printer state flags by substring search, ORing in the
        /// flag for each keyword found, so several conditions combine. For example, "Paper Jam,
        /// Toner Near Empty" becomes PAPERJAM,TONERNEAREMPTY and sets 1024 and 8192, giving 9216. A
        /// message with no keyword gives SS_PRT_READY, which is 0. A null message throws at
        /// Replace.
        /// </summary>
        public long KmAlertMsgToState(String alertMsg)
        {
            // Removing spaces lets "Toner Empty" match TONEREMPTY. ToUpper uses the current
            // culture.
            alertMsg = alertMsg.Replace(" ", "").ToUpper();
            long status = SS_PRT_READY;
            if (alertMsg.Contains(KM_SERVICE_CALL))
            {
                status |= SS_PRT_SERVICE_MAN_CALL;
            }
            if (alertMsg.Contains(KM_PAPER_JAM))
            {
                status |= ST_PRT_JAMMED;
            }
            if (alertMsg.Contains(KM_NO_TONER))
            {
                status |= ST_PRT_NO_TONER;
            }
            // TONERNEAREMPTY does not contain TONEREMPTY, so a near-empty message sets only the
            // low-toner bit.
            if (alertMsg.Contains(KM_LOW_TONER))
            {
                status |= ST_PRT_LOW_TONER;
            }
            if (alertMsg.Contains(KM_NO_PAPER))
            {
                status |= ST_PRT_NO_PAPER;
            }
            if (alertMsg.Contains(KM_LOW_PAPER))
            {
                status |= ST_PRT_LOW_PAPER;
            }
            if (alertMsg.Contains(KM_COVER_OPEN))
            {
                status |= ST_PRT_DOOR_OPEN;
            }

            return status;
        }
    }
}
