namespace MyScanForDesktop
{
    /// <summary>
    /// 스캔함 목록의 한 줄: 스캔함 번호, 이름, 복합기 주소.
    /// </summary>
    public class ScanBoxModel
    {
        public string BoxNumber { get; set; }
        public string BoxName { get; set; }
        public string MFPAddress { get; set; }
    }
}
