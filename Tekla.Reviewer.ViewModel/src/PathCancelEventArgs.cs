using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Tekla.Reviewer.ViewModel
{
	/// <summary>
	/// Contains path and cancellation arguments.
	/// </summary>
	public class PathCancelEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Holds a one-element array or the caller's sequence as given; neither constructor lets it
		/// be null.
		/// </summary>
		private readonly IEnumerable<string> paths;

		/// <summary>
		/// Initializes a new instance of the <see cref="PathCancelEventArgs"/> class.
		/// </summary>
		/// <param name="path"></param>
		public PathCancelEventArgs(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			paths = new string[] { path };
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="PathCancelEventArgs"/> class.
		/// </summary>
		/// <param name="paths">The paths.</param>
		public PathCancelEventArgs(IEnumerable<string> paths)
		{
			if (paths == null)
				throw new ArgumentNullException("paths");

			// Kept as passed without copying, so later changes to the source show through Paths.
			this.paths = paths;
		}

		public string Path
		{
			get
			{
				// Returns the first path, or null for an empty sequence.
				return Paths.FirstOrDefault();
			}
		}

		public IEnumerable<string> Paths
		{
			get
			{
				return paths ?? Enumerable.Empty<string>();
			}
		}
	}
}
