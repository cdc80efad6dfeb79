using System;

namespace Tekla.ModelSharingFoundation.Data.Interop
{
    /// <summary>
    /// Class that has the information about cached file
    /// </summary>
    public class CachedFileInformation
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceFileName">Source file path</param>
        /// <param name="sourceFileDate">Source file last accessed time</param>
        /// <param name="cacheCreationDate">cache creation date</param>
        /// <param name="plugInVersion">Plugin version</param>
        /// <param name="cachedUsedInMB">Cache size</param>
        public CachedFileInformation(string sourceFileName, DateTime sourceFileDate, DateTime cacheCreationDate, int plugInVersion, int cachedUsedInMB)
        {
            // Values are stored as given, with no checks, so the name may be null and the size may
            // be zero or negative.
            _sourceFileName = sourceFileName;
            _sourceFileDate = sourceFileDate;
            _cacheCreationDate = cacheCreationDate;
            _plugInVersion = plugInVersion; 
            _cacheUsedInMB = cachedUsedInMB;
        }
        #endregion
        #region method ToString

        public override string ToString()
        {
            // Only the source name, source date and cache size appear; the creation date and
            // plug-in version are left out.
            return string.Format("{0} at{1} ({2} MB)", _sourceFileName, _sourceFileDate, _cacheUsedInMB);
        }
        #endregion

        #region attributes

        /// <summary>
        /// Source file path
        /// </summary>
        public string SourceFileName
        {
            get { return _sourceFileName; }
        }

        /// <summary>
        /// Source file last accessed time
        /// </summary>
        public DateTime SourceFileDate
        {
            get { return _sourceFileDate; }
        }

        /// <summary>
        /// Cache creation date
        /// </summary>
        public DateTime CacheCreationDate
        {
            get { return _cacheCreationDate; }
        }

        /// <summary>
        /// Plugin version
        /// </summary>
        public int PlugInVersion
        {
            get { return _plugInVersion; }
        }

        /// <summary>
        /// Cache usage in MB
        /// </summary>
        public int CacheUsedInMB
        {
            get { return _cacheUsedInMB; }
        }

        /// <summary>
        /// Fields are set only in the constructor, so an instance never changes after creation.
        /// </summary>
        private string _sourceFileName;

        private DateTime _sourceFileDate;

        private DateTime _cacheCreationDate;

        private int _plugInVersion;

        private int _cacheUsedInMB;

        #endregion
    }
}
