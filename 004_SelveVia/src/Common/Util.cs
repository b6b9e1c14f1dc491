/*
 * Small shared helpers: slicing and joining arrays, the program's base folder, and turning on
 * SeDebugPrivilege for the running process through the Windows token calls. The privilege step
 * opens the process token for adjust and query access, resolves the privilege name to its LUID,
 * enables it with AdjustTokenPrivileges, and closes the token it opened in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelveVia.Common
{
    /// <summary>
    /// 공통 유틸리티.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// 배열의 index 부터 length 개를 잘라 새 배열로 돌려준다.
        /// </summary>
        public static T[] SubArray<T>(T[] data, int index, int length)
        {
            // Array.Copy throws when index or length is negative or the range runs past the end of
            // data. For 10 elements, index 6 with length 4 copies elements 6 to 9, while index 8
            // with length 4 throws.
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }

        /// <summary>
        /// 프로그램이 있는 폴더 (끝에 경로 구분자 포함).
        /// </summary>
        public static string BaseDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// 배열을 이어 붙이는 버퍼.
        /// </summary>
        public class ByteAppend<T>
        {
            /// <summary>
            /// Add appends in call order, so adding {1, 2} and then {3} makes ToArray return {1, 2,
            /// 3}. Each ToArray call returns a new array.
            /// </summary>
            private readonly List<T> _buffer = new List<T>();

            public void Add(T[] data)
            {
                _buffer.AddRange(data);
            }

            public T[] ToArray()
            {
                return _buffer.ToArray();
            }
        }

        private const uint TOKEN_ADJUST_PRIVILEGES = 0x0020;
        private const uint TOKEN_QUERY = 0x0008;
        private const uint SE_PRIVILEGE_ENABLED = 0x0002;

        /// <summary>
        /// Has the same layout as the Windows TOKEN_PRIVILEGES structure with a single entry.
        /// Packing on 4 bytes places the 64-bit LUID directly after the count, with no padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        private struct TOKEN_PRIVILEGES
        {
            public uint PrivilegeCount;
            public long Luid;
            public uint Attributes;
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool OpenProcessToken(IntPtr processHandle, uint desiredAccess, out IntPtr tokenHandle);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LookupPrivilegeValue(string systemName, string name, out long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAll, ref TOKEN_PRIVILEGES newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GetCurrentProcess();

        [DllImport("kernel32.dll")]
        private static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// 현재 프로세스 토큰에 디버그 권한(SeDebugPrivilege)을 켠다. 다른 프로세스 정보를 읽기 전에 호출한다.
        /// </summary>
        public static bool Privilege_Up()
        {
            IntPtr token;
            if (!OpenProcessToken(GetCurrentProcess(), TOKEN_ADJUST_PRIVILEGES | TOKEN_QUERY, out token))
            {
                return false;
            }

            try
            {
                TOKEN_PRIVILEGES privileges = new TOKEN_PRIVILEGES { PrivilegeCount = 1, Attributes = SE_PRIVILEGE_ENABLED };
                // The && skips AdjustTokenPrivileges when the name lookup fails, so false in that
                // case means the token was not changed.
                return LookupPrivilegeValue(null, "SeDebugPrivilege", out privileges.Luid)
                    && AdjustTokenPrivileges(token, false, ref privileges, 0, IntPtr.Zero, IntPtr.Zero);
            }
            finally
            {
                CloseHandle(token);
            }
        }
    }
}
