/*
 * Runs a stored procedure from parameters written as pipe-separated strings and returns every
 * result set it produces, or writes the same call as the text of an exec statement.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Text;

public class GenericStoreProcedure
{
    public enum ParamDBType
    {
        String,
        Int,
        Varchar
    }

    public enum ParamType
    {
        Normal,
        Input
    }

    // "Name|type|size|value|direction"; the value may itself hold '|'
    private static string[] Split(string parameter)
    {
        // Everything between the third part and the last part is the value:
        // "@Name|varchar|50|a|b|Input" gives Name, varchar, 50, "a|b" and Input.
        string[] parts = parameter.Split('|');
        string value = string.Join("|", parts, 3, parts.Length - 4);
        return new string[] { parts[0].TrimStart('@'), parts[1], parts[2], value, parts[parts.Length - 1] };
    }

    public DataSet Procedure_DataSet(string[] parameters, string procedure)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(procedure, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            // Zero removes the time limit, so long-running procedures are not cut off.
            cmd.CommandTimeout = 0;
            foreach (string parameter in parameters)
            {
                string[] p = Split(parameter);
                ParamDBType type = (ParamDBType)Enum.Parse(typeof(ParamDBType), p[1], true);
                // The type name is matched without regard to case; Int and Varchar map to their
                // SQL types, and String maps to NVarChar.
                SqlDbType dbType = type == ParamDBType.Int ? SqlDbType.Int : type == ParamDBType.Varchar ? SqlDbType.VarChar : SqlDbType.NVarChar;
                SqlParameter sp = cmd.Parameters.Add("@" + p[0], dbType, Convert.ToInt32(p[2]));
                sp.Value = p[3];
            }
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                da.Fill(ds);
            }
        }
        return ds;
    }

    public string PrepareExecuteSpContent(string[] parameters, string procedure)
    {
        StringBuilder sb = new StringBuilder("exec " + procedure);
        for (int i = 0; i < parameters.Length; i++)
        {
            string[] p = Split(parameters[i]);
            // Each value is quoted with its single quotes doubled, so it's becomes @A='it''s';
            // parameters after the first are joined with commas.
            sb.Append(i == 0 ? " " : ", ").Append("@" + p[0] + "='" + p[3].Replace("'", "''") + "'");
        }
        return sb.ToString();
    }
}
