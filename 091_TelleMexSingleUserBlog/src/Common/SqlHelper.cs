/*
 * Runs stored procedures against a connection string held per instance, opening a new connection
 * for each call and disposing it afterward. Callers build parameters with CreateParameter, which
 * rewrites dates and maps null or empty-Guid values to DBNull. They then pass those parameters to
 * one of three executors: row-by-row reading through a callback delegate, a non-query, or a single
 * scalar. A SqlException from any executor is rethrown as a DataException that names the
 * procedure.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace TelleMex.SingleUserBlog.Common
{
    public class SqlHelper
    {
        private string _connectionString;

        public SqlHelper(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value; }
        }

        /// <summary>
        /// Builds a named parameter, converting DateTime values to text and turning null or
        /// empty-Guid values into database NULL.
        /// </summary>
        public SqlParameter CreateParameter(string name,object value)
        {
           if (value is DateTime)
            {
                DateTime dateValue = (DateTime)value;
                // The value is converted to UTC and sent as a "yyyy-MM-dd HH:mm:ss" string, so the
                // parameter carries text rather than a DateTime and loses any fractional seconds.
                dateValue = dateValue.ToUniversalTime();
                value = dateValue.ToString("yyyy-MM-dd HH:mm:ss");
            }

           // String forms are compared, so Guid.Empty, or any value whose ToString matches its
           // text, becomes SQL NULL.
           if (value == null || value.ToString() == Guid.Empty.ToString())
               value = DBNull.Value;

           return new SqlParameter(name, value);
        }

        /// <summary>
        /// Calls callbackDelegate once per row of the first result set while the reader is open;
        /// the callback must copy whatever it needs, because the reader is disposed when this
        /// method returns.
        /// </summary>
        public void ExecuteSelectProcedure(string selectProcedureName, SqlHelperCallbackDelegate callbackDelegate,params SqlParameter[] parameters)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand(selectProcedureName, connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;
                        foreach (SqlParameter param in parameters)
                        {
                            cmd.Parameters.Add(param);
                        }

                        connection.Open();

                        using (SqlDataReader reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                callbackDelegate(reader);
                            }
                        }
                        connection.Close();
                    }
                }
            }
            catch (SqlException ex)
            {
                // Only SqlException is wrapped; any other exception, including one thrown by the
                // callback, propagates unchanged.
                throw new DataException("Failed to execute procedure '" + selectProcedureName + "'.", ex);
            }
        }

        public void ExecuteProcedure(string procedureName,params SqlParameter[] parameters)
        {
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand(procedureName, connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        foreach (SqlParameter param in parameters)
                        {
                            cmd.Parameters.Add(param);
                        }

                        connection.Open();
                        
                        cmd.ExecuteNonQuery();
                        
                        connection.Close();
                    }
                }
            }
            catch (SqlException ex)
            {
                throw new DataException("Failed to execute procedure '" + procedureName + "'.", ex);
            }
        }

        public object ExecuteScalarProcedure(string procedureName, params SqlParameter[] parameters)
        {
            object result=null;
            try
            {
                using (SqlConnection connection = new SqlConnection(ConnectionString))
                {
                    using (SqlCommand cmd = new SqlCommand(procedureName, connection))
                    {
                        cmd.CommandType = CommandType.StoredProcedure;

                        foreach (SqlParameter param in parameters)
                        {
                            cmd.Parameters.Add(param);
                        }

                        connection.Open();
                        // ExecuteScalar returns the first column of the first row, or null when
                        // there are no rows; a database NULL comes back as DBNull.Value.
                        result=cmd.ExecuteScalar();
                        connection.Close();
                    }
                }
            }
            catch (SqlException ex)
            {
                throw new DataException("Failed to execute procedure '" + procedureName + "'.", ex);
            }

            return result;
        }
    }

    /// <summary>
    /// Receives the reader positioned on the current row, once for each row read by
    /// ExecuteSelectProcedure.
    /// </summary>
    public delegate void SqlHelperCallbackDelegate(SqlDataReader reader);
}
