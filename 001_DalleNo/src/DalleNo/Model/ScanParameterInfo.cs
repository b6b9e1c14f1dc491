/*
 * Holds the settings for one scan as settable properties: resolution, output type, bit depth,
 * compression, duplex and preview flags, mode and page size. Nested enums give each option its
 * numeric code. Both flags default to false. The enum properties start at numeric 0, which is not
 * a named member of ScanResolution, DataWidth or ScanCompression, so those three need setting.
 */
namespace DalleNo.Model
{
    public class ScanParameterInfo
    {
        public ScanResolution scanResolution { get; set; }
        public OutputDataType outputDataType { get; set; }
        public DataWidth dataWidth { get; set; }
        public ScanCompression scanCompresison { get; set; }
        public bool isDoubleSidedScan { get; set; } = false;
        public bool isPreviewScan { get; set; } = false;
        public ScanMode scanMode { get; set; }
        public ScanPage scanPage { get; set; }

        public enum ScanResolution
        {
            DPI200 = 200,
            DPI300 = 300,
            DPI400 = 400,
            DPI600 = 600
        }

        /// <summary>
        /// Values 0, 4 and 5 equal InfoEnum.SaveColorTypes BnW, GrayScale and FullColor.
        /// </summary>
        public enum OutputDataType
        {
            BNWThresold = 00,
            BNWGrayscal = 04,
            RGBColor = 05
        }

        /// <summary>
        /// Each value is the bit count per pixel: 1, 8 or 24.
        /// </summary>
        public enum DataWidth
        {
            OneBitPerPixel = 1,
            EightPerPixel = 8,
            TFPerPiexel = 24
        }

        public enum ScanCompression
        {
            JPEG = 129,
            TIFF = 130,
            PDF = 131,
            COMPACT_PDF = 132,
            XPS = 133,
            COMPACT_XPS = 134
        }

        public enum ScanMode
        {
            TEXT = 0,
            PRINTED_PHOTO_IMAGE = 1,
            TEXT_AND_PRINTED_PHOTO_IMAGE = 2,
            LOW_CONTRAST_ORIGINAL = 3,
            MAP = 4,
            PHOTO_PAPER = 5,
            TEXT_AND_PHOTO_PAPER = 6,
            COPIED_PAPER = 7
        }

        /// <summary>
        /// AUTO is 0, so an unset scanPage reads as AUTO. Sizes follow in LEF/SEF pairs numbered 1
        /// to 10.
        /// </summary>
        public enum ScanPage
        {
            AUTO = 0,
            A3LEF = 1,
            A3SEF = 2,
            A4LEF = 3,
            A4SEF = 4,
            A5LEF = 5,
            A5SEF = 6,
            B4LEF = 7,
            B4SEF = 8,
            B5LEF = 9,
            B5SEF = 10
        }
    }
}
