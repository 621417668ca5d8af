/*
 * Supplies the provider's connections, commands, data adapters and connection string builders as
 * new instances. The public static Instance field is the one DbProviderFactories looks up, and the
 * static constructor fills it once.
 */
using System.Data.Common;

namespace DistributedCacheDataProvider
{
    public class DistributedCacheFactory : DbProviderFactory
    {
        //static initializer
        public static DistributedCacheFactory Instance = null;
        static DistributedCacheFactory()
        {
            Instance = new DistributedCacheFactory();
        }

        public override DbCommand CreateCommand()
        {
            return new DistributedCacheCommand();
        }

        public override DbConnection CreateConnection()
        {
            return new DistributedCacheConnection();
        }

        // this method isn't required 
        public override DbConnectionStringBuilder
            CreateConnectionStringBuilder()
        {
            // Returns the provider's internal builder type typed as the public base class.
            return new DistributedCacheConnectionStringBuilder();
        }

        // this method isn't required 
        public override DbDataAdapter CreateDataAdapter()
        {
            return new DistributedCacheDataAdapter();
        }
    }
}
