/*
 * Implements IDbSchema in a limited way. Dispose, the DbConnection property and the parameterless
 * GetSchema all throw NotImplementedException. The two GetSchema overloads that take a collection
 * name fetch a cache named TestCache, then return the same fixed one-row table.
 */
using System;
using System.Diagnostics;
using System.Data;
using System.Data.Common;
using System.Data.Caching;
using Microsoft.DataWarehouse.Design;

namespace DistributedCacheDataProvider
{
    public class DistributedCacheSchema : IDbSchema
    {
        #region IDbSchema Members

        public System.Data.Common.DbConnection DbConnection
        {
            get
            {
                throw new System.NotImplementedException();
            }
            set
            {
                throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Disposal throws, so using this object in a using block raises NotImplementedException at
        /// the end of the block.
        /// </summary>
        public void Dispose()
        {
            throw new System.NotImplementedException();
        }

        public System.Data.DataTable GetSchema()
        {
            throw new System.NotImplementedException();
        }

        public System.Data.DataTable GetSchema(string collectionName)
        {
            Debug.WriteLine("DistributedCacheSchema.GetSchema(string collectionName)",
              "DistributedCacheSchema");

            // The cache is fetched on each call, but the table below is built from constants only.
            CacheFactory cacheFactory = new CacheFactory();
            Cache cache = cacheFactory.GetCache("TestCache");

            DataTable dt = new DataTable();
            dt.Columns.Add("Test Column");
            DataRow row = dt.NewRow();
            row[0] = "Test Column Value";
            dt.Rows.Add(row);
            return dt;
        }

        /// <summary>
        /// Ignores restrictionValues and returns the same table as the single-argument overload.
        /// </summary>
        public System.Data.DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            Debug.WriteLine("DistributedCacheSchema.GetSchema(string collectionName, string[] restrictionValues)",
              "DistributedCacheSchema");
            Debug.WriteLine("DistributedCacheSchema.GetSchema(string collectionName)",
              "DistributedCacheSchema");

            CacheFactory cacheFactory = new CacheFactory();
            Cache cache = cacheFactory.GetCache("TestCache");

            DataTable dt = new DataTable();
            dt.Columns.Add("Test Column");
            DataRow row = dt.NewRow();
            row[0] = "Test Column Value";
            dt.Rows.Add(row);
            return dt;
        }

        #endregion
    }
}
