using System;
using System.Text;
using DalleNo.Functions;
using SelveVia.Encrypt;
using Xunit;

namespace Tests
{
    public class LibraryTests
    {
        [Fact]
        public void MD5HashGivesTheDigest()
        {
            byte[] digest = MD5Hash.GetMD5HashData(Encoding.ASCII.GetBytes("abc"));

            // Convert.ToHexString returns uppercase hex, so the result is lowered before comparing
            // with the lowercase expected digest.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Convert.ToHexString(digest).ToLower());
        }

        [Fact]
        public void ARIAEncryptMapperReturnsAnARIAEncrypt()
        {
            Assert.IsAssignableFrom<IARIAEncrypt>(new ARIAEncryptMapper().GetMapperObejct);
        }
    }
}
