/*
 * Encrypts and decrypts strings, byte arrays, Base64 text and whole files with RijndaelManaged in
 * CBC mode with PKCS7 padding, keyed by a password string held from construction. Two flags decide
 * the key and IV on every call. With usePasswordDeriveBytes true (the default), both come from
 * PasswordDeriveBytes seeded by the password. Otherwise the password's UTF-8 bytes are the key,
 * and useCylarelIV chooses a zero IV or a fixed table. The Base64 and file methods convert their
 * input and call the byte-array overloads, so data decrypts only under the same password and flag
 * settings used to encrypt it.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using SelveVia.Common;

namespace SelveVia.Encrypt
{
    /// <summary>
    /// AES-256 방식으로 암호화/복호화 한다.
    /// </summary>
    public class AES256Chiper
    {
        /// <summary>
        /// Set only by the constructors and read afresh on every call, so one instance always works
        /// with one password.
        /// </summary>
        private string _PasswordKey = string.Empty;

        /// <summary>
        /// 주어진 문자열로 대칭키를 생성한다. 
        /// </summary>
        /// <param name="password">대칭키로 사용할 문자열</param>
        public AES256Chiper(string password)
        {
            _PasswordKey = password;
        }

        /// <summary>
        /// 주어진 문자열로 대칭키를 생성한다. 
        /// </summary>
        /// <param name="password">대칭키로 사용할 UTF-8 바이트 배열</param>
        public AES256Chiper(byte[] password)
        {
            // A null array throws from GetString; byte sequences that are not valid UTF-8 are
            // replaced while decoding, so the stored password can differ from the bytes passed in.
            _PasswordKey = Encoding.UTF8.GetString(password, 0, password.Length);
        }

        /// <summary>
        /// <para>PasswordDeriveBytes 방식으로 비밀번호에서 IV, Key를 파생해서 쓸 것인지.</para> 
        /// <para>기본 값은 true인데, 다른 앱에서 이것으로 암복호화 한다면, 이값을 가장 우선적으로 체크해주어야 합니다.</para>
        /// </summary>
        public bool usePasswordDeriveBytes
        {
            get { return _usePasswordDeriveBytes; }
            set { _usePasswordDeriveBytes = value; }
        }

        /// <summary>
        /// Defaults to true, so derivation is used unless a caller turns it off before encrypting
        /// or decrypting.
        /// </summary>
        private bool _usePasswordDeriveBytes = true;

        /// <summary>
        /// <para>PasswordDeriveBytes 방식이 아닐 경우에, 고정 IV 사용 여부를 결정한다.</para> 
        /// <para>0으로 채운 초기화벡터 대신, 고정된 16바이트 값을 초기화벡터로 사용한다.</para>
        /// </summary>
        public bool useCylarelIV
        {
            get { return _useCylarelIV; }
            set { _useCylarelIV = value; }
        }

        /// <summary>
        /// Consulted only when derivation is off.
        /// </summary>
        private bool _useCylarelIV = false;

        /// <summary>
        /// AES256 방식으로 인코딩 처리를 한다.
        /// </summary>
        /// <param name="InputText">암호화 할 문자열</param>
        /// <param name="encrypByte">출력 바이트 배열</param>
        /// <exception cref="AES256ChiperException"></exception>
        public void EncryptStringAES256(string InputText, ref byte[] encrypByte)
        {
            // An empty string passes this check and encrypts to one padded 16-byte block.
            if (object.ReferenceEquals(InputText, null))
            {
                throw new AES256ChiperException("암호화 할 대상의 문자열이 NULL 입니다.");
            }

            RijndaelManaged rijndaelCipher = new RijndaelManaged();

            ICryptoTransform Encryptor = null;
            byte[] PlainText = Encoding.UTF8.GetBytes(InputText);

            if (_usePasswordDeriveBytes == true)
            {
                // The salt is the password length written in decimal: a 32-character password
                // gives the two UTF-8 bytes of the text 32.
                byte[] Salt = Encoding.UTF8.GetBytes(_PasswordKey.Length.ToString());

                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(_PasswordKey, Salt);

                // Key bytes are taken before IV bytes from one PasswordDeriveBytes instance. The
                // decrypt methods take them in the same order, so both sides get the same 32-byte
                // key and 16-byte IV. RijndaelManaged defaults (128-bit block, CBC, PKCS7) apply
                // in this branch.
                Encryptor = rijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
            }
            else
            {
                //비밀번호 Key 수를 체크한다.
                if ((_PasswordKey.Length % 16) != 0)
                {
                    throw new AES256ChiperException("암호의 길이 자리가 맞지 않습니다.");
                }

                // The check counts characters, but the key is set from UTF-8 bytes. 16 ASCII
                // characters give a 16-byte key, and assigning Key resizes KeySize to 128. 32
                // characters give AES-256. A length such as 48 passes the check but is rejected
                // when Key is assigned.
                rijndaelCipher.KeySize = 256;
                rijndaelCipher.BlockSize = 128;
                rijndaelCipher.Mode = CipherMode.CBC;
                rijndaelCipher.Padding = PaddingMode.PKCS7;

                rijndaelCipher.Key = Encoding.UTF8.GetBytes(_PasswordKey);

                if (useCylarelIV == true)
                {
                    // The same 16 bytes appear in all four encrypt and decrypt methods; they must
                    // stay identical there, or values written with this IV no longer decrypt.
                    rijndaelCipher.IV = new byte[16] { 8, 2, 11, 0, 2, 14, 1, 5, 8, 8, 12, 5, 8, 5, 0, 13 };
                }
                else
                {
                    rijndaelCipher.IV = new byte[16];
                }

                // Key and IV are passed explicitly, so the transform is fixed from this point.
                Encryptor = rijndaelCipher.CreateEncryptor(rijndaelCipher.Key, rijndaelCipher.IV);
            }

            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream
                (memoryStream, Encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(PlainText, 0, PlainText.Length);

            // Writes the final padded block, so the output is the next multiple of 16 strictly
            // above the input length: 5 bytes give 16, and 16 bytes give 32.
            cryptoStream.FlushFinalBlock();

            // Taken after the final block is flushed, so the array holds the complete ciphertext.
            encrypByte = memoryStream.ToArray();

            memoryStream.Close();
            cryptoStream.Close();
        }

        /// <summary>
        /// AES256 방식으로 인코딩 처리를 한다.
        /// </summary>
        /// <param name="InputByte">암호화 할 바이트 배열</param>
        /// <returns>암호화된 바이트 배열</returns>
        /// <exception cref="AES256ChiperException"></exception>
        public byte[] EncryptStringAES256(byte[] InputByte)
        {
            if (object.ReferenceEquals(InputByte, null))
            {
                throw new AES256ChiperException("암호화 할 대상의 바이트 배열이 NULL 입니다.");
            }

            // Uses the same key, IV and padding setup as the string overload;
            // EncryptStringAES256Base64 and EncryptFile both go through this overload.
            RijndaelManaged rijndaelCipher = new RijndaelManaged();

            ICryptoTransform Encryptor = null;

            if (_usePasswordDeriveBytes == true)
            {
                byte[] Salt = Encoding.UTF8.GetBytes(_PasswordKey.Length.ToString());

                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(_PasswordKey, Salt);

                Encryptor = rijndaelCipher.CreateEncryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
            }
            else
            {
                //비밀번호 Key 수를 체크한다.
                if ((_PasswordKey.Length % 16) != 0)
                {
                    throw new AES256ChiperException("암호의 길이 자리가 맞지 않습니다.");
                }

                rijndaelCipher.KeySize = 256;
                rijndaelCipher.BlockSize = 128;
                rijndaelCipher.Mode = CipherMode.CBC;
                rijndaelCipher.Padding = PaddingMode.PKCS7;

                rijndaelCipher.Key = Encoding.UTF8.GetBytes(_PasswordKey);

                if (useCylarelIV == true)
                {
                    rijndaelCipher.IV = new byte[16] { 8, 2, 11, 0, 2, 14, 1, 5, 8, 8, 12, 5, 8, 5, 0, 13 };
                }
                else
                {
                    rijndaelCipher.IV = new byte[16];
                }

                Encryptor = rijndaelCipher.CreateEncryptor(rijndaelCipher.Key, rijndaelCipher.IV);
            }

            MemoryStream memoryStream = new MemoryStream();

            CryptoStream cryptoStream = new CryptoStream
                (memoryStream, Encryptor, CryptoStreamMode.Write);

            cryptoStream.Write(InputByte, 0, InputByte.Length);

            cryptoStream.FlushFinalBlock();

            byte[] retByte = memoryStream.ToArray();

            memoryStream.Close();
            cryptoStream.Close();

            return retByte;
        }

        /// <summary>
        /// <para>AES-256으로 처리된 바이트 배열을 문자열로 복호화 한다.</para>
        /// </summary>
        /// <param name="InputByte">AES-256으로 처리된 바이트 배열</param>
        /// <param name="decrypString">복호화 된 문자열</param>
        /// <exception cref="AES256ChiperException"></exception>
        public void DecryptStringAES256(byte[] InputByte, ref string decrypString)
        {
            if (object.ReferenceEquals(InputByte, null))
            {
                throw new AES256ChiperException("복호화 할 대상의 바이트 배열이 NULL 입니다.");
            }

            ICryptoTransform decryptor = null;

            RijndaelManaged rijndaelCipher = new RijndaelManaged();

            if (_usePasswordDeriveBytes == true)
            {
                byte[] Salt = Encoding.UTF8.GetBytes(_PasswordKey.Length.ToString());

                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(_PasswordKey, Salt);

                decryptor = rijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
            }
            else
            {
                if ((_PasswordKey.Length % 16) != 0)
                {
                    throw new AES256ChiperException("암호의 길이 자리가 맞지 않습니다.");
                }

                rijndaelCipher.KeySize = 256;
                rijndaelCipher.BlockSize = 128;
                rijndaelCipher.Mode = CipherMode.CBC;
                rijndaelCipher.Padding = PaddingMode.PKCS7;

                if (useCylarelIV == true)
                {
                    rijndaelCipher.IV = new byte[16] { 8, 2, 11, 0, 2, 14, 1, 5, 8, 8, 12, 5, 8, 5, 0, 13 };
                }
                else
                {
                    rijndaelCipher.IV = new byte[16];
                }
       
                rijndaelCipher.Key = Encoding.UTF8.GetBytes(_PasswordKey);

                // The parameterless CreateDecryptor reads the Key and IV properties, so both must
                // be assigned before this call; their order relative to each other does not
                // matter.
                decryptor = rijndaelCipher.CreateDecryptor();
            }

            MemoryStream memoryStream = new MemoryStream(InputByte);
            CryptoStream cryptoStream = new CryptoStream
                (memoryStream, decryptor, CryptoStreamMode.Read);

            // PKCS7 plaintext is always shorter than its ciphertext, so a buffer of the input
            // length has room for it.
            byte[] PlainText = new byte[InputByte.Length];

            int decryptCount = 0;
            int readCount;
            // CryptoStream can return fewer bytes than requested, so reading repeats until it
            // returns 0, and decryptCount ends as the plaintext length. A mismatched key, IV or
            // flag setting usually surfaces here as a padding CryptographicException.
            while ((readCount = cryptoStream.Read(PlainText, decryptCount, PlainText.Length - decryptCount)) > 0)
            {
                decryptCount += readCount;
            }

            memoryStream.Close();
            cryptoStream.Close();

            // Only the first decryptCount bytes are decoded, so the unfilled tail of the buffer is
            // not turned into characters.
            decrypString = Encoding.UTF8.GetString(PlainText, 0, decryptCount);
        }

        /// <summary>
        /// <para>AES-256으로 처리된 바이트 배열을 복호화 한다.</para>
        /// </summary>
        /// <param name="InputByte">AES-256으로 처리된 바이트 배열</param>
        /// <returns>복호화된 바이트 배열</returns>
        /// <exception cref="AES256ChiperException"></exception>
        public byte[] DecryptStringAES256(byte[] InputByte)
        {
            if (object.ReferenceEquals(InputByte, null))
            {
                throw new AES256ChiperException("복호화 할 대상의 바이트 배열이 NULL 입니다.");
            }

            ICryptoTransform decryptor = null;

            // Setup matches the ref-string overload; the Base64 and file decrypt methods call this
            // overload.
            RijndaelManaged rijndaelCipher = new RijndaelManaged();

            if (_usePasswordDeriveBytes == true)
            {
                byte[] Salt = Encoding.UTF8.GetBytes(_PasswordKey.Length.ToString());

                PasswordDeriveBytes SecretKey = new PasswordDeriveBytes(_PasswordKey, Salt);

                decryptor = rijndaelCipher.CreateDecryptor(SecretKey.GetBytes(32), SecretKey.GetBytes(16));
            }
            else
            {
                if ((_PasswordKey.Length % 16) != 0)
                {
                    throw new AES256ChiperException("암호의 길이 자리가 맞지 않습니다.");
                }

                rijndaelCipher.KeySize = 256;
                rijndaelCipher.BlockSize = 128;
                rijndaelCipher.Mode = CipherMode.CBC;
                rijndaelCipher.Padding = PaddingMode.PKCS7;

                if (useCylarelIV == true)
                {
                    rijndaelCipher.IV = new byte[16] { 8, 2, 11, 0, 2, 14, 1, 5, 8, 8, 12, 5, 8, 5, 0, 13 };
                }
                else
                {
                    rijndaelCipher.IV = new byte[16];
                }

                rijndaelCipher.Key = Encoding.UTF8.GetBytes(_PasswordKey);

                decryptor = rijndaelCipher.CreateDecryptor();
            }

            MemoryStream memoryStream = new MemoryStream(InputByte);
            CryptoStream cryptoStream = new CryptoStream
                (memoryStream, decryptor, CryptoStreamMode.Read);

            byte[] PlainText = new byte[InputByte.Length];

            int decryptCount = 0;
            int readCount;
            while ((readCount = cryptoStream.Read(PlainText, decryptCount, PlainText.Length - decryptCount)) > 0)
            {
                decryptCount += readCount;
            }

            memoryStream.Close();
            cryptoStream.Close();

            // decryptCount, not the buffer length, is the plaintext size passed on.
            return Util.SubArray<byte>(PlainText, 0, decryptCount);
        }

        /// <summary>
        /// AES-256 방식으로 처리된 문자열을 base-64 인코딩으로 처리하여 문자열로 리턴한다.
        /// </summary>
        /// <param name="InputText">암호화 할 원본 문자열</param>
        /// <param name="encrypString">출력 문자열</param>
        public void EncryptStringAES256Base64(string InputText, ref string encrypString)
        {
            // A null InputText throws from GetBytes before the byte overload's own null check is
            // reached.
            byte[] PlainText = Encoding.UTF8.GetBytes(InputText);

            encrypString = Convert.ToBase64String(EncryptStringAES256(PlainText));
        }

        /// <summary>
        /// AES-256 방식으로 처리된 문자열을 base-64 인코딩으로 처리하여 문자열로 리턴한다.
        /// </summary>
        /// <param name="InputText">암호화 할 원본 문자열</param>
        /// <returns>암호화 된 문자열</returns>
        public string EncryptStringAES256Base64(string InputText)
        {
            byte[] PlainText = Encoding.UTF8.GetBytes(InputText);

            return Convert.ToBase64String(EncryptStringAES256(PlainText));
        }

        /// <summary>
        /// base-64 인코딩으로 처리된 문자열을 AES-256 방식으로 복원화 처리한다.
        /// </summary>
        /// <param name="InputBase64String">base-64 인코딩으로 처리된 암호화 문자열</param>
        /// <param name="decrypString">복호화된 문자열</param>
        public void DecryptStringAES256Base64(string InputBase64String, ref string decrypString)
        {
            // Invalid Base64 throws FormatException before any decryption starts.
            byte[] bCipher = Convert.FromBase64String(InputBase64String);

            byte[] bResult = DecryptStringAES256(bCipher);

            decrypString = Encoding.UTF8.GetString(bResult, 0, bResult.Length);
        }

        /// <summary>
        /// base-64 인코딩으로 처리된 문자열을 AES-256 방식으로 복원화 처리한다.
        /// </summary>
        /// <param name="InputBase64String">base-64 인코딩으로 처리된 암호화 문자열</param>
        /// <returns>복호화된 문자열</returns>
        public string DecryptStringAES256Base64(string InputBase64String)
        {
            // GetCommonDBProperties in DBUtil decrypts every encrypted setting through this
            // overload.
            byte[] bCipher = Convert.FromBase64String(InputBase64String);

            byte[] bResult = DecryptStringAES256(bCipher);

            return Encoding.UTF8.GetString(bResult, 0, bResult.Length);
        }

        /// <summary>
        /// <para> AES-256 방식으로 파일을 암호화합니다.</para>  
        /// </summary>
        /// <param name="inputFile">암호화할 파일</param>
        /// <param name="outputFile">암호화된 파일</param>
        public bool EncryptFile(string inputFile, string outputFile)
        {
            // Holds the whole file in memory. Read, encrypt and write errors propagate, so false
            // comes back only if the output file is missing right after it was written.
            byte[] RAW = File.ReadAllBytes(inputFile);

            byte[] chiper = EncryptStringAES256(RAW);

            File.WriteAllBytes(outputFile, chiper);

            return File.Exists(outputFile);
        }

        /// <summary>
        /// <para> AES-256 방식으로 파일을 복호화합니다.</para>
        /// </summary>
        /// <param name="inputFile">복호화할 파일</param>
        /// <param name="outputFile">복호화된 파일</param>
        public bool DecryptFile(string inputFile, string outputFile)
        {
            // Needs the same password and flags used to encrypt; a mismatch throws during
            // decryption, before any output is written.
            byte[] chiper = File.ReadAllBytes(inputFile);

            byte[] RAW = DecryptStringAES256(chiper);

            File.WriteAllBytes(outputFile, RAW);

            return File.Exists(outputFile);
        }

    }
}
