// Stand-in for System.Data.SqlServerCe, the Windows-only SQL Server Compact engine, which no
// registry here serves. It holds only the members that SdfReader calls and hands the real work to
// Microsoft.Data.Sqlite: a reliability file is an SQLite file holding the same tables, and its
// format version is SQLite's PRAGMA user_version.
using System;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Thrown by SqlCeConnection.Open when the file's format version is older than the current one.
    /// </summary>
    public class SqlCeInvalidDatabaseFormatException : Exception
    {
        public SqlCeInvalidDatabaseFormatException(String message) : base(message)
        {
        }
    }

    /// <summary>
    /// A connection to one existing file, named by "Data Source=FILE". Open never creates the file.
    /// </summary>
    public class SqlCeConnection
    {
        /// <summary>
        /// The format version that Open accepts and SqlCeEngine.Upgrade writes.
        /// </summary>
        internal const int CurrentVersion = 4;

        public String ConnectionString { get; set; }

        internal SqliteConnection Connection { get; } = new SqliteConnection();

        public void Open()
        {
            Connection.ConnectionString = toSqlite(ConnectionString);
            Connection.Open();

            SqliteCommand command = new SqliteCommand("PRAGMA user_version", Connection);
            long version = (long)command.ExecuteScalar();
            if (version < CurrentVersion)
            {
                Connection.Close();
                throw new SqlCeInvalidDatabaseFormatException("The database file is of version " + version
                    + "; version " + CurrentVersion + " is required. Upgrade it first.");
            }
        }

        public void Close()
        {
            Connection.Close();
        }

        /// <summary>
        /// Opens the file read-write and fails when it does not exist.
        /// </summary>
        internal static String toSqlite(String connectionString)
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(connectionString);
            builder.Mode = SqliteOpenMode.ReadWrite;
            return builder.ToString();
        }
    }

    /// <summary>
    /// Maintenance of a file that is not open.
    /// </summary>
    public class SqlCeEngine
    {
        private String LocalConnectionString { get; }

        public SqlCeEngine(String connectionString)
        {
            LocalConnectionString = connectionString;
        }

        /// <summary>
        /// Raises the file's format version to the current one in place.
        /// </summary>
        public void Upgrade()
        {
            using (SqliteConnection connection = new SqliteConnection(SqlCeConnection.toSqlite(LocalConnectionString)))
            {
                connection.Open();
                SqliteCommand command = new SqliteCommand("PRAGMA user_version = " + SqlCeConnection.CurrentVersion, connection);
                command.ExecuteNonQuery();
            }
        }
    }

    public class SqlCeCommand
    {
        private SqliteCommand Command { get; }

        public SqlCeCommand(String commandText, SqlCeConnection connection)
        {
            Command = new SqliteCommand(commandText, connection.Connection);
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(Command.ExecuteReader());
        }
    }

    /// <summary>
    /// Reads rows forward. GetInt32 keeps SQL Server Compact's typed reads: on a column declared
    /// bigint it throws InvalidCastException. The other reads hand on to SQLite.
    /// </summary>
    public class SqlCeDataReader
    {
        private SqliteDataReader Reader { get; }

        internal SqlCeDataReader(SqliteDataReader reader)
        {
            Reader = reader;
        }

        public bool Read()
        {
            return Reader.Read();
        }

        public void Close()
        {
            Reader.Close();
        }

        public Guid GetGuid(int ordinal)
        {
            return Reader.GetGuid(ordinal);
        }

        public double GetDouble(int ordinal)
        {
            return Reader.GetDouble(ordinal);
        }

        public int GetInt32(int ordinal)
        {
            if (String.Equals(Reader.GetDataTypeName(ordinal), "bigint", StringComparison.OrdinalIgnoreCase))
                throw new InvalidCastException("Column " + ordinal + " is bigint and cannot be read as Int32.");
            return Reader.GetInt32(ordinal);
        }

        public long GetInt64(int ordinal)
        {
            return Reader.GetInt64(ordinal);
        }

        public String GetString(int ordinal)
        {
            return Reader.GetString(ordinal);
        }
    }
}
