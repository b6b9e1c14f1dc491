/*
 * An exception type for AES256Chiper failures. Its constructors take nothing, a message, or a
 * message together with the inner exception that caused it.
 */
using System;

namespace SelveVia.Encrypt
{
    /// <summary>
    /// AES256Chiper 암복호화 중 발생한 오류.
    /// </summary>
    public class AES256ChiperException : Exception
    {
        public AES256ChiperException() { }

        public AES256ChiperException(string message) : base(message) { }

        public AES256ChiperException(string message, Exception inner) : base(message, inner) { }
    }
}
