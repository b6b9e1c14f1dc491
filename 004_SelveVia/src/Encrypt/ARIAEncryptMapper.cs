namespace SelveVia.Encrypt
{
    /// <summary>
    /// ARIA 암호화 모듈을 동적으로 로딩하기 위한
    /// 매퍼 클래스.
    /// </summary>
    public class ARIAEncryptMapper
    {
        /// <summary>
        /// IARIAEncrypt 인터페이스로 구현한 ARIA 암호화 모듈을 리턴합니다.
        /// </summary>
        public IARIAEncrypt GetMapperObejct
        {
            get
            {
                // A new instance is created on every read; nothing is cached.
                return new CylarelARIAEncrypt();
            }
        }
    }
}
