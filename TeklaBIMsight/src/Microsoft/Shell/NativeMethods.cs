/*
 * Splits a Windows command line into arguments with the shell32 parser, copying each native string
 * into a managed array before freeing the native block that the parser allocates.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;

namespace Microsoft.Shell
{
    [SuppressUnmanagedCodeSecurity]
    static class NativeMethods
    {
        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);

        [DllImport("shell32.dll", EntryPoint = "CommandLineToArgvW", CharSet = CharSet.Unicode)]
        static extern IntPtr _CommandLineToArgvW(
            [MarshalAs(UnmanagedType.LPWStr)] string cmdLine,
            out int numArgs);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        static extern IntPtr _LocalFree(IntPtr hMem);

        public static string[] CommandLineToArgvW(string cmdLine)
        {
            IntPtr argv = IntPtr.Zero;
            try
            {
                // ReSharper disable once RedundantAssignment
                int numArgs = 0;
                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                // A zero pointer means the parse produced no array, so there is nothing to copy.
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }
                string[] result = new string[numArgs];
                for (int i = 0; i < numArgs; i++)
                {
                    // The native array holds one pointer per argument, so slot i sits at byte
                    // offset i times the pointer size; on a 64-bit process, slot 2 starts at byte
                    // 16.
                    IntPtr currArg = Marshal.ReadIntPtr(argv, i * Marshal.SizeOf(typeof(IntPtr)));
                    result[i] = Marshal.PtrToStringUni(currArg);
                }

                return result;
            }
            finally
            {
                // Runs whether copying finished or threw, so the strings must already be managed
                // copies by this point.
                _LocalFree(argv);
            }
        }
    }
}
