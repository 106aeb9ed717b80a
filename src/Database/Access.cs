/*
 * Each instance opens its own connection and transaction from the static settings, which every
 * instance shares, so those must be set before the first NewAccess. Commands run through
 * NotingFailure, whose flag Dispose reads to choose between rollback and commit. Query only stores
 * SQL and parameters that LoadList runs later, so Query must come first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Dapper;
using Microsoft.Data.SqlClient;

namespace PELDEBEX.ServerCluster.Database
{
    /// <summary>
    /// A connection to the database with one transaction, committed when disposed, or rolled back if one of its commands failed.
    /// </summary>
    public class Access : IDisposable
    {
        public const int DefaultCommandTimeoutSeconds = 30;

        /// <summary>
        /// Replacing this changes the provider for every Access opened afterwards; the tests swap
        /// it before opening any.
        /// </summary>
        public static DbProviderFactory ProviderFactory = SqlClientFactory.Instance;

        public static string ConnectionString;

        public static IsolationLevel DefaultTransactionLevel = IsolationLevel.ReadCommitted;

        public static IsolationLevel DefaultAdHocTransactionLevel = IsolationLevel.ReadCommitted;

        private readonly DbConnection connection;

        private readonly DbTransaction transaction;

        private string query;

        private Parameters queryParameters;

        private bool failed;

        /// <summary>
        /// Opening and beginning happen here, so a bad connection string throws out of NewAccess
        /// before any instance exists to dispose.
        /// </summary>
        private Access(IsolationLevel level)
        {
            connection = ProviderFactory.CreateConnection();
            connection.ConnectionString = ConnectionString;
            connection.Open();
            transaction = connection.BeginTransaction(level);
        }

        public static Access NewAccess(IsolationLevel level)
        {
            return new Access(level);
        }

        public void ExecuteCommand(string sql, Parameters parameters, int seconds = DefaultCommandTimeoutSeconds)
        {
            NotingFailure(() => connection.Execute(sql, parameters, transaction, seconds));
        }

        internal IList<T> Select<T>(string sql, Parameters parameters, int seconds)
        {
            return NotingFailure(() => connection.Query<T>(sql, parameters, transaction, commandTimeout: seconds).ToList());
        }

        /// <summary>
        /// Any exception marks the instance failed and is rethrown unchanged, so the caller still
        /// sees it and Dispose later rolls back everything this transaction did.
        /// </summary>
        private T NotingFailure<T>(Func<T> command)
        {
            try
            {
                return command();
            }
            catch
            {
                failed = true;
                throw;
            }
        }

        public void Query(string sql, Parameters parameters, int outOfRangeCacheMinutes)
        {
            query = sql;
            queryParameters = parameters;
        }

        /// <summary>
        /// All matching rows are fetched and then paged in memory: with 25 rows, start 10 and count
        /// 10 it returns rows 11 to 20, and totalMatch is 25 when countTotal is set, otherwise 0.
        /// </summary>
        public IList<T> LoadList<T>(bool countTotal, int start, int count, out int totalMatch)
        {
            var rows = Select<T>(query, queryParameters, DefaultCommandTimeoutSeconds);
            totalMatch = countTotal ? rows.Count : 0;
            return rows.Skip(start).Take(count).ToList();
        }

        public void Dispose()
        {
            if (failed)
            {
                transaction.Rollback();
            }
            else
            {
                transaction.Commit();
            }

            // Closing comes after Commit or Rollback, since the transaction needs the open
            // connection.
            connection.Dispose();
        }
    }
}
