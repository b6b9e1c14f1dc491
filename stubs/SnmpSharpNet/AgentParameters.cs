// SnmpSharpNet stand-in: agent parameters for SNMP v1 (community) and v3 (USM: keys, authentication, privacy).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace SnmpSharpNet
{
    public enum AuthenticationDigests
    {
        None,
        MD5,
        SHA1
    }

    public enum PrivacyProtocols
    {
        None,
        DES,
        AES128,
        AES192,
        AES256,
        TripleDES
    }

    /// <summary>
    /// This stub interface declares nothing. SnmpSharpNet's IAgentParameters declares members such
    /// as Version, which code written against this stub cannot use.
    /// </summary>
    public interface IAgentParameters
    {
    }

    /// <summary>
    /// SNMP v1/v2c: version and community.
    /// </summary>
    public class AgentParameters : IAgentParameters
    {
        public SnmpVersion Version { get; set; } = SnmpVersion.Ver1;
        public OctetString Community { get; }

        public AgentParameters(OctetString community)
        {
            Community = community;
        }
    }

    /// <summary>
    /// SNMP v3 with the User-based Security Model. Discovery fills in the agent's engine; authPriv sets the user.
    /// </summary>
    public class SecureAgentParameters : IAgentParameters
    {
        static long _salt = new Random().Next();

        internal byte[] EngineId { get; set; } = new byte[0];
        internal int EngineBoots { get; set; }
        int _engineTime;
        DateTime _engineTimeAt = DateTime.UtcNow;

        internal string SecurityName { get; private set; } = "";
        internal AuthenticationDigests Authentication { get; private set; } = AuthenticationDigests.None;
        internal PrivacyProtocols Privacy { get; private set; } = PrivacyProtocols.None;
        string _authPassword = "";
        string _privPassword = "";

        internal int EngineTime
        {
            get { return _engineTime + (int)(DateTime.UtcNow - _engineTimeAt).TotalSeconds; }
            set { _engineTime = value; _engineTimeAt = DateTime.UtcNow; }
        }

        public void authPriv(string securityName, AuthenticationDigests authenticationDigest, string authenticationSecret, PrivacyProtocols privacyProtocol, string privacySecret)
        {
            // This stub rejects TripleDES with NotSupportedException. SnmpSharpNet encrypts with
            // it, so callers using TripleDES will behave differently here.
            if (privacyProtocol == PrivacyProtocols.TripleDES)
            {
                throw new NotSupportedException("TripleDES privacy is not supported by this SnmpSharpNet stand-in.");
            }

            SecurityName = securityName;
            Authentication = authenticationDigest;
            _authPassword = authenticationSecret;
            Privacy = privacyProtocol;
            _privPassword = privacySecret;
        }

        HashAlgorithm Hash()
        {
            return Authentication == AuthenticationDigests.SHA1 ? (HashAlgorithm)SHA1.Create() : MD5.Create();
        }

        /// <summary>
        /// RFC 3414 A.2: the password stretched to 1 MiB and hashed, then localised with the engine ID.
        /// </summary>
        byte[] LocalizedKey(string password)
        {
            byte[] secret = Encoding.UTF8.GetBytes(password);
            byte[] stretched = new byte[1048576];
            for (int i = 0; i < stretched.Length; i++)
            {
                stretched[i] = secret[i % secret.Length];
            }

            using (HashAlgorithm hash = Hash())
            {
                byte[] key = hash.ComputeHash(stretched);
                return hash.ComputeHash(key.Concat(EngineId).Concat(key).ToArray());
            }
        }

        internal bool Authenticates => Authentication != AuthenticationDigests.None;
        internal bool Encrypts => Authenticates && Privacy != PrivacyProtocols.None;

        /// <summary>
        /// HMAC-MD5-96 or HMAC-SHA-96 of a whole message.
        /// </summary>
        internal byte[] Sign(byte[] message)
        {
            byte[] key = LocalizedKey(_authPassword);
            using (HMAC hmac = Authentication == AuthenticationDigests.SHA1 ? (HMAC)new HMACSHA1(key) : new HMACMD5(key))
            {
                return hmac.ComputeHash(message).Take(12).ToArray();
            }
        }

        /// <summary>
        /// The privacy key; AES-192/256 keys are extended by hashing what there is (as net-snmp does).
        /// </summary>
        byte[] PrivacyKey(int length)
        {
            byte[] key = LocalizedKey(_privPassword);
            using (HashAlgorithm hash = Hash())
            {
                while (key.Length < length)
                {
                    key = key.Concat(hash.ComputeHash(key)).ToArray();
                }
            }

            return key;
        }

        /// <summary>
        /// Encrypts a scoped PDU; gives the salt to send as msgPrivacyParameters.
        /// </summary>
        internal byte[] Encrypt(byte[] scopedPdu, out byte[] privacyParameters)
        {
            long salt = Interlocked.Increment(ref _salt);
            if (Privacy == PrivacyProtocols.DES)
            {
                privacyParameters = BigEndian(EngineBoots).Concat(BigEndian((int)salt)).ToArray();
                byte[] padded = new byte[(scopedPdu.Length + 7) / 8 * 8];
                Array.Copy(scopedPdu, padded, scopedPdu.Length);
                return Des(padded, privacyParameters, true);
            }

            privacyParameters = BigEndian((int)(salt >> 32)).Concat(BigEndian((int)salt)).ToArray();
            return AesCfb(scopedPdu, AesIV(EngineBoots, EngineTime, privacyParameters), true);
        }

        internal byte[] Decrypt(byte[] encrypted, int boots, int time, byte[] privacyParameters)
        {
            if (Privacy == PrivacyProtocols.DES)
            {
                return Des(encrypted, privacyParameters, false);
            }

            return AesCfb(encrypted, AesIV(boots, time, privacyParameters), false);
        }

        byte[] Des(byte[] data, byte[] salt, bool encrypt)
        {
            byte[] key = PrivacyKey(16);
            byte[] iv = key.Skip(8).Take(8).Select((b, i) => (byte)(b ^ salt[i])).ToArray();
            using (DES des = DES.Create())
            {
                des.Mode = CipherMode.CBC;
                des.Padding = PaddingMode.None;
                using (ICryptoTransform transform = encrypt ? des.CreateEncryptor(key.Take(8).ToArray(), iv) : des.CreateDecryptor(key.Take(8).ToArray(), iv))
                {
                    return transform.TransformFinalBlock(data, 0, data.Length - data.Length % 8);
                }
            }
        }

        static byte[] AesIV(int boots, int time, byte[] salt)
        {
            return BigEndian(boots).Concat(BigEndian(time)).Concat(salt).ToArray();
        }

        /// <summary>
        /// AES in 128-bit cipher feedback mode, built on single-block encryption.
        /// </summary>
        byte[] AesCfb(byte[] data, byte[] iv, bool encrypt)
        {
            int keyLength = Privacy == PrivacyProtocols.AES256 ? 32 : Privacy == PrivacyProtocols.AES192 ? 24 : 16;
            byte[] output = new byte[data.Length];
            byte[] feedback = iv;
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.ECB;
                aes.Padding = PaddingMode.None;
                using (ICryptoTransform block = aes.CreateEncryptor(PrivacyKey(keyLength).Take(keyLength).ToArray(), null))
                {
                    for (int offset = 0; offset < data.Length; offset += 16)
                    {
                        byte[] stream = block.TransformFinalBlock(feedback, 0, 16);
                        int count = Math.Min(16, data.Length - offset);
                        for (int i = 0; i < count; i++)
                        {
                            output[offset + i] = (byte)(data[offset + i] ^ stream[i]);
                        }

                        feedback = (encrypt ? output : data).Skip(offset).Take(16).ToArray();
                    }
                }
            }

            return output;
        }

        static byte[] BigEndian(int value)
        {
            return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
        }
    }
}
