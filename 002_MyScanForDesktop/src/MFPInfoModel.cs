/*
 * Plain data holder with settable IP address, serial number, model name, manufacturer and image
 * path strings; it has no logic.
 */
namespace MyScanForDesktop
{
    public class MFPInfoModel
    {
        public string IPAddress { get; set; }
        public string SerialNumber { get; set; }
        public string ModelName { get; set; }
        public string Manufacturer { get; set; }
        public string ImagePath { get; set; }
    }
}
