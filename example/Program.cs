/*
 * Registers the provider factory under its invariant name, gets it back through
 * DbProviderFactories and drives one connection through each kind of use: reading rows, a
 * non-query count, an adapter fill and two schema lookups. The command text comes from the first
 * argument and is reused by the adapter, so every step lists the same folder. Any exception ends
 * the run with its message on standard error and exit code 1.
 */
using System;
using System.Data;
using System.Data.Common;
using DistributedCacheDataProvider;

namespace Example
{
    /// <summary>
    /// Does a host's part: loads the provider by invariant name and uses it on one folder.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                // Registration has to come before GetFactory, which looks the provider up by this
                // name.
                DbProviderFactories.RegisterFactory("DistributedCacheDataProvider", typeof(DistributedCacheFactory));
                DbProviderFactory factory = DbProviderFactories.GetFactory("DistributedCacheDataProvider");

                using DbConnection connection = factory.CreateConnection();
                connection.Open();
                DbCommand command = connection.CreateCommand();
                // With no argument, args[0] throws IndexOutOfRangeException, which the catch turns
                // into exit code 1.
                command.CommandText = args[0];

                using (DbDataReader reader = command.ExecuteReader())
                {
                    // Columns are read by position in the order Name, Size, Type, CreationDate, so
                    // Size must be read as Int64 and CreationDate as DateTime.
                    while (reader.Read())
                        Console.WriteLine("{0}\t{1}\t{2}\t{3}", reader.GetString(0), reader.GetInt64(1),
                            reader.GetString(2), reader.GetDateTime(3));
                }
                // The count is the number of folder entries, which is 3 for the tests' folder.
                Console.WriteLine("ExecuteNonQuery: {0}", command.ExecuteNonQuery());

                DbDataAdapter adapter = factory.CreateDataAdapter();
                // Sharing the command means Fill lists the same folder again and prints how many
                // rows it added to the new DataSet.
                adapter.SelectCommand = command;
                Console.WriteLine("Rows filled: {0}", adapter.Fill(new DataSet()));

                Print("connection.GetSchema(\"Tables\")", connection.GetSchema("Tables"));
                // DistributedCacheSchema answers the design-time lookup without any connection,
                // and it gives the same single test row as connection.GetSchema.
                Print("DistributedCacheSchema.GetSchema(\"Tables\")", new DistributedCacheSchema().GetSchema("Tables"));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        private static void Print(string title, DataTable table)
        {
            Console.WriteLine(title);
            foreach (DataRow row in table.Rows)
                foreach (DataColumn column in table.Columns)
                    Console.WriteLine("  {0}: {1}", column.ColumnName, row[column]);
        }
    }
}
