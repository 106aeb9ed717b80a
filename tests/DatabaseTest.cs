using System;
using System.IO;
using PELDEBEX.ServerCluster.Database;
using PELDEBEX.ServerCluster.Stubs;
using Xunit;

// Access's settings are static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PELDEBEX.ServerCluster.Email.Tests
{
    /// <summary>
    /// Gives each test a fresh stand-in database with the schema.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        /// <summary>
        /// The random name gives each test instance its own database file.
        /// </summary>
        private readonly string file = $"peldebex-test-{Guid.NewGuid()}.db";

        protected DatabaseTest()
        {
            Access.ProviderFactory = SqlServerStandIn.Instance;
            Access.ConnectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), file);
            using (var access = Access.NewAccess(Access.DefaultTransactionLevel))
            {
                // Schema.sql must be copied to the output directory under Database. It runs as a
                // single command.
                access.ExecuteCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "Schema.sql")), null);
            }
        }

        public virtual void Dispose()
        {
            // The trailing wildcard also removes any file whose name starts with the database file
            // name.
            foreach (var path in Directory.GetFiles(Path.GetTempPath(), file + "*"))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// The month and year are fixed, so emails order by day number alone. The day must lie from
        /// 1 to 31 or the DateTime constructor throws.
        /// </summary>
        protected static DateTime Day(int day)
        {
            return new DateTime(2026, 1, day);
        }

        // Rows of the tables that no job of this project writes, as the rest of the cluster would.
        protected static void Execute(Access access, string sql, object values)
        {
            // Each property of values becomes a parameter of the same name, as @itemId in the
            // statements.
            var parameters = new Parameters();
            parameters.AddDynamicParams(values);
            access.ExecuteCommand(sql, parameters);
        }
    }
}
