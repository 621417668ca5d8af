// Stand-in for Microsoft.DataWarehouse.Design, part of the design-tools host program that no
// registry serves: the IDbSchema interface as DistributedCacheSchema implements it.
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.DataWarehouse.Design
{
    public interface IDbSchema : IDisposable
    {
        DbConnection DbConnection { get; set; }

        DataTable GetSchema();

        DataTable GetSchema(string collectionName);

        DataTable GetSchema(string collectionName, string[] restrictionValues);
    }
}
