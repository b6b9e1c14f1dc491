namespace SelveVia.Encrypt
{
    /// <summary>
    /// ARIAEncryptMapper가 돌려주는 ARIA 암호화 모듈의 인터페이스.
    /// </summary>
    public interface IARIAEncrypt
    {
    }
}
