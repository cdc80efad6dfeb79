using System;
using System.Runtime.InteropServices;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Copies native strings into managed ones. Wide strings (wchar_t, std::wstring blocks) are
    /// zero-terminated UTF-16; narrow ones are zero-terminated in the system code page. A null
    /// pointer gives null.
    /// </summary>
    internal static unsafe class StringConverter
    {
        public static string FromNative(char* text)
        {
            return text == null ? null : new string(text);
        }

        public static string FromNative(sbyte* text)
        {
            return text == null ? null : Marshal.PtrToStringAnsi((IntPtr)text);
        }

        public static string FromNative(NativeRuntime.ControlBlock* text)
        {
            return FromNative((char*)text);
        }

        public static string FromNative(NativeRuntime.NativeBlock* text)
        {
            return FromNative((char*)text);
        }
    }
}
