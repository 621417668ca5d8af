using System.Data.Common;
using System.Collections.Generic;

namespace DistributedCacheDataProvider
{
    /// <summary>
    /// Holds one keyword, DataSource, as a plain field; it does not yet read it from or write it
    /// back into the base keyword dictionary.
    /// </summary>
    internal class DistributedCacheConnectionStringBuilder : DbConnectionStringBuilder
    {
        private enum Keywords
        {
            // these need not be in alphabetical order but it seems to help
            DataSource,
        }

        /// <summary>
        /// Starts as an empty string rather than null, so callers reading DataSource never get null
        /// unless they set it.
        /// </summary>
        string _dataSource = "";

        public string DataSource
        {
            get { return _dataSource; }
            set { _dataSource = value; }
        }

        private static readonly Dictionary<string, Keywords> _keywords;
    }
}
