/*
 * Runs MySQL commands on one tenant database, picked once in the constructor from the
 * `DatabaseType`. Each call opens its own connection and closes it when done; `GetDataReader` is
 * the exception and hands its connection to the reader. Commands default to stored procedures. For
 * those, `CreateCommand` adds NULL for every procedure parameter the caller left out. It reads the
 * parameter names from information_schema once per database and procedure, then keeps them in a
 * process-wide cache.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using eWarehouse.Model.Common;
using MySqlConnector;
using Newtonsoft.Json;

namespace eWarehouse.Data.Common
{
    // ADO.NET over MySqlConnector on the tenant's app database or ERP database.
    public class DBHelper
    {
        /// <summary>
        /// Local, AppDb, SqlServer and Web select the app database. Every other member, Application
        /// included, selects the ERP database.
        /// </summary>
        public enum DatabaseType { ERP, ERPDb, Oracle, Read, WebServiceDB, Application, Local, AppDb, SqlServer, Web }

        private static readonly ConcurrentDictionary<string, List<string>> procedureParameters = new ConcurrentDictionary<string, List<string>>();
        private readonly string connectionString;

        public DBHelper(TenantData tenantData, DatabaseType databaseType)
        {
            bool appDb = databaseType == DatabaseType.Local || databaseType == DatabaseType.AppDb || databaseType == DatabaseType.SqlServer || databaseType == DatabaseType.Web;
            connectionString = appDb ? tenantData.AppDbConnection : tenantData.ErpDbConnection;
        }

        public DbParameter GetParameter(string name, object value)
        {
            // A `DataTable` is passed as its JSON text, since it cannot be sent as a MySQL value
            // directly.
            if (value is DataTable table)
                value = JsonConvert.SerializeObject(table);
            // A leading "@" is stripped, so "@UserId" becomes "UserId", and a null value becomes
            // `DBNull`.
            return new MySqlParameter(name.TrimStart('@'), value ?? DBNull.Value);
        }

        public DataSet GetDataSet(string commandText, List<DbParameter> parameters = null, CommandType commandType = CommandType.StoredProcedure)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = CreateCommand(connection, commandText, parameters, commandType))
            using (MySqlDataAdapter adapter = new MySqlDataAdapter(command))
            {
                DataSet dataSet = new DataSet();
                adapter.Fill(dataSet);
                return dataSet;
            }
        }

        public DataSet GetDataTables(string commandText, List<DbParameter> parameters = null, CommandType commandType = CommandType.StoredProcedure)
        {
            return GetDataSet(commandText, parameters, commandType);
        }

        /// <summary>
        /// The reader owns the connection through `CloseConnection`, so the caller must dispose the
        /// reader to close it.
        /// </summary>
        public DbDataReader GetDataReader(string commandText, List<DbParameter> parameters = null, CommandType commandType = CommandType.StoredProcedure)
        {
            MySqlConnection connection = new MySqlConnection(connectionString);
            try
            {
                MySqlCommand command = CreateCommand(connection, commandText, parameters, commandType);
                return command.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch
            {
                // If the command fails before a reader exists, nothing else owns the connection,
                // so it is disposed here.
                connection.Dispose();
                throw;
            }
        }

        public int ExecuteNonQuery(string commandText, List<DbParameter> parameters = null, CommandType commandType = CommandType.StoredProcedure)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = CreateCommand(connection, commandText, parameters, commandType))
                return command.ExecuteNonQuery();
        }

        public object ExecuteScalar(string commandText, List<DbParameter> parameters = null, CommandType commandType = CommandType.StoredProcedure)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            using (MySqlCommand command = CreateCommand(connection, commandText, parameters, commandType))
                return command.ExecuteScalar();
        }

        private MySqlCommand CreateCommand(MySqlConnection connection, string commandText, List<DbParameter> parameters, CommandType commandType)
        {
            // The connection must be open here, because the parameter lookup below queries on it.
            connection.Open();
            MySqlCommand command = new MySqlCommand(commandText, connection) { CommandType = commandType };
            if (parameters != null)
                command.Parameters.AddRange(parameters.ToArray());
            if (commandType == CommandType.StoredProcedure)
            {
                // MariaDB has no parameter defaults: the parameters a call leaves out are given NULL, as SQL Server would.
                foreach (string name in GetProcedureParameters(connection, commandText))
                {
                    // Names are compared without the "@" and without case. Example: a procedure
                    // with pCompany and pWarehouse, called with only "@pCompany", gets pWarehouse
                    // added as NULL.
                    if (!command.Parameters.Cast<MySqlParameter>().Any(p => string.Equals(p.ParameterName.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase)))
                        command.Parameters.Add(new MySqlParameter(name, DBNull.Value));
                }
            }
            return command;
        }

        private static List<string> GetProcedureParameters(MySqlConnection connection, string procedure)
        {
            // The key includes the database name, so tenants whose databases share a procedure
            // name are cached apart. After the first lookup, the list is reused for the life of
            // the process. Two concurrent first calls may each run the query.
            return procedureParameters.GetOrAdd(connection.Database + "." + procedure, key =>
            {
                List<string> names = new List<string>();
                // `PARAMETER_MODE IS NOT NULL` skips the return-value row that stored functions
                // have, leaving only real parameters in declared order.
                using (MySqlCommand command = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND PARAMETER_MODE IS NOT NULL ORDER BY ORDINAL_POSITION", connection))
                {
                    command.Parameters.AddWithValue("@name", procedure);
                    using (MySqlDataReader reader = command.ExecuteReader())
                        while (reader.Read())
                            names.Add(reader.GetString(0));
                }
                return names;
            });
        }
    }
}
