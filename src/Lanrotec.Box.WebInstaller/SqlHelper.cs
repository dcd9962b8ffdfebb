/*
 * Wraps SQL Server administration for the installer: finding local instances from the Windows
 * service list, building connection strings, and running stored procedures or ad-hoc SQL on a
 * connection. A shared instance is exposed through Default, while GetInstances is static. The
 * database methods take a SqlConnection, usually from GetMasterDatabaseConnection, and open it if
 * it is closed. AddDataBase, BackupDataBase, DeleteDataBase and ReplaceDataBase each close it
 * afterwards. Execute closes it only if it opened it, and Query leaves it open.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.ServiceProcess;

namespace Lanrotec.Box.WebInstaller
{
    class SqlHelper
    {
        /// <summary>
        /// Created once for the class; SqlHelper has no instance fields, so the shared object
        /// carries no state between calls.
        /// </summary>
        static SqlHelper _default = new SqlHelper();
        public static SqlHelper Default
        {
            get { return SqlHelper._default; }
        }

        /// <summary>
        /// Lists the SQL Server instances installed on the local machine
        /// </summary>
        /// <returns></returns>
        public static List<string> GetInstances()
        {
            List<string> result = null;
            string[] info;
            string val;

            result = new List<string>();

            // Services whose name contains "MSSQL$" are listed. For example,
            // "MSSQL$SQLEXPRESS" yields "localhost\SQLEXPRESS"; the default instance "MSSQLSERVER"
            // yields "localhost". The result is empty, never null, when nothing matches.
            foreach (ServiceController service in ServiceController.GetServices())
            {
                string serviceName = service.ServiceName;
                // Both tests must hold. A service whose name matches but whose display name lacks
                // "SQL Server (" is skipped.
                if ((serviceName.Contains("MSSQL$") || serviceName == "MSSQLSERVER") && service.DisplayName.Contains("SQL Server (")) {
                    // "MSSQL$SQLEXPRESS" splits into ["MSSQL", "SQLEXPRESS"]. "MSSQLSERVER" gives
                    // a single element, so no instance suffix is added.
                    info = serviceName.Split('$');
                    val = "localhost";
                    if (info.Length > 1)
                    {
                        val += @"\" + info[1];
                    }
                    result.Add(val);
                }
            }

            return result;
        }



        public void AddDataBase(SqlConnection masterConnection, string databaseName, string mdfFile, string ldfFile)
        {
            // Whether or not the caller had the connection open, the finally block closes it, so a
            // caller reusing the connection must open it again.
            bool isOpened = masterConnection.State == ConnectionState.Open;

            if (!isOpened)
            {
                masterConnection.Open();
            }

            try
            {
                SqlCommand sqlComm = new SqlCommand();

                sqlComm.Connection = masterConnection;
                // The stored procedure is resolved in the database the connection targets, which
                // is master for connections from GetMasterDatabaseConnection. Parameters are
                // matched by name as NVarChar.
                sqlComm.CommandText = "AddDataBase";
                sqlComm.Parameters.Add(new SqlParameter("@DataBaseName", SqlDbType.NVarChar));
                sqlComm.Parameters["@DataBaseName"].Value = databaseName;
                sqlComm.Parameters.Add(new SqlParameter("@mdfFile", SqlDbType.NVarChar));
                sqlComm.Parameters["@mdfFile"].Value = mdfFile;
                sqlComm.Parameters.Add(new SqlParameter("@ldfFile", SqlDbType.NVarChar));
                sqlComm.Parameters["@ldfFile"].Value = ldfFile;
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.ExecuteNonQuery();

            }
            finally
            {
                // Runs even when ExecuteNonQuery throws. The exception still reaches the caller,
                // which for the buttons is Run or the catch in Install.
                masterConnection.Close();
            }

        }

        public void BackupDataBase(SqlConnection masterConnection, string databaseName, string toFile)
        {
            // Follows the same open, run and always close sequence as AddDataBase; the backup
            // target path goes in as @toFile.
            bool isOpened = masterConnection.State == ConnectionState.Open;

            if (!isOpened)
            {
                masterConnection.Open();
            }

            try
            {
                SqlCommand sqlComm = new SqlCommand();

                sqlComm.Connection = masterConnection;
                sqlComm.CommandText = "BackupDataBase";
                sqlComm.Parameters.Add(new SqlParameter("@DataBaseName", SqlDbType.NVarChar));
                sqlComm.Parameters["@DataBaseName"].Value = databaseName;
                sqlComm.Parameters.Add(new SqlParameter("@toFile", SqlDbType.NVarChar));
                sqlComm.Parameters["@toFile"].Value = toFile;
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.ExecuteNonQuery();

            }
            finally
            {
                masterConnection.Close();
            }

        }

        /// <summary>
        /// Passes only the database name to the DeleteDataBase procedure. The connection is closed
        /// in finally, as in the other procedure calls.
        /// </summary>
        public void DeleteDataBase(SqlConnection masterConnection, string databaseName)
        {

            if (masterConnection.State != ConnectionState.Open)
            {
                masterConnection.Open();
            }

            try
            {
                SqlCommand sqlComm = new SqlCommand();

                sqlComm.Connection = masterConnection;

                sqlComm.CommandText = "DeleteDataBase";
                sqlComm.Parameters.Add(new SqlParameter("@DataBaseName", SqlDbType.NVarChar));
                sqlComm.Parameters["@DataBaseName"].Value = databaseName;
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.ExecuteNonQuery();

            }
            finally
            {
                masterConnection.Close();
            }

        }


        /// <summary>
        /// Returns the first column of the first row, or null when there are no rows. If the
        /// connection was closed it is opened here, and closed again on return.
        /// </summary>
        public object Execute(SqlConnection conn, string sql)
        {
            object result = null;

            bool isOpened = false;

            isOpened = (conn.State == ConnectionState.Open);

            if (!isOpened)
            {
                conn.Open();

            }

            SqlCommand sqlComm = new SqlCommand();
            sqlComm.Connection = conn;
            sqlComm.CommandText = sql;
            sqlComm.CommandType = CommandType.Text;
            // A NULL in the first column comes back as DBNull.Value, not null.
            result = sqlComm.ExecuteScalar();
            // Closes only a connection this method opened, so a connection the caller had open
            // stays open.
            if (!isOpened) conn.Close();

            return result;
        }

        public System.Data.DataSet Query(SqlConnection conn, string sql)
        {
            bool isOpened = false;
            SqlDataAdapter ad = null;

            isOpened = (conn.State == ConnectionState.Open);
            if (!isOpened)
            {
                conn.Open();
            }

            ad = new SqlDataAdapter(sql, conn);

            try
            {
                DataSet result = new DataSet();

                ad.Fill(result);

                return result;
            }
            finally
            {
                // isOpened is reused here only to test the adapter. The connection is not closed,
                // so one opened above is still open after the method returns.
                isOpened = (ad != null);
                if (isOpened) ad.Dispose();
            }

        }

        public SqlConnection GetDatabaseConnection(string server, string dataBase, string user, string password)
        {
            string connectionString;
            SqlConnection connection;

            connectionString = "";
            // A null or empty user selects Windows integrated security and ignores the password;
            // otherwise a SQL Server login is used. No timeout is set, so the provider default
            // applies.
            if (string.IsNullOrEmpty(user))
            {
                connectionString = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = dataBase, IntegratedSecurity = true }.ConnectionString;

            }
            else
            {
                connectionString = new SqlConnectionStringBuilder { DataSource = server, UserID = user, Password = password, InitialCatalog = dataBase }.ConnectionString;
            }

            connection = new SqlConnection(connectionString);

            return connection;

        }

        public SqlConnection GetMasterDatabaseConnection(string server, int timeout = 6)
        {
            // Passes an empty user and password, which routes to the integrated-security branch of
            // the overload below.
            return this.GetMasterDatabaseConnection(server, "", "", timeout);
        }

        public SqlConnection GetMasterDatabaseConnection(string server, string user, string password, int timeout = 6)
        {
            string connectionString;
            SqlConnection connection;

            connectionString = "";
            // The timeout is in seconds and defaults to 6. With no user the string is formatted
            // directly: server "localhost\SQLEXPRESS" with timeout 6 gives "Data
            // Source=localhost\SQLEXPRESS;Initial Catalog=master;Integrated Security=True;Connect
            // Timeout=6".
            if (!string.IsNullOrEmpty(user))
            {
                connectionString = new SqlConnectionStringBuilder { DataSource = server, UserID = user, Password = password, InitialCatalog = "master", ConnectTimeout = timeout }.ConnectionString;
            }
            else
            {
                connectionString = string.Format("Data Source={0};Initial Catalog=master;Integrated Security=True;Connect Timeout={1}", server, timeout);
            }

            // Returned unopened; the procedure methods open it when needed.
            connection = new SqlConnection(connectionString);

            return connection;

        }

        public void ReplaceDataBase(SqlConnection masterConnection, string databaseName, string fromFile)
        {

            if (masterConnection.State != ConnectionState.Open)
            {
                masterConnection.Open();
            }

            try
            {
                SqlCommand sqlComm = new SqlCommand();

                sqlComm.Connection = masterConnection;
                // The procedure name differs from the method name: this calls RestoreDatabase,
                // with @FromFile as the backup file to restore from.
                sqlComm.CommandText = "RestoreDatabase";
                sqlComm.Parameters.Add(new SqlParameter("@DataBaseName", SqlDbType.NVarChar));
                sqlComm.Parameters["@DataBaseName"].Value = databaseName;
                sqlComm.Parameters.Add(new SqlParameter("@FromFile", SqlDbType.NVarChar));
                sqlComm.Parameters["@FromFile"].Value = fromFile;
                sqlComm.CommandType = CommandType.StoredProcedure;
                sqlComm.ExecuteNonQuery();
            }
            finally
            {
                masterConnection.Close();
            }

        }
    }      
}
