/*
 * Holds the message texts for device states. Most are multi-line strings whose first line is a
 * short title and whose later lines give instructions. They are public instance fields rather than
 * constants, so each MailMessage has its own copies, and a caller can change them.
 */
using System;

namespace WisdomLib
{
    public class MailMessage
    {
        public String STAT_READY = "Operational\nReady\n";
        public String STAT_SERVICE_CALL = "Call Service Center\nTurn the main switch off, then on.\nIf this message appears again, please call your service center.\n";
        public String STAT_PAPER_JAM = "Paper Misfeed\nOpen the indicated cover, and then remove any jammed paper.\n";
        /// <summary>
        /// Ends with a colon and space, leaving the text open for a list to follow, as
        /// STAT_LOW_TONER does.
        /// </summary>
        public String STAT_NO_PAPER = "Operational\nThe following paper source tray(s) is empty: \n";
        public String STAT_COVER_OPEN = "Cover Open\nClose the indicated cover.\n";
        public String STAT_LIFT_ADF = "Operational\nThe Automatic Document Feeder (ADF) is open.\nClose it.\n";
        public String STAT_NO_TONER = "No Toner\nThe following toner has run out.\n";
        public String STAT_LOW_TONER = "Operational\nThe following toner is low: \n";
        public String STAT_DESC_COUNTER = "Decreased Counter\n";
        public String STAT_DISCONNECTED_DEVICE = "Disconnected Device\n";
        public String STAT_CHANGED_DEVICE = "Changed Device\n";
        public String COVER_BODY = "Main Cover";
        public String COVER_ADF = "ADF Cover";
        public String LINE_FEED = "\n";
    }
}
