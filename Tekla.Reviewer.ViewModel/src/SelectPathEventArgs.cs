/*
 * Cancellable event arguments for choosing one or several paths, with an optional default.
 */
namespace Tekla.Reviewer.ViewModel
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;

	public class SelectPathEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Setting Path replaces Paths with one item, or clears it on null. Reading Path gives the
		/// first entry, or null when there is none.
		/// </summary>
		public string Path
		{
			get
			{
				return Paths.FirstOrDefault();
			}
			set
			{
				this.paths = value != null ? new string[] { value } : null;
			}
		}

		public IEnumerable<string> Paths
		{
			get
			{
				return this.paths ?? Enumerable.Empty<string>();
			}
			set
			{
				this.paths = value;
			}
		}
		private IEnumerable<string> paths;

		public string DefaultPath { get; set; }
	}
}
