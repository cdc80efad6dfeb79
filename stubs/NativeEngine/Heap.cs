// Stands in for the C++ runtime heap (operator new / delete) of the native engine, and for the way
// native objects are built into blocks the caller allocates: the engine keeps each object's state
// under the block's address until the block is released or deleted.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NativeRuntime
{
    public static unsafe class Heap
    {
        private static readonly Dictionary<IntPtr, object> states = new Dictionary<IntPtr, object>();

        /// <summary>
        /// A zeroed block of the size asked for.
        /// </summary>
        public static void* New(ulong size)
        {
            IntPtr block = Marshal.AllocHGlobal((IntPtr)(long)Math.Max(size, 1ul));
            for (ulong i = 0; i < size; i++)
                ((byte*)block)[i] = 0;
            return (void*)block;
        }

        public static void Delete(void* block)
        {
            if (block == null)
                return;
            Release(block);
            Marshal.FreeHGlobal((IntPtr)block);
        }

        /// <summary>
        /// Keeps the state as the object built in the block; returns the block.
        /// </summary>
        public static void* Put(void* block, object state)
        {
            if (block != null)
                lock (states)
                    states[(IntPtr)block] = state;
            return block;
        }

        /// <summary>
        /// The state kept for the block, or null.
        /// </summary>
        public static T Get<T>(void* block) where T : class
        {
            object state;
            lock (states)
                return block != null && states.TryGetValue((IntPtr)block, out state) ? state as T : null;
        }

        /// <summary>
        /// Drops the object built in the block, and the strings it handed out.
        /// </summary>
        public static void Release(void* block)
        {
            object state;
            lock (states)
            {
                if (block == null || !states.TryGetValue((IntPtr)block, out state))
                    return;
                states.Remove((IntPtr)block);
            }
            var nativeObject = state as NativeObject;
            if (nativeObject != null)
                nativeObject.Free();
        }
    }

    /// <summary>
    /// An engine object that hands out strings, values and parts of itself in blocks of their own; they
    /// live until the object is released.
    /// </summary>
    public class NativeObject
    {
        private readonly List<IntPtr> strings = new List<IntPtr>();
        private readonly List<IntPtr> blocks = new List<IntPtr>();

        /// <summary>
        /// A block holding a copy of the value.
        /// </summary>
        public unsafe T* Keep<T>(T value) where T : unmanaged
        {
            T* block = (T*)Heap.New((ulong)sizeof(T));
            *block = value;
            lock (blocks)
                blocks.Add((IntPtr)block);
            return block;
        }

        public unsafe T* Keep<T>(T[] values) where T : unmanaged
        {
            T* block = (T*)Heap.New((ulong)(sizeof(T) * values.Length));
            for (int i = 0; i < values.Length; i++)
                block[i] = values[i];
            lock (blocks)
                blocks.Add((IntPtr)block);
            return block;
        }

        /// <summary>
        /// A block standing for part of this object: Heap.Get&lt;Part&gt; on it gives the value back.
        /// </summary>
        public unsafe void* Block(object value)
        {
            void* block = Heap.New(8);
            Heap.Put(block, new Part { Owner = this, Value = value });
            lock (blocks)
                blocks.Add((IntPtr)block);
            return block;
        }

        public unsafe char* Wide(string text)
        {
            if (text == null)
                return null;
            IntPtr p = Marshal.StringToHGlobalUni(text);
            lock (strings)
                strings.Add(p);
            return (char*)p;
        }

        public unsafe sbyte* Narrow(string text)
        {
            if (text == null)
                return null;
            IntPtr p = Marshal.StringToHGlobalAnsi(text);
            lock (strings)
                strings.Add(p);
            return (sbyte*)p;
        }

        internal unsafe void Free()
        {
            IntPtr[] toFree;
            lock (strings)
            {
                foreach (IntPtr p in strings)
                    Marshal.FreeHGlobal(p);
                strings.Clear();
            }
            lock (blocks)
            {
                toFree = blocks.ToArray();
                blocks.Clear();
            }
            foreach (IntPtr p in toFree)
                Heap.Delete((void*)p);
        }
    }

    /// <summary>
    /// The state of a block that stands for part of an engine object.
    /// </summary>
    public sealed class Part
    {
        public NativeObject Owner;
        public object Value;
    }
}
