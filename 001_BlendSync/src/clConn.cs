/*
 * Runs SQL text against SQL Server, using a connection string fetched over HTTP on every call.
 * getdata fills a DataTable with query results, and insert_update_delete returns the number of
 * affected rows. Both call GetConnStr first, open a new connection with an 800-second command
 * timeout, and dispose the connection in a finally block. Errors are caught and turn into an empty
 * table or zero instead of being thrown.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Net;

namespace BlendSync
{
    public class clConn
    {
        /// <summary>
        /// Replaced with a new connection on each call, so concurrent use of one instance shares
        /// this field.
        /// </summary>
        private SqlConnection cn;
        private SqlCommand cmd;
        private SqlDataAdapter adp;

        public DataTable getdata(string str)
        {
            DataTable result = new DataTable();
            try
            {
                string connStr = GetConnStr();
                // "Error" is GetConnStr's failure marker; on it no query runs and an empty table
                // is returned.
                if (connStr != "Error")
                {
                    cn = new SqlConnection(connStr);
                    cmd = new SqlCommand(str, cn);
                    if (cn.State == ConnectionState.Open)
                        cn.Dispose();

                    cn.Open();
                    try
                    {
                        cmd.CommandTimeout = 800;
                        // The adapter made in the constructor is reused, and only its
                        // SelectCommand changes per call.
                        adp.SelectCommand = cmd;
                        adp.Fill(result);
                    }
                    finally
                    {
                        cn.Dispose();
                    }
                }
            }
            catch (Exception)
            {
            }
            // May be empty or partly filled if the fetch, open or fill failed.
            return result;
        }

        public int insert_update_delete(string str)
        {
            try
            {
                int result = 0;
                string connStr = GetConnStr();
                if (connStr != "Error")
                {
                    cn = new SqlConnection(connStr);
                    cmd = new SqlCommand(str, cn);
                    if (cn.State == ConnectionState.Open)
                        cn.Dispose();

                    cn.Open();
                    try
                    {
                        cmd.CommandTimeout = 800;
                        result = cmd.ExecuteNonQuery();
                    }
                    finally
                    {
                        cn.Dispose();
                    }
                }
                // Stays 0 when no connection string could be fetched.
                return result;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private string GetConnStr()
        {
            string result = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://blendsync-config.example/blendSync/GetCFISI.html");
                request.Method = "GET";
                request.UserAgent = "Technet";
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader reader = new StreamReader(response.GetResponseStream());
                    result = reader.ReadToEnd();
                    reader.Dispose();
                    // Keeps only the text before the first carriage return, trimmed; "abc \r\nxyz"
                    // gives "abc".
                    return result.Split('\r')[0].Trim();
                }
                return "Error";
            }
            catch (Exception)
            {
                return "Error";
            }
        }

        public clConn()
        {
            // getdata needs the adapter created here.
            cmd = new SqlCommand();
            adp = new SqlDataAdapter();
        }
    }

    public class Helper
    {
    }
}
