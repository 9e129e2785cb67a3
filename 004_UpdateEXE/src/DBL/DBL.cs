using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace DBL
{
    /// <summary>
    /// Data access for UpdateEXE: SQL Server through the appSettings DBServer, DBName, DBUser and
    /// DBPassword.
    /// </summary>
    public class DBL
    {
        string connectionString;

        // The settings are read at the first connection, not at construction: frmUpdateExe_Load
        // renames the old keys in the config file after this object is created.
        SqlConnection GetConnection()
        {
            if (connectionString == null)
            {
                // Opened from the file, not from ConfigurationManager.AppSettings, which may hold the keys
                // as they were before the rename.
                KeyValueConfigurationCollection settings = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings;
                connectionString = "Data Source=" + settings["DBServer"].Value
                    + ";Initial Catalog=" + settings["DBName"].Value
                    + ";User ID=" + settings["DBUser"].Value
                    + ";Password=" + settings["DBPassword"].Value;
            }
            return new SqlConnection(connectionString);
        }

        public DataTable ExecuteDataTable(string sql)
        {
            DataTable dt = new DataTable();
            using (SqlConnection cn = GetConnection())
            using (SqlDataAdapter adp = new SqlDataAdapter(sql, cn))
            {
                adp.Fill(dt);
            }
            return dt;
        }

        public DateTime GetServerDate()
        {
            return Convert.ToDateTime(ExecuteDataTable("SELECT GETDATE()").Rows[0][0]);
        }

        /// <summary>
        /// Inserts the public properties of obj, all but Table_name, as one row of tableName and
        /// returns the rows inserted.
        /// </summary>
        public int Insert(object obj, string tableName)
        {
            List<string> columns = new List<string>();
            using (SqlConnection cn = GetConnection())
            using (SqlCommand cmd = new SqlCommand())
            {
                foreach (PropertyInfo property in obj.GetType().GetProperties())
                {
                    if (property.Name == "Table_name")
                        continue;
                    columns.Add(property.Name);
                    cmd.Parameters.AddWithValue("@" + property.Name, property.GetValue(obj, null) ?? DBNull.Value);
                }
                cmd.CommandText = "INSERT INTO [" + tableName + "] ([" + string.Join("],[", columns) + "]) VALUES (@" + string.Join(",@", columns) + ")";
                cmd.Connection = cn;
                cn.Open();
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
