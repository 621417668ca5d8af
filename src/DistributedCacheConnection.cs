/*
 * Provides an ADO.NET connection whose only real state is an open or closed flag. Open and Close
 * just set that flag, and DistributedCacheCommand checks it before executing. Commands made
 * through CreateDbCommand come back already bound to this connection. GetSchema for a named
 * collection gets a cache called TestCache from CacheFactory and then returns a fixed one-row
 * table.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Data.Caching;

namespace DistributedCacheDataProvider
{
    public class DistributedCacheConnection : DbConnection
    {
        // members to hold the state of the connection
        private string _ConnectionString = "";
        /// <summary>
        /// None of these four fields is ever assigned after initialisation, so ConnectionTimeout
        /// reports 0 and Database, DataSource and ServerVersion report empty strings.
        /// </summary>
        private int _ConnectionTimeout = 0;
        private string _Database = "";
        private string _DataSource = "";
        private string _ServerVersion = "";
        private ConnectionState _State = ConnectionState.Closed;

        // default constructor 

        public DistributedCacheConnection() : base()
        {
            Debug.WriteLine("DistributedCacheConnection.constructor", "DistributedCacheConnection");
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel iso)
        {
            Debug.WriteLine("DistributedCacheConnection.BeginDbTransaction",
                "DistributedCacheConnection");
            // No transaction object is created; BeginTransaction hands callers null.
            return null;
        }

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

        public override void ChangeDatabase(string newdb)
        {
            Debug.WriteLine("DistributedCacheConnection.ChangeDatabase",
                "DistributedCacheConnection");
            // ChangeDatabase always throws NotSupportedException.
            NotSupported();
        }

        public override void Close()
        {
            Debug.WriteLine("DistributedCacheConnection.Close",
                "DistributedCacheConnection");
            // Only the flag changes, so a second Close just sets Closed again; readers created
            // with CommandBehavior.CloseConnection call this from their own Close.
            _State = ConnectionState.Closed;
        }

        protected override DbCommand CreateDbCommand()
        {
            Debug.WriteLine("DistributedCacheConnection.CreateDbCommand",
                "DistributedCacheConnection");
            DbCommand cmd = new DistributedCacheCommand();
            // Binding here lets the command pass its connection check once this connection is
            // opened; its text is still the default directory path until set.
            cmd.Connection = this;
            return cmd;
        }

        public override void Open()
        {
            Debug.WriteLine("DistributedCacheConnection.Open",
                "DistributedCacheConnection");
            // Open neither reads the connection string nor contacts a cache, so it succeeds
            // whatever the connection string holds.
            _State = ConnectionState.Open;
        }

        public override string ConnectionString
        {
            get
            {
                Debug.WriteLine("DistributedCacheConnection.get_ConnectionString",
                    "DistributedCacheConnection");
                return _ConnectionString;
            }
            set
            {
                Debug.WriteLine("DistributedCacheConnection.set_ConnectionString",
                    "DistributedCacheConnection");
                // The string is stored as given; nothing in this class parses it.
                _ConnectionString = value;
            }
        }

        public override int ConnectionTimeout
        {
            get
            {
                Debug.WriteLine("DistributedCacheConnection.get_ConnectionTimeout",
                    "DistributedCacheConnection");
                return _ConnectionTimeout;
            }
        }

        public override string Database
        {
            get
            {
                Debug.WriteLine("DistributedCacheConnection.get_Database",
                    "DistributedCacheConnection");
                return _Database;
            }
        }

        public override string DataSource
        {
            get
            {
                Debug.WriteLine("DistributedCacheConnection.get_DataSource",
                    "DistributedCacheConnection");
                return _DataSource;
            }
        }

        public override string ServerVersion
        {
            get
            {
                Debug.WriteLine("DistributedCacheConnection.get_ServerVersion",
                    "DistributedCacheConnection");
                return _ServerVersion;
            }
        }

        public override ConnectionState State
        {
            get
            {
                Debug.WriteLine("DistributedCacheConnection.get_State",
                    "DistributedCacheConnection");
                return _State;
            }
        }

        // All conditional access providers need to
        // override GetSchema.
        public override DataTable GetSchema()
        {
            Debug.WriteLine("DistributedCacheConnection.GetSchema()",
                "DistributedCacheConnection");
            // Defers to the DbConnection base implementation.
            return base.GetSchema();
        }

        public override DataTable GetSchema(string collectionName)
        {
            Debug.WriteLine("DistributedCacheConnection.GetSchema(string collectionName)",
                           "DistributedCacheConnection");

            // A cache named TestCache is fetched on every call, before the table is built; the
            // table returned does not depend on the cache or on collectionName.
            CacheFactory cacheFactory = new CacheFactory();
            Cache cache = cacheFactory.GetCache("TestCache");
            
            // The result always has one column, "Test Column", holding one row.
            DataTable dt = new DataTable();
            dt.Columns.Add("Test Column");
            DataRow row = dt.NewRow();
            row[0] = "Test Column Value";
            dt.Rows.Add(row);
            return dt;
        }

        public override DataTable GetSchema(string collectionName,
            string[] restrictionValues)
        {
            Debug.WriteLine("DistributedCacheConnection.GetSchema(string collectionName, string[] restrictionValues)",
              "DistributedCacheConnection");

            // With restrictions, this overload defers to the base implementation rather than
            // building the fixed table.
            return base.GetSchema(collectionName, restrictionValues);
        }
    }
}
