/*
 * Computes the 16-byte MD5 digest of a byte array and disposes the hasher after each call.
 */
using System.Security.Cryptography;

namespace DalleNo.Functions
{
    public static class MD5Hash
    {
        public static byte[] GetMD5HashData(byte[] datas)
        {
            using (MD5 md5 = MD5.Create()) { return md5.ComputeHash(datas); }
        }
    }
}
