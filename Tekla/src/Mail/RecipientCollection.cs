/*
 * Typed list of Recipient objects with convenience Add overloads. A nested disposable struct lays
 * the recipients out as one contiguous unmanaged array of MapiRecipDesc. The struct allocates
 * global memory in its constructor, so it must be disposed to destroy the marshalled structures
 * and free that block.
 */
namespace Tekla.Mail
{
	using System;
	using System.Runtime.InteropServices;

	public class RecipientCollection : System.Collections.CollectionBase
	{
		public RecipientCollection()
			: base()
		{
		}

		#region Methods

		public void Add(Recipient recipient)
		{
			base.List.Add(recipient);
		}

		public void Add(string address)
		{
			this.Add(new Recipient() { Address = address });
		}

		public void Add(string address, string displayName)
		{
			this.Add(new Recipient() { Address = address, DisplayName = displayName });
		}

		public void Add(string address, RecipientType recipientType)
		{
			this.Add(new Recipient() { Address = address, RecipientType = recipientType });
		}

		public void Add(string address, string displayName, RecipientType recipientType)
		{
			this.Add(new Recipient() { Address = address, DisplayName = displayName, RecipientType = recipientType });
		}

		#endregion Methods

		#region Properties

		public Recipient this[int index]
		{
			get { return (Recipient)List[index]; }
		}

		#endregion Properties

		internal InteropRecipientCollection AsInteropFormatted()
		{
			return new InteropRecipientCollection(this);
		}

		internal struct InteropRecipientCollection : IDisposable
		{
			public InteropRecipientCollection(RecipientCollection collection)
			{
				_count = collection.Count;
				// An empty collection yields a zero handle and allocates nothing.
				if (_count == 0)
				{
					_handle = IntPtr.Zero;
				}
				else
				{
					int size = Marshal.SizeOf(typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc));
					// One block of count times the struct size, so three recipients with a struct
					// of S bytes take 3S bytes, written back to back.
					_handle = Marshal.AllocHGlobal(_count * size);
					long ptr = _handle.ToInt64();
					foreach (Recipient recipient in collection)
					{
						var interopFormat = recipient.AsInteropFormatted();
						// fDeleteOld is false because the newly allocated memory holds no earlier
						// structure to release.
						Marshal.StructureToPtr(interopFormat, new IntPtr(ptr), false);
						ptr += size;
					}
				}
			}

			public void Dispose()
			{
				if (_handle != IntPtr.Zero)
				{
					Type manageType = typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc);
					int size = Marshal.SizeOf(manageType);
					long ptr = _handle.ToInt64();
					for (int ix = 0; ix < _count; ix++)
					{
						// Releases any unmanaged memory the marshaller allocated for this struct's
						// fields, before the block itself is freed.
						Marshal.DestroyStructure(new IntPtr(ptr), manageType);
						ptr += size;
					}
					Marshal.FreeHGlobal(_handle);
					// Resetting makes a repeated Dispose on the same variable do nothing. Copies
					// of this value type still hold the old handle.
					_handle = IntPtr.Zero;
					_count = 0;
				}
			}

			public IntPtr Handle
			{
				get { return _handle; }
			}

			private IntPtr _handle;
			private int _count;
		}
	}
}
