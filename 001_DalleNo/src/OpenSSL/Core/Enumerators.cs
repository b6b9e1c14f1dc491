/*
 * Declares two internal enums, one for socket blocking, timeout and close outcomes and one for SSL
 * error codes from NONE (0) to SYSCALL (5).
 */
namespace OpenSSL.Core
{
    enum SockeNonBlockResult
    {
        SOCKET_IS_NONBLOCKING = 0,
        SOCKET_IS_BLOCKING = 1,
        SOCKET_HAS_TIMED_OUT = 2,
        SOCKET_HAS_BEEN_CLOSED = 3,
        SOCKET_OPERATION_OK = 4
    }

    enum SSLError
    {
        SSL_ERROR_NONE = 0,
        SSL_ERROR_SSL = 1,
        SSL_ERROR_WANT_READ = 2,
        SSL_ERROR_WANT_WRITE = 3,
        SSL_ERROR_WANT_X509_LOOKUP = 4,
        SSL_ERROR_SYSCALL = 5
    }
}
