/*
 * Manages the lifetime of native memory used when passing data between managed and native code.
 * marshal_context holds objects in a list and disposes each disposable entry when the context
 * itself is disposed. MarshaledString copies a managed string into unmanaged UTF-16 memory, hands
 * the pointer to the caller, and frees it on Dispose or finalization. NativeBuffer passes its
 * pointer to a module release call on either path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class context_node_base
    {
        /// <summary>
        /// Static, so every subclass shares this one value.
        /// </summary>
        public static bool _Needs_Context = true;
    }

    // CLR<->CRT Interop marshalling context
    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// Entries that do not implement IDisposable are skipped during cleanup. Entries stay in
        /// the list after they are disposed.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void DisposeCleanUpList()
        {
            LinkedList<object>.Enumerator iterator = _clean_up_list.GetEnumerator();
            while (iterator.MoveNext())
            {
                IDisposable disposable = iterator.Current as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Only the explicit path disposes the list. Because marshal_context has no finalizer,
        /// entries that are not disposed through it rely on their own finalizers.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeCleanUpList();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class NativeBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        ~NativeBuffer()
        {
            Dispose(false);
        }

        private unsafe void ReleaseBuffer()
        {
            Module1.DestroyExceptionObject((void*)_ptr);
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            // Runs on both the explicit and the finalizer path, because the pointer is native
            // memory that the GC does not reclaim.
            ReleaseBuffer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class MarshaledString : context_node_base, IDisposable
    {
        public unsafe MarshaledString(char** _to_object, string _from_object)
        {
            // Allocates a null-terminated UTF-16 copy and writes its address into the caller's
            // slot. That memory stays valid until this object is disposed or finalized.
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
        }

        ~MarshaledString()
        {
            Dispose(false);
        }

        private void FreeString()
        {
            if (_ip != IntPtr.Zero)
            {
                // Zeroing the handle after freeing makes a second Dispose, or a later finalizer
                // run, skip the free.
                Marshal.FreeHGlobal(_ip);
                _ip = IntPtr.Zero;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            FreeString();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private IntPtr _ip;
    }
}
