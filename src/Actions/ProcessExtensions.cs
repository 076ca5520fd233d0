/*
 * Extension methods that use Win32 calls to find the folder of a running process's executable and
 * to bring its main window forward. Both return quietly, with an empty string or no action, when
 * the needed handle cannot be obtained.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace JaldeMex.ConfigBrowseProvider.Actions
{
    internal static class ProcessExtensions
    {
        public static string GetWorkingDirectory(this Process process)
        {
            // Limited query rights are enough for QueryFullProcessImageName; a zero handle means
            // the open failed and gives an empty string.
            var handle = OpenProcess(ProcessAccessFlags.QueryLimitedInformation, false, (uint)process.Id);

            if (handle == IntPtr.Zero)
            {
                return string.Empty;
            }

            try
            {
                // bufferSize goes in as the 1024-character capacity and comes back as the length
                // written; the result is the folder of the image path, not the process's current
                // directory.
                var buffer = new StringBuilder((int)PathBufferSize);
                var bufferSize = PathBufferSize;

                if (QueryFullProcessImageName(handle, 0, buffer, ref bufferSize) && bufferSize > 0)
                {
                    return Path.GetDirectoryName(buffer.ToString());
                }
            }
            finally
            {
                // Once opened, the handle is closed whether the query succeeds or not.
                CloseHandle(handle);
            }

            return string.Empty;
        }

        public static void SetWindowFocus(this Process process)
        {
            // A process without a main window has a zero handle, and then nothing is done.
            var handle = process.MainWindowHandle;

            if (handle == IntPtr.Zero)
                return;

            SetForegroundWindow(handle);
            SetFocus(handle);
        }

        [Flags]
        private enum ProcessAccessFlags : uint
        {
            QueryLimitedInformation = 0x00001000
        }

        private const uint PathBufferSize = 1024;

        #region Imports

        [DllImport("kernel32.dll")]
        private static extern IntPtr OpenProcess(ProcessAccessFlags desiredAccess, [MarshalAs(UnmanagedType.Bool)] bool inheritHandle, uint processId);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CloseHandle(IntPtr processHandle);

        [DllImport("kernel32")]
        private static extern bool QueryFullProcessImageName(IntPtr processHandle, uint flags, [Out] StringBuilder fileName, ref uint size);

        [DllImport("user32")]
        private static extern IntPtr SetForegroundWindow(IntPtr windowHandle);

        [DllImport("user32")]
        private static extern IntPtr SetFocus(IntPtr windowHandle);

        #endregion
    }
}
