/*
 * Carries the source and target paths of a file copy to event handlers, which can ask to cancel
 * through the inherited Cancel flag.
 */
namespace Tekla.Reviewer.ViewModel
{
	using System;
	using System.ComponentModel;

	public class CopyFileEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Null for either path throws ArgumentNullException; empty strings are accepted.
		/// </summary>
		public CopyFileEventArgs(string pathToSourceFile, string pathToTargetFile)
		{
			if (pathToSourceFile == null)
				throw new ArgumentNullException("pathToSourceFile");

			if (pathToTargetFile == null)
				throw new ArgumentNullException("pathToTargetFile");

			this.PathToSourceFile = pathToSourceFile;
			this.PathToTargetFile = pathToTargetFile;
		}

		public string PathToSourceFile { get; private set; }

		public string PathToTargetFile { get; private set; }
	}
}
