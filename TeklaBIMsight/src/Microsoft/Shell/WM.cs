namespace Microsoft.Shell
{
	/// <summary>
	/// Window message identifiers handed to a <see cref="NativeMethods.MessageHandler"/>.
	/// </summary>
	internal enum WM
	{
		NULL = 0x0000,
		ACTIVATE = 0x0006,
		COPYDATA = 0x004A,
	}
}
