/*
 * Gathers a subject, body, attachment paths and recipients and hands them to MAPISendMail, which
 * opens the default mail client's compose window. ShowDialog starts an STA thread that runs
 * ShowMail. ShowMail fills the message, takes the recipients' unmanaged form for the length of the
 * call, builds an unmanaged array of file descriptors, calls MAPI and frees that array in a
 * finally block. AllocFiles and FreeFiles have to be paired with the same count, because FreeFiles
 * walks that many entries to release the strings marshalled into them.
 */
namespace Tekla.Mail
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Threading;

	/// <summary>
	/// A mail message handed to the default mail client through Simple MAPI.
	/// </summary>
	public class MapiMailMessage
	{
		public MapiMailMessage()
		{
			this.Subject = string.Empty;
			this.Body = string.Empty;
			this.Files = new List<string>();
			this.Recipients = new RecipientCollection();
		}

		public string Subject { get; set; }

		public string Body { get; set; }

		public List<string> Files { get; set; }

		public RecipientCollection Recipients { get; private set; }

		/// <summary>
		/// Opens the mail client's compose window on a separate STA thread and returns at once.
		/// </summary>
		public void ShowDialog()
		{
			// ShowDialog does not join the thread, so it returns before the compose window is
			// handled.
			var thread = new Thread(this.ShowMail);
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
		}

		private void ShowMail()
		{
			var message = new MAPIHelperInterop.MapiMessage { Subject = this.Subject, NoteText = this.Body };
			// The recipients' handle is valid only inside this using block, so the MAPI call stays
			// inside it.
			using (var recipients = this.Recipients.AsInteropFormatted())
			{
				message.Recipients = recipients.Handle;
				message.RecipientCount = this.Recipients.Count;
				// The count comes back through the out argument straight into the message's
				// FileCount field.
				message.Files = this.AllocFiles(out message.FileCount);
				try
				{
					MAPIHelperInterop.MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPIHelperInterop.MAPI_LOGON_UI | MAPIHelperInterop.MAPI_DIALOG, 0);
				}
				finally
				{
					this.FreeFiles(message.Files, message.FileCount);
				}
			}
		}

		private IntPtr AllocFiles(out int count)
		{
			count = this.Files == null ? 0 : this.Files.Count;
			if (count == 0)
			{
				return IntPtr.Zero;
			}

			int size = Marshal.SizeOf(typeof(MAPIHelperInterop.MapiFileDesc));
			// One contiguous block of count entries. For example, 3 files with a 24-byte
			// descriptor (three ints and three pointers in a 32-bit process) give 72 bytes.
			IntPtr handle = Marshal.AllocHGlobal(count * size);
			long ptr = handle.ToInt64();
			foreach (var file in this.Files)
			{
				// A Position of -1 asks the client not to place the attachment inside the body
				// text; Name is the file name shown for it.
				var desc = new MAPIHelperInterop.MapiFileDesc { Position = -1, Path = file, Name = Path.GetFileName(file) };
				// The memory is new, so no old content is freed; the call allocates ANSI copies of
				// Path and Name.
				Marshal.StructureToPtr(desc, new IntPtr(ptr), false);
				ptr += size;
			}

			return handle;
		}

		private void FreeFiles(IntPtr handle, int count)
		{
			if (handle == IntPtr.Zero)
			{
				return;
			}

			int size = Marshal.SizeOf(typeof(MAPIHelperInterop.MapiFileDesc));
			long ptr = handle.ToInt64();
			for (int ix = 0; ix < count; ix++)
			{
				// Frees the ANSI strings that StructureToPtr allocated for this entry before the
				// block itself is freed.
				Marshal.DestroyStructure(new IntPtr(ptr), typeof(MAPIHelperInterop.MapiFileDesc));
				ptr += size;
			}

			Marshal.FreeHGlobal(handle);
		}

		internal static class MAPIHelperInterop
		{
			/// <summary>
			/// LOGON_UI lets the client ask for a logon; DIALOG shows the compose window instead of
			/// sending the message directly.
			/// </summary>
			public const int MAPI_LOGON_UI = 0x1;
			public const int MAPI_DIALOG = 0x8;

			[DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
			public static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
			public class MapiMessage
			{
				public int Reserved;
				public string Subject;
				public string NoteText;
				public string MessageType;
				public string DateReceived;
				public string ConversationID;
				public int Flags;
				public IntPtr Originator;
				public int RecipientCount;
				public IntPtr Recipients;
				public int FileCount;
				public IntPtr Files;
			}

			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
			public class MapiFileDesc
			{
				public int Reserved;
				public int Flags;
				public int Position;
				public string Path;
				public string Name;
				public IntPtr Type;
			}

			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
			public struct MapiRecipDesc
			{
				public int reserved;
				public int RecipientClass;
				public string Name;
				public string Address;
				public int eIDSize;
				public IntPtr EntryID;
			}
		}
	}
}
