// SQL Server stand-in: an ADO.NET provider (invariant name set in the site's Web.config) that runs
// the site's T-SQL on SQLite through Mono.Data.Sqlite, translated by TSqlTranslator. Its connection
// string is SQLite's, plus "Schema": the T-SQL schema script used to create the database file
// when it is missing. "|DataDirectory|" stands for the site's App_Data folder.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection()
        {
            return new StandInConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new StandInCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new SqliteParameter();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new StandInDataAdapter();
        }
    }

    public sealed class StandInDataAdapter : DbDataAdapter
    {
    }

    public sealed class StandInConnection : DbConnection
    {
        private static readonly object CreateLock = new object();
        internal readonly SqliteConnection Inner = new SqliteConnection();
        private string connectionString;
        private string file;
        private string schema;

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value;
                DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = value };
                schema = builder.ContainsKey("Schema") ? DataDirectory((string)builder["Schema"]) : null;
                builder.Remove("Schema");
                file = DataDirectory((string)builder["Data Source"]);
                builder["Data Source"] = file;
                Inner.ConnectionString = builder.ConnectionString;
            }
        }

        private static string DataDirectory(string path)
        {
            string folder = AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory;
            return path.Replace("|DataDirectory|", folder.TrimEnd('/', '\\') + Path.DirectorySeparatorChar);
        }

        public override void Open()
        {
            lock (CreateLock)
            {
                bool create = schema != null && !File.Exists(file);
                Inner.Open();
                if (create)
                {
                    try
                    {
                        using (SqliteCommand command = Inner.CreateCommand())
                        {
                            command.CommandText = TSqlTranslator.TranslateSchema(File.ReadAllText(schema));
                            command.ExecuteNonQuery();
                        }
                    }
                    catch
                    {
                        // A half-made file is removed, so the next connection tries again.
                        Inner.Close();
                        File.Delete(file);
                        throw;
                    }
                }
            }
        }

        public override void Close()
        {
            Inner.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Always "main" in this stub, whereas SqlConnection reports the name of the current
        /// database.
        /// </summary>
        public override string Database { get { return "main"; } }
        public override string DataSource { get { return file; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }

        public override void ChangeDatabase(string databaseName)
        {
            // Throws in this stub, whereas SqlConnection.ChangeDatabase switches the open
            // connection to the named database.
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // The isolation level is ignored here, whereas SqlConnection.BeginTransaction uses the
            // level it is given.
            return Inner.BeginTransaction();
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand { Connection = this };
        }
    }

    public sealed class StandInCommand : DbCommand
    {
        private readonly SqliteCommand inner = new SqliteCommand();
        private StandInConnection connection;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get { return inner.CommandTimeout; } set { inner.CommandTimeout = value; } }
        public override CommandType CommandType { get { return inner.CommandType; } set { inner.CommandType = value; } }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get { return inner.UpdatedRowSource; } set { inner.UpdatedRowSource = value; } }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set
            {
                connection = (StandInConnection)value;
                inner.Connection = connection == null ? null : connection.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection { get { return inner.Parameters; } }
        protected override DbTransaction DbTransaction { get { return inner.Transaction; } set { inner.Transaction = (SqliteTransaction)value; } }

        public override void Cancel()
        {
            inner.Cancel();
        }

        /// <summary>
        /// Does nothing in this stub, whereas SqlCommand.Prepare creates a prepared form of the
        /// command on the server.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return inner.CreateParameter();
        }

        private SqliteCommand Translated()
        {
            inner.CommandText = TSqlTranslator.Translate(CommandText);
            return inner;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return Translated().ExecuteReader(behavior);
        }

        public override int ExecuteNonQuery()
        {
            return Translated().ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            return Translated().ExecuteScalar();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                inner.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
