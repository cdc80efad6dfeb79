using System;
using System.Collections.Generic;
using System.Linq;

namespace Tekla.Reviewer.ViewModel
{
    /// <summary>
    /// Contains path arguments.
    /// </summary>
    public class PathEventArgs : EventArgs
    {
        /// <summary>
        /// Holds either the one-element array from the single-path constructor or the sequence
        /// given by the caller, used as is.
        /// </summary>
        private readonly IEnumerable<string> paths;

        /// <summary>
        /// Initializes a new instance of the <see cref="PathEventArgs"/> class.
        /// </summary>
        /// <param name="path"></param>
        public PathEventArgs(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            paths = new string[] { path };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PathEventArgs"/> class.
        /// </summary>
        /// <param name="paths">The paths.</param>
        public PathEventArgs(IEnumerable<string> paths)
        {
            if (paths == null)
                throw new ArgumentNullException("paths");

            // The sequence is not copied; a lazy sequence is enumerated again on each read of Path
            // or Paths.
            this.paths = paths;
        }

        public string Path
        {
            get
            {
                // Null when the sequence is empty.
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
