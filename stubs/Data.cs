// Stand-in for the warehouse framework's data layer over the company database, which is PostgreSQL
// here, reached through Npgsql.
using System;
using System.Data.Common;
using System.Globalization;
using System.Transactions;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Diagnostics;
using Npgsql;

namespace Fensanix.Foundation.Data.Sbo
{
    /// <summary>
    /// A connection to the database CompanyDB on Server as DbUserName with DbPassword, keys of the
    /// framework's connection string.
    /// </summary>
    public class PmxDbConnection : IDisposable
    {
        private readonly DbConnectionStringBuilder m_settings;

        public PmxDbConnection(string connectionString)
        {
            m_settings = new DbConnectionStringBuilder { ConnectionString = connectionString };
            NpgsqlConnectionStringBuilder builder = new NpgsqlConnectionStringBuilder();
            builder.Host = GetSetting("Server");
            builder.Database = GetSetting("CompanyDB");
            builder.Username = GetSetting("DbUserName");
            builder.Password = GetSetting("DbPassword");
            DbConnection = new NpgsqlConnection(builder.ConnectionString);
        }

        internal NpgsqlConnection DbConnection { get; }

        /// <summary>
        /// A scope (Required, ReadCommitted) that the connections opened inside it enlist in.
        /// </summary>
        public static TransactionScope GetNewTransactionScope()
        {
            return new TransactionScope(TransactionScopeOption.Required, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted });
        }

        protected string GetSetting(string key)
        {
            object value;
            return m_settings.TryGetValue(key, out value) ? (string)value : null;
        }

        internal void Execute(string sql)
        {
            using (NpgsqlCommand command = new NpgsqlCommand(sql, DbConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        public void Open()
        {
            DbConnection.Open();
        }

        public void Dispose()
        {
            DbConnection.Dispose();
        }
    }

    /// <summary>
    /// Not used by this stand-in beyond its name.
    /// </summary>
    public class PmxDbConnectionSql
    {
    }

    public class SboConnection : PmxDbConnection
    {
        public SboConnection(string connectionString) : base(connectionString)
        {
            DbCultureInfo = new CultureInfo(GetSetting("DBCultureInfo") ?? "");
            DbTool = new SboDbTool(this);
        }

        public CultureInfo DbCultureInfo { get; }

        public SboDbTool DbTool { get; }
    }

    public class SboDbTool
    {
        private readonly SboConnection m_connection;

        internal SboDbTool(SboConnection connection)
        {
            m_connection = connection;
        }

        /// <summary>
        /// Drops the routine of that name where it exists, then runs the script that creates it.
        /// </summary>
        public void CreateUpdateStoredProc(string name, string script)
        {
            m_connection.Execute("DROP ROUTINE IF EXISTS \"" + name + "\"");
            m_connection.Execute(script);
        }
    }

    /// <summary>
    /// Hands out open connections to the source it was given.
    /// </summary>
    public class PmxDbConnectionMgr
    {
        public static readonly PmxDbConnectionMgr GI = new PmxDbConnectionMgr();

        private string m_connectionSource;

        public void SetConnectionSource(string connectionString)
        {
            m_connectionSource = connectionString;
        }

        public PmxDbConnection GetOpenDirectConnection()
        {
            PmxDbConnection connection = new PmxDbConnection(m_connectionSource);
            connection.Open();
            return connection;
        }
    }
}

namespace Fensanix.Foundation.Data.Sbo.BusinessObjects
{
    public class PmxExtension : IDisposable
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string ExtensionTypeCode { get; set; }
        public string Type { get; set; }

        public void Dispose()
        {
        }
    }

    public class PmxParameterValue
    {
    }
}

namespace Fensanix.Foundation.Data.Sbo.Providers
{
    public class SboProvider
    {
        public SboConnection Connection { get; set; }
    }

    /// <summary>
    /// Reads and writes the rows of the extension table.
    /// </summary>
    public class PmxExtensionProvider
    {
        private readonly PmxDbConnection m_connection;

        public PmxExtensionProvider(PmxDbConnection connection)
        {
            m_connection = connection;
        }

        /// <summary>
        /// The extension with that code, or null when there is none.
        /// </summary>
        public PmxExtension GetBO(string code)
        {
            using (NpgsqlCommand command = new NpgsqlCommand("SELECT name, extension_type_code, type FROM pmx_extension WHERE code = @code", m_connection.DbConnection))
            {
                command.Parameters.AddWithValue("code", code);
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                        return null;
                    return new PmxExtension { Code = code, Name = reader.GetString(0), ExtensionTypeCode = reader.GetString(1), Type = reader.GetString(2) };
                }
            }
        }

        public PmxExtension GetNewBO()
        {
            return new PmxExtension();
        }

        public void AddBO(PmxExtension extension)
        {
            Save("INSERT INTO pmx_extension (code, name, extension_type_code, type) VALUES (@code, @name, @typeCode, @type)", extension);
        }

        /// <summary>
        /// The two options are not used by this stand-in.
        /// </summary>
        public void UpdateBO(PmxExtension extension, bool option1, bool option2)
        {
            Save("UPDATE pmx_extension SET name = @name, extension_type_code = @typeCode, type = @type WHERE code = @code", extension);
        }

        private void Save(string sql, PmxExtension extension)
        {
            using (NpgsqlCommand command = new NpgsqlCommand(sql, m_connection.DbConnection))
            {
                command.Parameters.AddWithValue("code", extension.Code);
                command.Parameters.AddWithValue("name", extension.Name);
                command.Parameters.AddWithValue("typeCode", extension.ExtensionTypeCode);
                command.Parameters.AddWithValue("type", extension.Type);
                command.ExecuteNonQuery();
            }
        }
    }

    public class SboUserFieldMDProvider
    {
        public SboUserFieldMDProvider(SboConnection connection)
        {
        }

        public void AddUpdateUserFields(params Type[] types)
        {
            throw new NotSupportedException("The framework stand-in has no user fields.");
        }
    }
}

namespace Fensanix.Foundation.Data.Sbo.Utilities
{
    public static class SboRecordsetHelper
    {
        public static void RunSqlScript(ILog log, string script, PmxDbConnection connection)
        {
            connection.Execute(script);
        }
    }
}
