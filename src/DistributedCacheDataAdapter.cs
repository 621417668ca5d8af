using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

// this is not needed.  I am providing it as a sample of 
// what you would need to do to create your own data adapter
// as I have chosen not to provide the FillDataSet or Update methods.

// By default, all providers ship with the data adapter capabilities
// set to not including FillDataSet and Update functionality.
namespace DistributedCacheDataProvider
{
    /// <summary>
    /// Adapter built on the base DbDataAdapter. Row update events are turned off, so it can fill
    /// but not push updates back.
    /// </summary>
    internal class DistributedCacheDataAdapter : DbDataAdapter
    {
        #region Constructors

        public DistributedCacheDataAdapter() : base()
        {
            Debug.WriteLine("DistributedCacheDataAdapter.constructor",
                "DistributedCacheDataAdapter");
        }

        public DistributedCacheDataAdapter(DistributedCacheCommand cmd)
            :
            base()
        {
            Debug.WriteLine("DistributedCacheDataAdapter.constructor(cmd)",
                "DistributedCacheDataAdapter");
            // The command passed in becomes the select command as is; no connection check happens
            // until it runs.
            this.SelectCommand = cmd;
        }

        public DistributedCacheDataAdapter(string strCommand, DistributedCacheConnection conn)
            : base()
        {
            Debug.WriteLine("DistributedCacheDataAdapter.constructor(string, conn)",
                "DistributedCacheDataAdapter");
            // The text and connection are wrapped in a new command, so the text is treated as a
            // folder path when the adapter fills.
            this.SelectCommand = new DistributedCacheCommand(
                strCommand, conn);
        }
        #endregion

        #region NotImpl
        private void NotSupported()
        {
            throw new NotSupportedException();
        }

        private void NotImpl()
        {
            throw new NotImplementedException();
        }
        #endregion

        protected override RowUpdatedEventArgs CreateRowUpdatedEvent(
            DataRow dataRow, IDbCommand command,
            StatementType statementType,
            DataTableMapping tableMapping)
        {
            Debug.WriteLine("DistributedCacheDataAdapter.CreateRowUpdatedEvent",
                "DistributedCacheDataAdapter");
            // Throws before any event args object exists; the return after it is never reached.
            NotSupported();
            return null;
        }

        protected override RowUpdatingEventArgs CreateRowUpdatingEvent(
            DataRow dataRow, IDbCommand command,
            StatementType statementType,
            DataTableMapping tableMapping)
        {
            Debug.WriteLine("DistributedCacheDataAdapter.CreateRowUpdatingEvent",
                "DistributedCacheDataAdapter");
            NotSupported();
            return null;
        }

        /// <summary>
        /// Overridden to do nothing, so RowUpdated is never raised on subscribers.
        /// </summary>
        protected override void OnRowUpdated(RowUpdatedEventArgs args)
        {
            Debug.WriteLine("DistributedCacheDataAdapter.OnRowUpdated",
                "DistributedCacheDataAdapter");
        }

        /// <summary>
        /// Overridden to do nothing, so RowUpdating is never raised either.
        /// </summary>
        protected override void OnRowUpdating(RowUpdatingEventArgs args)
        {
            Debug.WriteLine("DistributedCacheDataAdapter.OnRowUpdating",
                "DistributedCacheDataAdapter");
        }
    }
}
