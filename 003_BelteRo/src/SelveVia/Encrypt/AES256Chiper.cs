// AES256 암호화
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace SelveVia.Encrypt
{
    public class AES256ChiperException : Exception
    {
        public AES256ChiperException() { }

        public AES256ChiperException( string message ) : base(message) { }

        public AES256ChiperException( string message , Exception inner ) : base(message , inner) { }
    }

    public class AES256Chiper
    {
        private static string _PasswordKey = string.Empty;
        private static bool _usePasswordDeriveBytes = true;
        private static bool _useCylarelIV = false;

        public bool usePasswordDeriveBytes {
            get {return _usePasswordDeriveBytes;}
            set {_usePasswordDeriveBytes = value;}
        }
        public bool useCylarelIV {
            get {return _useCylarelIV;}
            set {_useCylarelIV = value;}
        }
        public AES256Chiper( string password )
        {
            _PasswordKey = password;
        }
        public AES256Chiper( byte[] password )
        {
            _PasswordKey = Encoding.UTF8.GetString( password , 0 , password.Length );
        }

        //문자열 암호화
        public void EncryptStringAES256( string InputText , ref byte[] encrypByte )
        {
            if( InputText == null ) {
                throw new AES256ChiperException("암호화 할 대상의 문자열이 NULL 입니다.");
            }

            //AES 객체 선언
            RijndaelManaged rm = new RijndaelManaged();

            // 이걸 초기화 시켜놓지 않으면 Use of unassigned local variable 'encryptor' 
            ICryptoTransform encryptor = null;

            // 입력한 문자열을 바이트 배열로 변환
            byte[] InputByte = Encoding.UTF8.GetBytes(InputText);
            MemoryStream memoryStream;
            CryptoStream cryptoStream;

            if( _usePasswordDeriveBytes )
            {
                //암호 바이트 설정(VB에서 Password 바이트로 만들기 부분과 동일
                byte[] Temp = Encoding.UTF8.GetBytes(_PasswordKey.Length.ToString());
                PasswordDeriveBytes pwDeriveBytes = new PasswordDeriveBytes(_PasswordKey, Temp);
            
                // Rijndael 개체의 Encryptor 생성
                encryptor = rm.CreateEncryptor(pwDeriveBytes.GetBytes(32), pwDeriveBytes.GetBytes(16));
            }
            else
            {
                if( _PasswordKey.Length % 16 != 0 ) {
                    throw new AES256ChiperException("암호의 길이 자리가 맞지 않습니다.");
                }

                rm.KeySize = 256;
                rm.BlockSize = 128;
                rm.Mode = CipherMode.CBC;
                rm.Padding = PaddingMode.PKCS7;
                rm.Key = Encoding.UTF8.GetBytes( _PasswordKey );
                if( useCylarelIV )
                    rm.IV = new byte[] { 0x08 , 0x02 , 0x0b , 0x00 , 0x02 , 0x0e , 0x01 , 0x05 , 0x08 , 0x08 , 0x0c , 0x05 , 0x08 , 0x05 , 0x00 , 0x0d };
                else
                    rm.IV = new byte[] { 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 };

                // Rijndael 개체의 Encryptor 생성
                encryptor = rm.CreateEncryptor( rm.Key , rm.IV );
            }

            // 메모리 스트림 선언하여 암호화된 스몰을 메모리에 담는다.
            memoryStream = new MemoryStream();

            // CryptoStream Write 용으로 초기화 한다.
            cryptoStream = new CryptoStream( memoryStream, encryptor , CryptoStreamMode.Write );

            // 입력한 바이트배열을 Write한다 - 즉 메모리 스트림에 Write 된다. 암호화된 내용이 메모리 스트림에 담긴다.
            cryptoStream.Write( InputByte , 0 , InputByte.Length );
            cryptoStream.FlushFinalBlock();
            
            // 암호화된 내용을 바이트 배열로 리턴
            encrypByte = memoryStream.ToArray();

            // 객체 Close
            memoryStream.Close();
            cryptoStream.Close();
        }

        public byte[] EncryptStringAES256( byte[] InputByte )
        {
            if( InputByte == null ) {
                throw new AES256ChiperException("암호화 할 대상의 바이트 배열이 NULL 입니다.");
            }

            //AES 객체 선언
            RijndaelManaged rm = new RijndaelManaged();

            // 이걸 초기화 시켜놓지 않으면 Use of unassigned local variable 'encryptor' 
            ICryptoTransform encryptor = null;

            MemoryStream memoryStream;
            CryptoStream cryptoStream;

            if( _usePasswordDeriveBytes )
            {
                //암호 바이트 설정(VB에서 Password 바이트로 만들기 부분과 동일
                byte[] Temp = Encoding.UTF8.GetBytes(_PasswordKey.Length.ToString());
                PasswordDeriveBytes pwDeriveBytes = new PasswordDeriveBytes(_PasswordKey , Temp);

                // Rijndael 개체의 Encryptor 생성
                encryptor = rm.CreateEncryptor( pwDeriveBytes.GetBytes(32) , pwDeriveBytes.GetBytes(16) );
            }
            else
            {
                if( _PasswordKey.Length % 16 != 0 ) {
                    throw new AES256ChiperException("암호의 길이 자리가 맞지 않습니다.");
                }

                rm.KeySize = 256;
                rm.BlockSize = 128;
                rm.Mode = CipherMode.CBC;
                rm.Padding = PaddingMode.PKCS7;
                rm.Key = Encoding.UTF8.GetBytes( _PasswordKey );
                if( useCylarelIV )
                    rm.IV = new byte[] { 0x08 , 0x02 , 0x0b , 0x00 , 0x02 , 0x0e , 0x01 , 0x05 , 0x08 , 0x08 , 0x0c , 0x05 , 0x08 , 0x05 , 0x00 , 0x0d };
                else
                    rm.IV = new byte[] { 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 };

                // Rijndael 개체의 Encryptor 생성
                encryptor = rm.CreateEncryptor( rm.Key , rm.IV );
            }

            // 메모리 스트림 선언하여 암호화된 스몰을 메모리에 담는다.
            memoryStream = new MemoryStream();

            // CryptoStream Write 용으로 초기화 한다.
            cryptoStream = new CryptoStream( memoryStream , encryptor , CryptoStreamMode.Write );

            // 입력한 바이트배열을 Write한다 - 즉 메모리 스트림에 Write 된다. 암호화된 내용이 메모리 스트림에 담긴다.
            cryptoStream.Write( InputByte , 0 , InputByte.Length );
            cryptoStream.FlushFinalBlock();

            // 암호화된 내용을 바이트 배열로 리턴
            byte[] encrypByte = memoryStream.ToArray();

            // 객체 Close
            memoryStream.Close();
            cryptoStream.Close();

            // 암호화된 바이트 배열을 리턴
            return encrypByte;
        }

        //문자열 복호화
        public void DecryptStringAES256( byte[] InputByte , ref string decrypString )
        {
            if( InputByte == null ) {
                throw new AES256ChiperException("복호화 할 대상의 바이트 배열이 NULL 입니다.");
            }

            ICryptoTransform decryptor = null;
            
            //AES 객체 선언
            RijndaelManaged rm = new RijndaelManaged();

            MemoryStream memoryStream;
            byte[] decrypByte;
            int decrypByteCnt;            
            CryptoStream cryptoStream;

            if( _usePasswordDeriveBytes )
            {
                //암호 바이트 설정(VB에서 Password 바이트로 만들기 부분과 동일
                byte[] Temp = Encoding.UTF8.GetBytes(_PasswordKey.Length.ToString());
                PasswordDeriveBytes pwDeriveBytes = new PasswordDeriveBytes( _PasswordKey , Temp );

                // Rijndael 개체의 Decryptor 생성
                decryptor = rm.CreateDecryptor( pwDeriveBytes.GetBytes(32) , pwDeriveBytes.GetBytes(16) );
            }
            else
            {
                if( _PasswordKey.Length % 16 != 0 ) {
                    throw new AES256ChiperException("암호의 길이 자리가 맞지 않습니다.");
                }

                rm.KeySize = 256;
                rm.BlockSize = 128;
                rm.Mode = CipherMode.CBC;
                rm.Padding = PaddingMode.PKCS7;
                if( useCylarelIV )
                    rm.IV = new byte[] { 0x08 , 0x02 , 0x0b , 0x00 , 0x02 , 0x0e , 0x01 , 0x05 , 0x08 , 0x08 , 0x0c , 0x05 , 0x08 , 0x05 , 0x00 , 0x0d };
                else
                    rm.IV = new byte[] { 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 , 0x00 };

                rm.Key = Encoding.UTF8.GetBytes( _PasswordKey );

                // Rijndael 개체의 Decryptor 생성
                decryptor = rm.CreateDecryptor();
            }

            // 암호문 바이트 배열을 메모리스트림에 Write한다.
            memoryStream = new MemoryStream( InputByte );

            // CryptoStream 용으로 초기화 한다.
            cryptoStream = new CryptoStream( memoryStream , decryptor , CryptoStreamMode.Read );

            // 메모리 스트림에 Write 된 내용을 담을 바이트 배열의 길이를 Encrypted Byte Array 길이로 같게 한다. 어차피 길이는 더 짧아 질 것이다.
            decrypByte = new byte[InputByte.Length];

            // 복호화된 바이트배열의 크기를 담는다. 
            decrypByteCnt = cryptoStream.Read( decrypByte , 0 , decrypByte.Length );

            // 객체 Close
            memoryStream.Close();
            cryptoStream.Close();

            // 복호화된 문자열로 리턴
            decrypString = Encoding.UTF8.GetString( decrypByte , 0 , decrypByteCnt );            
        }
    }
}
