/*
 * Runs a stored procedure and returns all of its result sets as a DataSet. Each parameter is built
 * from the same index in three parallel arrays: a name (sent with an @ prefix), a type code and a
 * value given as text.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;

namespace BusinessLogicLayer
{
    public class SQLProcedures
    {
        // types: V text, I whole number, D date; entries without a name are skipped
        public static DataSet SelectProcedureArrDS(string procedure, string[] names, string[] types, string[] values)
        {
            DataSet ds = new DataSet();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            using (SqlCommand cmd = new SqlCommand(procedure, con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // 0 lets the command run with no time limit instead of the default 30 seconds.
                cmd.CommandTimeout = 0;
                // types and values are read at the same index i, so each must be at least as long
                // as names.
                for (int i = 0; i < names.Length; i++)
                {
                    if (string.IsNullOrEmpty(names[i]))
                    {
                        continue;
                    }
                    SqlParameter sp;
                    if (types[i] == "I")
                    {
                        sp = cmd.Parameters.Add("@" + names[i], SqlDbType.Int);
                        // Empty or null text sends NULL; any other text must parse as an integer,
                        // or Convert throws a FormatException.
                        sp.Value = string.IsNullOrEmpty(values[i]) ? (object)DBNull.Value : Convert.ToInt32(values[i]);
                    }
                    else if (types[i] == "D")
                    {
                        sp = cmd.Parameters.Add("@" + names[i], SqlDbType.DateTime);
                        sp.Value = string.IsNullOrEmpty(values[i]) ? (object)DBNull.Value : Convert.ToDateTime(values[i], CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // Size -1 makes the parameter varchar(max).
                        sp = cmd.Parameters.Add("@" + names[i], SqlDbType.VarChar, -1);
                        sp.Value = values[i] == null ? (object)DBNull.Value : values[i];
                    }
                }
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    da.Fill(ds);
                }
            }
            return ds;
        }
    }
}
