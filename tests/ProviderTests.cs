/*
 * Runs the provider the way a host does. Each test's constructor builds a fresh temporary folder,
 * registers the factory under its invariant name and fetches it, and xUnit calls Dispose after the
 * test to delete that folder recursively. OpenCommand gives a command on an open connection, aimed
 * at that folder, and most tests start from it. The checks cover the factory's object types,
 * connection state, the reader's columns and rows, CloseConnection, the non-query count, adapter
 * filling, both schema paths and the command's rules and error paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using DistributedCacheDataProvider;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test gets the provider as a host does and its own folder: a.txt (3 bytes), b.txt
    /// (5 bytes) and the subfolder sub.
    /// </summary>
    public class ProviderTests : IDisposable
    {
        /// <summary>
        /// GetRandomFileName gives each test instance its own folder under the temp path, so tests
        /// running side by side do not share entries.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly DbProviderFactory _factory;

        public ProviderTests()
        {
            // Creating sub also creates _folder itself, so the two file writes below have
            // somewhere to go; these three entries are where the tests' counts of 3 come from.
            Directory.CreateDirectory(Path.Combine(_folder, "sub"));
            File.WriteAllText(Path.Combine(_folder, "a.txt"), "abc");
            File.WriteAllText(Path.Combine(_folder, "b.txt"), "hello");
            DbProviderFactories.RegisterFactory("DistributedCacheDataProvider", typeof(DistributedCacheFactory));
            _factory = DbProviderFactories.GetFactory("DistributedCacheDataProvider");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// The connection is left open and is not disposed; the caller reaches it through the
        /// command's Connection property.
        /// </summary>
        private DbCommand OpenCommand()
        {
            DbConnection connection = _factory.CreateConnection();
            connection.Open();
            DbCommand command = connection.CreateCommand();
            command.CommandText = _folder;
            return command;
        }

        [Fact]
        public void FactoryByInvariantNameGivesThisProvidersObjects()
        {
            // GetFactory hands back the provider's single Instance rather than a new object.
            Assert.Same(DistributedCacheFactory.Instance, _factory);
            Assert.IsType<DistributedCacheConnection>(_factory.CreateConnection());
            Assert.IsType<DistributedCacheCommand>(_factory.CreateCommand());
            // The adapter and builder are checked only by type name, since the tests never refer
            // to those types directly.
            Assert.Equal("DistributedCacheDataAdapter", _factory.CreateDataAdapter().GetType().Name);
            Assert.Equal("DistributedCacheConnectionStringBuilder",
                _factory.CreateConnectionStringBuilder().GetType().Name);
        }

        [Fact]
        public void OpenAndCloseSetStateAndCommandIsBound()
        {
            DbConnection connection = _factory.CreateConnection();
            Assert.Equal(ConnectionState.Closed, connection.State);
            connection.Open();
            Assert.Equal(ConnectionState.Open, connection.State);
            // CreateCommand binds the new command to the connection it came from.
            Assert.Same(connection, connection.CreateCommand().Connection);
            connection.Close();
            Assert.Equal(ConnectionState.Closed, connection.State);
        }

        [Fact]
        public void ReaderListsEachEntryOfTheFolder()
        {
            var rows = new Dictionary<string, (long Size, string Type)>();
            using (DbDataReader reader = OpenCommand().ExecuteReader())
            {
                Assert.True(reader.HasRows);
                // The schema table gives the column order that the positional getters below rely
                // on: 0 Name, 1 Size, 2 Type, 3 CreationDate.
                Assert.Equal(new[] { "Name", "Size", "Type", "CreationDate" },
                    reader.GetSchemaTable().Rows.Cast<DataRow>().Select(row => (string)row["ColumnName"]));
                while (reader.Read())
                {
                    // The entries were made moments ago, so each creation time falls within the
                    // last hour.
                    Assert.True(reader.GetDateTime(3) > DateTime.Now.AddHours(-1));
                    // Dictionary.Add throws on a repeated key, so a duplicate entry name fails the
                    // test.
                    rows.Add(reader.GetString(0), (reader.GetInt64(1), (string)reader["Type"]));
                }
            }
            Assert.Equal(3, rows.Count);
            Assert.Equal((3L, "File"), rows["a.txt"]);
            Assert.Equal((5L, "File"), rows["b.txt"]);
            // A subfolder reports Size 0 and Type Directory, while each file reports its byte
            // length: "abc" gives 3 and "hello" gives 5.
            Assert.Equal((0L, "Directory"), rows["sub"]);
        }

        [Fact]
        public void ClosingTheReaderClosesTheConnectionOnlyWithCloseConnection()
        {
            DbCommand command = OpenCommand();
            // Plain ExecuteReader leaves the connection open when the reader closes; only
            // CommandBehavior.CloseConnection closes the connection as well.
            command.ExecuteReader().Close();
            Assert.Equal(ConnectionState.Open, command.Connection.State);
            command.ExecuteReader(CommandBehavior.CloseConnection).Close();
            Assert.Equal(ConnectionState.Closed, command.Connection.State);
        }

        [Fact]
        public void ExecuteNonQueryCountsTheEntries()
        {
            // The result is the number of entries (a.txt, b.txt and sub), not a count of changed
            // rows.
            Assert.Equal(3, OpenCommand().ExecuteNonQuery());
        }

        [Fact]
        public void AdapterFillsOneRowPerEntry()
        {
            DbDataAdapter adapter = _factory.CreateDataAdapter();
            adapter.SelectCommand = OpenCommand();
            DataSet dataSet = new DataSet();
            // Fill returns the number of rows it added, here 3, and puts them in the DataSet's
            // first table.
            Assert.Equal(3, adapter.Fill(dataSet));
            Assert.Equal(3, dataSet.Tables[0].Rows.Count);
        }

        [Fact]
        public void ConnectionGetSchemaGivesTheTestTable()
        {
            // GetSchema works here on a connection that was never opened.
            AssertTestTable(_factory.CreateConnection().GetSchema("Tables"));
        }

        [Fact]
        public void DesignTimeSchemaGivesTheTestTable()
        {
            AssertTestTable(new DistributedCacheSchema().GetSchema("Tables"));
            // A restriction array holding one null gives the same single-row table as passing no
            // restrictions.
            AssertTestTable(new DistributedCacheSchema().GetSchema("Tables", new string[] { null }));
        }

        private static void AssertTestTable(DataTable table)
        {
            // Assert.Single fails unless there is exactly one row, and that row's Test Column must
            // hold "Test Column Value".
            Assert.Equal("Test Column Value", Assert.Single(table.Rows.Cast<DataRow>())["Test Column"]);
        }

        [Fact]
        public void CommandRulesAndErrorPaths()
        {
            DbCommand command = OpenCommand();
            Assert.Equal(CommandType.Text, command.CommandType);
            // CommandType starts as Text, and setting either CommandTimeout or StoredProcedure
            // throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => command.CommandTimeout = 5);
            Assert.Throws<NotSupportedException>(() => command.CommandType = CommandType.StoredProcedure);

            // When the path does not exist, both ways of executing throw
            // DirectoryNotFoundException.
            command.CommandText = Path.Combine(_folder, "missing");
            Assert.Throws<DirectoryNotFoundException>(() => command.ExecuteReader());
            Assert.Throws<DirectoryNotFoundException>(() => command.ExecuteNonQuery());

            // Executing on a closed connection, or on a command with no connection at all, throws
            // InvalidOperationException.
            command.Connection.Close();
            Assert.Throws<InvalidOperationException>(() => command.ExecuteReader());
            Assert.Throws<InvalidOperationException>(() => command.ExecuteNonQuery());
            DbCommand unbound = _factory.CreateCommand();
            unbound.CommandText = _folder;
            Assert.Throws<InvalidOperationException>(() => unbound.ExecuteReader());
            Assert.Throws<InvalidOperationException>(() => unbound.ExecuteNonQuery());
        }
    }
}
