// A stand-in for SQL Server, for the tests and the example only: a DbProviderFactory that hands every command
// on to SQLite (Microsoft.Data.Sqlite, one file a database) and bridges only the T-SQL that this project uses.
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Dapper;
using Microsoft.Data.Sqlite;

namespace PELDEBEX.ServerCluster.Stubs
{
    public class SqlServerStandIn : DbProviderFactory
    {
        public static readonly SqlServerStandIn Instance = new SqlServerStandIn();

        // Name = (SELECT cols FROM ... FOR XML PATH ('row'), root ('root'))
        private static readonly Regex ForXml = new Regex(
            @"(?<name>\w+)\s*=\s*\(\s*SELECT\s+(?<columns>.*?)\s+FROM\s+(?<from>(?:[^()]|\((?<d>)|\)(?<-d>))*?)(?(d)(?!))" +
            @"\s+FOR\s+XML\s+PATH\s*\(\s*'(?<row>\w+)'\s*\)\s*,\s*root\s*\(\s*'(?<root>\w+)'\s*\)\s*\)",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        static SqlServerStandIn()
        {
            SqlMapper.AddTypeHandler(new GuidHandler());
        }

        public override DbConnection CreateConnection()
        {
            return new Connection();
        }

        private static string Translate(string sql)
        {
            sql = sql.Replace("[dbo].", string.Empty);
            // Unlike SQL Server, the length is dropped and never enforced. NOCASE folds only ASCII
            // letters, not other letters as SQL Server's case-insensitive collations do.
            sql = Regex.Replace(sql, @"NVARCHAR\s*\(\s*(\d+|MAX)\s*\)", "NVARCHAR COLLATE NOCASE", RegexOptions.IgnoreCase);
            // Only this exact form becomes ||. Any other + between strings stays numeric addition
            // in SQLite, unlike SQL Server's concatenation.
            sql = Regex.Replace(sql, @"'%'\s*\+\s*(@\w+)\s*\+\s*'%'", "'%' || $1 || '%'");
            sql = ForXml.Replace(sql, m => string.Format("(SELECT for_xml('{0}', '{1}', {2}) FROM {3}) {4}",
                m.Groups["row"].Value, m.Groups["root"].Value, string.Join(", ", m.Groups["columns"].Value.Split(',').Select(XmlColumn)),
                m.Groups["from"].Value, m.Groups["name"].Value));
            // Only the first TOP is moved, to the very end as LIMIT: SELECT TOP 5 * FROM T ORDER
            // BY A gives SELECT * FROM T ORDER BY A LIMIT 5. SQL Server, by contrast, limits each
            // SELECT by its own TOP.
            var top = Regex.Match(sql, @"\bTop\s+(\d+)\s", RegexOptions.IgnoreCase);
            return top.Success ? sql.Remove(top.Index, top.Length) + " LIMIT " + top.Groups[1].Value : sql;
        }

        // "expr [as] Alias" or "T.Column" gives "'Alias', expr".
        private static string XmlColumn(string column)
        {
            var m = Regex.Match(column.Trim(), @"^(?<expr>.+?)(?:\s+(?:as\s+)?(?<alias>\w+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            var expr = m.Groups["expr"].Value;
            var alias = m.Groups["alias"].Success ? m.Groups["alias"].Value : expr.Substring(expr.LastIndexOf('.') + 1);
            return $"'{alias}', {expr}";
        }

        // for_xml(row, root, name1, value1, ...): one <row> a row, a NULL value left out.
        private static XElement AddXmlRow(XElement root, object[] args)
        {
            root = root ?? new XElement((string)args[1]);
            var row = new XElement((string)args[0]);
            for (var i = 2; i < args.Length; i += 2)
            {
                if (args[i + 1] != null && args[i + 1] != DBNull.Value)
                {
                    row.Add(new XElement((string)args[i], args[i + 1]));
                }
            }

            root.Add(row);
            return root;
        }

        private class Connection : SqliteConnection
        {
            public override void Open()
            {
                base.Open();
                using (var command = CreateCommand())
                {
                    command.CommandText = "PRAGMA journal_mode=WAL";
                    command.ExecuteNonQuery();
                }

                CreateAggregate<XElement, string>("for_xml", null, AddXmlRow, root => root?.ToString(SaveOptions.DisableFormatting));
            }

            protected override DbCommand CreateDbCommand()
            {
                return new Command { Connection = this, CommandTimeout = DefaultTimeout };
            }

            protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
            {
                return BeginTransaction(isolationLevel, deferred: true);
            }
        }

        private class Command : SqliteCommand
        {
            public override string CommandText
            {
                get => base.CommandText;
                set => base.CommandText = Translate(value);
            }

            // A parameter binds to its placeholder whatever the case, as on SQL Server.
            public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
            {
                foreach (SqliteParameter parameter in Parameters)
                {
                    var placeholder = Regex.Match(CommandText, "@" + Regex.Escape(parameter.ParameterName.TrimStart('@')) + @"\b", RegexOptions.IgnoreCase);
                    if (placeholder.Success)
                    {
                        parameter.ParameterName = placeholder.Value;
                    }
                }

                return base.ExecuteReader(behavior);
            }
        }

        // SQLite hands back the Guids as text.
        private class GuidHandler : SqlMapper.TypeHandler<Guid>
        {
            public override void SetValue(IDbDataParameter parameter, Guid value)
            {
                parameter.Value = value;
            }

            public override Guid Parse(object value)
            {
                return value is Guid guid ? guid : Guid.Parse((string)value);
            }
        }
    }
}
