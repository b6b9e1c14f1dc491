/*
 * Groups enumerations for error, scan, file, paper feed, box and search settings under one static
 * class. Each enum gives its members explicit numbers, and several are byte-backed so that each
 * value fits in one byte.
 */
namespace DalleNo.Model
{
    public static class InfoEnum
    {
        /// <summary>
        /// NO (zero) means no error, and HDD_NOT_INSTALLED is the only error value defined.
        /// </summary>
        public enum ErrorTypes
        {
            NO = 0x00000000,
            HDD_NOT_INSTALLED = 0x00000001
        }

        public enum ScanColorTypes
        {
            BnW = 0x00,
            GrayScale = 0x01,
            FullColor = 0x02,
            ColorMixed = 0x03,
            TWoColor = 0x04,
            MonoColor = 0x05
        }

        /// <summary>
        /// These numbers do not line up with ScanParameterInfo.ScanCompression: JPEG is 0 here but
        /// 129 there, and PPTX has no counterpart there.
        /// </summary>
        public enum FileFormat : byte
        {
            JPEG = 0x00,
            TIF = 0x01,
            PDF = 0x02,
            PPTX = 0x03,
            COMPACT_PDF = 0x04,
            XPS = 0x05,
            COMPACT_XPS = 0x06
        }

        public enum PaperADFSetTypes : byte
        {
            ADF_NOT_SET = 0x30,
            ADF_SET = 0x31,
            BOTH_SET = 0x32,
            ERROR = 0xff
        }

        /// <summary>
        /// The numbering differs from ScanColorTypes: GrayScale is 0x04 here but 0x01 there, so a
        /// value of one type must not be cast into the other.
        /// </summary>
        public enum SaveColorTypes
        {
            BnW = 0x00,
            Original = 0x01,
            GrayScale = 0x04,
            FullColor = 0x05
        }

        public enum BoxTypes : byte
        {
            Public = 0x00, //공개함
            Private = 0x01, //개인함
            Group = 0x02, //그룹함
        }

        public enum Resolutions
        {
            DPI200 = 200,
            DPI300 = 300,
            DPI400 = 400,
            DPI600 = 600
        }

        public enum BoxDeleteOptions : byte
        {
            DO_NOT_DELETE = 0x00,
            FIXED_DATE = 0x01,
            MINUTES = 0x02,
        }

        /// <summary>
        /// MINUTES is 0x01 here but 0x02 in BoxDeleteOptions, so read each value only against its
        /// own enum.
        /// </summary>
        public enum BoxFixedDate : byte
        {
            MINUTES = 0x01,
            _1Day = 0x02,
            _2Days = 0x03,
            _3Days = 0x04,
            _7Days = 0x05,
            _30Days = 0x06
        }

        /// <summary>
        /// The letter groups run from 0x0A to 0x11 in alphabetical order. 0x12 is skipped before
        /// ETC, and NOT_SUPPORT takes 0xFF.
        /// </summary>
        public enum SearchStringGroups : byte
        {
            ABC = 0x0A,
            DEF = 0x0B,
            GHI = 0x0C,
            JKL = 0x0D,
            MNO = 0x0E,
            PQRS = 0x0F,
            TUV = 0x10,
            WXYZ = 0x11,
            ETC = 0x13,
            NOT_SUPPORT = 0xFF
        }
    }
}
