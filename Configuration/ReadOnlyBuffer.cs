using System;
using System.Runtime.InteropServices;

namespace Configuration
{
    /// <summary>
    /// Hands the bytes of a project or point file to the reader as unmanaged memory that the caller
    /// copies out at once. The files hold their XML as written, so the bytes pass through unchanged in
    /// both directions; the one buffer is reused by the next call.
    /// </summary>
    internal class ReadOnlyBuffer
    {
        private static IntPtr buffer = IntPtr.Zero;

        internal static IntPtr WrapUnmanagedMemory(byte[] data, uint length, bool encode)
        {
            lock (typeof(ReadOnlyBuffer))
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }
                buffer = Marshal.AllocHGlobal((int)Math.Max(length, 1));
                Marshal.Copy(data, 0, buffer, (int)length);
                return buffer;
            }
        }
    }
}
