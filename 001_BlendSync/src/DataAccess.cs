/*
 * Wraps SQL Server access plus two grid helpers and a text download. Connection_Connect stores its
 * connection string in the static Con and sets the static ConStats flag, which every instance
 * shares. getdata and insert_update_delete ignore Con: they take a connection string on each call
 * and replace the instance connection and command. So an instance's cn always reflects only its
 * latest call.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace BlendSync
{
    public class DataAccess
    {
        public DataAccess()
        {
            this.cn = new SqlConnection();
            this.cmd = new SqlCommand();
            this.adp = new SqlDataAdapter();
        }
        /// <summary>
        /// With isMdf false, a SQL-authentication string is built from the four parts; otherwise
        /// MDFstr is used whole. Nothing is opened here, so ConStats true only means SqlConnection
        /// accepted the string. A malformed string throws in the constructor after Con was
        /// assigned, leaving ConStats false.
        /// </summary>
        public void Connection_Connect(string server, string DB, string Usr, string pwd, bool isMdf,string MDFstr)
        {
            try
            {
                if (!isMdf)
                {
                    DataAccess.Con = "Data Source=" + server + ";Initial Catalog=" + DB + ";Persist Security Info=True;User ID=" + Usr + ";Password=" + pwd;
                    this.cn = new SqlConnection(DataAccess.Con);
                    DataAccess.ConStats = true;
                }
                else 
                {
                    DataAccess.Con = MDFstr;
                    this.cn = new SqlConnection(DataAccess.Con);
                    DataAccess.ConStats = true;
                }

            }
            catch (Exception)
            {
                DataAccess.ConStats = false;
            }
        }
        /// <summary>
        /// Uses the passed connection string, not the static Con, and opens a fresh connection on
        /// every call, closed again also when the query throws.
        /// </summary>
        public DataTable getdata(string str,string PR_Con)
        {
            DataTable dt = new DataTable();
            cn = new SqlConnection(PR_Con);
            this.cmd = new SqlCommand(str, this.cn);
            if (cn.State == ConnectionState.Open)
                cn.Close();
            cn.Open();
            try
            {
                this.adp.SelectCommand = this.cmd;
                this.adp.Fill(dt);
            }
            finally
            {
                cn.Close();
            }
            return dt;
        }
        /// <summary>
        /// Returns the row count from ExecuteNonQuery, or 0 if it is never reached. Open runs
        /// before the try, so a failed open throws straight to the caller.
        /// </summary>
        public int insert_update_delete(string str,string PR_Con)
        {
            int num = 0;
            cn = new SqlConnection(PR_Con);
            this.cmd = new SqlCommand(str, this.cn);

            if (cn.State == ConnectionState.Open)
                cn.Close();

            cn.Open();
            try
            {
                num = this.cmd.ExecuteNonQuery();
            }
            finally
            {
                cn.Close();
            }
            return num;
        }
        public void GridAlterRow(DataGridView Grid)
        {
            // Even indexes are white and odd ones tinted, so row 0 is white, row 1 tinted and row
            // 2 white.
            for (int i = 0; i < Grid.RowCount; i++)
            {
                if ((i % 2) != 0)
                {
                    Grid.Rows[i].DefaultCellStyle.BackColor = Color.FromArgb(230, 255, 251);
                }
                else
                {
                    Grid.Rows[i].DefaultCellStyle.BackColor = Color.White;
                }
            }
        }
        /// <summary>
        /// Intended for a RowPostPaint handler: it draws the 1-based row number, so RowIndex 0
        /// shows "1", at 10 pixels right and 4 down from the row's top-left corner.
        /// </summary>
        public void Gridindex(DataGridView MYgrid, DataGridViewRowPostPaintEventArgs e, Font f)
        {
            e.Graphics.DrawString((e.RowIndex + 1).ToString(), f, Brushes.Black, e.RowBounds.Location.X + 10, e.RowBounds.Location.Y + 4);
        }
        /// <summary>
        /// Returns the trimmed downloaded text. Any download error yields "", so callers cannot
        /// tell a failure from a blank response.
        /// </summary>
        public string _GetCFISIValueStr()
        {
            string str;
            try
            {
                using (WebClient _Client = new WebClient())
                {
                    str = _Client.DownloadString(_CFISIFileLink);
                }
            }
            catch
            {
                str = "";
            }
            return str.Trim();
        }

        public static string Con = "";
        public static bool ConStats = false;
        public static string _CFISIFileLink = "https://updates.example/BlendSync/GetCFISI.html";
        /// <summary>
        /// Computed once, when the type is initialized, from the folder holding the executable.
        /// </summary>
        public static string Clientdetail_IniFilePath = (Application.StartupPath + "\\Clientdetail.ini");
        private SqlConnection cn;
        private SqlCommand cmd;
        private SqlDataAdapter adp;
    }
}
