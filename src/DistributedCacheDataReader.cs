/*
 * Reads the entries of one directory as rows of four fields: Name, Size, Type and CreationDate.
 * After construction, GetDirectory must be called to list the directory and set up an enumerator
 * over the entries. Each Read then copies the next entry into a shared column buffer that the Get
 * methods read. Field names, types and sizes come from parallel arrays indexed by ordinal, and
 * GetSchemaTable reports them as well. When built with a connection, closing the reader also
 * closes that connection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace DistributedCacheDataProvider
{
    public class DistributedCacheDataReader : DbDataReader, IEnumerable
    {
        /// <summary>
        /// These three arrays run in parallel by ordinal: 0 Name string, 1 Size long, 2 Type
        /// string, 3 CreationDate DateTime.
        /// </summary>
        internal string[] _names = { "Name", "Size", "Type", "CreationDate" };
        internal Type[] _types = {typeof(string),typeof(long),typeof(string),typeof(DateTime) };
        /// <summary>
        /// Holds the current row, overwritten by each successful Read; entries are null until the
        /// first Read.
        /// </summary>
        internal object[] _cols = new object[4];
        /// <summary>
        /// These values are only reported as ColumnSize in GetSchemaTable.
        /// </summary>
        internal int[] _sizes = {1024,8,9,8};

        private int _depth = 0;
        private bool _isClosed = false;
        /// <summary>
        /// GetDirectory sets this to the entry count, and HasRows is derived from it.
        /// </summary>
        private int _RecordsAffected;
        /// <summary>
        /// Must equal the length of the parallel arrays, because GetSchemaTable and GetValues index
        /// every array up to this count.
        /// </summary>
        private int _fieldCount =4;

        internal DirectoryInfo _dir;
        /// <summary>
        /// GetDirectory takes this snapshot once; _ie walks the same array, and _CurrentRow is kept
        /// in step with it so Read can index the entry.
        /// </summary>
        internal FileSystemInfo[] _fsi;
        internal  int _CurrentRow;
        internal IEnumerator _ie;
        
        /// <summary>
        /// Set only by the two-argument constructor, which the command uses for
        /// CommandBehavior.CloseConnection.
        /// </summary>
        private IDbConnection _Connection = null;

        #region Constructors
        internal DistributedCacheDataReader() : base()
        {
            Debug.WriteLine("DistributedCacheDataReader.constructor",
                            "DistributedCacheDataReader");
        }

        /// <summary>
        /// The command string is not stored; rows come only from a later GetDirectory call.
        /// </summary>
        internal DistributedCacheDataReader(string command) : base()
        {
            Debug.WriteLine("DistributedCacheDataReader.constructor",
                            "DistributedCacheDataReader(cmd)");

        }

        internal DistributedCacheDataReader(string command,
            IDbConnection conn) : base()
        {
            Debug.WriteLine("DistributedCacheDataReader.constructor",
                            "DistributedCacheDataReader(cmd, conn)");
            _Connection = conn;
        }
        #endregion

        #region NotImpl
        private void NotSupported()
        {
            throw new NotSupportedException();
        }
        #endregion

        public override DataTable GetSchemaTable()
        {
            Debug.WriteLine("DistributedCacheDataReader.GetSchemaTable",
                            "DistributedCacheDataReader");
            DataTable dt = new DataTable();
            dt.Columns.Add("ColumnName", typeof(String));
            dt.Columns.Add("ColumnSize", typeof(int));
            dt.Columns.Add("ColumnOrdinal", typeof(int));
            dt.Columns.Add("NumericPrecision", typeof(Int16));
            dt.Columns.Add("NumericScale", typeof(Int16));
            dt.Columns.Add("DataType", typeof(Type));
            dt.Columns.Add("AllowDBNull",typeof(bool));
            dt.Columns.Add("IsReadOnly",typeof(bool));
            dt.Columns.Add("IsUnique",typeof(bool));
            dt.Columns.Add("IsRowVersion",typeof(bool));
            dt.Columns.Add("IsKey",typeof(bool));
            dt.Columns.Add("IsAutoIncrement",typeof(bool));
            dt.Columns.Add("IsLong",typeof(bool));

            // One schema row per field, each read-only and non-null with precision and scale 0;
            // IsKey stays false for all of them.
            for (int i = 0; i < _fieldCount; i++)
            {
                DataRow myrow = dt.NewRow();
                myrow["ColumnName"] = _names[i];
                myrow["ColumnSize"] = _sizes[i];
                myrow["ColumnOrdinal"] = i;
                myrow["NumericPrecision"] = 0;
                myrow["NumericScale"] = 0;
                myrow["DataType"] = _types[i];
                myrow["AllowDBNull"] = false;
                myrow["IsReadOnly"] = true;
                myrow["IsUnique"]=false;
                myrow["IsRowVersion"] = false;
                myrow["IsKey"] = false;
                myrow["IsAutoIncrement"] = false;
                myrow["IsLong"] = false;
                if (_names[i] == "Name") // this is our table's key
                    myrow["IsUnique"] = true;
                dt.Rows.Add(myrow);
            }
            return dt;
        }

        public override void Close()
        {
            Debug.WriteLine("DistributedCacheDataReader.Close",
                            "DistributedCacheDataReader");
            // Flags the reader closed and, if it was given a connection, closes that too; calling
            // this again closes the connection again.
            _isClosed = true;
            if (_Connection != null)
                _Connection.Close();
        }

        public override bool NextResult()
        {
            Debug.WriteLine("DistributedCacheDataReader.NextResult",
                            "DistributedCacheDataReader");
            // There is only one result set, so this always returns false.
            return false;
        }

        public override bool Read()
        {
            Debug.WriteLine("DistributedCacheDataReader.Read",
                            "DistributedCacheDataReader");
            if (_ie != null)
            {
                bool moved = _ie.MoveNext();
                if (moved)
                {
                    // Starts at -1 from GetDirectory, so the first successful MoveNext lands on
                    // index 0 of the same array the enumerator walks.
                    ++_CurrentRow;
                    // A FileSystemInfo from GetFileSystemInfos is a FileInfo or a DirectoryInfo,
                    // so the else branch can cast directly.
                    if (_fsi[_CurrentRow] is FileInfo)
                    {
                        FileInfo fi = (FileInfo)_fsi[_CurrentRow];
                        _cols[0] = fi.Name;
                        _cols[1] = fi.Length;
                        _cols[2] = "File";
                        _cols[3] = fi.CreationTime;
                    }
                    else
                    {
                        DirectoryInfo di = (DirectoryInfo)_fsi[_CurrentRow];
                        _cols[0] = di.Name;
                        // Boxed as a long so that Size stays Int64 for directories too, matching
                        // _types[1]; a plain 0 would box an int and GetInt64 would throw.
                        _cols[1] = 0L;
                        _cols[2] = "Directory";
                        _cols[3] = di.CreationTime;
                    }
                }
                return moved;
            }
            // Before GetDirectory, _ie is null and no row is available.
            return false;
        }

        public override int Depth
        {
            get
            {
                Debug.WriteLine("DistributedCacheDataReader.get_Depth",
                                "DistributedCacheDataReader");
                return _depth;
            }
        }

        public override bool IsClosed
        {
            get
            {
                Debug.WriteLine("DistributedCacheDataReader.get_IsClosed",
                                "DistributedCacheDataReader");
                return _isClosed;
            }
        }

        public override int RecordsAffected
        {
            get
            {
                Debug.WriteLine("DistributedCacheDataReader.get_RecordsAffected",
                                "DistributedCacheDataReader");
                return _RecordsAffected;
            }
        }

        public override bool GetBoolean(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetBoolean",
                            "DistributedCacheDataReader");
            // The typed getters unbox _cols[i] directly, so the stored type must match exactly:
            // GetInt64(1) returns the Size, GetInt32(1) throws InvalidCastException, and any
            // value-type getter throws before the first Read, when the slot is null.
            return (bool) _cols[i];
        }

        public override byte GetByte(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetByte",
                            "DistributedCacheDataReader");
            return (byte) _cols[i];
        }

        public override long GetBytes(int i, long fieldoffset,
            byte[] buffer, int length, int bufferoffset)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetBytes",
                            "DistributedCacheDataReader");
            // Byte and char streaming both throw NotSupportedException.
            NotSupported();
            return 0;
        }

        public override char GetChar(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetChar",
                            "DistributedCacheDataReader");
            return (char) _cols[i];
        }

        public override long GetChars(int i, long fieldoffset,
            char[] buffer, int length, int bufferoffset)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetChars",
                            "DistributedCacheDataReader");
            NotSupported();
            return 0;
        }

        public override string GetDataTypeName(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetDataTypeName",
                            "DistributedCacheDataReader");
            // Returns the CLR type's full name, for example "System.Int64" for ordinal 1.
            return _types[i].ToString();
        }

        public override DateTime GetDateTime(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetDateTime",
                            "DistributedCacheDataReader");
            return (DateTime) _cols[i];
        }

        public override decimal GetDecimal(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetDecimal",
                            "DistributedCacheDataReader");
            return (decimal) _cols[i];
        }

        public override double GetDouble(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetDouble",
                            "DistributedCacheDataReader");
            return (double) _cols[i];
        }

        public override Type GetFieldType(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetFieldType",
                            "DistributedCacheDataReader");
            return _types[i];
        }

        public override float GetFloat(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetFloat",
                            "DistributedCacheDataReader");
            return (float) _cols[i];
        }

        public override Guid GetGuid(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetGuid",
                            "DistributedCacheDataReader");
            return (Guid) _cols[i];
        }

        public override Int16 GetInt16(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetInt16",
                            "DistributedCacheDataReader");
            return (Int16) _cols[i];
        }

        public override Int32 GetInt32(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetInt32",
                            "DistributedCacheDataReader");
            return (Int32) _cols[i];
        }

        public override Int64 GetInt64(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetInt64",
                            "DistributedCacheDataReader");
            return (Int64) _cols[i];
        }

        public override string GetName(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetName",
                            "DistributedCacheDataReader");
            return _names[i];
        }

        public override int GetOrdinal(string name)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetOrdinal",
                            "DistributedCacheDataReader");
            // Matching is exact and case-sensitive; an unknown name gives -1.
            return Array.IndexOf(_names, name);
        }

        public override string GetString(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetString",
                            "DistributedCacheDataReader");
            return (string) _cols[i];
        }

        public override object GetValue(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetValue",
                            "DistributedCacheDataReader");
            return _cols[i];
        }

        /// <summary>
        /// The values array needs at least four slots; any slots beyond the fourth are left
        /// untouched.
        /// </summary>
        public override int GetValues(object[] values)
        {
            Debug.WriteLine("DistributedCacheDataReader.GetValues",
                            "DistributedCacheDataReader");
            // 4 fields in the metadata
            for (int i = 0; i < _fieldCount; i++)
                values[i] = _cols[i];
            return _fieldCount;
        }

        public override bool IsDBNull(int i)
        {
            Debug.WriteLine("DistributedCacheDataReader.IsDBNull",
                            "DistributedCacheDataReader");
            // Always false, since Read never stores DBNull.
            return false;
        }

        public override bool HasRows
        {
            get
            {
                Debug.WriteLine("DistributedCacheDataReader.get_HasRows",
                                "DistributedCacheDataReader");
                // Reflects how many entries the listing found, not how far Read has advanced:
                // still true after the last row has been read.
                return _RecordsAffected > 0;
            }
        }

        public override int FieldCount
        {
            get
            {
                Debug.WriteLine("DistributedCacheDataReader.get_FieldCount",
                                "DistributedCacheDataReader");
                return _fieldCount;
            }
        }

        public override object this[string name]
        {
            get
            {
                Debug.WriteLine("DistributedCacheDataReader.get_this[string]",
                                "DistributedCacheDataReader");
                // An unknown name yields index -1, and this[-1] throws IndexOutOfRangeException.
                return this[Array.IndexOf(_names, name)];
            }
        }

        public override object this[int i]
        {
            get
            {
                Debug.WriteLine("DistributedCacheDataReader.get_this[int]",
                                "DistributedCacheDataReader");
                return _cols[i];
            }
        }

        public override IEnumerator GetEnumerator()
        {
            // DbEnumerator advances by calling Read on this reader, so enumerating consumes the
            // same rows as direct Read calls.
            return new DbEnumerator(this);
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        /// <summary>
        /// Must run before Read; it also sets _isClosed back to false, so a closed reader can be
        /// refilled.
        /// </summary>
        internal void GetDirectory(string command)
        {
            _dir = new DirectoryInfo(command);
            // Lists only the directory's own entries, without recursing; a missing path throws
            // DirectoryNotFoundException.
            _fsi = _dir.GetFileSystemInfos();
            _RecordsAffected = _fsi.Length;
            _CurrentRow = -1;
            _ie = _fsi.GetEnumerator();
            _isClosed = false;
        }
    }
}
