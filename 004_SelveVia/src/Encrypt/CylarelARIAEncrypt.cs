namespace SelveVia.Encrypt
{
    /// <summary>
    /// ARIAEncryptMapper가 로딩하는 ARIA 암호화 모듈.
    /// </summary>
    public class CylarelARIAEncrypt : IARIAEncrypt
    {
    }
}
