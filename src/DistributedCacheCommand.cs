/*
 * Turns a directory path into ADO.NET results. The command text is handed to a new
 * DistributedCacheDataReader, whose GetDirectory lists the entries of that directory.
 * ExecuteDbDataReader returns that reader ready for Read, and ExecuteNonQuery returns only the
 * number of entries the reader found. Both execute methods need a connection that is non-null and
 * in the Open state before they run. Cancel, ExecuteScalar, parameters and transactions, and any
 * timeout or command type other than the defaults are rejected with exceptions.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

namespace DistributedCacheDataProvider
{
    public class DistributedCacheCommand : DbCommand
    {
        /// <summary>
        /// The default text is a directory path because the reader passes command text straight to
        /// DirectoryInfo, so a command executed without setting CommandText lists this directory.
        /// </summary>
        private string _CommandText = "C:\\";
        CommandType _CommandType = CommandType.Text;
        /// <summary>
        /// Only zero is ever stored here, because the CommandTimeout setter throws for any other
        /// value before it assigns.
        /// </summary>
        private int _CommandTimeout = 0;
        private DbConnection _Connection;
        /// <summary>
        /// The Parameters and Transaction accessors throw before they return or assign, so these
        /// two fields keep their initial values.
        /// </summary>
        private DbParameterCollection _Parameters = null;
        private DbTransaction _Transaction;
        private bool _DesignTimeVisible = false;
        private UpdateRowSource _Source = UpdateRowSource.None;

        public DistributedCacheCommand() : base() {}

        /// <summary>
        /// The connection stays null here, so both execute methods throw InvalidOperationException
        /// until Connection is assigned and opened.
        /// </summary>
        public DistributedCacheCommand(string strCommand) : base()
        {
            Debug.WriteLine("DistributedCacheCommand.constructor(str)",
                "DistributedCacheCommand");
            _CommandText = strCommand;
        }

        /// <summary>
        /// The text is not checked here; a path that does not exist only fails later, when an
        /// execute method lists it.
        /// </summary>
        public DistributedCacheCommand(string strCommand, DistributedCacheConnection conn) : base()
        {
            Debug.WriteLine("DistributedCacheCommand.constructor(str, conn)",
                "DistributedCacheCommand");
            _Connection = conn;
            _CommandText = strCommand;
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
        
        public override void Cancel()
        {
            Debug.WriteLine("DistributedCacheCommand.Cancel",
                "DistributedCacheCommand");
            // Cancel always throws NotSupportedException.
            NotSupported();
        }

        /// <summary>
        /// Apart from the trace line this does nothing, so calling it before execution changes no
        /// state.
        /// </summary>
        public override void Prepare()
        {
            Debug.WriteLine("DistributedCacheCommand.Prepare",
                "DistributedCacheCommand");
        }

        /// <summary>
        /// Counts only the direct entries of the directory, files plus subdirectories, without
        /// recursing: a folder with 3 files and 2 subfolders returns 5.
        /// </summary>
        public override int ExecuteNonQuery()
        {
            Debug.WriteLine("DistributedCacheCommand.ExecuteNonQuery",
                "DistributedCacheCommand");
            if (_Connection == null
                || _Connection.State != ConnectionState.Open)
                throw new InvalidOperationException(
                    "Connection must valid and open");
            int recs;
            // The reader gets no connection, so the Close below only marks the reader closed and
            // leaves this command's connection open.
            DistributedCacheDataReader r = new DistributedCacheDataReader(_CommandText);
            // GetDirectory sets RecordsAffected to the entry count; a missing directory makes
            // GetFileSystemInfos throw DirectoryNotFoundException, which reaches the caller.
            r.GetDirectory(_CommandText);
            recs = r.RecordsAffected;
            r.Close();
            return recs;
        }

        /// <summary>
        /// Of the behavior flags, only CloseConnection changes what is returned; the others are
        /// traced. The reader comes back positioned before its first row.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior b)
        {
            Debug.WriteLine("DistributedCacheCommand.ExecuteDbDataReader(b)",
                "DistributedCacheCommand");
           
            // it's a good idea to throw an invalid operation exception if the
            // connection isn't open
            if (_Connection == null
                || _Connection.State != ConnectionState.Open)
                throw new InvalidOperationException(
                    "Connection must valid and open");

            // Always respect the behavior that is passed in
            if ((b & CommandBehavior.KeyInfo) > 0)
                Debug.WriteLine("Behavior includes KeyInfo");
            // SchemaOnly is only logged: the directory is still listed and rows can still be read.
            if ((b & CommandBehavior.SchemaOnly) > 0)
                Debug.WriteLine("Behavior includes SchemaOnly");
            if ((b & CommandBehavior.CloseConnection) > 0)
            {
                Debug.WriteLine(
                    "Behavior includes CloseConnection");
                // Handing the connection to the reader makes the reader's Close also close that
                // connection, which is what CloseConnection requires.
                DistributedCacheDataReader r1 = new DistributedCacheDataReader(_CommandText, _Connection);
                r1.GetDirectory(_CommandText);
                return r1;
            }
            // Without CloseConnection the reader holds no connection, so closing it leaves the
            // connection open.
            DistributedCacheDataReader r = new DistributedCacheDataReader(_CommandText);
            r.GetDirectory(_CommandText);
            return r;
        }

        public override object ExecuteScalar()
        {
            Debug.WriteLine("DistributedCacheCommand.ExecuteScalar",
                "DistributedCacheCommand");
            // ExecuteScalar throws NotImplementedException, so the return below is never reached.
            NotImpl();
            return null;
        }

        protected override DbParameter CreateDbParameter()
        {
            Debug.WriteLine("DistributedCacheCommand.CreateDbParameter",
                "DistributedCacheCommand");
            // it's going to be hard to do this without pure metadata
            NotImpl();
            return null;
        }

        public override string CommandText
        {
            get
            {
                Debug.WriteLine("DistributedCacheCommand.get_CommandText",
                    "DistributedCacheCommand");
                return _CommandText;
            }
            set
            {
                Debug.WriteLine("DistributedCacheCommand.set_CommandText",
                    "DistributedCacheCommand");
                // The value is stored unchecked and is only used when an execute method passes it
                // to DirectoryInfo.
                _CommandText = value;
            }
        }

        public override int CommandTimeout
        {
            get
            {
                Debug.WriteLine("DistributedCacheCommand.get_CommandTimeout",
                    "DistributedCacheCommand");
                return _CommandTimeout;
            }
            set
            {
                Debug.WriteLine("DistributedCacheCommand.set_CommandTimeout",
                    "DistributedCacheCommand");
                // A nonzero value throws NotSupportedException before assignment, so only 0 is
                // accepted and stored.
                if (value != 0)
                    NotSupported();
                _CommandTimeout = value;
            }
        }

        public override CommandType CommandType
        {
            get
            {
                Debug.WriteLine("DistributedCacheCommand.get_CommandType",
                    "DistributedCacheCommand");
                // Until it is set, this returns the field's starting value, CommandType.Text.
                return _CommandType;
            }
            set
            {
                Debug.WriteLine("DistributedCacheCommand.set_CommandType",
                    "DistributedCacheCommand");
                // StoredProcedure or TableDirect throw NotSupportedException and leave the field
                // unchanged; only Text passes.
                if (value != CommandType.Text)
                    NotSupported();
                _CommandType = value;
            }
        }

        protected override DbConnection DbConnection
        {
            get
            {
                Debug.WriteLine("DistributedCacheCommand.get_Connection",
                    "DistributedCacheCommand");
                return _Connection;
            }
            set
            {
                Debug.WriteLine("DistributedCacheCommand.set_Connection",
                    "DistributedCacheCommand");
                // Any DbConnection is accepted, not only a DistributedCacheConnection; the execute
                // methods check just that it is non-null and Open.
                _Connection = value;
            }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get
            {
                Debug.WriteLine("DistributedCacheCommand.get_Parameters",
                    "DistributedCacheCommand");
                // Reading Parameters throws NotSupportedException, so callers that touch the
                // Parameters property fail.
                NotSupported();
                return _Parameters;
            }
        }

        protected override DbTransaction DbTransaction
        {
            get
            {
                Debug.WriteLine("DistributedCacheCommand.get_Transaction",
                    "DistributedCacheCommand");
                // Both the getter and the setter throw NotSupportedException before touching the
                // field.
                NotSupported();
                return _Transaction;
            }
            set
            {
                Debug.WriteLine("DistributedCacheCommand.set_Transaction",
                    "DistributedCacheCommand");
                NotSupported();
                _Transaction = value;
            }
        }

        public override bool DesignTimeVisible
        {
            get
            {
                Debug.WriteLine("DistributedCacheCommand.get_DesignTimeVisible",
                    "DistributedCacheCommand");
                return _DesignTimeVisible;
            }
            set
            {
                Debug.WriteLine("DistributedCacheCommand.set_DesignTimeVisible",
                    "DistributedCacheCommand");
                _DesignTimeVisible = value;
            }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get
            {
                Debug.WriteLine("DistributedCacheCommand.get_UpdatedRowSource",
                    "DistributedCacheCommand");
                return _Source;
            }

            set
            {
                Debug.WriteLine("DistributedCacheCommand.set_UpdatedRowSource",
                    "DistributedCacheCommand");
                // The value is stored and returned, but neither execute method in this class reads
                // it.
                _Source = value;
            }
        }
    }
}
